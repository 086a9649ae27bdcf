/*
 * Root of the notice configuration: separate app and PC sections, a date, an id and a long
 * version, all as public fields.
 */
namespace SyreBex.Model.OM
{
    public class NoticeOMModel
    {
        public AppConfig AppConfig;

        public PCConfig PCConfig;

        public string date;

        public string id;

        public long version;
    }
}

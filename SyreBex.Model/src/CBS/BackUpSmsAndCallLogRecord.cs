/*
 * Pairs a backed-up device with a count of its SMS and call-log records.
 */
namespace SyreBex.Model.CBS
{
    public class BackUpSmsAndCallLogRecord
    {
        public BackUpDevice device
        {
            get;
            set;
        }

        public int count { get; set; }
    }
}

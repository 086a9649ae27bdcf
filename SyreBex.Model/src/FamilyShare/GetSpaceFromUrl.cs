/*
 * Space figures as longs: QuotaInfo wraps a QuotaSpaceInfo with total, used and available amounts,
 * and UsedSpaceInfo gives the used amount for one keyed service together with a URL.
 */
namespace SyreBex.Model.FamilyShare
{
    public class QuotaInfo
    {
        public QuotaSpaceInfo quotaSpaceInfo;
    }

    public class QuotaSpaceInfo
    {
        public long total
        {
            get;
            set;
        }

        public long used
        {
            get;
            set;
        }

        public long available
        {
            get;
            set;
        }
    }

    public class UsedSpaceInfo
    {
        public string key { get; set; }

        public string service { get; set; }

        public string url { get; set; }

        public long used { get; set; }
    }
}

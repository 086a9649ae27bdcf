/*
 * Service lookup result: an int success flag, a two-level map from service name to string pairs,
 * and period and time strings.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.Others
{
    public class GRSInfo
    {
        public int isSuccess;
        public Dictionary<string, Dictionary<string, string>> services;
        public string effectivePeriod;
        public string currentTime;
    }
}

/*
 * Declares an empty status-key class and a request that holds a string map, each with an empty
 * parameterless constructor.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// è®¾å¤å¼å³ç¶æ
    /// </summary>
    public class SWStatusKey
    {
        public SWStatusKey()
        {
        }


    }



    public class PostDeviceSwitchRequest
    {
        /// <summary>
        /// The constructor leaves this null, so assign a map before adding entries.
        /// </summary>
        public Dictionary<string,string> swStatusMap;

        public PostDeviceSwitchRequest()
        {
        }
    }
}

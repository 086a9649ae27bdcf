/*
 * Three string constants whose values are their names in lowercase.
 */
using System;

namespace PushProxy
{
    class PayLoadConstant
    {
        public const String LOCK = "lock";

        public const String TIME = "time";

        public const String COMPRESS = "compress";
    }
}

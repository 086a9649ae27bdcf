/*
 * Durations in milliseconds. HOUR is 3,600,000 and DAY is 86,400,000, both within int range.
 */
namespace PushProxy
{
    class TimeBasic
    {
        public const int MILLISECONDS = 1;

        public const int SECONDS = 1000 * MILLISECONDS;

        public const int MINUTES = 60 * SECONDS;

        public const int HOUR = 60 * MINUTES;

        public const int DAY = 24 * HOUR;
    }
}

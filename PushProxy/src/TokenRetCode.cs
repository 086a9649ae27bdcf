/*
 * Integer result codes for token requests, where 0 is SUCCESS and 1 to 5 name specific outcomes.
 */
namespace PushProxy
{
    class TokenRetCode
    {
        public const int SUCCESS = 0;

        public const int NO_RIGHT = 1;

        public const int NO_CONNECTION_ID = 2;

        public const int ERRORLEGTH = 3;

        public const int NO_DEVICE_ID_TYPE = 4;

        public const int SN_LENGTH_BEYOND = 5;
    }
}

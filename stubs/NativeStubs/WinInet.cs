// Stand-in for wininet.dll (Windows): InternetGetConnectedState, which CheckNetHelper reads for the
// local network card state. Same flag semantics: INTERNET_CONNECTION_LAN (2) is set when a network
// interface other than loopback is up, otherwise no flag; the result is true when a flag is set.
using System.Net.NetworkInformation;

namespace NativeStubs
{
    /// <summary>
    /// wininet.dll: InternetGetConnectedState.
    /// </summary>
    public static class WinInet
    {
        /// <summary>
        /// INTERNET_CONNECTION_LAN flag of InternetGetConnectedState.
        /// </summary>
        public const int INTERNET_CONNECTION_LAN = 2;

        /// <summary>
        /// Reports whether the machine has a network connection.
        /// </summary>
        /// <param name="dwFlag">receives INTERNET_CONNECTION_LAN when connected, else 0</param>
        /// <param name="dwReserved">reserved, 0</param>
        /// <returns>true when connected</returns>
        public static bool InternetGetConnectedState(ref int dwFlag, int dwReserved)
        {
            dwFlag = NetworkInterface.GetIsNetworkAvailable() ? INTERNET_CONNECTION_LAN : 0;
            return dwFlag != 0;
        }
    }
}

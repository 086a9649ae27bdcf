/*
 * Finds free TCP ports on the loopback address by trying to listen on each port in turn, counting
 * up from 30000. The last port found is kept in a static field, so GetNextAvailablePort continues
 * after it; GetFirstAvailablePort starts again at 30000.
 */
using System.Net;
using System.Net.Sockets;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 查找本机可用端口（进程间通信用）
    /// </summary>
    public class GetAvailablePortHelper
    {
        /// <summary>
        /// First port tried; the search goes upward from here.
        /// </summary>
        private const int StartPort = 30000;

        /// <summary>
        /// Starts one below StartPort. After a search that finds nothing it holds -1, so the next
        /// search begins at 0.
        /// </summary>
        private static int _lastPort = StartPort - 1;

        /// <summary>
        /// 从起始端口开始的第一个可用端口
        /// </summary>
        public static int GetFirstAvailablePort()
        {
            _lastPort = FindFrom(StartPort);
            return _lastPort;
        }

        /// <summary>
        /// 上次找到的端口之后的下一个可用端口
        /// </summary>
        public static int GetNextAvailablePort()
        {
            _lastPort = FindFrom(_lastPort + 1);
            return _lastPort;
        }

        /// <summary>
        /// 端口能否在本机回环地址上监听
        /// </summary>
        public static bool PortIsAvailable(int port)
        {
            if (port <= 0 || port > IPEndPoint.MaxPort)
            {
                return false;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                // The listener is stopped in every case, so a port that tested free is released
                // again before its number is returned.
                listener.Stop();
            }
        }

        private static int FindFrom(int port)
        {
            for (; port <= IPEndPoint.MaxPort; port++)
            {
                if (PortIsAvailable(port))
                {
                    return port;
                }
            }
            // -1 means every port from the starting point up to IPEndPoint.MaxPort was taken.
            return -1;
        }
    }
}

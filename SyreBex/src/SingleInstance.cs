/*
 * Keeps one running copy of a WPF application per user account. InitializeAsFirstInstance reads
 * the arguments, then tries to create a named mutex. The process that creates it publishes a
 * remoting object on an IPC server channel. Any later process connects to that object and passes
 * its arguments, which the first process queues onto its dispatcher for
 * SignalExternalCommandLineArgs. Cleanup releases the mutex and unregisters the channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SyreBex
{
    /// <summary>
    /// 单实例：第一个实例持有以 uniqueName 与用户名命名的互斥体并开一个 IPC 通道；
    /// 之后启动的实例把命令行参数经该通道交给第一个实例（其 SignalExternalCommandLineArgs），自己退出
    /// </summary>
    /// <typeparam name="TApplication">实现 ISingleInstanceApp 的 Application</typeparam>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Both processes build the same channel name and service URL from uniqueName with these
        /// constants, so a change here must match on both sides.
        /// </summary>
        private const string Delimiter = ":";
        private const string ChannelNameSuffix = "SingeInstanceIPCChannel";
        private const string RemoteServiceName = "SingleInstanceApplicationService";
        private const string IpcProtocol = "ipc://";

        private static Mutex singleInstanceMutex;
        private static IpcServerChannel channel;
        private static IList<string> commandLineArgs;

        /// <summary>
        /// 是第一个实例时返回 true；否则把参数交给第一个实例并返回 false
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // Arguments are read before the mutex check because a later instance needs them to
            // signal the first.
            commandLineArgs = GetCommandLineArgs(uniqueName);

            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = string.Concat(applicationIdentifier, Delimiter, ChannelNameSuffix);

            bool firstInstance;
            // With initial ownership requested, firstInstance is true only when this call created
            // the mutex; the static field keeps it alive until Cleanup.
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(channelName);
            }
            else
            {
                SignalFirstInstance(channelName, commandLineArgs);
            }

            return firstInstance;
        }

        /// <summary>
        /// 释放互斥体与通道
        /// </summary>
        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                // Nulling the fields makes a repeated Cleanup, or one in a process that never
                // opened a channel, do nothing.
                singleInstanceMutex = null;
            }

            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        /// <summary>
        /// 命令行参数；ClickOnce 部署时参数在激活数据里，按外壳的规则拆分
        /// </summary>
        private static IList<string> GetCommandLineArgs(string uniqueApplicationName)
        {
            string[] args = null;
            // ActivationContext is set only for a ClickOnce-activated process, whose arguments
            // come from cmdline.txt in the application data folder instead.
            if (AppDomain.CurrentDomain.ActivationContext == null)
            {
                args = Environment.GetCommandLineArgs();
            }
            else
            {
                string appFolderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), uniqueApplicationName);
                string cmdLinePath = Path.Combine(appFolderPath, "cmdline.txt");
                if (File.Exists(cmdLinePath))
                {
                    // An IOException is swallowed: if the read failed, args stays null and becomes
                    // an empty list; if only the delete failed, the parsed values are kept.
                    try
                    {
                        // The file is read as UTF-16 and deleted afterwards, so a later start does
                        // not see the same arguments.
                        using (TextReader reader = new StreamReader(cmdLinePath, System.Text.Encoding.Unicode))
                        {
                            args = NativeMethods.CommandLineToArgvW(reader.ReadToEnd());
                        }
                        File.Delete(cmdLinePath);
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            if (args == null)
            {
                args = new string[] { };
            }

            return new List<string>(args);
        }

        private static void CreateRemoteService(string channelName)
        {
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary props = new Dictionary<string, string>();

            props["name"] = channelName;
            props["portName"] = channelName;
            props["exclusiveAddressUse"] = "false";

            channel = new IpcServerChannel(props, serverProvider);
            ChannelServices.RegisterChannel(channel, true);

            IPCRemoteService remoteService = new IPCRemoteService();
            // Publishing the object under RemoteServiceName makes the URL built in
            // SignalFirstInstance reach this process.
            RemotingServices.Marshal(remoteService, RemoteServiceName);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            IpcClientChannel secondInstanceChannel = new IpcClientChannel();
            ChannelServices.RegisterChannel(secondInstanceChannel, true);

            string remotingServiceUrl = IpcProtocol + channelName + "/" + RemoteServiceName;

            // Connect only builds a proxy; the InvokeFirstInstance call is what crosses into the
            // first process.
            IPCRemoteService firstInstanceRemoteServiceReference = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), remotingServiceUrl);
            if (firstInstanceRemoteServiceReference != null)
            {
                firstInstanceRemoteServiceReference.InvokeFirstInstance(args);
            }
        }

        /// <summary>
        /// Has the DispatcherOperationCallback shape, so the arguments arrive as object and the
        /// result is always null.
        /// </summary>
        private static object ActivateFirstInstanceCallback(object arg)
        {
            IList<string> args = arg as IList<string>;
            ActivateFirstInstance(args);
            return null;
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            if (Application.Current == null)
            {
                return;
            }

            ((TApplication)Application.Current).SignalExternalCommandLineArgs(args);
        }

        /// <summary>
        /// 第一个实例发布的远程对象，后启动的实例经它送来参数
        /// </summary>
        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                if (Application.Current != null)
                {
                    // The call arrives on a remoting thread, so the arguments are queued to the UI
                    // dispatcher and the sender does not wait for them to be handled.
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal, new DispatcherOperationCallback(SingleInstance<TApplication>.ActivateFirstInstanceCallback), args);
                }
            }

            /// <summary>
            /// 远程对象常驻，不按租期回收
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}

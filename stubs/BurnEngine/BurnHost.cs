// Stand-in for the WiX v3 Burn engine's managed host (mbahost.dll): loads a managed bootstrapper
// application the way Burn does. It makes a new AppDomain whose base is the UI's folder and whose
// configuration is the BootstrapperCore.config there, creates BootstrapperCore's
// BootstrapperApplicationFactory in it, and hands the factory the engine and the command; the
// factory reads wix.bootstrapper/host, loads the assembly named there and creates the class its
// [BootstrapperApplication] attribute names. The engine then runs the application until it quits.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public static class BurnHost
    {
        public const string ConfigFileName = "BootstrapperCore.config";

        /// <summary>
        /// Loads the application in <paramref name="applicationFolder"/> and runs it on
        /// <paramref name="engine"/> with the action, display and command line Burn would pass.
        /// Returns the exit code the application quit with.
        /// </summary>
        public static int Run(BurnEngine engine, string applicationFolder, LaunchAction action, Display display, string commandLine, TimeSpan timeout)
        {
            AppDomain domain = CreateDomain(applicationFolder);
            try
            {
                return Run(engine, domain, action, display, commandLine, timeout);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// The AppDomain the host runs the application in: based in its folder, configured by its
        /// BootstrapperCore.config.
        /// </summary>
        public static AppDomain CreateDomain(string applicationFolder)
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = applicationFolder,
                ConfigurationFile = Path.Combine(applicationFolder, ConfigFileName),
            };
            return AppDomain.CreateDomain("BootstrapperApplication", null, setup);
        }

        /// <summary>
        /// Creates the application in <paramref name="domain"/> through BootstrapperCore's factory
        /// and runs it on <paramref name="engine"/>; the domain stays loaded for the caller.
        /// </summary>
        public static int Run(BurnEngine engine, AppDomain domain, LaunchAction action, Display display, string commandLine, TimeSpan timeout)
        {
            Type factoryType = typeof(BootstrapperApplicationFactory);
            var factory = (IBootstrapperApplicationFactory)domain.CreateInstanceAndUnwrap(factoryType.Assembly.FullName, factoryType.FullName);
            Command command = CreateCommand(action, display, commandLine);
            engine.SetVariableNumeric("WixBundleAction", (long)action);
            engine.Log(LogLevel.Standard, string.Format("Loading the bootstrapper application from {0}: action {1}, display {2}, command line '{3}'",
                domain.BaseDirectory, action, display, commandLine));
            IBootstrapperApplication application = factory.Create(engine, ref command);
            return engine.Run(application, timeout);
        }

        /// <summary>
        /// Burn fills the Command structure natively; its fields are read-only to managed code, so
        /// they are set here on a boxed copy.
        /// </summary>
        public static Command CreateCommand(LaunchAction action, Display display, string commandLine)
        {
            object command = new Command();
            Set(command, "action", action);
            Set(command, "display", display);
            Set(command, "restart", Restart.Prompt);
            Set(command, "wzCommandLine", commandLine ?? "");
            Set(command, "nCmdShow", 1);
            Set(command, "resume", ResumeType.None);
            Set(command, "hwndSplashScreen", IntPtr.Zero);
            Set(command, "relation", RelationType.None);
            Set(command, "passthrough", false);
            return (Command)command;
        }

        private static void Set(object command, string field, object value)
        {
            typeof(Command).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, value);
        }
    }
}

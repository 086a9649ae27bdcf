using Burn;
using InstallCloud;
using IWshRuntimeLibrary;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The installer UI of part 015 (JOBS I1, I2) on the Burn engine stand-in: the host loads
    /// InstallCloud from this folder the way Burn does (an AppDomain configured by
    /// BootstrapperCore.config, BootstrapperCore's factory, the assembly's BootstrapperApplication
    /// attribute), so WixBA.Run, InstallationViewModel, the engine's callbacks and Quit all run.
    /// Windows are WPF and do not run here, so the runs use Burn's quiet display, in which the view
    /// model carries out the action by itself. The client's Setting.ini is the real per-user file;
    /// it is put back after each test; the tests run alone, apart from the other classes.
    /// </summary>
    [Collection("Installer")]
    public class InstallerTests : IDisposable
    {
        private const string ExeName = "GALVORIO Cloud.exe";
        private const string ResultKey = "SOFTWARE\\Galvorio\\PCManager\\HiCloud";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private static readonly Version BundleVersion = new Version(2, 3, 0, 1);

        private readonly string root;
        private readonly byte[] savedSettings;

        public InstallerTests()
        {
            // LogUtils and the client name the temp folder by the Windows variable "Temp".
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("Temp")))
            {
                Environment.SetEnvironmentVariable("Temp", Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
            }
            root = Path.Combine(Path.GetTempPath(), "InstallerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            savedSettings = System.IO.File.Exists(FileHelper.SettingPath) ? System.IO.File.ReadAllBytes(FileHelper.SettingPath) : null;
        }

        public void Dispose()
        {
            if (savedSettings != null)
            {
                System.IO.File.WriteAllBytes(FileHelper.SettingPath, savedSettings);
            }
            else if (System.IO.File.Exists(FileHelper.SettingPath))
            {
                System.IO.File.Delete(FileHelper.SettingPath);
            }
            Directory.Delete(root, true);
        }

        private BurnEngine NewEngine(string chosenFolder)
        {
            var engine = new BurnEngine("RalvaNia", BundleVersion, Path.Combine(root, "registration.txt"));
            var package = new BurnPackage("RalvaNiaMsi", "SyreBexInstallFolder");
            package.Files[ExeName] = "client";
            engine.Packages.Add(package);
            engine["SyreBexInstallFolder"] = chosenFolder;
            return engine;
        }

        private static int Run(BurnEngine engine, LaunchAction action, string commandLine, Action<AppDomain> inDomain = null)
        {
            AppDomain domain = BurnHost.CreateDomain(AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                int exitCode = BurnHost.Run(engine, domain, action, Display.None, commandLine, Timeout);
                inDomain?.Invoke(domain);
                return exitCode;
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static string Log(BurnEngine engine)
        {
            return string.Join("\n", engine.LogLines);
        }

        /// <summary>
        /// The operation log entries (temp-file hand-off to the client) written since a moment.
        /// </summary>
        private static List<JObject> HandOffEntries(string name, DateTime since)
        {
            string path = Environment.GetEnvironmentVariable("Temp") + @"\" + EncryptHelper.SHA256Encrypt(name) + ".temp";
            if (!System.IO.File.Exists(path))
            {
                return new List<JObject>();
            }
            return JArray.Parse(System.IO.File.ReadAllText(path)).Cast<JObject>()
                .Where(e => DateTime.ParseExact((string)e["Time"], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) >= since.AddSeconds(-1))
                .ToList();
        }

        [Fact]
        public void Install_IntoTheChosenFolder_AppliesRegistersAndHandsOverToTheClient()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            bool madeDesktop = !Directory.Exists(desktop);
            Directory.CreateDirectory(desktop);
            string lnk = Path.Combine(desktop, InstallConfig.SoftName + ".lnk");
            DateTime start = DateTime.Now;
            try
            {
                string chosen = Path.Combine(root, "Apps");
                BurnEngine engine = NewEngine(chosen);

                int exitCode = Run(engine, LaunchAction.Install, "");

                string installed = Path.Combine(chosen, InstallConfig.InstallDirName);
                Assert.True(exitCode == 0, Log(engine));
                Assert.Equal(LaunchAction.Install, engine.PlannedAction);
                Assert.Equal(installed, engine["SyreBexInstallFolder"]);
                Assert.True(System.IO.File.Exists(Path.Combine(installed, ExeName)));
                Assert.True(engine.IsRegistered);
                Assert.True(engine.SplashScreenClosed);
                string[] callbacks = engine.Callbacks;
                Assert.Equal("OnApplyComplete", callbacks.Last());
                Assert.Contains("OnProgress", callbacks);
                Assert.True(Array.IndexOf(callbacks, "OnDetectComplete") < Array.IndexOf(callbacks, "OnPlanBegin"));

                var settings = new IniFileHelper(FileHelper.SettingPath);
                Assert.Equal(BundleVersion.ToString(), settings.IniReadValue("Setting", "Version"));
                Assert.Contains(settings.IniReadValue("Setting", "Language"), new[] { "zh-CN", "en-US" });
                Assert.Equal("True", settings.IniReadValue("Setting", "IsJoinUserExperiencePlan"));
                Assert.True(DateTime.Now - Convert.ToDateTime(settings.IniReadValue("Setting", "InstallTime")) < TimeSpan.FromMinutes(5));

                Assert.Equal("1", engine["CreateDesktopShortcut"]);
                var shortcut = (IWshShortcut)new WshShell().CreateShortcut(lnk);
                Assert.Equal(Path.Combine(installed, ExeName), shortcut.TargetPath);
                Assert.Equal(installed, shortcut.WorkingDirectory);

                // The client reads these operation records; the clock is the 24-hour one.
                var actions = HandOffEntries("HiTemp", start).Select(e => (string)e["Action"]).ToList();
                Assert.Contains("CLICK_INSTALL_CLOUD", actions);
                Assert.Contains("INSTALL_SUCCESS", actions);
            }
            finally
            {
                System.IO.File.Delete(lnk);
                if (madeDesktop)
                {
                    Directory.Delete(desktop, true);
                }
            }
        }

        [Fact]
        public void Install_WhenApplyFails_QuitsWithTheErrorAndFillsTheFailureWindow()
        {
            string chosen = Path.Combine(root, "Apps");
            BurnEngine engine = NewEngine(chosen);
            engine.FailureCode = 1603;
            new IniFileHelper(FileHelper.SettingPath).IniWriteValue("Setting", InstallConfig.ConfigVersion, "20");
            DateTime start = DateTime.Now;
            var window = new Dictionary<string, string>();

            int exitCode = Run(engine, LaunchAction.Install, "", domain =>
            {
                // What the view model reported goes into the failure window's view model, in the
                // application's domain, with the en-US dictionary.
                domain.SetData("Dictionary", ReadDictionary("en-US.xaml"));
                domain.SetData("Log", Log(engine));
                domain.DoCallBack(FillFailureWindow);
                foreach (string key in new[] { "Type", "Code", "Warning", "Msg", "ErrorMsg", "Ok" })
                {
                    window[key] = (string)domain.GetData(key);
                }
            });

            Assert.Equal(BurnEngine.HresultFromWin32(1603), exitCode);
            Assert.Equal(unchecked((int)0x80070643), exitCode);
            Assert.False(engine.IsRegistered);
            Assert.False(System.IO.File.Exists(Path.Combine(chosen, InstallConfig.InstallDirName, ExeName)));
            Assert.Contains("OnError", engine.Callbacks);
            Assert.Equal("UnKnownInstall", window["Type"]);
            Assert.Equal("1603", window["Code"]);
            Assert.Equal("Installation Failed", window["Warning"]);
            Assert.Equal("Installation did not finish. Try again later.", window["Msg"]);
            Assert.Equal("System error code: 0x643", window["ErrorMsg"]);
            Assert.Equal("True", window["Ok"]);
            // The updater's version stamp is reset, so the client offers the update again.
            Assert.Equal("0", new IniFileHelper(FileHelper.SettingPath).IniReadValue("Setting", InstallConfig.ConfigVersion));
            Assert.Contains(HandOffEntries("BiTemp", start), e => (string)e["Action"] == "LogOfErrorMessage" && (string)e["Extend"] == "System error code: 0x643");
        }

        /// <summary>
        /// Runs in the application's domain after a failed run.
        /// </summary>
        private static void FillFailureWindow()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            var dictionary = (Dictionary<string, string>)domain.GetData("Dictionary");
            string tip = ((string)domain.GetData("Log")).Split('\n').Last(l => l.Contains("ShowInstallTip: "));
            string[] parts = tip.Substring(tip.IndexOf("ShowInstallTip: ") + 16).Split(new[] { ", code " }, StringSplitOptions.None);
            var errType = (InstallErrorType)Enum.Parse(typeof(InstallErrorType), parts[0]);
            int code = int.Parse(parts[1]);
            var failed = new InstallCloudFailedViewModel();
            failed.SetErrorMsg(errType, code, key => dictionary[key]);
            domain.SetData("Type", errType.ToString());
            domain.SetData("Code", code.ToString());
            domain.SetData("Warning", failed.Install_Tip_Warning);
            domain.SetData("Msg", failed.Install_Tip_Msg);
            domain.SetData("ErrorMsg", failed.Install_Windows_ErrorMsg);
            domain.SetData("Ok", failed.OnlyFinishedInstallBtnVisibility.ToString());
        }

        private static Dictionary<string, string> ReadDictionary(string file)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "017_SyreBexLanguage")))
            {
                dir = dir.Parent;
            }
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            return XDocument.Load(Path.Combine(dir.FullName, "017_SyreBexLanguage", "src", file)).Root.Elements()
                .Where(e => e.Attribute(x + "Key") != null)
                .ToDictionary(e => e.Attribute(x + "Key").Value, e => e.Value);
        }

        [Fact]
        public void Uninstall_AfterAnInstall_RemovesTheClientAndItsRegistration()
        {
            string chosen = Path.Combine(root, "Apps");
            string exe = Path.Combine(chosen, InstallConfig.InstallDirName, ExeName);
            BurnEngine install = NewEngine(chosen);
            Assert.Equal(0, Run(install, LaunchAction.Install, ""));
            Assert.True(System.IO.File.Exists(exe));

            BurnEngine uninstall = NewEngine(chosen);
            int exitCode = Run(uninstall, LaunchAction.Uninstall, "");

            Assert.True(exitCode == 0, Log(uninstall));
            Assert.Equal(LaunchAction.Uninstall, uninstall.PlannedAction);
            Assert.Contains("DetectPackageComplete: RalvaNiaMsi Present", Log(uninstall));
            Assert.False(System.IO.File.Exists(exe));
            Assert.False(Directory.Exists(Path.GetDirectoryName(exe)));
            Assert.False(uninstall.IsRegistered);
            Assert.Equal("OnApplyComplete", uninstall.Callbacks.Last());
        }

        [Fact]
        public void PreInstallSilentMode_InstallsWithoutShortcutAndReportsToThePcManager()
        {
            string chosen = Path.Combine(root, "Apps");
            BurnEngine engine = NewEngine(chosen);
            Registry.CurrentUser.DeleteSubKeyTree(ResultKey, false);
            try
            {
                int exitCode = Run(engine, LaunchAction.Install, InstallConfig.PreCommand);

                // The dispatcher ran until the install was applied, then the run quit.
                Assert.True(exitCode == 0, Log(engine));
                Assert.Equal("OnApplyComplete", engine.Callbacks.Last());
                Assert.True(System.IO.File.Exists(Path.Combine(chosen, InstallConfig.InstallDirName, ExeName)));
                Assert.Equal("0", engine["CreateDesktopShortcut"]);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ResultKey))
                {
                    Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("HiCloudInstallResult"));
                    Assert.Equal((int)InstallErrorType.None, key.GetValue("HiCloudInstallResult"));
                }

                // A silent run with an unusable path stops before planning and reports the error
                // type as a number.
                BurnEngine invalid = NewEngine(Path.Combine(root, "bad|name"));
                int invalidExit = Run(invalid, LaunchAction.Install, InstallConfig.HousekeepSilentCommand);
                Assert.NotEqual(0, invalidExit);
                Assert.DoesNotContain("OnPlanBegin", invalid.Callbacks);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ResultKey))
                {
                    Assert.Equal((int)InstallErrorType.PathInvalid, key.GetValue("HiCloudInstallResult"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(ResultKey, false);
            }
        }
    }

    /// <summary>
    /// The installer writes the client's per-user Setting.ini, the registry and the desktop.
    /// </summary>
    [CollectionDefinition("Installer", DisableParallelization = true)]
    public class InstallerCollection
    {
    }
}

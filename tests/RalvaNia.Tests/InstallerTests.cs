/*
 * Checks the installer UI end to end: each test builds a fresh BurnEngine holding one package with
 * one file, sets the chosen install folder as an engine variable, and runs it through BurnHost in
 * its own AppDomain with no display. The tests then assert on what the engine recorded (callbacks,
 * log lines, variables, registration), on the per-user Setting.ini, on the desktop shortcut and on
 * the JSON hand-off file left in the Temp folder. The constructor must snapshot Setting.ini before
 * any run writes it, so that Dispose can restore it and delete the per-test root folder.
 */
using Burn;
using InstallCloud;
using IWshRuntimeLibrary;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Newtonsoft.Json.Linq;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The installer UI of InstallCloud (JOBS I1, I2) on the Burn engine stand-in: the host loads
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
        /// <summary>
        /// Used both as the package's file key and as the file the installed folder and the
        /// shortcut target must contain.
        /// </summary>
        private const string ExeName = "GALVORIO Cloud.exe";
        /// <summary>
        /// Passed to BurnHost.Run as the limit for one whole run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private static readonly Version BundleVersion = new Version(2, 3, 0, 1);

        private readonly string root;
        /// <summary>
        /// Null means no Setting.ini existed, so Dispose deletes any file a run created instead of
        /// restoring one.
        /// </summary>
        private readonly byte[] savedSettings;

        public InstallerTests()
        {
            // LogUtils and the client name the temp folder by the Windows variable "Temp".
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("Temp")))
            {
                // The trailing separator is trimmed because HandOffEntries appends its own
                // backslash after this variable.
                Environment.SetEnvironmentVariable("Temp", Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
            }
            // The "N" format gives 32 hex digits with no dashes, so each test instance gets its
            // own root folder.
            root = Path.Combine(Path.GetTempPath(), "InstallerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // Read before any run so the user's real file can be put back afterwards.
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
            // Recursive, so registration.txt and every installed file under root go with it.
            Directory.Delete(root, true);
        }

        private BurnEngine NewEngine(string chosenFolder)
        {
            // Registration is kept in a file under root, so a second engine built on the same root
            // sees an earlier install, as the uninstall test relies on.
            var engine = new BurnEngine("RalvaNia", BundleVersion, Path.Combine(root, "registration.txt"));
            var package = new BurnPackage("RalvaNiaMsi", "SyreBexInstallFolder");
            package.Files[ExeName] = "client";
            engine.Packages.Add(package);
            // The install test expects the run to rewrite this variable from the chosen folder to
            // chosen\InstallDirName.
            engine["SyreBexInstallFolder"] = chosenFolder;
            return engine;
        }

        private static int Run(BurnEngine engine, LaunchAction action, string commandLine, Action<AppDomain> inDomain = null)
        {
            // Statics are per AppDomain, so each run starts with fresh static state in the loaded
            // assembly, and Unload discards it.
            AppDomain domain = BurnHost.CreateDomain(AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                int exitCode = BurnHost.Run(engine, domain, action, Display.None, commandLine, Timeout);
                // Runs before Unload, while objects in the domain can still be reached.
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
            // Used as the failure message, so a failed exit-code assertion shows the whole engine
            // log.
            return string.Join("\n", engine.LogLines);
        }

        /// <summary>
        /// The operation log entries (temp-file hand-off to the client) written since a moment.
        /// </summary>
        private static List<JObject> HandOffEntries(string name, DateTime since)
        {
            // The file name is the SHA256 of the given name plus ".temp", inside the Temp folder.
            string path = Environment.GetEnvironmentVariable("Temp") + @"\" + EncryptHelper.SHA256Encrypt(name) + ".temp";
            if (!System.IO.File.Exists(path))
            {
                // A missing file yields no entries, so the caller's Contains checks fail rather
                // than throw.
                return new List<JObject>();
            }
            // ParseExact uses the 24-hour HH and throws on any other format; an entry is kept from
            // one second before since, e.g. since 10:00:00.500 keeps 09:59:59.500 and later.
            return JArray.Parse(System.IO.File.ReadAllText(path)).Cast<JObject>()
                .Where(e => DateTime.ParseExact((string)e["Time"], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) >= since.AddSeconds(-1))
                .ToList();
        }

        [Fact]
        public void Install_IntoTheChosenFolder_AppliesRegistersAndHandsOverToTheClient()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Records whether the test created the desktop folder, so the finally block removes it
            // only in that case.
            bool madeDesktop = !Directory.Exists(desktop);
            Directory.CreateDirectory(desktop);
            string lnk = Path.Combine(desktop, InstallConfig.SoftName + ".lnk");
            // Taken before the run so the hand-off filter includes entries the run writes.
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
                // Detection must complete before planning begins.
                Assert.True(Array.IndexOf(callbacks, "OnDetectComplete") < Array.IndexOf(callbacks, "OnPlanBegin"));

                var settings = new IniFileHelper(FileHelper.SettingPath);
                Assert.Equal(BundleVersion.ToString(), settings.IniReadValue("Setting", "Version"));
                Assert.Contains(settings.IniReadValue("Setting", "Language"), new[] { "zh-CN", "en-US" });
                Assert.Equal("True", settings.IniReadValue("Setting", "IsJoinUserExperiencePlan"));
                // InstallTime must parse as a date no more than five minutes before now.
                Assert.True(DateTime.Now - Convert.ToDateTime(settings.IniReadValue("Setting", "InstallTime")) < TimeSpan.FromMinutes(5));

                // "1" here, while the silent run in the last test expects "0".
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
                // Runs whether or not the asserts passed, so no shortcut is left on the real
                // desktop.
                System.IO.File.Delete(lnk);
                if (madeDesktop)
                {
                    Directory.Delete(desktop, true);
                }
            }
        }

        [Fact]
        public void Install_WhenThePackageFails_RollsBackAndQuitsWithItsError()
        {
            string chosen = Path.Combine(root, "Apps");
            BurnEngine engine = NewEngine(chosen);
            engine.FailureCode = 1603;

            int exitCode = Run(engine, LaunchAction.Install, "");

            // 0x80070643 is the HRESULT form of Win32 error 1603: facility 7 in 0x8007 plus 0x643,
            // which is 1603.
            Assert.Equal(unchecked((int)0x80070643), exitCode);
            Assert.Contains("OnError", engine.Callbacks);
            Assert.Contains("ShowInstallTip: UnKnownInstall, code 1603", Log(engine));
            Assert.False(engine.IsRegistered);
            // After rollback nothing may remain at the installed path.
            Assert.False(System.IO.File.Exists(Path.Combine(chosen, InstallConfig.InstallDirName, ExeName)));
        }

        [Fact]
        public void Uninstall_AfterAnInstall_RemovesTheClientAndItsRegistration()
        {
            string chosen = Path.Combine(root, "Apps");
            string exe = Path.Combine(chosen, InstallConfig.InstallDirName, ExeName);
            // The desktop folder is created so the shortcut path resolves; the uninstall must then
            // remove the file.
            string lnk = Path.Combine(Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)).FullName, InstallConfig.SoftName + ".lnk");
            BurnEngine install = NewEngine(chosen);
            Assert.Equal(0, Run(install, LaunchAction.Install, ""));
            Assert.True(System.IO.File.Exists(exe));
            Assert.True(System.IO.File.Exists(lnk));

            // A new engine on the same root reads the install's registration file, so detection
            // reports the package Present.
            BurnEngine uninstall = NewEngine(chosen);
            int exitCode = Run(uninstall, LaunchAction.Uninstall, "");

            Assert.True(exitCode == 0, Log(uninstall));
            Assert.Equal(LaunchAction.Uninstall, uninstall.PlannedAction);
            Assert.Contains("DetectPackageComplete: RalvaNiaMsi Present", Log(uninstall));
            Assert.False(System.IO.File.Exists(exe));
            // The install directory itself must be gone, not only the exe.
            Assert.False(Directory.Exists(Path.GetDirectoryName(exe)));
            Assert.False(System.IO.File.Exists(lnk));
            Assert.False(uninstall.IsRegistered);
            Assert.Equal("OnApplyComplete", uninstall.Callbacks.Last());
        }

        [Fact]
        public void SilentModes_InstallWithoutShortcut_AndStopBeforePlanningOnAnUnusablePath()
        {
            string chosen = Path.Combine(root, "Apps");
            BurnEngine engine = NewEngine(chosen);

            // The PreCommand command line installs without showing windows and without a desktop
            // shortcut.
            int exitCode = Run(engine, LaunchAction.Install, InstallConfig.PreCommand);

            // The dispatcher ran until the install was applied, then the run quit.
            Assert.True(exitCode == 0, Log(engine));
            Assert.Equal("OnApplyComplete", engine.Callbacks.Last());
            Assert.True(System.IO.File.Exists(Path.Combine(chosen, InstallConfig.InstallDirName, ExeName)));
            Assert.Equal("0", engine["CreateDesktopShortcut"]);

            // A run that stops before applying still quits with a failure code for its caller.
            BurnEngine invalid = NewEngine(Path.Combine(root, "bad|name"));
            int invalidExit = Run(invalid, LaunchAction.Install, InstallConfig.HousekeepSilentCommand);
            // 0x80004005 is the standard E_FAIL HRESULT.
            Assert.Equal(unchecked((int)0x80004005), invalidExit);
            Assert.Contains("ShowInstallTip: PathInvalid, code 0", Log(invalid));
            // Validation stops the run before planning starts.
            Assert.DoesNotContain("OnPlanBegin", invalid.Callbacks);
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

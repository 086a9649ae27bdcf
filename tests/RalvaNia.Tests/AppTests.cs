/*
 * Runs the client's start-up classes directly and checks what they leave in real user state: the
 * log4net configuration embedded in the client assembly, the settings and sync-settings INI files,
 * the per-user Run registry value, the sync-folder checks and the messages the recording player
 * sends. The settings tests save the user's files, Run value and ShareData properties first. They
 * put them back in finally blocks through Restore and RestoreRunValue, so a failed assertion still
 * leaves things as they were found. Each test instance gets its own temp folder, made in the
 * constructor and deleted in Dispose. The xUnit collection keeps these tests from running in
 * parallel with other tests in the same collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using Microsoft.Win32;
using SyreBex;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The client's start (SyreBex, RalvaNia.exe) below its windows: the embedded log4net
    /// configuration, the settings files the start reads, the sync folder checks of the sync-disk
    /// windows, and the recording player the portal drives. App and the windows are WPF and do not
    /// load here; the classes they hand the work to do.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder; the "N"
        /// format gives 32 hex digits with no dashes, which keeps the name path-safe.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RalvaNiaApp" + Guid.NewGuid().ToString("N"));

        public AppTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so files a test wrote, such as record.wav, go with the
            // folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void C1_EmbeddedLog4netConfig_WritesEachLoggerToItsFileUnderTheUserLogFolder()
        {
            // Any type from the client assembly leads to it; the name check makes sure the
            // resource lookup below reads from the client and not from a test or library assembly.
            Assembly app = typeof(SoundPlayManager).Assembly;
            Assert.Equal("RalvaNia", app.GetName().Name);
            string[] names = { "TraceLog", "ErrorLog", "DebugLog", "SyncLog", "NetLog", "PushLog" };
            // The test does not clear the log files, so this unique marker tells this run's lines
            // apart from lines earlier runs left there.
            string marker = Guid.NewGuid().ToString("N");

            // A separate repository keeps this configuration off the default one; the marker in
            // its name keeps every run's repository name distinct, because log4net will not create
            // two repositories with the same name.
            ILoggerRepository repository = LogManager.CreateRepository("AppTests" + marker);
            try
            {
                // The manifest name is the default namespace plus the file name; a null stream
                // means the resource is missing or was renamed, and the assertion reports that.
                using (Stream config = app.GetManifestResourceStream("SyreBex.Log4net.config"))
                {
                    Assert.NotNull(config);
                    XmlConfigurator.Configure(repository, config);
                }
                foreach (string name in names)
                {
                    // One marked line goes to each logger; the loop below expects every line in
                    // its own logger's file and only there.
                    LogManager.GetLogger(repository.Name, name).Info(name + " " + marker);
                }

                // The concatenation relies on UserLocalPath ending with a separator; GetFullPath
                // normalises both sides of the path comparison.
                string logFolder = Path.GetFullPath(FileHelper.UserLocalPath + "log");
                foreach (string name in names)
                {
                    // Single requires exactly one file appender named after the logger, e.g.
                    // "SyncLogAppender" for SyncLog; a missing or duplicated appender fails here.
                    var appender = repository.GetAppenders().OfType<FileAppender>().Single(a => a.Name == name + "Appender");
                    Assert.Equal(Path.Combine(logFolder, name + ".log"), Path.GetFullPath(appender.File));
                    // Flush with a 1000 ms timeout pushes buffered lines to disk before the file
                    // is read.
                    appender.Flush(1000);
                    // The appender still holds the file open, so it is read through ReadShared
                    // with FileShare.ReadWrite.
                    string text = ReadShared(appender.File);
                    Assert.Contains(name + " " + marker, text);
                    // No other logger's marked line may appear in this file, which catches two
                    // loggers that write into the same file.
                    foreach (string other in names.Where(n => n != name))
                    {
                        Assert.DoesNotContain(other + " " + marker, text);
                    }
                }
            }
            finally
            {
                // Shutdown closes the appenders and releases the log files, even when an assertion
                // has failed.
                repository.Shutdown();
            }
        }

        [Fact]
        public void C1_SettingsFiles_TheStartWritesTheDefaults_ReadsThemBack_AndKeepsWhatIsThere()
        {
            // These are the real user paths, not the temp folder, so their content is saved first;
            // null records that a file did not exist, and Restore then deletes it.
            string setting = FileHelper.SettingPath;
            string syncSetting = FileHelper.SettingSyncPath;
            string savedSetting = File.Exists(setting) ? File.ReadAllText(setting) : null;
            string savedSyncSetting = File.Exists(syncSetting) ? File.ReadAllText(syncSetting) : null;
            // Read gives null for an absent value, and the save and restore logic and the
            // assertion in C13 rely on that.
            var run = new RegistryHepler(Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            string savedRun = run.Read("RALVANIA");
            // ShareData is static and shared with other tests, so every property this test changes
            // is saved here and put back in finally.
            string savedLanguage = ShareData.UserPropertiesShow.Language;
            string savedVersion = ShareData.UserPropertiesShow.Version;
            bool savedAutoStart = ShareData.UserPropertiesShow.IsAutoStartUp;
            try
            {
                Directory.CreateDirectory(FileHelper.UserLocalPath);
                // With both files and the Run value removed, the calls below act as on a first
                // start; File.Delete does not throw when the file is missing.
                File.Delete(setting);
                File.Delete(syncSetting);
                if (savedRun != null)
                {
                    run.DeleteKey("RALVANIA");
                }

                // CefInit: the settings file of a first start, then read into UserPropertiesShow.
                ClientInitialize.Instance.CreateOrUpdateSettingFile("2.0.1.0");
                // GetSettings loads the file into ShareData.UserPropertiesShow, so the asserts
                // compare the INI values with what the client holds in memory.
                ClientInitialize.Instance.GetSettings();
                var ini = new IniFileHelper(setting);
                Assert.Equal("2.0.1.0", ini.IniReadValue("Setting", "Version"));
                Assert.Equal("true", ini.IniReadValue("Setting", "IsAutoCheckUpdate"));
                Assert.Equal("1", ini.IniReadValue("Setting", "NoticeCreateLink"));
                // Either of the two languages is accepted without fixing which one, so the default
                // may differ between machines.
                Assert.Contains(ini.IniReadValue("Setting", "Language"), new[] { "zh-CN", "en-US" });
                Assert.Equal(ini.IniReadValue("Setting", "Language"), ShareData.UserPropertiesShow.Language);
                Assert.Equal("2.0.1.0", ShareData.UserPropertiesShow.Version);
                Assert.True(ShareData.UserPropertiesShow.IsAutoCheckUpdate);
                Assert.True(ShareData.UserPropertiesShow.IsJoinUserExperiencePlan);
                // InitSetting's update check reads LazyUpdata: absent means no forced update.
                Assert.Equal(string.Empty, UpdateHelper.Instance.GetConfigValueFromLocalIniFile("LazyUpdata"));

                // The first start registers the background start, which comes back as "/background".
                Assert.Equal("1", ini.IniReadValue("Setting", "FirstStart"));
                // The Run value is a quoted executable path followed by /background; only the
                // ending is checked, because the path depends on where the test runs.
                string autoStart = run.Read("RALVANIA");
                Assert.EndsWith("\" /background", autoStart);
                Assert.True(ShareData.UserPropertiesShow.IsAutoStartUp);

                // The settings window's language, saved, and an upgrade's start: the version is
                // rewritten, the user's choice stays.
                ShareData.UserPropertiesShow.Language = "en-US";
                // UpdateSettings writes the in-memory language to the file; without this step the
                // upgrade start below would read back the default again.
                ClientInitialize.Instance.UpdateSettings();
                // A higher version over an existing file stands for an upgraded client starting.
                ClientInitialize.Instance.CreateOrUpdateSettingFile("2.0.2.0");
                ClientInitialize.Instance.GetSettings();
                Assert.Equal("2.0.2.0", ShareData.UserPropertiesShow.Version);
                Assert.Equal("en-US", ShareData.UserPropertiesShow.Language);

                // InitSetting: the ports the sync process shares, picked once and kept.
                ClientInitialize.Instance.CreateOrUpdateSyncSettingFile();
                // GetSyncSetting copies the ports from the sync settings file into
                // ShareData.MainPort and ShareData.SyncPort.
                ClientInitialize.Instance.GetSyncSetting();
                int mainPort = ShareData.MainPort;
                int syncPort = ShareData.SyncPort;
                // Two distinct, non-zero ports are required.
                Assert.True(mainPort > 0 && syncPort > 0 && mainPort != syncPort);
                // A second create and read must give the same ports, so an existing sync settings
                // file keeps its values.
                ClientInitialize.Instance.CreateOrUpdateSyncSettingFile();
                ClientInitialize.Instance.GetSyncSetting();
                Assert.Equal(mainPort, ShareData.MainPort);
                Assert.Equal(syncPort, ShareData.SyncPort);
                // The file itself holds the main port under SyncSetting/MainPort, which shows that
                // the value in ShareData came from disk.
                Assert.Equal(mainPort.ToString(), new IniFileHelper(syncSetting).IniReadValue("SyncSetting", "MainPort"));
            }
            finally
            {
                // Each restore touches one file or one value, so their order does not matter, and
                // all of them run even after a failed assertion.
                Restore(setting, savedSetting);
                Restore(syncSetting, savedSyncSetting);
                RestoreRunValue(run, savedRun);
                ShareData.UserPropertiesShow.Language = savedLanguage;
                ShareData.UserPropertiesShow.Version = savedVersion;
                ShareData.UserPropertiesShow.IsAutoStartUp = savedAutoStart;
            }
        }

        [Fact]
        public void C13_SettingsWindow_AutoStartAndUpdateCheckTurnedOff_StayOffAtTheNextStart()
        {
            string setting = FileHelper.SettingPath;
            string savedSetting = File.Exists(setting) ? File.ReadAllText(setting) : null;
            var run = new RegistryHepler(Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            string savedRun = run.Read("RALVANIA");
            // The three switches this test changes are saved, because ShareData is static and
            // other tests read it.
            bool savedAutoStart = ShareData.UserPropertiesShow.IsAutoStartUp, savedCheck = ShareData.UserPropertiesShow.IsAutoCheckUpdate;
            bool savedPlan = ShareData.UserPropertiesShow.IsJoinUserExperiencePlan;
            try
            {
                Directory.CreateDirectory(FileHelper.UserLocalPath);
                File.Delete(setting);
                ClientInitialize.Instance.CreateOrUpdateSettingFile("2.0.1.0");
                ClientInitialize.Instance.GetSettings();
                // The first start registers auto-start, so turning it off below is a real change.
                Assert.True(ShareData.UserPropertiesShow.IsAutoStartUp);

                // SetUpWindowViewModel.ConfirmSaveSetUpInfo: AutoRunStart(false) deletes the Run
                // value, the two switches go to the settings file.
                run.DeleteKey("RALVANIA");
                // These two switches stand for the settings window's choices, which UpdateSettings
                // then writes to the file.
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = false;
                ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = false;
                ClientInitialize.Instance.UpdateSettings();

                // Both are set back to true in memory, so false after the next read can only come
                // from the file.
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = true;
                // Same version as before, so this is an ordinary restart and not an upgrade.
                ClientInitialize.Instance.CreateOrUpdateSettingFile("2.0.1.0");
                ClientInitialize.Instance.GetSettings();
                // With the Run value gone, auto-start reads as off, and the restart has not added
                // the value back as the first start did.
                Assert.False(ShareData.UserPropertiesShow.IsAutoStartUp);
                Assert.Null(run.Read("RALVANIA"));
                Assert.False(ShareData.UserPropertiesShow.IsAutoCheckUpdate);
                Assert.False(ShareData.UserPropertiesShow.IsJoinUserExperiencePlan);
            }
            finally
            {
                Restore(setting, savedSetting);
                RestoreRunValue(run, savedRun);
                ShareData.UserPropertiesShow.IsAutoStartUp = savedAutoStart;
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = savedCheck;
                ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = savedPlan;
            }
        }

        [Fact]
        public void C14_SyncFolderChecks_AsTheSyncDiskWindowsRunThem_RejectTheFoldersTheyWarnAbout()
        {
            // The sync folder is made to end with the sync disk's name, like a folder the client
            // set up, e.g. <temp>/Sync/<name>.
            string syncFolder = Path.Combine(_folder, "Sync", GlobalConstDescription.syncDiskName);
            string cacheFolder = Path.Combine(_folder, "Cache");
            string freeFolder = Path.Combine(_folder, "Free");
            Directory.CreateDirectory(syncFolder);
            Directory.CreateDirectory(cacheFolder);
            Directory.CreateDirectory(freeFolder);

            // The chosen parent gets the sync disk's name, unless it already ends with it.
            string chosen = freeFolder + Path.DirectorySeparatorChar + GlobalConstDescription.syncDiskName;
            // chosen is the path the remaining checks use; it ends with the name and does not
            // exist yet.
            Assert.True(chosen.EndsWith(GlobalConstDescription.syncDiskName));

            // Inside (or around) the current sync folder: "SyncFolderWarning_CurrentText".
            Assert.True(FileHelper.SyncCloudFolderIsSelectPathPart(Path.Combine(syncFolder, "sub"), syncFolder));
            Assert.True(FileHelper.SyncCloudFolderIsSelectPathPart(Path.Combine(_folder, "Sync"), syncFolder));
            Assert.False(FileHelper.SyncCloudFolderIsSelectPathPart(chosen, syncFolder));
            // The cache folder's own place: "SyncFolderWarning_CacheText" (parallel folders differ).
            Assert.True(KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(cacheFolder), new DirectoryInfo(cacheFolder + Path.DirectorySeparatorChar)));
            Assert.False(KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(cacheFolder), new DirectoryInfo(freeFolder)));

            // A fresh folder on a fixed disk passes the rest: not another sync program's root, not
            // removable, not hidden, writable (checked through its nearest existing parent).
            Assert.True(KnownFolderHelper.CheckRootFolder(freeFolder));
            Assert.False(KnownFolderHelper.CheckIsPortableCache(chosen));
            Assert.False(FileHelper.IsHiddenDirectory(freeFolder));
            // chosen does not exist, so permission is judged on Free, its nearest existing parent;
            // the next assert shows the check created nothing.
            Assert.True(KnownFolderHelper.HasOperationPermission(chosen));
            Assert.False(Directory.Exists(chosen));
        }

        [Fact]
        public void C8_SoundPlayManager_PlaysPausesAndEnds_AndTellsThePortalPage()
        {
            // Play's message can arrive after Play returns, so every access to the list is locked
            // and the test polls it through Wait.
            var said = new List<PCCallPortalEventArgs>();
            Action<PCCallPortalEventArgs> listen = e => { lock (said) { said.Add(e); } };
            Messenger.Instance().Register("SoundPlayPCCallCommand", listen);
            Messenger.Instance().Register("SoundPausePCCallCommand", listen);
            Messenger.Instance().Register("SoundEndPCCallCommand", listen);
            Func<int, bool> saidCount = n => { lock (said) { return said.Count >= n; } };

            string wav = Path.Combine(_folder, "record.wav");
            // A short WAV from ViewModelTests serves as a local recording, so no server is needed.
            File.WriteAllBytes(wav, ViewModelTests.Wave());
            var player = new SoundPlayManager();

            // Nothing playing: pause and delete say nothing, end does nothing.
            player.Pause();
            player.Delete("/Recorder/other.m4a");
            player.End();
            Assert.Empty(said);

            // Portal.Business.SoundRecording.Play: the recording's address, its server path.
            player.Play(new MediaModel { fileurl = wav, filename = "record", serverPath = "/Recorder/record.wav" });
            Assert.True(Wait(() => saidCount(1)));
            Assert.Equal("Play", said[0].MethodName);
            Assert.Equal(ModuleType.Sound, said[0].ModuleType);
            Assert.Equal(new object[] { "/Recorder/record.wav" }, said[0].ArrParams);

            // Pause's message is already at index 1 when the assert runs, and Current still holds
            // the recording after a pause.
            player.Pause();
            Assert.Equal("Pause", said[1].MethodName);
            Assert.NotNull(player.Current);

            // Deleting other recordings leaves it; deleting this one ends it and tells the page.
            player.Delete("[\"/Recorder/other.m4a\"]");
            Assert.Equal(2, said.Count);
            // Once the array lists the playing path, End is sent with true as its only parameter,
            // and Current is cleared.
            player.Delete("[\"/Recorder/other.m4a\",\"/Recorder/record.wav\"]");
            Assert.Equal("End", said[2].MethodName);
            Assert.Equal(new object[] { true }, said[2].ArrParams);
            Assert.Null(player.Current);

            // An address that cannot be loaded ends the playing and tells the page.
            player.Play(new MediaModel { fileurl = "http://127.0.0.1:" + FreePort() + "/none.wav", serverPath = "/Recorder/none.wav" });
            Assert.True(Wait(() => saidCount(4)));
            Assert.Equal("End", said[3].MethodName);
            Assert.Null(player.Current);

            // A module switch (MainWindow.ChangeModules) ends what plays, without a message.
            player.Play(new MediaModel { fileurl = wav, serverPath = "/Recorder/record.wav" });
            // The fifth message is this play's Play, which is awaited before ending it.
            Assert.True(Wait(() => saidCount(5)));
            // This End stands for a module switch and must send no message.
            player.End();
            Assert.Null(player.Current);
            // The pause gives a late message time to arrive before the test checks that the count
            // is still 5.
            Thread.Sleep(200);
            Assert.Equal(5, said.Count);
        }

        #region helpers

        /// <summary>
        /// Polls every 50 ms; the 10000 ms default allows 200 checks. A last check after the loop
        /// still counts a condition that turns true at the very end.
        /// </summary>
        private static bool Wait(Func<bool> condition, int milliseconds = 10000)
        {
            for (int waited = 0; waited < milliseconds; waited += 50)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return condition();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; stopping the listener right away leaves
            // that port with nothing listening on it.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be opened while an appender still holds it open
            // for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A null saved value means there was no Run value before, so the test deletes it instead
        /// of writing it.
        /// </summary>
        private static void RestoreRunValue(RegistryHepler run, string value)
        {
            if (value != null)
            {
                run.Write("RALVANIA", value);
            }
            else
            {
                run.DeleteKey("RALVANIA");
            }
        }

        /// <summary>
        /// A null text means the file did not exist before the test, so it is deleted rather than
        /// written empty.
        /// </summary>
        private static void Restore(string path, string text)
        {
            if (text == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, text);
            }
        }

        #endregion
    }
}

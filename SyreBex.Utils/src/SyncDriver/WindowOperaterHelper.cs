/*
 * Closes and refreshes File Explorer windows after the sync folder changes. CloseSyncRootWindow
 * reads the sync path from the settings INI file, lists shell windows through COM and quits the
 * Explorer windows that show that folder or the drive. RefreshOpenFileExplorer then refreshes the
 * Explorer windows still open, and RefreshNavigateExplorer sends UpdateDir notices for the desktop
 * folder through SHChangeNotify. OperaterFileExplorerBySyncRootChange runs these steps in that
 * order with short pauses. Errors are logged by message and swallowed, so callers never see an
 * exception.
 */
namespace SyreBex.Utils.SyncDriver
{
    using SyreBex.Utils.Helpers;
    using SHDocVw;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    public class WindowOperaterHelper
    {
        /// <summary>
        /// Shell32.dll.
        /// </summary>
        /// <param name="eventID">Event ID</param>
        /// <param name="flags">flag</param>
        /// <param name="path">Path or IDList structure containing one item</param>
        /// <param name="path2">Path or IDList structure containing one item</param>
        /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/bb762118(v=vs.85).aspx</remarks>
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern void SHChangeNotify(
            SHChangeNotifyEvents eventID,
            SHChangeNotifyFlags flags,
            string path,
            string path2);

        /// <summary>
        /// Flags and events that define application behavior.
        /// </summary>
        [Flags]
        public enum SHChangeNotifyEvents : uint
        {
            RenameItem = 0x0000_0001,

            Create = 0x0000_0002,

            Delete = 0x0000_0004,

            MkDir = 0x0000_0008,

            RmDir = 0x0000_0010,

            MediaInserted = 0x0000_0020,

            MediaRemoved = 0x0000_0040,

            DriveRemoved = 0x0000_0080,

            DriveAdd = 0x0000_0100,

            NetShare = 0x0000_0200,

            NetUnshare = 0x0000_0400,

            Attributes = 0x0000_0800,

            UpdateDir = 0x0000_1000,

            UpdateItem = 0x0000_2000,

            ServerDisconnect = 0x0000_4000,

            UpdateImage = 0x0000_8000,

            DriveAddGui = 0x0001_0000,

            RenameFolder = 0x0002_0000,

            FreeSpace = 0x0004_0000,

            ExtendedEvent = 0x0400_0000,

            AssocChanged = 0x0800_0000,

            /// <summary>
            /// Union of the per-item events: 0x1F covers RenameItem through RmDir, and Attributes,
            /// UpdateDir, UpdateItem and RenameFolder add 0x800 + 0x1000 + 0x2000 + 0x20000, giving
            /// 0x2381F.
            /// </summary>
            DiskEvents = 0x0002_381F,

            /// <summary>
            /// Union of MediaInserted through DriveAdd (0x1E0) with UpdateImage, DriveAddGui,
            /// FreeSpace, ExtendedEvent and AssocChanged, giving 0x0C0581E0.
            /// </summary>
            GlobalEvents = 0x0C05_81E0,

            /// <summary>
            /// Every bit except the top one, which Interrupt uses alone.
            /// </summary>
            AllEvents = 0x7FFF_FFFF,

            Interrupt = 0x8000_0000
        }

        /// <summary>
        /// Flags that indicate the meaning of the item1 and item2 parameters.
        /// </summary>
        public enum SHChangeNotifyFlags : uint
        {
            IdList = 0x0000,

            PathA = 0x0001,

            PrinterA = 0x0002,

            Dword = 0x0003,

            /// <summary>
            /// Wide-character path strings, matching the Unicode marshaling of SHChangeNotify. This
            /// is the only flag the methods below pass.
            /// </summary>
            PathW = 0x0005,

            PrinterW = 0x0006,

            /// <summary>
            /// Mask for the low byte that holds the kind of item, kept apart from the flush bits
            /// above it.
            /// </summary>
            Type = 0x00FF,

            Flush = 0x1000,

            /// <summary>
            /// Contains the Flush bit 0x1000 plus 0x2000.
            /// </summary>
            FlushNoWait = 0x3000,

            NotifyRecursive = 0x00010000,
        }

        /// <summary>
        /// Quits Explorer windows that show the sync folder or the drive, and also windows whose
        /// URL and name are both empty.
        /// </summary>
        public static void CloseSyncRootWindow()
        {
            try
            {
                var driveFolder = GetSyncRootFolder();
                LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                    Common.Enum.UpLogType.Lifecycle,
                    "CloseSyncRootWindow",
                    "get syncroot convent folder " + driveFolder);
                // Creates the shell windows collection from its COM class id. It yields open shell
                // windows, including Explorer folders, as InternetExplorer objects.
                var shell = (ShellWindows)Activator.CreateInstance(
                     Marshal.GetTypeFromCLSID(new Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")));
                var exploreLists = new List<InternetExplorer>();
                foreach (InternetExplorer window in shell)
                {
                    var windowInfo = "fullname=>" + window.FullName + "  localURL=>" + window.LocationURL;
                    LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                         Common.Enum.UpLogType.Lifecycle,
                         "CloseSyncRootWindow",
                         " have Explorer info:=> " + windowInfo);
                    // Keeps only windows whose host executable is explorer, compared
                    // case-insensitively, and skips other hosts in the collection.
                    if (Path.GetFileNameWithoutExtension(window.FullName).ToLower().Equals("explorer"))
                    {
                        exploreLists.Add(window);
                    }
                }

                LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                    Common.Enum.UpLogType.Lifecycle,
                    "CloseSyncRootWindow",
                    "explorer count " + exploreLists.Count().ToString());

                // This check comes after the enumeration, so when no sync path is set the windows
                // are still listed and logged, but none is closed.
                if (string.IsNullOrEmpty(driveFolder))
                {
                    LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                        Common.Enum.UpLogType.Lifecycle,
                        "CloseSyncRootWindow",
                        "get syncroot convent folder is null");
                    return;
                }

                for (int i = 0; i < exploreLists.Count(); i++)
                {
                    // Matches by substring. A window is closed when its URL contains the
                    // slash-separated sync path, or its name contains either of the two drive
                    // names. A window with an empty URL is also closed when its name is empty or
                    // contains one of those names.
                    if (exploreLists[i].LocationURL.Contains(driveFolder)
                        || exploreLists[i].LocationName.Contains("Galvorio Drive")
                        || exploreLists[i].LocationName.Contains("华为云盘")
                        || (string.IsNullOrEmpty(exploreLists[i].LocationURL) && (string.IsNullOrEmpty(exploreLists[i].LocationName)
                            || exploreLists[i].LocationName.Contains("Galvorio Drive")
                            || exploreLists[i].LocationName.Contains("华为云盘"))))
                    {
                        LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                            Common.Enum.UpLogType.Lifecycle,
                            "CloseSyncRootWindow",
                            "close explorer folder url " + exploreLists[i].LocationURL);
                        exploreLists[i].Quit();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 刷新桌面同步文件夹
        /// </summary>
        public static void OperaterFileExplorerBySyncRootChange()
        {
            LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "RefreshFileExplorer",
                " go to Refresh  explorer");
            // Closing runs first so the windows about to be closed are not refreshed. The 50 ms
            // pauses space the shell calls apart.
            CloseSyncRootWindow();
            System.Threading.Thread.Sleep(50);
            RefreshOpenFileExplorer();
            System.Threading.Thread.Sleep(50);
            // Sends two more desktop UpdateDir notices after RefreshOpenFileExplorer has already
            // sent one per Explorer window.
            RefreshNavigateExplorer(2);
        }

        private static void RefreshNavigateExplorer(int count)
        {
            try
            {
                LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                    Common.Enum.UpLogType.Lifecycle,
                    "RefreshNavigateWindow",
                    " Refresh Navigate explorer");
                string desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                // Sends one UpdateDir notice per pass, 50 ms apart. A count of 3 sends three
                // notices over about 150 ms, and a count of 0 sends none.
                for (int i=0;i<count;i++)
                {
                    SHChangeNotify(SHChangeNotifyEvents.UpdateDir, SHChangeNotifyFlags.PathW, desktopFolder, null);
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        private static void RefreshOpenFileExplorer()
        {
            ShellWindows shell = null;
            List<InternetExplorer> exploreLists = null;
            try
            {
                LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                    Common.Enum.UpLogType.Lifecycle,
                    "RefreshOpenFileExplorer",
                    " Refresh Open explorer");
                shell = (ShellWindows)Activator.CreateInstance(
                        Marshal.GetTypeFromCLSID(new Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")));
                exploreLists = new List<InternetExplorer>();
                foreach (InternetExplorer window in shell)
                {
                    var windowInfo = "fullname=>" + window.FullName + "  localURL=>" + window.LocationURL;
                    LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                         Common.Enum.UpLogType.Lifecycle,
                         "RefreshOpenFileExplorer",
                         " have Explorer info:=> " + windowInfo);
                    if (Path.GetFileNameWithoutExtension(window.FullName).ToLower().Equals("explorer"))
                    {
                        exploreLists.Add(window);
                    }
                }


                for (int i = 0; i < exploreLists.Count(); i++)
                {
                    // Each Refresh has its own try, so a failing window is logged and the
                    // remaining windows are still refreshed.
                    try
                    {
                        exploreLists[i].Refresh();
                    }
                    catch (Exception ex1)
                    {
                        LogHelper.WriteErrorLog(ex1.Message);
                    }

                }

                System.Threading.Thread.Sleep(50);
                // Sends as many desktop notices as Explorer windows were found, including any
                // whose Refresh failed.
                RefreshNavigateExplorer(exploreLists.Count());
 
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        private static string GetSyncRootFolder()
        {
            // The sync path is read from the SyncPath key of the SyncSetting section in the
            // settings INI file. A missing or empty value gives an empty string.
            IniFileHelper ini = new IniFileHelper(FileHelper.SettingSyncPath);

            //获取自动同步文件夹
            string SyncPathStr = ini.IniReadValue("SyncSetting", "SyncPath");
            if (string.IsNullOrEmpty(SyncPathStr))
            {
                return "";
            }
            var syncFolder = "";
            // Backslashes are replaced by '/' to compare against Explorer's file URLs, which use
            // forward slashes. D:\Sync\Drive becomes D:/Sync/Drive, and a trailing backslash
            // leaves a trailing slash.
            string[] liststr = SyncPathStr.Split('\\');
            for (int i = 0; i < liststr.Count(); i++)
            {
                if (i != liststr.Count() - 1)
                {
                    syncFolder += liststr[i] + '/';
                }
                else
                {
                    syncFolder += liststr[i];
                }
            }
            return syncFolder;
        }
    }
}

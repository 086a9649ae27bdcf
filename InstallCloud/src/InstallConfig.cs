/*
 * Holds compile-time constants for the installer: product and folder names, file and key names,
 * command switches, an OS version condition, process names and portal URL pieces.
 */
namespace InstallCloud
{
    public class InstallConfig
    {
        public const string SoftName = "RalvaNia";
        public const int SoftSize = 300;
        public const string InstallDirName = "Galvorio Cloud";



        /// <summary>
        /// VersionType is also used by Model as the name of an engine string variable, so renaming
        /// its value changes which variable is read and written.
        /// </summary>
        public const string SettingFileName = "Setting.ini";
        public const string ConfigFileName = "ConfigFile";
        public const string Version = "Version";
        public const string Language = "Language";
        public const string IsAutoCheckUpdate = "IsAutoCheckUpdate";
        public const string CheckTime = "CheckTime";
        public const string IsJoinUserExperiencePlan = "IsJoinUserExperiencePlan";
        public const string InstallTime = "InstallTime";
        public const string Platform = "Platform";
        /// <summary>
        /// These are const, so their values are copied into any referencing assembly at compile
        /// time.
        /// </summary>
        public const string UpgradeCommand = "/silent/up";
        public const string PreCommand = "/pc/silent";
        public const string HousekeepCommand = "/pc/install";
        public const string HousekeepSilentCommand = "/pc/install/s";
        public const string HouseKeepDeskCommand = "/pc/install/d";
        public const string AutoSetup = "/background";
        /// <summary>
        /// Written in Burn condition syntax: true for Windows versions above 6.1, or 6.1 with a
        /// service pack.
        /// </summary>
        public const string SupportMinVersionNT = "VersionNT > v6.1 or (VersionNT=v6.1 and ServicePackLevel>0)";
        public const string MutexFlag = "CSFull";
        public const string LogDirName = "{e470b3a3-6eae-498a-9086-d190ad3732ab}";
        public const string ProcessName = "GALVORIO Cloud";
        public const string ConfigVersion = "configVersion";
        public const string CefSharpFile = "CefSharp";
        public const string VersionType = "VersionType";
        public const string SyncFileProcessName = "GalvorioSyncFile";
        public const string SyncThumbnailProcessName = "GalvorioSyncFileThumbnail";
        public const string FirstStart = "FirstStart";
        public const string PortalUrlInstall = "https://portal.example:443";
        /// <summary>
        /// Both start with a slash, so they append directly to PortalUrlInstall, which has no
        /// trailing slash.
        /// </summary>
        public const string UserAgreement = "/cloudSpaceTransit";
        public const string PrivacyStatement = "/privacyStatementTransit";
}
}

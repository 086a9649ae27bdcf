/*
 * Wraps a WiX Burn bootstrapper application and exposes its command, its engine, and typed
 * accessors over the engine's variables. Most string properties check whether a named engine
 * variable exists and return null, or a fallback, when it does not. Their setters write straight
 * back to the engine, so any value set here is shared with the bundle and with any other code
 * reading the engine. Version is read once and then cached. Info and Error forward messages to the
 * engine log at verbose and error level, while Telemetry, Result and PlannedAction are plain state
 * held for callers.
 */
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Version = System.Version;

namespace InstallCloud
{
    public class Model
    {
        /// <summary>
        /// The bootstrapper must not be null, because Command, Engine and every variable accessor
        /// go through it.
        /// </summary>
        public Model(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
            // A list rather than a dictionary, so the same key can be added more than once and
            // insertion order is kept.
            Telemetry = new List<KeyValuePair<string, string>>();
        }
        public BootstrapperApplication Bootstrapper { get; private set; }

        public Command Command
        {
            get { return Bootstrapper.Command; }
        }

        public Engine Engine
        {
            get { return Bootstrapper.Engine; }
        }

        public List<KeyValuePair<string, string>> Telemetry { get; private set; }

        public int Result { get; set; }

        public LaunchAction PlannedAction { get; set; }

        private Version version;

        public Version Version
        {
            get
            {
                // Caches on first read, so later changes to WixBundleVersion in the engine are not
                // seen through this property.
                if (null == version)
                {
                    version = Engine.VersionVariables["WixBundleVersion"];
                }
                return version;
            }
        }

        public string BundleAppName
        {
            get { return Engine.StringVariables.Contains("WixBundleName") ? Engine.StringVariables["WixBundleName"] : null; }
            set { Engine.StringVariables["WixBundleName"] = value; }
        }
        public string BundleAppManufacturer
        {
            get
            {
                return Engine.StringVariables.Contains("WixBundleManufacturer")
                    ? Engine.StringVariables["WixBundleManufacturer"]
                    : null;
            }
            set { Engine.StringVariables["WixBundleManufacturer"] = value; }
        }

        public string InstallDirectory
        {
            get { return Engine.StringVariables.Contains("SyreBexInstallFolder") ? Engine.StringVariables["SyreBexInstallFolder"] : null; }
            set { Engine.StringVariables["SyreBexInstallFolder"] = value; }
        }

        public string InstallAppNameTest
        {
            // Returns an empty string instead of null when the variable is missing, unlike most
            // accessors here.
            get { return Engine.StringVariables.Contains("AppNameTest") ? Engine.StringVariables["AppNameTest"] : ""; }
            set { Engine.StringVariables["AppNameTest"] = value; }
        }

        public string isCreateDesktopShortcut
        {
           
            get {
                // When the variable is missing, logs a verbose note and returns a fixed fallback
                // string, so callers never get null.
                if (!Engine.StringVariables.Contains("CreateDesktopShortcut"))
                {
                    Info("****isCreateDesktopShortcut 没有获取到****");
                    return "1zh-CN";
                }
                return Engine.StringVariables["CreateDesktopShortcut"];
            }
            set { Engine.StringVariables["CreateDesktopShortcut"] = value; }
        }
        public string VersionType
        {
            // Uses the InstallConfig.VersionType constant as the variable name, so both places
            // must agree.
            get { return Engine.StringVariables.Contains(InstallConfig.VersionType) ? Engine.StringVariables[InstallConfig.VersionType] : null; }
            set { Engine.StringVariables[InstallConfig.VersionType] = value; }
        }

        /// <summary>
        /// This is the built-in Burn variable holding the layout target folder.
        /// </summary>
        private const string BurnBundleLayoutDirectoryVariable = @"WixBundleLayoutDirectory";

        public string LayoutDirectory
        {
            get { return Engine.StringVariables.Contains(BurnBundleLayoutDirectoryVariable) ? Engine.StringVariables[BurnBundleLayoutDirectoryVariable] : null; }
            set { Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = value; }
        }

        public string AppName
        {
            get
            {
                return Engine.StringVariables.Contains("AppName") ? Engine.StringVariables["AppName"] : null;
            }

            set { Engine.StringVariables["AppName"] = value; }
        }

        public string AppManufacturer
        {
            get
            {
                return Engine.StringVariables.Contains("AppManufacturer") ? Engine.StringVariables["AppManufacturer"] : null;
            }

            set { Engine.StringVariables["AppManufacturer"] = value; }
        }

        public string BundleProviderKey
        {
            get
            {
                return Engine.StringVariables.Contains("WixBundleProviderKey") ? Engine.StringVariables["WixBundleProviderKey"] : null;
            }

            set { Engine.StringVariables["WixBundleProviderKey"] = value; }
        }

        public string Platform
        {
            get
            {
                // Unlike the other accessors, this indexes CurrentPlatform without a Contains
                // check and has no setter.
                return Engine.StringVariables["CurrentPlatform"];
            }
        }
        public void Info(string msg)
        {
            Engine.Log(LogLevel.Verbose, msg);
        }

        public void Error(string msg)
        {
            Engine.Log(LogLevel.Error, msg);
        }
        private const string _wixBundleOriginalSourceFolder = "WixBundleOriginalSourceFolder";
        /// <summary>
        /// Read-only, because there is no setter; it returns null when the bundle has not set the
        /// variable.
        /// </summary>
        public string WixBundleOriginalSourceFolder
        {
            get { return Engine.StringVariables.Contains(_wixBundleOriginalSourceFolder) ? Engine.StringVariables[_wixBundleOriginalSourceFolder] : null; }
        }
    }
}

/*
 * Starts the process-wide CefSharp runtime before browsers are created. The cache sits under the
 * user's local folder, and locales and the subprocess sit beside the executable. The locale and
 * accept-language come from the user's language. Shutdown does nothing.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using Microsoft.Win32;
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.IO;

namespace SyreBex.WebBrowser
{
    public class WebBrowserPlugin
    {
        //初始化webbrower内核
        public static void Init()
        {
            // Cef.Initialize may run only once per process, so repeat calls stop here.
            if (Cef.IsInitialized)
            {
                return;
            }
            //初始化Cef
            try
            {
                // Opens the Windows Error Reporting policy key for writing and sets DontShowUI.
                // Any failure, such as lacking write rights under HKLM, is swallowed and setup
                // continues.
                RegistryKey registryReporting = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Policies\\Microsoft\\Windows\\Windows Error Reporting", true);
                if (registryReporting != null)
                {
                    registryReporting.SetValue("DontShowUI", 1);
                }
            }
            catch
            { }


            string localPath = Path.Combine(FileHelper.UserLocalPath, "CefSharp");
            string privatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CefSharp");


            var settings = new CefSettings
            {
                RootCachePath = Path.Combine(localPath, "cache"),
                CachePath = Path.Combine(localPath, "cache"),
                LocalesDirPath = Path.Combine(privatePath, "locales"),
                BrowserSubprocessPath = Path.Combine(privatePath, "CefSharp.BrowserSubprocess.exe"),
                Locale = ShareData.UserPropertiesShow.Language,
                AcceptLanguageList = ShareData.UserPropertiesShow.Language,
                MultiThreadedMessageLoop = true,
                LogSeverity = LogSeverity.Disable
            };

            settings.CefCommandLineArgs.Add("disable-pinch", "1");//使用offscreen会出现页面滚动卡顿，需禁止windows触摸板手势，提高滚动体验

            settings.SetOffScreenRenderingBestPerformanceArgs();//配置离屏渲染性能最好

            if (settings.CefCommandLineArgs.ContainsKey("enable-system-flash"))
            {
                // Drops the system Flash switch if it is among the command-line arguments.
                settings.CefCommandLineArgs.Remove("enable-system-flash");
            }
            // These global flags must be set before Cef.Initialize. The subprocess is told to exit
            // when this process closes.
            CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            Cef.EnableHighDPISupport();
            Cef.Initialize(settings, performDependencyCheck: true);
        }

        public static void Shutdown()
        {
        }
    }
}

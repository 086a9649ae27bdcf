// Stand-in for the WiX v3 Burn engine (burn.exe): the IBootstrapperEngine that BootstrapperCore's
// Engine class wraps. Like Burn, it keeps the variables, evaluates conditions, and runs Detect, Plan
// and Apply on its own thread, calling the bootstrapper application back from there; Quit ends it.
// Its packages are file sets written under a folder variable; a registration file stands in for
// the bundle's Add/Remove Programs entry, so a later run detects what an earlier one installed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    /// <summary>
    /// A package of the bundle: files installed under the folder its variable names.
    /// </summary>
    [Serializable]
    public class BurnPackage
    {
        public BurnPackage(string id, string folderVariable)
        {
            Id = id;
            FolderVariable = folderVariable;
            Files = new Dictionary<string, string>();
        }

        public string Id { get; private set; }

        /// <summary>
        /// The variable holding the folder the files go to, e.g. the bundle's install folder.
        /// </summary>
        public string FolderVariable { get; private set; }

        /// <summary>
        /// Relative file name and its text content.
        /// </summary>
        public Dictionary<string, string> Files { get; private set; }
    }

    public class BurnEngine : MarshalByRefObject, IBootstrapperEngine
    {
        public const int S_OK = 0;
        public const int E_NOTFOUND = unchecked((int)0x80070490);
        public const int E_MOREDATA = unchecked((int)0x800700EA);
        public const int E_INVALIDARG = unchecked((int)0x80070057);

        private readonly object locker = new object();
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly BlockingCollection<Action> messages = new BlockingCollection<Action>();
        private readonly Dictionary<string, RequestState> plan = new Dictionary<string, RequestState>();
        private readonly List<string> log = new List<string>();
        private readonly List<string> callbacks = new List<string>();
        private IBootstrapperApplication ba;
        private LaunchAction plannedAction;

        /// <param name="bundleName">WixBundleName</param>
        /// <param name="version">WixBundleVersion</param>
        /// <param name="registrationFile">where the bundle registers itself once installed</param>
        public BurnEngine(string bundleName, Version version, string registrationFile)
        {
            BundleVersion = version;
            RegistrationFile = registrationFile;
            Packages = new List<BurnPackage>();
            string providerKey = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            variables["WixBundleName"] = bundleName;
            variables["WixBundleVersion"] = version;
            variables["WixBundleProviderKey"] = providerKey;
            variables["WixBundleOriginalSource"] = typeof(BurnEngine).Assembly.Location;
            variables["WixBundleOriginalSourceFolder"] = AppDomain.CurrentDomain.BaseDirectory;
            variables["WixBundleAction"] = (long)LaunchAction.Unknown;
            // Burn's built-in machine variables. Off Windows the engine stands in for a current
            // Windows, which the callers may set otherwise before the run.
            OperatingSystem os = Environment.OSVersion;
            bool windows = os.Platform == PlatformID.Win32NT;
            variables["VersionNT"] = windows ? new Version(os.Version.Major, os.Version.Minor, 0, 0) : new Version(10, 0, 0, 0);
            variables["ServicePackLevel"] = windows && os.ServicePack.Length > 0 ? (long)(os.ServicePack.Last() - '0') : 0L;
            variables["VersionNT64"] = Environment.Is64BitOperatingSystem ? variables["VersionNT"] : null;
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            variables["ProgramFilesFolder"] = string.IsNullOrEmpty(programFiles) ? Path.GetTempPath() : programFiles;
            variables["TempFolder"] = Path.GetTempPath();
        }

        #region state the caller reads

        public Version BundleVersion { get; private set; }

        public string RegistrationFile { get; private set; }

        public List<BurnPackage> Packages { get; private set; }

        /// <summary>
        /// A Win32 code the first package fails with when it is executed (1603 for a failed MSI);
        /// 0 runs every package.
        /// </summary>
        public int FailureCode { get; set; }

        /// <summary>
        /// The packages ask for a restart once executed (an MSI returning 3010).
        /// </summary>
        public bool RestartRequired { get; set; }

        public bool SplashScreenClosed { get; private set; }

        public LaunchAction PlannedAction { get { return plannedAction; } }

        public int? ExitCode { get; private set; }

        public string[] LogLines { get { lock (locker) { return log.ToArray(); } } }

        /// <summary>
        /// The callbacks raised on the application, in order.
        /// </summary>
        public string[] Callbacks { get { lock (locker) { return callbacks.ToArray(); } } }

        public object this[string name]
        {
            get { lock (locker) { return variables.TryGetValue(name, out object value) ? value : null; } }
            set { lock (locker) { variables[name] = value; } }
        }

        public bool IsRegistered { get { return File.Exists(RegistrationFile); } }

        #endregion

        /// <summary>
        /// Runs the engine's message loop for a created application: starts it, then carries out
        /// what it asks until it quits. Returns the exit code.
        /// </summary>
        public int Run(IBootstrapperApplication application, TimeSpan timeout)
        {
            ba = application;
            Log(LogLevel.Standard, "Starting the bootstrapper application");
            application.OnStartup();
            DateTime end = DateTime.Now + timeout;
            while (!messages.IsCompleted)
            {
                TimeSpan left = end - DateTime.Now;
                if (left <= TimeSpan.Zero || !messages.TryTake(out Action message, left))
                {
                    if (messages.IsCompleted)
                    {
                        break;
                    }
                    Log(LogLevel.Error, "The bootstrapper application did not quit in time");
                    return ExitCode ?? -1;
                }
                message();
            }
            Log(LogLevel.Standard, "Shutting down, exit code: " + ExitCode);
            application.OnShutdown();
            return ExitCode ?? 0;
        }

        public override object InitializeLifetimeService()
        {
            // Lives as long as the run, however long the application takes.
            return null;
        }

        #region IBootstrapperEngine: variables

        public void GetPackageCount(out int pcPackages)
        {
            pcPackages = Packages.Count;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            object value = this[wzVariable];
            if (value == null)
            {
                return E_NOTFOUND;
            }
            if (value is long number)
            {
                pllValue = number;
                return S_OK;
            }
            return long.TryParse(Convert.ToString(value), out pllValue) ? S_OK : E_INVALIDARG;
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            object value = this[wzVariable];
            if (value == null)
            {
                return E_NOTFOUND;
            }
            string text = Convert.ToString(value);
            // The caller's buffer holds pcchValue characters with the terminating null; too small
            // and it learns the length it needs, the terminating null counted.
            if (wzValue == IntPtr.Zero || pcchValue <= text.Length)
            {
                pcchValue = text.Length + 1;
                return E_MOREDATA;
            }
            Marshal.Copy(text.ToCharArray(), 0, wzValue, text.Length);
            Marshal.WriteInt16(wzValue, text.Length * 2, 0);
            pcchValue = text.Length;
            return S_OK;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            object value = this[wzVariable];
            if (value == null)
            {
                return E_NOTFOUND;
            }
            Version version = value as Version;
            if (version == null && !Version.TryParse(Convert.ToString(value).TrimStart('v', 'V'), out version))
            {
                return E_INVALIDARG;
            }
            pqwValue = Engine.VersionToLong(version);
            return S_OK;
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            this[wzVariable] = llValue;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            this[wzVariable] = wzValue == IntPtr.Zero ? null : Marshal.PtrToStringUni(wzValue);
        }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            this[wzVariable] = Engine.LongToVersion(qwValue);
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            return CopyOut(Format(wzIn), wzOut, ref pcchOut);
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            var escaped = new StringBuilder();
            foreach (char c in wzIn ?? "")
            {
                escaped.Append(c == '[' || c == ']' || c == '{' || c == '}' ? "[\\" + c + "]" : c.ToString());
            }
            return CopyOut(escaped.ToString(), wzOut, ref pcchOut);
        }

        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            lock (locker)
            {
                pf = BurnCondition.Evaluate(wzCondition, variables);
            }
            Log(LogLevel.Standard, string.Format("Condition '{0}' evaluates to {1}.", wzCondition, pf ? "true" : "false"));
        }

        /// <summary>
        /// Replaces each [Variable] with its value, as Burn formats strings.
        /// </summary>
        public string Format(string text)
        {
            var result = new StringBuilder();
            int i = 0;
            while (i < (text ?? "").Length)
            {
                int close = text[i] == '[' ? text.IndexOf(']', i) : -1;
                if (close > i)
                {
                    string name = text.Substring(i + 1, close - i - 1);
                    result.Append(name.StartsWith("\\") ? name.Substring(1) : Convert.ToString(this[name]));
                    i = close + 1;
                }
                else
                {
                    result.Append(text[i++]);
                }
            }
            return result.ToString();
        }

        private static int CopyOut(string text, StringBuilder wzOut, ref int pcchOut)
        {
            if (wzOut == null || pcchOut <= text.Length)
            {
                pcchOut = text.Length;
                return E_MOREDATA;
            }
            wzOut.Length = 0;
            wzOut.Append(text);
            pcchOut = text.Length;
            return S_OK;
        }

        #endregion

        #region IBootstrapperEngine: the rest

        /// <summary>
        /// Lines are kept only in memory and read back through LogLines, whereas Burn writes them
        /// to the bundle's log file.
        /// </summary>
        public void Log(LogLevel level, string wzMessage)
        {
            lock (locker)
            {
                log.Add("[" + level + "] " + wzMessage);
            }
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            Log(LogLevel.Error, "Embedded error " + dwErrorCode + ": " + wzMessage);
            pnResult = 0;
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            pnResult = 0;
        }

        /// <summary>
        /// Only logs one of the sources and drops the size, hash and other source. Burn records
        /// these as the bundle's update, for a later plan to use.
        /// </summary>
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
        {
            Log(LogLevel.Standard, "Update source set: " + (wzLocalSource ?? wzDownloadSource));
        }

        /// <summary>
        /// Only logs; the path is never read again, whereas Burn uses it as the place to find that
        /// package's or container's payload.
        /// </summary>
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            Log(LogLevel.Standard, "Local source of " + wzPackageOrContainerId + ": " + wzPath);
        }

        /// <summary>
        /// Only logs the URL and drops the credentials; Burn uses them when it downloads that
        /// package's or container's payload.
        /// </summary>
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
            Log(LogLevel.Standard, "Download source of " + wzPackageOrContainerId + ": " + wzUrl);
        }

        public void CloseSplashScreen()
        {
            SplashScreenClosed = true;
        }

        /// <summary>
        /// Succeeds with no prompt and no second process, whereas Burn starts its elevated engine
        /// process, asking for consent through UAC, and fails if consent is refused.
        /// </summary>
        public int Elevate(IntPtr hwndParent)
        {
            // The stand-in runs its packages in its own process; there is nothing to elevate.
            return S_OK;
        }

        /// <summary>
        /// Never launches anything: the executable id, arguments and wait time are ignored, and the
        /// answer is always OnLaunchApprovedExeComplete with E_NOTFOUND and process id 0. Burn
        /// looks up the approved executable and starts it from its elevated process.
        /// </summary>
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
        {
            Post(() => Raise("OnLaunchApprovedExeComplete", () => ba.OnLaunchApprovedExeComplete(E_NOTFOUND, 0)));
        }

        public void Quit(int dwExitCode)
        {
            Post(() =>
            {
                ExitCode = dwExitCode;
                messages.CompleteAdding();
            });
        }

        public void Detect(IntPtr hwndParent)
        {
            Post(DoDetect);
        }

        public void Plan(LaunchAction action)
        {
            Post(() => DoPlan(action));
        }

        public void Apply(IntPtr hwndParent)
        {
            Post(DoApply);
        }

        #endregion

        #region detect, plan, apply

        private void Post(Action message)
        {
            if (!messages.IsAddingCompleted)
            {
                messages.Add(message);
            }
        }

        private void Raise(string name, Action callback)
        {
            lock (locker)
            {
                callbacks.Add(name);
            }
            callback();
        }

        private void DoDetect()
        {
            Registration registration = Registration.Read(RegistrationFile);
            bool installed = registration != null && registration.Version == BundleVersion;
            Raise("OnDetectBegin", () => ba.OnDetectBegin(installed, Packages.Count));
            if (registration != null && !installed)
            {
                // Another version of the bundle is registered: an older one is upgraded, a newer
                // one would be downgraded.
                RelatedOperation operation = registration.Version < BundleVersion ? RelatedOperation.MajorUpgrade : RelatedOperation.Downgrade;
                Raise("OnDetectRelatedBundle", () => ba.OnDetectRelatedBundle(registration.ProviderKey, RelationType.Upgrade, "", true,
                    Engine.VersionToLong(registration.Version), operation));
            }
            foreach (BurnPackage package in Packages)
            {
                Raise("OnDetectPackageBegin", () => ba.OnDetectPackageBegin(package.Id));
                bool present = registration != null && registration.Packages.Contains(package.Id)
                    && package.Files.Keys.All(f => File.Exists(Path.Combine(registration.Folder, f)));
                Raise("OnDetectPackageComplete", () => ba.OnDetectPackageComplete(package.Id, S_OK, present ? PackageState.Present : PackageState.Absent));
            }
            Raise("OnDetectComplete", () => ba.OnDetectComplete(S_OK));
        }

        private void DoPlan(LaunchAction action)
        {
            plannedAction = action;
            this["WixBundleAction"] = (long)action;
            plan.Clear();
            Raise("OnPlanBegin", () => ba.OnPlanBegin(Packages.Count));
            foreach (BurnPackage package in Packages)
            {
                RequestState requested = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
                Raise("OnPlanPackageBegin", () => ba.OnPlanPackageBegin(package.Id, ref requested));
                plan[package.Id] = requested;
                // Any request other than Absent or None plans Install, even for a package already
                // detected as present, whereas Burn plans no action for a package that is already
                // in the requested state.
                ActionState execute = requested == RequestState.Absent ? ActionState.Uninstall
                    : requested == RequestState.None ? ActionState.None : ActionState.Install;
                ActionState rollback = execute == ActionState.Install ? ActionState.Uninstall : execute == ActionState.Uninstall ? ActionState.Install : ActionState.None;
                // PackageState.Unknown is passed where Burn passes the state it detected for the
                // package.
                Raise("OnPlanPackageComplete", () => ba.OnPlanPackageComplete(package.Id, S_OK, PackageState.Unknown, requested, execute, rollback));
            }
            Raise("OnPlanComplete", () => ba.OnPlanComplete(S_OK));
        }

        /// <summary>
        /// Only the apply, execute, progress and error callbacks are raised. Burn's apply also runs
        /// a cache phase with OnCacheBegin and its package and payload callbacks, and registration
        /// callbacks such as OnRegisterBegin and OnRegisterComplete, or OnUnregisterBegin on
        /// uninstall.
        /// </summary>
        private void DoApply()
        {
            Result begin = Result.None;
            Raise("OnApplyBegin", () => begin = ba.OnApplyBegin());
            if (begin == Result.Cancel)
            {
                Raise("OnApplyComplete", () => ba.OnApplyComplete(HresultFromWin32(1223), ApplyRestart.None));
                return;
            }
            Registration before = Registration.Read(RegistrationFile);
            var steps = Packages.Where(p => plan.ContainsKey(p.Id) && plan[p.Id] != RequestState.None).ToList();
            var done = new List<Action>();
            int status = S_OK;
            ApplyRestart restart = ApplyRestart.None;
            Raise("OnExecuteBegin", () => ba.OnExecuteBegin(steps.Count));
            for (int i = 0; i < steps.Count && status == S_OK; i++)
            {
                BurnPackage package = steps[i];
                bool install = plan[package.Id] != RequestState.Absent;
                Raise("OnExecutePackageBegin", () => ba.OnExecutePackageBegin(package.Id, true));
                for (int percent = 0; percent <= 100; percent += 25)
                {
                    int overall = (i * 100 + percent) / steps.Count;
                    Result result = Result.None;
                    Raise("OnExecuteProgress", () => result = ba.OnExecuteProgress(package.Id, percent, overall));
                    Raise("OnProgress", () => result = result == Result.Cancel ? result : ba.OnProgress(percent, overall));
                    if (result == Result.Cancel)
                    {
                        status = HresultFromWin32(1223);
                        break;
                    }
                }
                if (status == S_OK && FailureCode != 0)
                {
                    int code = FailureCode;
                    Raise("OnError", () => ba.OnError(ErrorType.WindowsInstaller, package.Id, code,
                        "Error " + code + ". The package " + package.Id + " failed.", 0, 0, new string[0], 0));
                    status = HresultFromWin32(code);
                }
                if (status == S_OK)
                {
                    string folder = install ? Format("[" + package.FolderVariable + "]") : before?.Folder;
                    try
                    {
                        done.Add(install ? Install(package, folder) : Uninstall(package, folder));
                        restart = RestartRequired ? ApplyRestart.RestartRequired : restart;
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        // A package that cannot write its files fails as an MSI does, with
                        // ERROR_INSTALL_FAILURE.
                        Log(LogLevel.Error, "Package " + package.Id + " failed: " + ex.Message);
                        Raise("OnError", () => ba.OnError(ErrorType.WindowsInstaller, package.Id, 1603,
                            "Error 1603. The package " + package.Id + " failed: " + ex.Message, 0, 0, new string[0], 0));
                        status = HresultFromWin32(1603);
                    }
                }
                int packageStatus = status;
                Raise("OnExecutePackageComplete", () => ba.OnExecutePackageComplete(package.Id, packageStatus, restart, 0));
            }
            if (status != S_OK)
            {
                // Roll back what this apply did, newest first.
                for (int i = done.Count - 1; i >= 0; i--)
                {
                    done[i]();
                }
            }
            else
            {
                Register(steps);
            }
            int executeStatus = status;
            Raise("OnExecuteComplete", () => ba.OnExecuteComplete(executeStatus));
            Raise("OnApplyComplete", () => ba.OnApplyComplete(executeStatus, restart));
        }

        /// <summary>
        /// Writes the package's files; returns how to take them away again.
        /// </summary>
        private Action Install(BurnPackage package, string folder)
        {
            Log(LogLevel.Standard, "Installing " + package.Id + " to " + folder);
            var written = new List<string>();
            try
            {
                Directory.CreateDirectory(folder);
                foreach (var file in package.Files)
                {
                    string path = Path.Combine(folder, file.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, file.Value);
                    written.Add(path);
                }
            }
            catch
            {
                // The package's own rollback: the files it wrote before it failed.
                written.ForEach(File.Delete);
                throw;
            }
            return () => Uninstall(package, folder);
        }

        private Action Uninstall(BurnPackage package, string folder)
        {
            Log(LogLevel.Standard, "Removing " + package.Id + " from " + folder);
            var removed = new Dictionary<string, string>();
            foreach (string name in package.Files.Keys)
            {
                string path = folder == null ? null : Path.Combine(folder, name);
                if (path != null && File.Exists(path))
                {
                    removed[path] = File.ReadAllText(path);
                    File.Delete(path);
                }
            }
            if (folder != null && Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
            {
                Directory.Delete(folder);
            }
            return () =>
            {
                foreach (var file in removed)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.Key));
                    File.WriteAllText(file.Key, file.Value);
                }
            };
        }

        private void Register(List<BurnPackage> steps)
        {
            if (plannedAction == LaunchAction.Uninstall)
            {
                File.Delete(RegistrationFile);
                return;
            }
            string folder = steps.Count > 0 ? Format("[" + steps[0].FolderVariable + "]") : "";
            new Registration
            {
                ProviderKey = Convert.ToString(this["WixBundleProviderKey"]),
                Version = BundleVersion,
                Folder = folder,
                Packages = steps.Select(p => p.Id).ToList()
            }.Write(RegistrationFile);
        }

        public static int HresultFromWin32(int code)
        {
            return code <= 0 ? code : unchecked((int)(0x80070000 | (uint)(code & 0xFFFF)));
        }

        #endregion

        /// <summary>
        /// The bundle's registration: version, provider key, install folder and packages, one
        /// "key=value" a line.
        /// </summary>
        private class Registration
        {
            public string ProviderKey;
            public Version Version;
            public string Folder;
            public List<string> Packages = new List<string>();

            public static Registration Read(string path)
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                var values = File.ReadAllLines(path).Where(l => l.Contains("="))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                return new Registration
                {
                    ProviderKey = values["ProviderKey"],
                    Version = new Version(values["Version"]),
                    Folder = values["Folder"],
                    Packages = values["Packages"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                };
            }

            public void Write(string path)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllLines(path, new[]
                {
                    "ProviderKey=" + ProviderKey, "Version=" + Version, "Folder=" + Folder, "Packages=" + string.Join(";", Packages)
                });
            }
        }
    }
}

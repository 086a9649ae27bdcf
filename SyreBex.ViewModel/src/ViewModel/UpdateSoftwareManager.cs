/*
 * Decides whether a newer client is available and when to offer it. RequestCheckUpgrade reads the
 * CloudPCUpdate configuration, parses its JSON content (inline or from a file URL) and compares
 * the published version with the running one, reporting the outcome in UpdateStateType;
 * CheckUpdate reduces that to a model or null. CheckUpdateAfterLogin runs the check on a pool
 * thread and shows the reminder subject to user settings and any postponement. A postponement
 * received by message starts a one-shot timer; when it fires, the check runs again and the
 * download window opens directly.
 */
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 客户端升级检查。新版本以 OM 配置 CloudPCUpdate 下发（UpdateConfigContent）；
    /// 配置版本不新于本地 [Setting] configVersion、或客户端版本不低于下发版本时视为已是最新。
    /// 升级提示中选择“稍后”时由 Messenger "LazyUpdateSoftWare"（分钟）推迟，到时直接下载安装
    /// </summary>
    public class UpdateSoftwareManager
    {
        /// <summary>
        /// 升级配置的 OM 配置键
        /// </summary>
        public const string UpdateConfigKey = "CloudPCUpdate";

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds the instance once, so the Messenger
        /// registration in the constructor also happens only once.
        /// </summary>
        private static readonly Lazy<UpdateSoftwareManager> lazy = new Lazy<UpdateSoftwareManager>(() => new UpdateSoftwareManager());

        public static UpdateSoftwareManager Instance
        {
            get { return lazy.Value; }
        }

        /// <summary>
        /// Keeps the current postponement timer referenced until it fires, and lets it be disposed
        /// when replaced.
        /// </summary>
        private Timer _lazyTimer;

        private UpdateSoftwareManager()
        {
            Messenger.Instance().Register<int>("LazyUpdateSoftWare", LazyUpdateSoftWare);
        }

        /// <summary>
        /// 推迟到此时刻之前不再提示升级；没有推迟时为 null
        /// </summary>
        public DateTime? LazyUpdateTime { get; private set; }

        #region 检查更新

        /// <summary>
        /// 检查更新，有新版本时返回升级参数，否则（已是最新、无网络、失败）返回 null
        /// </summary>
        public UpdateParameterModel CheckUpdate(CheckUpdaeStatuTimeTypes checkType)
        {
            UpdateParameterModel model = RequestCheckUpgrade(checkType);
            // Every other state, including Newest, network loss and parse failure, yields null.
            return model.UpdateStateType == UpdateStateTypes.UpdateLow || model.UpdateStateType == UpdateStateTypes.UpdateHigh ? model : null;
        }

        /// <summary>
        /// 请求升级配置，结果在 UpdateStateType：UpdateHigh 强制升级，UpdateLow 可选升级，
        /// Newest 已是最新，NetworkDisconnected 无网络，UpdateServerException 配置无法解析。
        /// 手动检查（Force）不以本地 configVersion 过滤
        /// </summary>
        public UpdateParameterModel RequestCheckUpgrade(CheckUpdaeStatuTimeTypes checkType)
        {
            // Newest is the default, so a missing configuration or a version that is not newer
            // comes back as Newest.
            UpdateParameterModel model = new UpdateParameterModel { CheckUpdaeStatuTimeType = checkType, UpdateStateType = UpdateStateTypes.Newest };
            try
            {
                if (!CheckNetHelper.Instance.OnlineStatus)
                {
                    model.UpdateStateType = UpdateStateTypes.NetworkDisconnected;
                    return model;
                }
                long localConfigVersion = 0;
                // A forced check passes 0 instead of the stored configVersion; an unreadable
                // stored value also becomes 0.
                if (checkType != CheckUpdaeStatuTimeTypes.Force)
                {
                    long.TryParse(UpdateHelper.Instance.GetConfigValueFromLocalIniFile("configVersion"), out localConfigVersion);
                }
                CloudLatestConfigModel config = OMCloudConfigeManager.Instance.GetOMConfigDatas<CloudLatestConfigModel>(UpdateConfigKey, localConfigVersion);
                if (config == null || config.config == null)
                {
                    return model;
                }
                // Inline content is used when present. Otherwise ParseOmJosnFile gets the file's
                // url, or null when there is no file entry.
                string content = !string.IsNullOrEmpty(config.config.content) ? config.config.content : OMCloudConfigeManager.Instance.ParseOmJosnFile(config.config.file?.url);
                // Malformed JSON throws here, and the catch below turns it into
                // UpdateServerException.
                UpdateConfiguration update = string.IsNullOrEmpty(content) ? null : JsonConvert.DeserializeObject<UpdateConfigContent>(content)?.configurations;
                if (update == null || update.fileInfo == null || update.fileInfo.Count == 0)
                {
                    model.UpdateStateType = UpdateStateTypes.UpdateServerException;
                    return model;
                }
                if (CompareVersion(update.version, ShareData.UserPropertiesShow.Version) <= 0)
                {
                    return model;
                }
                model.Version = update.version;
                model.ForceUpgrade = update.forceUpgrade == 1;
                // 0 为安装包，没有时取第一个文件
                model.PackageFileInfo = update.fileInfo.FirstOrDefault(f => f.type == 0) ?? update.fileInfo[0];
                model.UpdateNoteId = update.upgradeNotes;
                if (update.language != null)
                {
                    model.UpdateNoteInfo = new UpdateNotes { url = update.language.url, hash = update.language.hash, version = update.language.version.ToString() };
                }
                model.Etag = config.config.etag;
                model.CloudConfigVersion = config.version;
                model.UpdateStateType = model.ForceUpgrade ? UpdateStateTypes.UpdateHigh : UpdateStateTypes.UpdateLow;
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, GetType().Name, "RequestCheckUpgrade", "version:" + model.Version + ",force:" + model.ForceUpgrade);
            }
            catch (Exception ex)
            {
                // Any failure along the way reports UpdateServerException instead of throwing.
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:RequestCheckUpgrade-Exception:" + ex.Message);
                model.UpdateStateType = UpdateStateTypes.UpdateServerException;
            }
            return model;
        }

        /// <summary>
        /// 登录后在后台检查更新：强制升级总是提示，可选升级在开启自动检查且未被推迟时提示
        /// </summary>
        public Task CheckUpdateAfterLogin()
        {
            return Task.Run(() =>
            {
                UpdateParameterModel model = CheckUpdate(CheckUpdaeStatuTimeTypes.AfterLogin);
                if (model == null)
                {
                    return;
                }
                // A forced upgrade skips both checks. Comparing a null LazyUpdateTime gives false,
                // so no postponement never blocks; a postponement until 10:30 checked at 10:00
                // suppresses an optional update.
                if (!model.ForceUpgrade && (!ShareData.UserPropertiesShow.IsAutoCheckUpdate || LazyUpdateTime > DateTime.Now))
                {
                    return;
                }
                // Nothing is shown when no Upgrade handler is set.
                AppManager.Instance.Upgrade?.ShowUpdateReminderWindow(model);
            });
        }

        #endregion

        #region 稍后升级

        /// <summary>
        /// 稍后升级：minutes 为 0 是取消，不推迟；否则记下 LazyUpdata（下次启动直接升级），到时下载安装
        /// </summary>
        private void LazyUpdateSoftWare(int minutes)
        {
            // Zero or negative minutes leave the flag, the time and any running timer untouched.
            if (minutes <= 0)
            {
                return;
            }
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, GetType().Name, "LazyUpdateSoftWare", "minutes:" + minutes);
            UpdateHelper.Instance.WriteConfigValueToLocalIniFile("LazyUpdata", "true");
            LazyUpdateTime = DateTime.Now.AddMinutes(minutes);
            // Only the latest postponement fires; 30 and then 60 minutes leaves just the 60-minute
            // timer.
            _lazyTimer?.Dispose();
            // An infinite period makes the timer one-shot; its callback runs on a pool thread.
            _lazyTimer = new Timer(state => LazyTimeUp(), null, TimeSpan.FromMinutes(minutes), Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// 推迟时间到：仍有新版本时打开下载窗口，与启动时 LazyUpdata 为 true 的处理相同
        /// </summary>
        private void LazyTimeUp()
        {
            // Cleared first so optional updates are no longer treated as postponed.
            LazyUpdateTime = null;
            UpdateParameterModel model = CheckUpdate(CheckUpdaeStatuTimeTypes.Clocking);
            if (model == null)
            {
                return;
            }
            // Marked Pass and forced before being passed to the download window, even for an
            // optional release.
            model.UpdateStateType = UpdateStateTypes.Pass;
            model.ForceUpgrade = true;
            AppManager.Instance.Upgrade?.ShowUpdateDownLoadWindow(model);
        }

        #endregion

        /// <summary>
        /// 比较版本号（如 11.0.1.300），不能解析时按字符串比较
        /// </summary>
        private static int CompareVersion(string cloudVersion, string localVersion)
        {
            Version cloud, local;
            // TryParse needs two to four numeric parts. 11.0 compares below 11.0.0 because an
            // undefined build counts as lower.
            if (Version.TryParse(cloudVersion, out cloud) && Version.TryParse(localVersion, out local))
            {
                return cloud.CompareTo(local);
            }
            // The ordinal fallback compares character codes; a null cloud version sorts below any
            // local string, so no update is reported.
            return string.CompareOrdinal(cloudVersion, localVersion);
        }
    }
}

using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// Member names are used as JSON keys as they stand, so keep their spelling and case.
    /// </summary>
    public class App
    {
        /// <summary>
        /// 应用的包名app.package
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 应用的版本前缀
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 用户ID(升级的DC日志需要)
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 应用的accountId
        /// </summary>
        public string accountId { get; set; }
        
    }

    /// <summary>
    /// app_update接口返回数据解析
    /// </summary>
    public class UpdateNotes
    {
        /// <summary>
        /// These three fields come from the app_update reply. Keep the names as they are, because
        /// they must match the keys in that reply.
        /// </summary>
        public string hash { get; set; }

        public string url { get; set; }

        public string version { get; set; }
    }

    /// <summary>
    /// UpdateNoteInfo and PackageFileInfo start as non-null objects, so callers can fill their
    /// members without a null check. The strings start null, and ForceUpgrade starts false.
    /// </summary>
    public class UpdateParameterModel
    {
        /// <summary>
        /// 查询应用更新状态的时机
        /// </summary>
        public CheckUpdaeStatuTimeTypes CheckUpdaeStatuTimeType { get; set; }

        /// <summary>
        /// 升级状态
        /// </summary>
        public UpdateStateTypes UpdateStateType { get; set; }

        /// <summary>
        /// 升级提示
        /// </summary>
        public UpdateNotes UpdateNoteInfo { get; set; } = new UpdateNotes();

        /// <summary>
        /// 升级提示ID
        /// </summary>
        public string UpdateNoteId { get; set; }

        /// <summary>
        /// 文件信息
        /// </summary>
        public FileInfo PackageFileInfo { get; set; } = new FileInfo();

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 是否强制升级
        /// </summary>
        public bool ForceUpgrade { get; set; }

        /// <summary>
        /// etag信息
        /// </summary>
        public string Etag { get; set; }

        /// <summary>
        /// 云空间配置文件版本
        /// </summary>
        public string CloudConfigVersion { get; set; }
    }
}

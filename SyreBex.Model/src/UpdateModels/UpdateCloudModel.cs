/*
 * Defines data shapes for cloud configuration updates. These are: a change list of key and version
 * pairs; the latest-config reply, whose Config carries a file reference or a content string
 * depending on its type; the update content with its configuration (countries, files, language
 * pack, upgrade flags, publish status and times); rule records; and a latest-config request built
 * from an etag and client device and app information. All the classes hold data only.
 */
using System;
using System.Collections.Generic;

namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// 更新云相关的Model
    /// </summary>
    public class UpdateCloudModel
    {
      
    }

    /// <summary>
    /// 获取云端配置变更列表
    /// </summary>
    public class CloudChangedCfgModel
    {
        /// <summary>
        /// Starts as an empty list, so the list is not null even when no changes are assigned.
        /// </summary>
        public List<Change> changes { get; set; } = new List<Change>();
    }

    public class Change
    {
        /// <summary>
        /// tree_list
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 云端配置版本。
        /// </summary>
        public long version { get; set; }
    }

    /// <summary>
    /// 获取云端最新的配置 model
    /// </summary>
    public class CloudLatestConfigModel
    {
        /// <summary>
        /// tree_list
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 云端配置版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// Per the documented type codes below, type 1 means the config arrives as the file
        /// reference and type 2 means it arrives as the content string.
        /// </summary>
        public Config config { get; set; }
    }

    /// <summary>
    /// 云端更新内容，根据Type，可以是字符串或对象
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 用于检测配置是否更新
        /// </summary>
        public string etag { get; set; }

        /// <summary>
        /// 表示配置的数据类型，可取：
        /// 1：配置通过文件方式传输
        /// 2：配置通过文本方式传输
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// Holds the hash and URL used when type is 1.
        /// </summary>
        public ConfigFile file { get; set; }

        /// <summary>
        /// ConfigContent类对象的字符串形式。
        /// 将该字段反序列化得到的对象和描述文件components下一个component的内容完全一致。
        /// </summary>
        public string content { get; set; }
    }

    /// <summary>
    /// 云端更新包model
    /// </summary>
    public class ConfigFile
    {
        /// <summary>
        /// hash值
        /// </summary>
        public string hash { get; set; }

        /// <summary>
        /// URL
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// 更新配置，此model为content的model
    /// </summary>
    public class UpdateConfigContent
    {
        public DateTime date { get; set; }

        /// <summary>
        /// 具体配置， condition 类型默认为 countryMode
        /// </summary>
        public UpdateConfiguration configurations { get; set; }

        public string id { get; set; }

        /// <summary>
        /// A long here and in Change, but a string in CloudLatestConfigModel and
        /// UpdateConfiguration, so comparing versions across these classes needs a conversion.
        /// </summary>
        public long version { get; set; }
    }

    public class UpdateConfiguration
    {
        /// <summary>
        /// 当前条件支持的国家版本，目前为3个，传CN，DE,UN
        /// </summary>
        public List<string> country { get; set; }

        public long expireTime { get; set; }

        /// <summary>
        /// Refers to the FileInfo class in this namespace, not System.IO.FileInfo.
        /// </summary>
        public List<FileInfo> fileInfo { get; set; }

        public int forceUpgrade { get; set; }

        public string id { get; set; }

        public Language language { get; set; }

        public string name { get; set; }

        public int positiveUpgrade { get; set; }

        /// <summary>
        /// 软件发布状态0-全量发布 1-灰度 2-预留 3-暂停升级
        /// </summary>
        public int publishStatus { get; set; }

        /// <summary>
        /// Stored as a long, unlike UpdateConfigContent.date, which is a DateTime.
        /// </summary>
        public long publishTime { get; set; }

        public List<string> scope { get; set; }

        public int type { get; set; }

        public string upgradeNotes { get; set; }

        /// <summary>
        /// 云端升级项的比版本号
        /// </summary>
        public string version { get; set; }
    }

    /// <summary>
    /// Inside SyreBex.Model.UpdateModels this class shadows System.IO.FileInfo even when System.IO
    /// is imported. Code in other namespaces that imports both must qualify the name.
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// 文件类型0-安装包,1-自升级工具,2-升级配置文件-language_pack.cfg,3-合法性校验文件 4-配置文件component.json
        /// </summary>
        public int type { get; set; }
        public string name { get; set; }

        public long size { get; set; }

        public string hash { get; set; }

        public string url { get; set; }

        public string path { get; set; }

        public DateTime uploadTime { get; set; }
    }

    public class Language
    {
        public string hash { get; set; }

        public string url { get; set; }

        public int version { get; set; }
    }

    public class Rule
    {
        public int id { get; set; }

        public string key { get; set; }

        public int type { get; set; }

        public RuleContent content { get; set; }
    }

    public class RuleContent
    {
        public string version
        {
            get;
            set;
        }
        public string OS
        {
            get;
            set;
        }
        public string country
        {
            get;
            set;
        }
        public string region
        {
            get;
            set;
        }
        public string deviceId
        {
            get;
            set;
        }
        public string uid
        {
            get;
            set;
        }
    }

   
        /// <summary>
        /// Pairs the caller's current config etag with client details for a latest-config request.
        /// </summary>
        public class LatestConfigRequest
    {
        /// <summary>
        /// 配置版本
        /// </summary>
        public string  etag { get; set; }

        public Client client { get; set; }

    }

    public class Client
    {
        /// <summary>
        /// Resolves to the Device class in SyreBex.Model declared with UserInfo, because
        /// UpdateModels is nested in that namespace.
        /// </summary>
        public Device device { get; set; }

        public App app { get; set; }
    }
}

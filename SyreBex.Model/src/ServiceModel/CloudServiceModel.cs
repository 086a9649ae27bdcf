/*
 * Declares plain data classes for requests and replies of the cloud photo, cloud disk and
 * client-configuration calls, plus a few local models. Request bodies preset their cmd field, and
 * sometimes resource, recycle, albumType or thumbnail sizes, so a caller fills only the
 * identifying fields. Photo replies inherit code, info, errorNo and scenarioId from
 * BaseCloudPhotoResponse, while other replies carry their own code or a BaseResult.
 * PcclientProperties holds default client settings and builds portal links by reflection, matching
 * a PageType name to one of its own fields. UserSpaceResponse routes each setter through
 * SetProperty for binding.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.FamilyShare;
using SyreBex.Model.OM;
using SyreBex.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// Shared fields of the photo replies: QueryAlbumResponse, DeleteAlbumResponse,
    /// CreateAlbumResponse, CreateFileResponse, DownLoadUrlInfo, FileInfoReponse, InstallmentInfo,
    /// QueryFileResponse and UpdateAlbumResponse all derive from it. code is an int here, unlike
    /// the string code in ServerTimeResponse and BaseResult.
    /// </summary>
    public class BaseCloudPhotoResponse
    {
        public int code;
        public string info;
        public int errorNo;
        public string scenarioId;
    }
    /// <summary>
    /// 获取服务端时间
    /// </summary>
    public class ServerTime
    {
        /// <summary>
        /// The request carries only this preset command, so a new ServerTime can be sent as it is.
        /// </summary>
        public string cmd = "cloudphoto.recycle.getTime";
    }
    /// <summary>
    /// 获取服务端时间响应体
    /// </summary>
    public class ServerTimeResponse
    {
        public string code;
        public string info;
        /// <summary>
        /// serverTime is a long. ServerTimeResponse does not derive from BaseCloudPhotoResponse, so
        /// it has no errorNo or scenarioId.
        /// </summary>
        public long serverTime;
    }



    public class ErrorModel
    {
        public ErrorModel()
        {

        }

        /// <summary>
        /// The arguments come in the order traceid, md5, interfaceinfo, errormsg, which differs
        /// from the order of the fields below. errormsg may be left out and stays null; the
        /// parameterless constructor leaves all four null.
        /// </summary>
        public ErrorModel(string traceid, string md5, string interfaceinfo, string errormsg = null)
        {
            _traceid = traceid;
            _md5 = md5;
            _errormsg = errormsg;
            _interfaceinfo = interfaceinfo;
        }


        /// <summary>
        /// Each field is read and written only through its matching public property below.
        /// </summary>
        string _traceid;
        string _errormsg;
        string _md5;
        string _interfaceinfo;

        public string ErrorMsg
        {
            get { return _errormsg; }
            set { _errormsg = value; }
        }

        public string TraceId
        {
            get { return _traceid; }
            set { _traceid = value; }
        }

        public string Md5
        {
            get { return _md5; }
            set { _md5 = value; }
        }

        public string Interfaceinfo
        {
            get { return _interfaceinfo; }
            set { _interfaceinfo = value; }
        }
    }
    public class BaseResultInfo
    {
        /// <summary>
        /// result stays null until it is assigned.
        /// </summary>
        public BaseResult result;
    }
    public class BILogRequestInfo
    {
        public List<string> biLogs;
    }

    /// <summary>
    /// 云盘
    /// </summary>
    public class CloudDiskModel
    {
        public List<CloudDiskFileInfo> files;
        /// <summary>
        /// floders uses the same CloudDiskFileInfo shape as files.
        /// </summary>
        public List<CloudDiskFileInfo> floders;

    }

    /// <summary>
    /// 云文件信息
    /// </summary>
    public class CloudDiskFileInfo
    {
        /// <summary>
        /// timeStamp is stored as text, while blobSize is a long.
        /// </summary>
        public string timeStamp;
        public string type;
        public long blobSize;
        public string name;
        public string path;
    }

    public class DriveCloudDiskDownloadFileModel
    {
        /// <summary>
        /// This is a different class from DriveDownloadFileinfo in Drive.cs. The names differ only
        /// in the case of "info", and this one has no size or md5.
        /// </summary>
        public List<DriveDownloadFileInfo> files;
    }

    public class DriveDownloadFileInfo
    {
        public string id;
        public string fileName;
        public string mimeType;
    }

    public class CloudDiskUploadType
    {
        public int uploadtype;
        public string uploadserverpath;
    }

    public class FileLockObject
    {
        /// <summary>
        /// 是否允许操作  true运行  false不允许
        /// </summary>
        public bool OperationEnable;
        /// <summary>
        /// 不允许操作的目录路径
        /// </summary>
        public string EnablePath;
    }

    /// <summary>
    /// 客户端缓存文件的信息
    /// </summary>
    public class AlbumCoverFileInfo
    {
        /// <summary>
        /// Every field is a string, including createTime, size, oversion, recycletime and favorite,
        /// which FileInfo types as long or bool. Copying data between the two classes therefore
        /// needs conversion.
        /// </summary>
        public string fileId;
        public string videoThumbId;
        public string fileUrl;
        public string thumbUrl;
        public string fileName;
        public string createTime;
        public string albumId;
        public string hash;
        public string size;
        public string source;
        public string fileType;
        public string expand;
        public string oversion;
        public string otype;
        public string sdsctime;
        public string uniqueId;
        public string recycleAlbumId;
        public string recycletime;
        public string deviceId;
        public string favorite;
        public string thumbFileId;
        public string lcdFileId;
        public string srcAlbumId;
    }

    /// <summary>
    /// 相册信息
    /// </summary>
    public class AlbumInfo
    {
        public string albumId;
        public string albumName;
        public long createTime;
        public int photoNum;
        public string source;
        public long flversion;
        public int iversion;
        public long size;
        public string lpath;
        public string albumType;
        /// <summary>
        /// expand is a string-to-string map, the same shape as CloudFileInfo.expand and
        /// FileInfo.expand.
        /// </summary>
        public Dictionary<string,string> expand;
    }

    public class QueryAlbumResponse : BaseCloudPhotoResponse
    {
        public List<AlbumInfo> albumList;
        /// <summary>
        /// cursor arrives together with albumList. QueryAlbumInfo sends a cursor field with the
        /// same name and type.
        /// </summary>
        public string cursor;
    }

    public class DeleteAlbumBody
    {
        /// <summary>
        /// cmd, resource and recycle are preset, so only albumId needs setting before sending.
        /// </summary>
        public string cmd = "cloudphoto.album.delete";

        public string albumId;

        public string resource = "album";

        /// <summary>
        /// sdc新增恢复参数恢复传1
        /// </summary>
        public string recycle = "1";
    }

    /// <summary>
    /// Adds nothing; the outcome is read from the inherited code, info and errorNo.
    /// </summary>
    public class DeleteAlbumResponse : BaseCloudPhotoResponse
    {

    }


    /// <summary>
    /// 拖拽通知
    /// </summary>
    public class DragMoveFileNotifyInfo
    {

        public int passedCount;//已完成拷贝的文件个数

        public int totalCount;//总共文件个数
    }

    public class CloudPhotoQueryImgInfo
    {
        public List<AlbumFile> fileList;
        public string type;
        /// <summary>
        /// cmd is preset; fileList and type start null and must be filled in.
        /// </summary>
        public string cmd = "cloudphoto.web.geturl";
    }

    public class AlbumFile
    {
        public string albumId;
        public string uniqueId;
        public long fileSize;
        public GalleryState galleryState;
        public string fileName;
        public string localPath;
        public string fileId;
        public string lcdFileId;
        public string videoThumbId;
    }

    /// <summary>
    /// Holds only albumId, uniqueId and fileSize, the fields of the same names in AlbumFile.
    /// </summary>
    public class DeleteFile
    {
        public string albumId;
        public string uniqueId;
        public long fileSize;
    }

    public class AlbumFilesInfo
    {
        public int code;
        public string info;
        /// <summary>
        /// FileInfo here is the class declared in this namespace, not System.IO.FileInfo. This
        /// class has its own code and info and does not derive from BaseCloudPhotoResponse.
        /// </summary>
        public List<FileInfo> fileList;
        public string cursor;
    }

    public class CreateFileBody
    {
        /// <summary>
        /// cmd is preset; fileInfo, signature and galleryVer start null.
        /// </summary>
        public string cmd = "cloudphoto.file.create";

        public CloudFileInfo fileInfo;

        public string signature;

        public string galleryVer;
    }

    /// <summary>
    /// 云端文件信息 发送给服务器
    /// </summary>
    public class CloudFileInfo
    {
        /// <summary>
        /// 文件ID
        /// （FileId，VideoThumbId，fileName）三者不能同时为空
        /// 若三个属性同时存在则以FileId为准</summary>
        public string fileId;

        /// <summary>
        /// 视频缩略图ID
        /// （FileId，VideoThumbId，fileName）三者不能同时为空
        /// 若三个属性同时存在则以FileId为准</summary>
        public string videoThumbId;

        /// <summary>
        /// 文件名称
        /// （FileId，VideoThumbId，fileName）三者不能同时为空
        /// 若三个属性同时存在则以FileId为准</summary>
        public string fileName;

        /// <summary>
        /// 文件拍摄时间 timestamp
        /// 可不填缺省为系统时间</summary>
        public long createTime;

        /// <summary>
        /// 相册ID
        /// 将文件直接保存到指定相册中 
        /// 可不填缺省为系统默认相册</summary>
        public string albumId;

        /// <summary>
        /// 秒传hash值
        /// 非命中秒传时必填</summary>
        public string hash;

        /// <summary>
        /// 文件大小
        /// （GE、LE可以自己计算也可以从xml文件里面获取）</summary>
        public long size;

        /// <summary>
        /// 缩略图ID  上传的时候带此值，下载的时候返回
        /// </summary>
        public string thumbFileId;

        /// <summary>
        /// 中等缩略图
        /// </summary>
        public string lcdFileId;

        /// <summary>
        /// 文件媒体类型 文件MIME类型
        /// 上传文件时必填，sdk不支持的类型报错
        /// </summary>
        public string fileType;

        /// <summary>
        /// 扩展字段
        /// 其中不含特殊字符（中文、空格等）
        /// </summary>
        public Dictionary<string, string> expand;

        /// <summary>
        /// Preset to "p7", so every CloudFileInfo carries this source unless a caller changes it.
        /// </summary>
        public string source = "p7";

    }

    /// <summary>
    /// 创建相册请求
    /// </summary>
    public class CreateAlbumBody
    {
        /// <summary>
        /// cmd is preset and albumType starts as "3"; albumName, albumId, lpath and galleryVer
        /// start null.
        /// </summary>
        public string cmd = "cloudphoto.album.create";

        public string albumName;

        public string albumId;

        /// <summary>
        /// 相册本地路径
        /// </summary>
        public string lpath;

        public string galleryVer;

        /// <summary>
        /// 相册类型 0:默认相册; 1:智能相册;
        /// </summary>
        public string albumType = "3";
    }

    /// <summary>
    /// 创建相册响应
    /// </summary>
    public class CreateAlbumResponse : BaseCloudPhotoResponse
    {
        public string albumId;
    }

    /// <summary>
    /// 上传云图请求响应
    /// </summary>
    public class CreateFileResponse : BaseCloudPhotoResponse
    {
        public string fileName;
        public string sdsctime;
        public string uniqueId;
    }

    /// <summary>
    /// 获取URL返回
    /// </summary>
    public class DownLoadUrlInfo : BaseCloudPhotoResponse
    {
        /// <summary>
        /// url map
        /// </summary>
        public Dictionary<string, string> urlList;
    }

    /// <summary>
    /// 获取相册信息
    /// </summary>
    public class FileInfo
    {
        public string fileId;

        public string videoThumbId;

        public string fileUrl;

        public string thumbUrl;

        public string fileName;

        /// <summary>
        /// createTime is a long here, while AlbumCoverFileInfo and PCCallPortalGallery keep it as a
        /// string.
        /// </summary>
        public long createTime;

        public string albumId;

        public string hash;

        public long size;

        public string source;

        public string fileType;

        public Dictionary<string, string> expand;

        public long oversion;

        public string otype;

        public string sdsctime;

        public string uniqueId;

        public string recycleAlbumId;

        public long recycletime;

        public bool favorite;
        /// <summary>
        /// 缩略图ID  上传的时候带此值，下载的时候返回
        /// </summary>
        public string thumbFileId;

        /// <summary>
        /// 中等缩略图
        /// </summary>
        public string lcdFileId;

        /// <summary>
        /// 来自人脸相册时使用的原始相册ID。可以看作是一个原始相册ID的冗余。
        /// 用于渲染人脸相册下的图片时做之前根据相册ID查询原始相册名称及相册名称。
        /// </summary>
        public string srcAlbumId;

        /// <summary>
        /// 原始相册ID对应的原始相册名称。参见srcAlbumId注释。
        /// </summary>
        public string srcAlbumName;

        /// <summary>
        /// 原始相册ID对应的原始相册的相册创建时间。参见srcAlbumId注释。
        /// </summary>
        public string srcAlbumCreateTime;

        public string deviceId;
        public string sdsmtime;
    }

    /// <summary>
    /// 获取文件信息响应
    /// </summary>
    public class FileInfoReponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 摘要
        /// </summary>
        public string checksum;
        /// <summary>
        /// 文件ID
        /// </summary>
        public string fileid;
        /// <summary>
        /// MD5
        /// </summary>
        public string md5;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string size;

    }


    /// <summary>
    /// 分片上传信息
    /// </summary>
    public class InstallmentInfo : BaseCloudPhotoResponse
    {
        /// <summary>
        /// Declared as properties with snake_case names, unlike the fields of the other reply
        /// classes.
        /// </summary>
        public int upload_status { get; set; }
        /// <summary>
        /// A list of long lists, null on a new instance until it is set.
        /// </summary>
        public List<List<long>> completed_range { get; set; }

    }


    public class LocalFileInfo
    {
        /// <summary>
        /// 本地路径
        /// </summary>
        public string path;
        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool isInit;
        /// <summary>
        /// 媒体流
        /// </summary>
        public byte[] upData;
        /// <summary>
        /// 文件位置
        /// </summary>
        public long position;
        /// <summary>
        /// 服务器地址
        /// </summary>
        public string host;
        /// <summary>
        /// 文件ID
        /// </summary>
        public string objectId;
        /// <summary>
        /// HASH
        /// </summary>
        public string MD5;
        /// <summary>
        /// SHARE256
        /// </summary>
        public string Share256;
        /// <summary>
        /// 远程地址
        /// </summary>
        public string FileRemote;
    }

    public class QueryAlbumFilesBody
    {
        /// <summary>
        /// cmd is preset. quality, thumbHeight, thumbWidth and queryNum default to 0, and needUrl
        /// to false, unless set.
        /// </summary>
        public string cmd = "cloudphoto.file.query";

        /// <summary>
        /// 拥有者UID
        /// </summary>
        public string ownerId;

        /// <summary>
        /// 相册ID
        /// </summary>
        public string albumId;

        /// <summary>
        /// 文件唯一ID
        /// </summary>
        public string uniqueId;

        public int quality;
        public int thumbHeight;
        public int thumbWidth;
        public bool needUrl;
        public int queryNum;
        public string cursor;
    }

    public class QueryAlbumInfo
    {
        /// <summary>
        /// cmd is preset, and each instance gets its own albumType array of "0", "3" and "4", so
        /// changing one request's array leaves the others untouched.
        /// </summary>
        public string cmd = "cloudphoto.album.query";

        public string albumId;

        /// <summary>
        /// maxNum defaults to 0 unless set.
        /// </summary>
        public int maxNum;

        public string cursor;

        /// <summary>
        /// 0:默认相册；3:人体相册；4:回收站;1:快照, 2:WLAN
        /// </summary>
        public string[] albumType = new string[] { "0", "3", "4" };
    }

    public class QueryCoverFileBody
    {
        /// <summary>
        /// cmd is preset. Each instance starts with an empty albumIds list, ready for Add, and a 24
        /// by 24 thumbnail size.
        /// </summary>
        public string cmd = "cloudphoto.web.querycoverfile";

        public List<Dictionary<string, string>> albumIds = new List<Dictionary<string, string>>();

        public int thumbHeight = 24;

        public int thumbWidth = 24;
    }

    public class QueryFileResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// Has the same urlList shape as DownLoadUrlInfo.
        /// </summary>
        public Dictionary<string, string> urlList;
    }

    public class UpdateAlbumBody
    {
        /// <summary>
        /// cmd is preset, and albumType starts as "0", unlike the "3" in CreateAlbumBody.
        /// </summary>
        public string cmd = "cloudphoto.album.update";

        public string albumName;

        public string albumId;

        /// <summary>
        /// 相册本地路径
        /// </summary>
        public string lpath;

        public string galleryVer;

        /// <summary>
        /// 相册类型 0:默认相册; 1:智能相册;
        /// </summary>
        public string albumType = "0";
    }

    public class UpdateAlbumResponse : BaseCloudPhotoResponse
    {

    }



    public class UpLoadFiles
    {
        /// <summary>
        /// cmd is preset; mapUrlHeaders and mapUrlParams start null.
        /// </summary>
        public string host;
        public Dictionary<string, string> mapUrlHeaders;
        public Dictionary<string, string> mapUrlParams;
        public string method;
        //设备IP地址
        public string clientIp;
        //文件的url信息，e.g:cloudphoto/jpg/2013/08/16/20130816T131846_00000_1346x768.jpg
        public string objectId;
        //请求命令
        public string cmd = "bapi.cloudphoto.getUploadUrl";
    }

    public class UpLoadUrl
    {
        /// <summary>
        /// Does not derive from BaseCloudPhotoResponse; it carries its own int code and info next
        /// to url, method and headers.
        /// </summary>
        public int code;
        public string info;
        public string url;
        public string method;
        public Dictionary<string, string> headers;
    }


    /// <summary>
    /// 客户端属性返回类
    /// </summary>
    public class PropertiesReturn : BaseResultInfo
    {
        /// <summary>
        /// result comes from BaseResultInfo; properties holds the client settings.
        /// </summary>
        public PcclientProperties properties;
    }

    public class CloudPCServer
    {
        public string key
        {
            get;
            set;
        }//约定为CloudDisk-Notifier-CloudStorage_<aaa.bb>.cfg  aaa为客户端名称，bb为属性名称

        public int version //整数，固定8位，用于更新以及区分不同客户端的属性，服务器端自动赋值
        {
            get;
            set;
        }

        /// <summary>
        /// config nests Config, which in turn nests ConfigFile.
        /// </summary>
        public Config config
        {
            get;
            set;
        }
    }

    public class Config
    {
        public string etag
        {
            get;
            set;
        }//字符串，为file.host的MD5码值，服务器自动赋值，更新以及校验数据

        public int type
        {
            get;
            set;
        }//取值范围0-10自然数，用于区分二进制类型（比如文字、视频、图片、音乐、JSON等）

        public ConfigFile file
        {
            get;
            set;
        }
    }

    public class ConfigFile
    {
        public string hash
        {
            get;
            set;
        }//值由客户端计算产生，用于校验下载的文件值

        public string url
        {
            get;
            set;
        }//服务器接收到客户端上传后的二进制文件，会自动生成可访问的下载URL

    }

    /// <summary>
    /// 端侧客户端属性
    /// </summary>
    public class PcclientProperties
    {
        /// <summary>
        /// 是否展示屏蔽的错误码日志
        /// </summary>
        public bool IsShowErrorLog = false;

        /// <summary>
        /// 云端小白条提示间隔
        /// </summary>
        public int SpaceNotifySpaceTimes = 0;

        /// <summary>
        /// 运维弹窗配置json
        /// </summary>
        public NoticeOMModel NoticeOMConfig;

        /// <summary>
        /// 配置文件含义：key为弹窗key，value为语言
        /// </summary>
        public Dictionary<string, string> NoticeLanguage;

        /// <summary>
        /// 批量推送日志的等待时间
        /// </summary>
        public int PushLogWaitTime = 10;

        /// <summary>
        /// 批量推送日志的条数
        /// </summary>
        public int PushLogSize = 100;

        /// <summary>
        /// 公钥信息
        /// </summary>
        public string CpRsaSignKey = "30820122300D06092A864886F70D01010105000382010F003082010A028201010098039BEEA6EBE76A7598FBFD9F8C52B5FB81F8BAC7CC6FE864B343E3D3831E32C400D1AB32220D79DA4DDE40C14FD5D3A49E4DEACB9CB0D941C8B63BF0A00A0A5B69F022051CF4CD986CFD2B0B9232B0AC5443C99F577D7071BC7CACD310E95262DAF4A5A455C6541478801F64B2E884975481E0A45F192BD43AC3939318E0FCFF03224511E051E1A477163A85F408F1BC1F20104A6E6F1A01CC6E912CE77792E1EA22174AD299BCC1FE5548D5996A8D31B71ECC90901D5CBE063C36736F45DEA3F3F241E309C141F4BB08CFFE8E997E054EA8B0C78B5485A6AD0B583BB2EFC30AF4430E4B65CEE1936673E2BBE4D2BA84AC94790CF8C4A851461A56F9FE19490203010001";
        /// <summary>
        /// SpaceQueryInfo is stored as the string "300", not a number, so readers must parse it.
        /// </summary>
        public string SpaceQueryInfo = "300";
        public int UploadMaxCount = 100000;
        public int UploadFileMaxSize = 50;
        public int DownloadThreadCount = 5;
        public int UploadThreadCount = 5;
        public int RefAlbumsStatus = 5;
        /// <summary>
        /// RefreshATTime is a double, unlike the int defaults around it.
        /// </summary>
        public double RefreshATTime = 50;
        public int RetryCount = 3;
        public int SyncRetryTime = 60;
        public int SyncUploadThreadCount = 5;
        public int SyncDownloadThreadCount = 5;
        /// <summary>
        /// 需要下载的缩略图的总个数
        /// </summary>
        public int ThumbnailDownloadTaskCount = 8;
        public int SystemDiskRunSpace = 50;
        /// <summary>
        /// Set by calling ServerConfigHelper.GetServerAddress for checkNetWork each time a
        /// PcclientProperties is created, before any constructor body runs.
        /// </summary>
        public string CheckNetUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.checkNetWork, false);

        #region 新IA页面链接配置
        //基础链接
        public string BasePath = "/home#/";
        //云空间首页
        public string Home = "pcHome";
        //联系人
        public string contact = "contact";
        //快捷笔记
        public string notepad = "notepad";
        //相册(在手机云相册模式下，云空间首页的相册标题进入的相册页面，仅显示手机云相册)
        public string AlbumView = "album";
        //心相册(在手机云相册模式下，云空间首页的心相册标题进入的相册页，仅显示心相册)
        public string collectionView = "collection";
        //录音(在手机云相册模式下，云空间首页的录音标题进入的页面)
        public string recordView = "record";
        //手机(在手机电脑云相册模式下，云空间首页的手机进入的页面，默认进入手机云相册)
        public string mobile = "mobile";
        //扩容
        public string upgradeSpace = "upgradeSpaceHome";
        //购买空间页（PageType.PurchaseSpace）
        public string PurchaseSpace = "upgradeSpaceHome";
        //主窗口门户页（PageType.PCPORTAL）
        public string PCPORTAL = "pcHome";
        //空间管理进入的笔记、心相册、录音页（PageType.NOTEBOOK / COLLECTION / RADIO）
        public string NOTEBOOK = "notepad";
        /// <summary>
        /// These upper-case fields repeat values of the lower-case ones; COLLECTION and
        /// collectionView are both "collection". GetPortalPath finds a field whose name equals the
        /// PageType name, so these field names must stay spelled like the PageType members.
        /// </summary>
        public string COLLECTION = "collection";
        public string RADIO = "record";

        #endregion
        #region 家庭共享
        public int Intervals = 7;
        /// <summary>
        /// 当家庭空间为这个值时 就要展示弹窗了
        /// </summary>
        public int MinNum = 50;

        /// <summary>
        /// 是用户的空间 属性 ⚠️ 必须值⚠️
        /// </summary>
        public SpaceProperties UserSpaceProperties = new SpaceProperties() { ControlThemes = new List<SpaceControlTheme>() };

        /// <summary>
        /// 定时任务启动循环时间
        /// </summary>
        public int TimedTaskInterval = 60;

        /// <summary>
        /// 全量筛查时间
        /// </summary>
        public int FullSyncInterval = 14;
        /// <summary>
        /// 本地全量筛查时间
        /// </summary>
        public int LocalFTInterval = 24;
        /// <summary>
        /// 单位（分钟）增量检测 实际时长以监听为准
        /// </summary>
        public int IncrementDetectInterval = 30;
        /// <summary>
        /// 限制目录友好的最大深度
        /// </summary>
        public int MaxPathDepth = 20;

        /// <summary>
        /// 被全空间满的 属性 ⚠️ 必须值⚠️
        /// </summary>
        public string SpaceIsFullSize = "10485760";
        /// <summary>
        /// Like SpaceIsFullSize, this threshold is a string and must be parsed before use. The long
        /// thresholds below need no parsing: SpaceCheckPoint is 314572800 bytes (300 × 1024 × 1024)
        /// and UploadMinSpace is 10485760 bytes (10 × 1024 × 1024).
        /// </summary>
        public string SpaceWillBeFullSize = "524288000";

        /// <summary>
        /// 是用户的空间 为空间管家点击升级的时候提间隔的 属性 ⚠️ 必须值⚠️
        /// </summary>

        public string SpaceNotifySpaceInterval = "0";
        /// <summary>
        /// 优先下载只的 文件大小 属性 ⚠️ 必须值⚠️
        /// </summary>
        public int PriorityDownloadSizeLimit = 10;
        /// <summary>
        /// 优先下载只的 被允许的当前最大任务数 属性 ⚠️ 必须值⚠️
        /// </summary>
        public int PriorityDownloadTaskLimit = 2;

        /// <summary>
        /// 可重试的最大的空间阈值<Byte>
        /// </summary>
        public long SpaceCheckPoint = 314572800;

        /// <summary>
        /// 最小的上传空间阈值<Byte>
        /// </summary>
        public long UploadMinSpace = 10485760;

        /// <summary>
        /// 在线重新刷新空间时间(秒)
        /// </summary>
        public int SpaceRefaceTime = 30;

        /// <summary>
        /// 错误重试时间 单位：分钟
        /// </summary>
        public List<int> UpdataLazyTimes = new List<int>();

        /// <summary>
        /// 错误限定的次数
        /// </summary>
        public int LimitingErrorCount = 3;

        /// <summary>
        /// 单位：天
        /// </summary>
        public double LimitTime = 1;

        #endregion



        /// <summary>
        /// Builds a portal link by appending to BasePath the value of the public field whose name
        /// matches pageType's name. For a PageType named PCPORTAL this gives "/home#/pcHome".
        /// </summary>
        public string GetPortalPath(PageType pageType)
        {
            string url = BasePath;
            // GetFields returns the public fields, and any of them can match, not only those in
            // the link region. A match on a field holding 3 would give "/home#/3".
            foreach (var item in this.GetType().GetFields())
            {
                if (item != null && item.Name.Equals(pageType.ToString()))
                {
                    // The field's value is appended through its string form; a null value adds
                    // nothing.
                    url = url + item.GetValue(this);
                    // The first match wins. If no field matches, the method returns BasePath
                    // alone.
                    break;
                }
            }
            return url;
        }
    }

    public class BaseResult
    {
        /// <summary>
        /// The defaults describe success, so a BaseResult that no reply overwrites reads as code
        /// "0".
        /// </summary>
        public string code = "0";
        public string desc = "Operation succeeds";
    }

    public class AuthorizationInfo
    {
        public string Token
        {
            get;
            set;
        }

        public string HASH
        {
            get;
            set;
        }
    }

    public class TaskInfoRequest
    {
        public string taskID;
        public int type;
    }

    public class TaskInfoResponse : BaseResultInfo
    {
        /// <summary>
        /// Carries result from BaseResultInfo together with taskInfo and an int taskStatus.
        /// </summary>
        public CloudTaskInfo taskInfo;
        public int taskStatus;
    }

    public class CloudTaskInfo
    {
        public string pCTaskID;
        public int pCTaskType;
        public int pCTaskStatus;
        public int pCTaskModel;
        /// <summary>
        /// photoDownload and photoUpload are separate fields, and both start null.
        /// </summary>
        public PhotoDownload photoDownload;
        public PhotoUpload photoUpload;
    }

    public class PhotoDownload
    {
        public int selectType;
        public string pcAlbumID;
        public List<PhotoInfo> photoInfos;
    }

    public class PhotoUpload
    {
        public string albumID;
        public string location;
        public List<string> fileNames;
    }

    public class PhotoInfo
    {
        public string pcAlbumID;
        public string pCUniqueID;
        /// <summary>
        /// pcFileSize is a long, while PCCallPortalGallery.size is an int.
        /// </summary>
        public long pcFileSize;
    }

    public class PCCallPortalGallery
    {
        public string albumId;
        public string uniqueId;
        public int size;
        public string fileType;
        public bool isHash;
        public string sdsctime;
        public string createTime;
        public string thumbUrl;
    }

    /// <summary>
    /// Each setter passes its backing field by ref to SetProperty from BindableBase instead of
    /// assigning it, so every change goes through the base class. A new property should follow the
    /// same pattern.
    /// </summary>
    public class UserSpaceResponse : SyreBex.Common.Mvvm.BindableBase
    {
        private long _allStorage;
        public long allStorage
        {
            get { return _allStorage; }
            set { SetProperty(ref _allStorage, value); }
        }
        private long _app;
        public long app
        {
            get { return _app; }
            set { SetProperty(ref _app, value); }
        }
        private long _gallery;
        public long gallery
        {
            get { return _gallery; }
            set { SetProperty(ref _gallery, value); }
        }
        private long _backup;
        public long backup
        {
            get { return _backup; }
            set { SetProperty(ref _backup, value); }
        }
        private long _collection;
        public long collection
        {
            get { return _collection; }
            set { SetProperty(ref _collection, value); }
        }
        private long _usedSpace;
        public long usedSpace
        {
            get { return _usedSpace; }
            set { SetProperty(ref _usedSpace, value); }
        }

        private long _family;

        public long family
        {
            get { return _family; }
            set { SetProperty(ref _family, value); }
        }
    }

    public class ResultAT
    {
        /// <summary>
        /// Result is a BaseResult, capitalized unlike the result field of BaseResultInfo; token is
        /// a plain string.
        /// </summary>
        public BaseResult Result;
        public string token;
    }
}

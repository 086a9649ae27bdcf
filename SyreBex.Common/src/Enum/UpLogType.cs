/*
 * Assigns each logged operation a numeric code, mostly explicit and grouped by range: 0 to 41 for
 * PC client and first gallery actions, 3115 and 4100 to 4137 gallery, 5001 to 5004 cloud disk,
 * 9103 to 9107 recorder, 10002 to 10210 SDK, install and device calls, 20120, 30101 to 30206
 * gallery sync and briefing, 40001, 50001, and 60000 to 60014 drive calls. Description and
 * BaseCmdType attributes sit on fields, so two names that share a number can carry different
 * attributes. From 60015 the numbers are implicit, one per member up to 60254, and the closing
 * aliases reuse earlier numbers.
 */
using System.ComponentModel;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 日志操作
    /// </summary>
    public enum UpLogType
    {
        /// <summary>
        /// 设置中开启
        /// </summary>
        [Description("设置中开启")]
        [BaseCmdType(BaseType = BaseCmd.Setting)]
        OpenSyncDisk = 0,

        /// <summary>
        /// 进程间通讯
        /// </summary>
        [Description("进程间通讯")]
        [BaseCmdType(BaseType = BaseCmd.Other)]
        IPC = 1,

        /// <summary>
        /// 取消订阅
        /// </summary>
        [Description("取消订阅")]
        [BaseCmdType(BaseType = BaseCmd.Other)]
        ChannelStop = 2,

        /// <summary>
        /// Carries neither Description nor BaseCmdType, unlike its neighbours; -2 and NoOperation's
        /// -1 are the only negative codes.
        /// </summary>
        Other = -2,

        /// <summary>
        /// 无操作
        /// </summary>
        [Description("无操作")]
        NoOperation = -1,

        /// <summary>
        ///任务完成 
        /// </summary>
        [Description("任务完成")]
        Success = 0,


        #region PC客户端操作
        /// <summary>
        /// PC客户端用户使用电脑的版本序列号
        /// </summary>
        [Description("PC客户端用户使用电脑的版本序列号")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateLogin = 1,

        /// <summary>
        ///  注销
        /// </summary>
        [Description("注销")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateLogout = 2,

        /// <summary>
        /// PC客户端操作暂停 
        /// </summary>
        [Description("PC客户端操作暂停")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperatePause = 3,

        /// <summary>
        /// PC客户端操作取消 
        /// </summary>
        [Description("PC客户端操作取消")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateCancel = 4,

        /// <summary>
        /// PC客户端操作继续 
        /// </summary>
        [Description("PC客户端操作继续")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateContinue = 5,

        /// <summary>
        /// PC客户端操作下载全部取消
        /// </summary>
        [Description("PC客户端操作下载全部取消")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateAllCancleDownload = 6,

        /// <summary>
        /// PC客户端操作上传全部取消
        /// </summary>
        [Description("PC客户端操作上传全部取消")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateAllCancleUpload = 7,

        /// <summary>
        /// PC客户端操作全部暂停 
        /// </summary>
        [Description("PC客户端操作全部暂停")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateAllPause = 8,

        /// <summary>
        ///  PC客户端操作全部继续
        /// </summary>
        [Description("PC客户端操作全部继续")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateAllContinue = 9,

        /// <summary>
        ///  PC客户端调整到下载目录操作
        /// </summary>
        [Description("PC客户端调整到下载目录操作")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateDirectory = 10,

        /// <summary>
        ///  上线变离线状态变化（刚登陆成功不要）
        /// </summary>
        [Description("上线变离线状态变化（刚登陆成功不要）")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateOnlineToOffline = 11,

        /// <summary>
        ///  离线变上线状态变化
        /// </summary>
        [Description("离线变上线状态变化")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateOfflineToOnline = 12,

        /// <summary>
        /// 客户端退出
        /// </summary>
        [Description("客户端退出")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateExit = 13,

        /// <summary>
        /// 客户端最小化
        /// </summary>
        [Description("客户端最小化")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateMinimize = 14,

        /// <summary>
        /// 客户端还原
        /// </summary>
        [Description("客户端还原")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateRestore = 15,

        /// <summary>
        /// 客户端客户端初始化
        /// </summary>
        [Description("客户端客户端初始化")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateInitialize = 16,

        /// <summary>
        /// 客户端休眠
        /// </summary>
        [Description("客户端休眠")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateClientSleep = 17,

        /// <summary>
        /// 客户端恢复
        /// </summary>
        [Description("客户端恢复")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateClientResume = 18,

        /// <summary>
        /// 客户端浏览器地址变更
        /// </summary>
        [Description("客户端浏览器地址变更")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCOperateClientChangeUrl = 19,

        /// <summary>
        /// 模块切换
        /// </summary>
        [Description("模块切换")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        ModuleChange = 20,

        /// <summary>
        /// 传输列表
        /// </summary>
        [Description("传输管理")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        TransferWindow = 21,

        /// <summary>
        /// 设置
        /// </summary>
        [Description("设置")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        Settings = 22,

        /// <summary>
        /// 开机自启
        /// </summary>
        [Description("开机自启")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        SetPowerBoot = 23,

        /// <summary>
        /// 自动检测更新
        /// </summary>
        [Description("自动检测更新")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        SetAutoCheckForUpdates = 24,

        /// <summary>
        /// 检测更新
        /// </summary>
        [Description("检测更新")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        CheckForUpdates = 25,

        /// <summary>
        /// 加入用户体验计划
        /// </summary>
        [Description("加入用户体验计划")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        SetJoinUserExperiencePlan = 26,

        /// <summary>
        /// 同时上传任务数修改
        /// </summary>
        [Description("同时上传任务数修改")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        ModifyUploadTasksCount = 27,

        /// <summary>
        /// 同时下载任务数修改
        /// </summary>
        [Description("同时下载任务数修改")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        ModifyDownloadTasksCount = 28,

        /// <summary>
        /// 修改缓存路径
        /// </summary>
        [Description("修改缓存路径")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        ModifyCachePath = 29,

        /// <summary>
        /// 我的华为账号
        /// </summary>
        [Description("我的华为账号")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        MyGalvoRioAccount = 30,

        /// <summary>
        /// 前往云空间网站
        /// </summary>
        [Description("前往云空间网站")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        AccessPortal = 31,

        /// <summary>
        /// 关于
        /// </summary>
        [Description("关于")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        About = 32,

        /// <summary>
        /// 在线帮助
        /// </summary>
        [Description("在线帮助")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        OnlineHelp = 33,

        /// <summary>
        /// 问题反馈
        /// </summary>
        [Description("问题反馈")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        FeedBack = 34,

        /// <summary>
        /// 用户用电脑签署协议
        /// </summary>
        [Description("协议签署")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        SignAgreement = 35,

        /// <summary>
        /// PC管家登录
        /// </summary>
        [Description("PC管家登录")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        PCManagerLogin = 36,
        #endregion

        #region 4100 图库

        /// <summary>
        /// 图库上传
        /// </summary>
        [Description("图库上传")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryUpload = 37,

        /// <summary>
        /// 图库日期分组
        /// </summary>
        [Description("图库时刻表")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryDatePicker = 38,

        /// <summary>
        /// 批量选择日期分组图片
        /// </summary>
        [Description("批量选择日期分组图片")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GallerySelectBatch = 39,

        /// <summary>
        /// 图库全屏幕
        /// </summary>
        [Description("图库详情全屏")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryDetailFullScreen = 40,

        /// <summary>
        /// 图库下载
        /// </summary>
        [Description("图库下载")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryDownload = 41,

        /// <summary>
        /// 联系人导出
        /// </summary>
        [Description("联系人导出")]
        Contacts = 3115,

        /// <summary>
        /// 云相册其他操作
        /// </summary>
        [Description("云相册其他操作")]
        GalleryOther = 4100,

        /// <summary>
        /// 查询相册和文件
        /// </summary>
        [Description("查询相册及文件")]
        GalleryQueryFile = 4101,

        /// <summary>
        /// 删除相册和文件
        /// </summary>
        [Description("删除相册及文件")]
        [BaseCmdType(BaseType = BaseCmd.GalleryDelete)]
        GalleryDelete = 4102,

        /// <summary>
        /// 清空相册和文件
        /// </summary>
        [Description("清空相册及文件")]
        GalleryClear = 4103,

        /// <summary>
        /// 查询回收站
        /// </summary>
        [Description("查询回收站")]
        GalleryRecycleQuery = 4105,

        /// <summary>
        /// 删除回收站
        /// </summary>
        [Description("删除回收站")]
        GalleryRecycleDelete = 4106,

        /// <summary>
        /// 清空回收站
        /// </summary>
        [Description("清空回收站")]
        GalleryRecycleDeleteAll = 4107,

        /// <summary>
        /// 回收站恢复
        /// </summary>
        [Description("回收站恢复")]
        GalleryRecycleRestore = 4108,

        /// <summary>
        /// 视频播放
        /// </summary>
        [Description("视频播放")]
        VideoPlay = 4113,

        /// <summary>
        /// 视频暂停
        /// </summary>
        [Description("视频暂停")]
        VideoPause = 4114,

        /// <summary>
        /// 视频恢复
        /// </summary>
        [Description("视频恢复")]
        VideoResume = 4115,

        /// <summary>
        /// 视频结束
        /// </summary>
        [Description("视频结束")]
        VideoEnd = 4116,

        /// <summary>
        /// 图库日期分组选择
        /// </summary>
        [Description("图库日期分组选择")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryDataPickerCheck = 4117,

        /// <summary>
        /// 图库日期分组选择
        /// </summary>
        [Description("图库日期分组选择")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryDataPickerUnCheck = 4118,

        /// <summary>
        /// 取消选中
        /// </summary>
        [Description("取消选中")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryUnCheck = 4119,

        /// <summary>
        /// 全部下载
        /// </summary>
        [Description("全部下载")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryDownLoadAll = 4120,

        /// <summary>
        /// 图片移动
        /// </summary>
        [Description("图片移动")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryMove = 4121,

        /// <summary>
        /// 日期分组选择
        /// </summary>
        [Description("日期分组选择")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryDataPick = 4122,

        /// <summary>
        /// 每行展示个数调整
        /// </summary>
        [Description("每行展示个数调整")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryChangePerRowNumber = 4123,

        /// <summary>
        /// 图片收藏
        /// </summary>
        [Description("图片收藏")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GallerySetFavorite = 4124,

        /// <summary>
        /// 图片全屏
        /// </summary>
        [Description("图片全屏")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryFullScreen = 4125,

        /// <summary>
        /// 图片还原
        /// </summary>
        [Description("图片还原")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryRestore = 4126,

        /// <summary>
        /// 图片属性
        /// </summary>
        [Description("图片属性")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryShowPrompt = 4127,

        /// <summary>
        /// 图片旋转
        /// </summary>
        [Description("图片旋转")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryRotate = 4128,

        /// <summary>
        /// 连拍详情
        /// </summary>
        [Description("连拍详情展示")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryContinuousDetails = 4129,

        /// <summary>
        /// 图片切换
        /// </summary>
        [Description("图片切换")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryCheckChange = 4130,

        /// <summary>
        /// 新建相册
        /// </summary>
        [Description("新建相册")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryCreateAlbum = 4131,

        /// <summary>
        /// 相册重命名
        /// </summary>
        [Description("相册重命名")]
        [BaseCmdType(BaseType = BaseCmd.GalleryOther)]
        GalleryReNameAlbum = 4132,

        /// <summary>
        /// 相册删除
        /// </summary>
        [Description("相册删除")]
        [BaseCmdType(BaseType = BaseCmd.GalleryDelete)]
        GalleryDeleteAlbum = 4133,

        /// <summary>
        /// 相册详情
        /// </summary>
        [Description("相册详情查看")]
        [BaseCmdType(BaseType = BaseCmd.GalleryDelete)]
        GalleryDetail = 4134,

        /// <summary>
        /// 相册详情返回
        /// </summary>
        [Description("相册详情返回")]
        [BaseCmdType(BaseType = BaseCmd.GalleryDelete)]
        GalleryDetailBack = 4135,
        /// <summary>
        /// 图片增量更新
        /// </summary>
        [Description("图片增量更新")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryIncrementUpdate = 4136,

        /// <summary>
        /// 图片全量更新
        /// </summary>
        [Description("图片全量更新")]
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        GalleryTotalUpdate = 4137,
        #endregion

        #region 5001 云盘

        /// <summary>
        /// 云盘上传
        /// </summary>
        [Description("云盘上传")]
        CloudDiskUpload = 5001,

        /// <summary>
        /// 云盘下载
        /// </summary>
        [Description("云盘下载")]
        CloudDiskDownload = 5002,

        /// <summary>
        /// pc客户端云盘查询
        /// </summary>
        [Description("云盘查询文件")]
        CloudDiskQueryFile = 5003,

        /// <summary>
        /// pc客户端云盘新建文件夹
        /// </summary>
        [Description("云盘新建文件夹")]
        CloudDiskNewFolder = 5004,

        #endregion

        #region 9104 录音

        /// <summary>
        /// 录音播放
        /// </summary>
        [Description("录音播放")]
        RecorderPlay = 9104,

        /// <summary>
        /// 录音结束
        /// </summary>
        [Description("录音结束")]
        RecorderEnd = 9107,

        /// <summary>
        /// 录音暂停
        /// </summary>
        [Description("录音暂停")]
        RecorderPause = 9105,

        /// <summary>
        /// 录音恢复
        /// </summary>
        [Description("录音恢复")]
        RecorderResume = 9106,

        /// <summary>
        /// 录音下载
        /// </summary>
        [Description("录音下载")]
        RecorderDownload = 9103,

        #endregion

        #region 10XXX sdk相关

        /// <summary>
        ///pc客户端登出 
        /// </summary>
        [Description("pc客户端登出")]
        PCLogout = 10002,

        /// <summary>
        /// pc客户端总/剩余空间大小
        /// </summary>
        [Description("客户端空间查询")]
        SpaceQuery = 10004,

        /// <summary>
        /// 刷新accessToken
        /// </summary>
        [Description("刷新AccessToken")]
        RefreshToken = 10005,

        /// <summary>
        /// 查询配置项
        /// </summary>
        [Description("查询配置项")]
        GetProperties = 10006,

        /// <summary>
        /// 鉴权码获取AT
        /// </summary>
        [Description("鉴权码获取AT")]
        GetATByAuthCode = 10007,
        #endregion

        #region 102XX 升级安装日志

        /// <summary>
        /// 安装
        /// </summary>
        [Description("安装")]
        InStall = 10201,

        /// <summary>
        /// 客户端版本升级
        /// </summary>
        [Description("客户端版本升级")]
        UpGrade = 10202,

        /// <summary>
        /// 设备注册
        /// </summary>
        [Description("设备注册")]
        UserDeviceRegister = 10204,

        /// <summary>
        /// 设备取消注册
        /// </summary>
        [Description("设备取消注册")]
        UserDeviceUnRegister = 10205,

        /// <summary>
        /// 获取设备列表
        /// </summary>
        [Description("获取设备列表")]
        GetDeviceList = 10206,

        /// <summary>
        /// 获取最后一次操作记录
        /// </summary>
        [Description("获取最后一次操作记录")]
        GetLastOperation = 10207,

        /// <summary>
		/// 用户注册信息
		/// </summary>
		[Description("用户注册信息查询")]
        GetUserRegister = 10208,

        /// <summary>
		/// 系统配置接口
		/// </summary>
		[Description("系统配置接口")]
        SysConfInterface = 10209,

        /// <summary>
		/// 上报设备模块开关
		/// </summary>
		[Description("上报设备模块开关")]
        PostDeviceSwitch = 10210,
        #endregion

        #region 201XX BI上报日志
        /// <summary>
        /// 上报日志
        /// </summary>
        [Description("BI日志上传")]
        PushLog = 20120,
        #endregion

        #region 301XX 图库同步
        /// <summary>
        /// 图库同步状态
        /// </summary>
        [Description("图库同步状态")]
        GallerySyncStatus = 30101,

        /// <summary>
        /// 图库同步服务器错误
        /// </summary>
        [Description("图库同步服务器错误")]
        GallerySyncServerError = 30102,

        /// <summary>
        /// 图库同步本地操作
        /// </summary>
        [Description("图库同步本地操作")]
        GallerySyncLocalOperation = 30103,
        #endregion

        #region 400XX push
        /// <summary>
        /// Push的相关操作
        /// </summary>
        [Description("Push的相关操作")]
        PushOperate = 40001,
        #endregion

        #region  简报

        /// <summary>
        /// 简报操作
        /// </summary>
        [Description("简报操作")]
        BriefingOperation = 30200,

        /// <summary>
        /// 获取云端简报
        /// </summary>
        [Description("获取云端简报")]
        GetCloudBriefing = 30201,

        /// <summary>
        /// 简报服务器错误
        /// </summary>
        [Description("简报服务器错误")]
        BriefingServerError = 30202,

        /// <summary>
        /// 简报本地操作错误
        /// </summary>
        [Description("简报本地操作错误")]
        BriefingLocalOperationError = 30203,

        /// <summary>
        /// 简报获取详细信息
        /// </summary>
        [Description("简报获取详细信息")]
        BriefingGetdetail = 30204,

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        [Description("获取服务器时间")]
        GetServerTime = 30205,

        /// <summary>
        /// 安全检查信息上报
        /// </summary>
        [Description("客户端安全检查")]
        [BaseCmdType(BaseType = BaseCmd.PCOperate)]
        ClientSecurityCheck = 30206,

        /// <summary>
        /// 预埋OM与状态码匹配
        /// </summary>
        [Description("预埋OM与状态码匹配")]
        EmbeddedMatchID = 50001,
        #endregion

        /// <summary>
        /// 新drive同步密钥初始化接口
        /// </summary>
        [Description("初始化Drive加解密的密钥")]
        GetSyncUserKey = 60000,

        /// <summary>
        /// 新drive声请上传文件分片信息
        /// </summary>
        [Description("获取上传文件分片信息")]
        PostUploadStart = 60001,

        /// <summary>
        /// 新drive声请obs地址
        /// </summary>
        [Description("获取上传分片文件地址")]
        GetObsAddress = 60002,

        /// <summary>
        /// Drive创建文件夹
        /// </summary>
        [Description("Drive云端创建文件夹")]
        CreateDictionary = 60003,
        /// <summary>
        /// Drive文件夹列表
        /// </summary>
        [Description("根据FileId获取文件夹内的所有文件信息")]
        GetDriveFilesList = 60004,

        /// <summary>
        /// Drive单个文件详情
        /// </summary>
        [Description("根据FileId获取单个文件的部分信息")]
        GetDriveFileInfo = 60005,

        /// <summary>
        /// Drive单个文件详情
        /// </summary>
        [Description("根据FileId获取单个文件的分片信息")]
        GetDriveDownloadFileInfo = 60006,

        /// <summary>
        /// Drive获取下载地址
        /// </summary>
        [Description("获取分片下载地址")]
        GetSliceAddressInfo = 60007,

        /// <summary>
        /// Drive获取密钥接口
        /// </summary>
        [Description("获取密钥对象")]
        GetKeyList = 60008,
        /// <summary>
        /// Drive上传
        /// </summary>
        [Description("Drive上传完成报送服务端信息")]
        CreateComplete = 60009,

        /// <summary>
        /// Drive移动端创建完成服务器接口
        /// </summary>
        [Description(" Drive分片上传完成报送服务端元数据信息")]
        ObjectCreateComplete = 60010,

        /// <summary>
        /// Drive下载任务完成
        /// </summary>
        [Description(" Drive下载任务完成")]
        DriveCloudDiskDownload= 60011,

        /// <summary>
        /// Drive上传任务完成
        /// </summary>
        [Description("Drive上传任务完成")]
        UploadCloudDrive= 60012,

        /// <summary>
        /// Drive数据割接校验版本号
        /// </summary>
        [Description("Drive数据割接校验版本号")]
        GetDataMigratingVersion =60013,

        #region 调用方使用的取值
        // OpenSyncDisk/Success (0)、IPC/PCOperateLogin (1)、ChannelStop/PCOperateLogout (2) 同值出自第一次提交本身，照原样保留
        UpLogTypeBi = 60014,
        /// <summary>
        /// Implicit numbering starts here at 60015, one above UpLogTypeBi, and rises by one per
        /// line; every explicit value above is at most 60014, so no collision occurs. This code is
        /// separate from UserDeviceRegister (10204).
        /// </summary>
        DeviceRegister,
        /// <summary>
        /// 60016, a different code from UserDeviceUnRegister (10205).
        /// </summary>
        DeviceUnRegister,
        GetUserDeviceInfo,
        GetUserPhone,
        /// <summary>
        /// 60019; SpaceQuery (10004) is a separate code.
        /// </summary>
        GetSpace,
        /// <summary>
        /// 60020, not PostUploadStart's 60001; DriveGetObsAddress (60021) and DriveCreateDir
        /// (60022) likewise differ from GetObsAddress (60002) and CreateDictionary (60003).
        /// </summary>
        DrivePostUploadStart,
        DriveGetObsAddress,
        DriveCreateDir,
        /// <summary>
        /// 60023, distinct from GetDriveDownloadFileInfo (60006).
        /// </summary>
        GetDriveFileDownload,
        /// <summary>
        /// 60024, distinct from GetSliceAddressInfo (60007).
        /// </summary>
        GetDriveSliceAddress,
        GetDrivePublicKey,
        /// <summary>
        /// 60026, distinct from GetKeyList (60008).
        /// </summary>
        GetDriveKeyList,
        /// <summary>
        /// 60027, distinct from CreateComplete (60009).
        /// </summary>
        FileCreateComplete,
        DriveGetAbout,
        CLOUD_CERTIFICATEEEROR,
        /// <summary>
        /// The INSERT, UPDATE and DELETE trio takes 60030 to 60032.
        /// </summary>
        SERVICE_CLOUD_TASK_OBSERVE_INSERT,
        SERVICE_CLOUD_TASK_OBSERVE_UPDATE,
        SERVICE_CLOUD_TASK_OBSERVE_DELETE,
        UploadException,
        /// <summary>
        /// 60034, separate from FeedBack (34).
        /// </summary>
        FeedBackRequest,
        /// <summary>
        /// 60035; the Unknown alias near the end shares this number.
        /// </summary>
        UnKnown,
        DriveStopChannel,
        /// <summary>
        /// The non-ASCII members 新安装 through 版本升级成功 take 60037 to 60041.
        /// </summary>
        新安装,
        默认,
        用户设置相册,
        安装成功,
        版本升级成功,
        /// <summary>
        /// 60042.
        /// </summary>
        QUERYCONTACTCOUNT,
        /// <summary>
        /// The Nsp trio takes 60043 to 60045.
        /// </summary>
        NspGetUploadAddress,
        NspCreateDirectory,
        NspGetAttr,
        ACTION_STOP_SUBSCRIBE,
        CLOUD_DBSAVAMANAGER_INIT,
        AgreeUserPrivacyNetworkError,
        CLOUD_SYNCUSERSKEY,
        /// <summary>
        /// 60050; this ACTION_ group runs to ACTION_GETATBYOUTHCODE at 60056.
        /// </summary>
        ACTION_UNKNOWN,
        /// <summary>
        /// 60051, separate from GetProperties (10006).
        /// </summary>
        ACTION_GETPROPERTIES,
        ACTION_BI_LOG,
        /// <summary>
        /// 60053, separate from RefreshToken (10005).
        /// </summary>
        ACTION_REFRESHTOKEN,
        ACTION_EXITPROGRAM,
        /// <summary>
        /// 60055, separate from Contacts (3115) and from EXPORT_CONTACT (60220).
        /// </summary>
        ACTION_CONTANTSEXPORT,
        /// <summary>
        /// 60056, separate from GetATByAuthCode (10007).
        /// </summary>
        ACTION_GETATBYOUTHCODE,
        GetDownLoadUrl,
        FileGetUploadAddr,
        GetAlbumFileList,
        /// <summary>
        /// 60060, separate from GalleryCreateAlbum (4131) and AlbumCreate (60196).
        /// </summary>
        CreateAlbum,
        /// <summary>
        /// 60061, separate from GalleryDeleteAlbum (4133) and from AlbumDelete and
        /// GalleryAlbumDelete (60198, 60199).
        /// </summary>
        DeleteAlbum,
        /// <summary>
        /// RecycleDelete, RecycleDeleteAll and RecycleRestore take 60062 to 60064 and differ from
        /// the Gallery-prefixed 4106 to 4108.
        /// </summary>
        RecycleDelete,
        RecycleDeleteAll,
        RecycleRestore,
        GetStreamFlow,
        /// <summary>
        /// 60066, separate from BriefingGetdetail (30204).
        /// </summary>
        GetBriefingDetail,
        DownLoadFileByGetStreamException,
        /// <summary>
        /// 60068.
        /// </summary>
        CLOUD_DRIVE_USER_SPACE_QUERY,
        Gallery_BG02_Msg01_2,
        Gallery_BG02_Msg06_4,
        /// <summary>
        /// 60071.
        /// </summary>
        RefaceStatus_Get_UserStatus,
        SwitchNoticeByUserStatus_ShowTop,
        SwitchNoticeByUserStatus_ShowFLG,
        SwitchNoticeByUserStatus_Lost_AT,
        TimingDisplayNotice_ShowFLG,
        /// <summary>
        /// 60076; NetworkConected follows at 60077.
        /// </summary>
        NetworkDisconected,
        NetworkConected,
        ControlException,
        OMCloudConfigeLog,
        WebExceptionLog,
        /// <summary>
        /// 60081.
        /// </summary>
        CloudCheckSpaceUpdate,
        SysConfInit_Get_UserStatus,
        /// <summary>
        /// 60083, separate from SysConfInterface (10209).
        /// </summary>
        SysConfInit,
        SysConfRefresh_Get_UserStatus,
        SysConfRefresh,
        /// <summary>
        /// 60086, separate from PCOperateLogin (1) and Login (60219).
        /// </summary>
        PCLoginLog,
        GetATByOAuthStartBegin,
        SyncTransfer,
        NoUpload,
        BugFix,
        /// <summary>
        /// 60091.
        /// </summary>
        BriefingResult,
        ASUpload,
        GetPortalData,
        Common,
        /// <summary>
        /// 60095; a TaskType named Download parses to this code, not to GalleryDownload (41) or
        /// CloudDiskDownload (5002).
        /// </summary>
        Download,
        /// <summary>
        /// 60096, separate from CloudDiskDownload (5002).
        /// </summary>
        CloudDiskDownloadResult,
        /// <summary>
        /// CREATE_DIR_SUCCESS and CREATE_DIR_FAILED take 60097 and 60098.
        /// </summary>
        CREATE_DIR_SUCCESS,
        CREATE_DIR_FAILED,
        MyDevices_Error_LogKey,
        Refresh,
        /// <summary>
        /// 60101, separate from PostDeviceSwitch (10210).
        /// </summary>
        PostDeviceSwitch_Error_LogKey,
        /// <summary>
        /// 60102.
        /// </summary>
        Normal,
        /// <summary>
        /// PAUSE, START and DELETE take 60103 to 60105; allstart and allpause follow at 60106 and
        /// 60107.
        /// </summary>
        PAUSE,
        START,
        DELETE,
        allstart,
        allpause,
        BI,
        /// <summary>
        /// 60109; the Database alias shares it, so under case-sensitive parsing either
        /// capitalization reaches this code.
        /// </summary>
        DataBase,
        INNER,
        下载文件打开路径异常,
        下载文件启动总异常,
        文件上传下载文件命名规则新增test的埋点,
        /// <summary>
        /// 60114.
        /// </summary>
        NSP,
        /// <summary>
        /// 60115.
        /// </summary>
        取消,
        TYPE_OPEN_MYHUAWEI,
        TYPE_OPEN_HUI_YUN,
        TYPE_CLICK_HELP,
        TYPE_CLICK_ABOUT,
        TYPE_CLICK_PROBLEM,
        /// <summary>
        /// 60121; the four LogType-suffixed members run to 60124.
        /// </summary>
        SyncDiskLogType,
        SettingLogType,
        UpdateLogType,
        MainLogType,
        /// <summary>
        /// 60125, separate from ModifyCachePath (29).
        /// </summary>
        ChangeCacheDir,
        DownloadDir,
        /// <summary>
        /// 60127, separate from ModifyDownloadTasksCount (28); UploadThreadCountChanged at 60128
        /// likewise differs from ModifyUploadTasksCount (27).
        /// </summary>
        DownloadThreadCountChanged,
        UploadThreadCountChanged,
        AutoStartLogType,
        /// <summary>
        /// 60130, separate from SetAutoCheckForUpdates (24).
        /// </summary>
        AutoUpdateLogType,
        /// <summary>
        /// 60131, separate from SetJoinUserExperiencePlan (26).
        /// </summary>
        JoinUserExperience,
        Operation,
        ClearUploadTask,
        StartTask,
        ErrorInfo,
        /// <summary>
        /// 60136.
        /// </summary>
        ClearDonwloadTask,
        SignService_SUCCESS,
        FeedBackWindowOperateLogFalg,
        SIGNIN_BEGIN,
        CONFIRM_UPGRADE_MSG,
        PRE_UPGRADE_MSG,
        /// <summary>
        /// 60142.
        /// </summary>
        Update,
        LogOfErrorMessage,
        CUSTOM_EVT_2,
        /// <summary>
        /// 60145, separate from GalleryRotate (4128).
        /// </summary>
        LogPicRotate,
        LogPicShowDetail,
        LogPicPageAlbumDetailToLeft,
        AlbumGallery_Critical_Error,
        /// <summary>
        /// 60149.
        /// </summary>
        ThumbnailMove,
        ThumbnailUploadAll,
        AlbumDragUpload,
        /// <summary>
        /// The non-ASCII members 启动详情 through 视频播放 take 60152 to 60159.
        /// </summary>
        启动详情,
        系统参考,
        左右切换图片,
        启动相册,
        旋转照片,
        打开详情全屏,
        详情全屏显示成功,
        /// <summary>
        /// 60159; the name equals the Description text of VideoPlay (4113), but it is a separate
        /// code.
        /// </summary>
        视频播放,
        /// <summary>
        /// 60160.
        /// </summary>
        Debug,
        Abnormal,
        Gallery_Web,
        /// <summary>
        /// 60163; the digits in the name do not tie it to GallerySyncLocalOperation, which is
        /// 30103.
        /// </summary>
        Other_client30103,
        Gallery_ThumbnailOperate,
        Gallery_ThumbnailLoadError,
        CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN,
        GALLERY_CLICK_FULL_IMAGE_INFO,
        /// <summary>
        /// 60168, separate from VideoPlay (4113).
        /// </summary>
        GALLERY_CLICK_VIDEO_PLAY,
        GALLERY_FULL_CLOSE,
        /// <summary>
        /// 60170, separate from GalleryMove (4121).
        /// </summary>
        MoveGalleryFiles,
        /// <summary>
        /// 60171, separate from GallerySetFavorite (4124).
        /// </summary>
        SetFavorite,
        ChangeSelectGalleryItem,
        SyncPhotoFileID,
        GalleryDisplayAlbum,
        /// <summary>
        /// 60175.
        /// </summary>
        DownloadPhoto,
        /// <summary>
        /// 60176, separate from GalleryDownLoadAll (4120).
        /// </summary>
        GallerySelectAllDownload,
        /// <summary>
        /// 60177, separate from GalleryDelete (4102).
        /// </summary>
        DeleteGalleryFiles,
        ERRORLOG,
        Gallery_DealDeleteOrRecover,
        UPLOAD_GALLERY_MOVE_LOCAL_TO_RECYCLE,
        GALLERY_CLOUD_UPLOAD_END,
        SOURCE_ERROR,
        BusinessOperate,
        /// <summary>
        /// 60184.
        /// </summary>
        Exception,
        MethodName,
        /// <summary>
        /// EmptyRecycle and ClearRecycle take 60186 and 60187, separate from
        /// GalleryRecycleDeleteAll (4107).
        /// </summary>
        EmptyRecycle,
        ClearRecycle,
        DeleteImage,
        NA,
        CHANGEALBUMOCCUPY,
        Gallery_Common_LoadSettings,
        DelToRecycle_Sync,
        GalleryAlbums,
        SyncFileCount,
        AlbumCount,
        /// <summary>
        /// 60196; AlbumRename at 60197 is separate from GalleryReNameAlbum (4132).
        /// </summary>
        AlbumCreate,
        AlbumRename,
        AlbumDelete,
        GalleryAlbumDelete,
        /// <summary>
        /// 60200.
        /// </summary>
        GalleryThumbnailDownload,
        CrashLog,
        OperateStep,
        /// <summary>
        /// 60203.
        /// </summary>
        Error,
        GALLERY_SLIDEADJUSTROWSIZE,
        /// <summary>
        /// 60205.
        /// </summary>
        Sync,
        Photo_SyncFailed,
        EnterUpdateUI,
        ChromeChangedUrlResult,
        PortalCallPCType,
        Lifecycle,
        OperateBi,
        /// <summary>
        /// 60212, separate from PCOperateClientSleep (17).
        /// </summary>
        Sleep,
        Awaken,
        BrowserOperate,
        OperateCloudAlbum,
        /// <summary>
        /// 60216, separate from PCOperateExit (13).
        /// </summary>
        ClientExit,
        HideWindow,
        ShowWindow,
        /// <summary>
        /// 60219.
        /// </summary>
        Login,
        /// <summary>
        /// 60220.
        /// </summary>
        EXPORT_CONTACT,
        Bottom_ScrollUp,
        CopySyncDiskDocument,
        /// <summary>
        /// 60223; a TaskType named None parses to this code, not to NoOperation (-1).
        /// </summary>
        None,
        RestoreAppWindowByNormal,
        Transfer,
        LogWindow,
        ManagerLog,
        UiOpt,
        UpLoginLog,
        OperationXinhu,
        SettingsLog,
        /// <summary>
        /// 60232.
        /// </summary>
        ClickLog,
        OpenUploadErrorDialog,
        UploadManagerReponse,
        View,
        SyncDisk,
        SystemLog,
        NormalLog,
        /// <summary>
        /// 60239.
        /// </summary>
        GalleryBatchRemoveSelect,
        GalleryCancelAllBtn,
        GalleryCancelAllBtnClick,
        GalleryRefreshGallery,
        /// <summary>
        /// 60243, the last number before the task-type names below.
        /// </summary>
        GallerySelectAll,
        // BaseCloudTaskListViewModel 以 task.TaskType.ToString() 解析 UpLogType: 每个 TaskType 名都要有同名成员
        Upload,
        /// <summary>
        /// Upload above is 60244, and these ten TaskType names take 60245 to 60254; TaskType names
        /// that already match explicit codes, such as GalleryUpload (37) or RecorderDownload
        /// (9103), need no new entry.
        /// </summary>
        DriveCloudDiskUpload,
        FamilyAlbumDownload,
        FamilyAlbumUpload,
        云盘文件外链,
        Album,
        CollectionUpload,
        FilesUpload,
        DriverUpload,
        AckUpload,
        GalleryOrDriverUpload,
        /// <summary>
        /// Aliases from here on add no numbers; converting 60109 back to text may give DataBase or
        /// Database.
        /// </summary>
        Database = DataBase,
        /// <summary>
        /// Unknown resolves to UnKnown's 60035.
        /// </summary>
        Unknown = UnKnown,
        /// <summary>
        /// OrignDownload, DownloadCloudDisk and 下载云盘文件 all map to 5002, so whichever alias name
        /// ToString returns for TaskType's CloudDiskDownload value parses to the same code.
        /// </summary>
        OrignDownload = CloudDiskDownload,
        DownloadCloudDisk = CloudDiskDownload,
        下载云盘文件 = CloudDiskDownload,
        /// <summary>
        /// 下载文件 maps to DriveCloudDiskDownload (60011), the same code
        /// TaskType.DriveCloudDiskDownload reaches by its own name.
        /// </summary>
        下载文件 = DriveCloudDiskDownload,
        /// <summary>
        /// Attributes belong to fields, not values: GalleryDownload (41) carries Description and
        /// BaseCmdType Gallery, while this alias repeats only the BaseCmdType, so reading
        /// Description from the 下载云相册文件 field finds none.
        /// </summary>
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        下载云相册文件 = GalleryDownload,
        /// <summary>
        /// FILE is the second alias of 41 with the same BaseCmdType Gallery and, likewise, no
        /// Description.
        /// </summary>
        [BaseCmdType(BaseType = BaseCmd.Gallery)]
        FILE = GalleryDownload,
        #endregion
    }
}

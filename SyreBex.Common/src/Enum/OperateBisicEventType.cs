/*
 * Lists the basic-operation events as 104 enum members. Each member carries an OperateEvent
 * attribute holding a string identical to the member's own name and a BaseType of either
 * BaseCmd.PCOperate or BaseCmd.Gallery. The numeric values are implicit and count from 0 in
 * declaration order, so inserting or reordering a member changes the value of every member after
 * it. The attribute string stays with its member wherever the member moves. The members fall into
 * three runs: PCOperate from 0 to 40, Gallery from 41 to 71, and PCOperate again from 72 to 103.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作事件--基础功能
    /// </summary>
    public enum OperateBisicEventType
    {
        /// <summary>
        /// First member, value 0. Renaming a member leaves its attribute string untouched, so both
        /// must be edited together to keep them equal, as every entry in this enum has them.
        /// </summary>
        [OperateEvent("LOOK_DOWNLOADORIGINALCHANGE", BaseType = BaseCmd.PCOperate)]
        LOOK_DOWNLOADORIGINALCHANGE,
        /// <summary>
        /// The CLOSE and START members come in pairs with CLOSE first: TYPE_OPEN_SYNC_WINDOW_CLOSE
        /// is 1 and TYPE_OPEN_SYNC_WINDOW_START is 2, then TYPE_OPEN_WINDOW_CLOSE is 3 and
        /// TYPE_OPEN_WINDOW_START is 4.
        /// </summary>
        [OperateEvent("TYPE_OPEN_SYNC_WINDOW_CLOSE", BaseType = BaseCmd.PCOperate)]
        TYPE_OPEN_SYNC_WINDOW_CLOSE,
        [OperateEvent("TYPE_OPEN_SYNC_WINDOW_START", BaseType = BaseCmd.PCOperate)]
        TYPE_OPEN_SYNC_WINDOW_START,
        [OperateEvent("TYPE_OPEN_WINDOW_CLOSE", BaseType = BaseCmd.PCOperate)]
        TYPE_OPEN_WINDOW_CLOSE,
        [OperateEvent("TYPE_OPEN_WINDOW_START", BaseType = BaseCmd.PCOperate)]
        TYPE_OPEN_WINDOW_START,
        [OperateEvent("BatchDownloadSoundsTreeList", BaseType = BaseCmd.PCOperate)]
        BatchDownloadSoundsTreeList,
        /// <summary>
        /// The three members ending in _10_1 sit at 6, 7 and 8. The suffix is part of both the name
        /// and the string.
        /// </summary>
        [OperateEvent("PCCLIENT_DOWNLOAD_ASS_CLOUDDISK_10_1", BaseType = BaseCmd.PCOperate)]
        PCCLIENT_DOWNLOAD_ASS_CLOUDDISK_10_1,
        [OperateEvent("CLOUD_DISK_CILCK_PC_10_1", BaseType = BaseCmd.PCOperate)]
        CLOUD_DISK_CILCK_PC_10_1,
        [OperateEvent("PCCLIENT_10_1", BaseType = BaseCmd.PCOperate)]
        PCCLIENT_10_1,
        [OperateEvent("UpLoadDiskFileCountEvent", BaseType = BaseCmd.PCOperate)]
        UpLoadDiskFileCountEvent,
        [OperateEvent("ExportContacts", BaseType = BaseCmd.PCOperate)]
        ExportContacts,
        [OperateEvent("OpenSyncDiskWindowInCloudView", BaseType = BaseCmd.PCOperate)]
        OpenSyncDiskWindowInCloudView,
        [OperateEvent("OpenSyncFolderInCloudView", BaseType = BaseCmd.PCOperate)]
        OpenSyncFolderInCloudView,
        /// <summary>
        /// Keep the spelling of UploadAndDownload_Opreation (13) and UpLoad_Opreation (14) as it
        /// stands. Their attribute strings carry the same letters, and changing only one side makes
        /// the name and the string differ.
        /// </summary>
        [OperateEvent("UploadAndDownload_Opreation", BaseType = BaseCmd.PCOperate)]
        UploadAndDownload_Opreation,
        [OperateEvent("UpLoad_Opreation", BaseType = BaseCmd.PCOperate)]
        UpLoad_Opreation,
        /// <summary>
        /// TotalPause is 15, followed by DownloadRestore at 16 and UploadRestore at 17.
        /// </summary>
        [OperateEvent("TotalPause", BaseType = BaseCmd.PCOperate)]
        TotalPause,
        [OperateEvent("DownloadRestore", BaseType = BaseCmd.PCOperate)]
        DownloadRestore,
        [OperateEvent("UploadRestore", BaseType = BaseCmd.PCOperate)]
        UploadRestore,
        [OperateEvent("RestartDatabase", BaseType = BaseCmd.PCOperate)]
        RestartDatabase,
        [OperateEvent("Transmission_File_Fold", BaseType = BaseCmd.PCOperate)]
        Transmission_File_Fold,
        [OperateEvent("Download_Manage_Success", BaseType = BaseCmd.PCOperate)]
        Download_Manage_Success,
        /// <summary>
        /// The member name and its attribute string are the same Chinese text, value 21, so the
        /// enum's string form and the attribute string match exactly.
        /// </summary>
        [OperateEvent("下载文件", BaseType = BaseCmd.PCOperate)]
        下载文件,
        [OperateEvent("ABOUT", BaseType = BaseCmd.PCOperate)]
        ABOUT,
        [OperateEvent("PROBLEM_FEEDBACK", BaseType = BaseCmd.PCOperate)]
        PROBLEM_FEEDBACK,
        [OperateEvent("OPEN_SETTING", BaseType = BaseCmd.PCOperate)]
        OPEN_SETTING,
        /// <summary>
        /// SYNCDESKTOP (25), SYNCDOCUMENTS (26) and SYNCDISK (28) are separate members with
        /// separate strings, and VERSIONUPDATE (27) sits between them.
        /// </summary>
        [OperateEvent("SYNCDESKTOP", BaseType = BaseCmd.PCOperate)]
        SYNCDESKTOP,
        [OperateEvent("SYNCDOCUMENTS", BaseType = BaseCmd.PCOperate)]
        SYNCDOCUMENTS,
        [OperateEvent("VERSIONUPDATE", BaseType = BaseCmd.PCOperate)]
        VERSIONUPDATE,
        [OperateEvent("SYNCDISK", BaseType = BaseCmd.PCOperate)]
        SYNCDISK,
        [OperateEvent("LANGUAGE", BaseType = BaseCmd.PCOperate)]
        LANGUAGE,
        [OperateEvent("Download_Manage", BaseType = BaseCmd.PCOperate)]
        Download_Manage,
        [OperateEvent("Transmit_CompletedDetail", BaseType = BaseCmd.PCOperate)]
        Transmit_CompletedDetail,
        [OperateEvent("Transmit_Completed_ClearRecord", BaseType = BaseCmd.PCOperate)]
        Transmit_Completed_ClearRecord,
        /// <summary>
        /// The transfer-module button events run TransferModuleButtonClick 33,
        /// ActiveTaskDeleteButtonClick 34 and TransferModuleDeleteButtonClick 35.
        /// </summary>
        [OperateEvent("TransferModuleButtonClick", BaseType = BaseCmd.PCOperate)]
        TransferModuleButtonClick,
        [OperateEvent("ActiveTaskDeleteButtonClick", BaseType = BaseCmd.PCOperate)]
        ActiveTaskDeleteButtonClick,
        [OperateEvent("TransferModuleDeleteButtonClick", BaseType = BaseCmd.PCOperate)]
        TransferModuleDeleteButtonClick,
        /// <summary>
        /// The update choices are USER_EXIT_UPDATE 36, USER_CANCEL_UPDATE 37, CloseDownload 38 and
        /// UpdateNow 39.
        /// </summary>
        [OperateEvent("USER_EXIT_UPDATE", BaseType = BaseCmd.PCOperate)]
        USER_EXIT_UPDATE,
        [OperateEvent("USER_CANCEL_UPDATE", BaseType = BaseCmd.PCOperate)]
        USER_CANCEL_UPDATE,
        [OperateEvent("CloseDownload", BaseType = BaseCmd.PCOperate)]
        CloseDownload,
        [OperateEvent("UpdateNow", BaseType = BaseCmd.PCOperate)]
        UpdateNow,
        /// <summary>
        /// CLICK_INSTALL_CLOUD, value 40, is the last PCOperate member before the Gallery run.
        /// </summary>
        [OperateEvent("CLICK_INSTALL_CLOUD", BaseType = BaseCmd.PCOperate)]
        CLICK_INSTALL_CLOUD,
        /// <summary>
        /// From here to PHOTO_SYNC the BaseType is BaseCmd.Gallery, and FullScreenZoomImageInfo
        /// opens that run at 41. A member added inside this run shifts every value from TRA_LOGOUT
        /// onward by one.
        /// </summary>
        [OperateEvent("FullScreenZoomImageInfo", BaseType = BaseCmd.Gallery)]
        FullScreenZoomImageInfo,
        [OperateEvent("Video_Duration", BaseType = BaseCmd.Gallery)]
        Video_Duration,
        [OperateEvent("OperateBisic_Cancel", BaseType = BaseCmd.Gallery)]
        OperateBisic_Cancel,
        [OperateEvent("UpLoad", BaseType = BaseCmd.Gallery)]
        UpLoad,
        /// <summary>
        /// Two more members whose name and string are the same Chinese text, valued 45 and 46.
        /// </summary>
        [OperateEvent("相册详情广播日志", BaseType = BaseCmd.Gallery)]
        相册详情广播日志,
        [OperateEvent("详情旋转", BaseType = BaseCmd.Gallery)]
        详情旋转,
        [OperateEvent("PICTURE_DETAIL", BaseType = BaseCmd.Gallery)]
        PICTURE_DETAIL,
        /// <summary>
        /// The group-selection events are GalleryCancelAllSelect 48, GalleryCancelGroupPressImage
        /// 49 and GalleryPressGroupImage 50.
        /// </summary>
        [OperateEvent("GalleryCancelAllSelect", BaseType = BaseCmd.Gallery)]
        GalleryCancelAllSelect,
        [OperateEvent("GalleryCancelGroupPressImage", BaseType = BaseCmd.Gallery)]
        GalleryCancelGroupPressImage,
        [OperateEvent("GalleryPressGroupImage", BaseType = BaseCmd.Gallery)]
        GalleryPressGroupImage,
        [OperateEvent("GalleryDownloadAction", BaseType = BaseCmd.Gallery)]
        GalleryDownloadAction,
        [OperateEvent("GalleryDeleteFileAction", BaseType = BaseCmd.Gallery)]
        GalleryDeleteFileAction,
        [OperateEvent("GalleryDeleteFileCompleteAction", BaseType = BaseCmd.Gallery)]
        GalleryDeleteFileCompleteAction,
        [OperateEvent("GalleryRestoreAction", BaseType = BaseCmd.Gallery)]
        GalleryRestoreAction,
        [OperateEvent("Gallery_SelectFile_MenuMove", BaseType = BaseCmd.Gallery)]
        Gallery_SelectFile_MenuMove,
        [OperateEvent("Gallery_SelectFile_Download", BaseType = BaseCmd.Gallery)]
        Gallery_SelectFile_Download,
        /// <summary>
        /// GalleryOperate is 57 and RecycleOperate is 58. Both are Gallery-based despite the
        /// recycle name.
        /// </summary>
        [OperateEvent("GalleryOperate", BaseType = BaseCmd.Gallery)]
        GalleryOperate,
        [OperateEvent("RecycleOperate", BaseType = BaseCmd.Gallery)]
        RecycleOperate,
        [OperateEvent("GalleryRowSliderChange", BaseType = BaseCmd.Gallery)]
        GalleryRowSliderChange,
        [OperateEvent("GalleryMaximize", BaseType = BaseCmd.Gallery)]
        GalleryMaximize,
        [OperateEvent("GalleryMinimize", BaseType = BaseCmd.Gallery)]
        GalleryMinimize,
        [OperateEvent("BasicRenameAlbum", BaseType = BaseCmd.Gallery)]
        BasicRenameAlbum,
        [OperateEvent("BasicCreateAlbum", BaseType = BaseCmd.Gallery)]
        BasicCreateAlbum,
        [OperateEvent("BasicDeleteAlbum", BaseType = BaseCmd.Gallery)]
        BasicDeleteAlbum,
        [OperateEvent("BasicPermanentlyDelete", BaseType = BaseCmd.Gallery)]
        BasicPermanentlyDelete,
        /// <summary>
        /// RecycleDelete is 66 and RecycleRestore is 67. They are distinct from the earlier
        /// GalleryRestoreAction.
        /// </summary>
        [OperateEvent("RecycleDelete", BaseType = BaseCmd.Gallery)]
        RecycleDelete,
        [OperateEvent("RecycleRestore", BaseType = BaseCmd.Gallery)]
        RecycleRestore,
        [OperateEvent("BasicMoveMagazine", BaseType = BaseCmd.Gallery)]
        BasicMoveMagazine,
        [OperateEvent("BasicSlide", BaseType = BaseCmd.Gallery)]
        BasicSlide,
        [OperateEvent("PhotoTransferDrag", BaseType = BaseCmd.Gallery)]
        PhotoTransferDrag,
        /// <summary>
        /// PHOTO_SYNC, value 71, closes the Gallery run.
        /// </summary>
        [OperateEvent("PHOTO_SYNC", BaseType = BaseCmd.Gallery)]
        PHOTO_SYNC,
        /// <summary>
        /// The base type returns to BaseCmd.PCOperate from TRA_LOGOUT at 72 to the end of the enum.
        /// </summary>
        [OperateEvent("TRA_LOGOUT", BaseType = BaseCmd.PCOperate)]
        TRA_LOGOUT,
        [OperateEvent("TRA_INDICATOR_UPLOAD_FOLD", BaseType = BaseCmd.PCOperate)]
        TRA_INDICATOR_UPLOAD_FOLD,
        [OperateEvent("GAL_GOTO_PORENTRY", BaseType = BaseCmd.PCOperate)]
        GAL_GOTO_PORENTRY,
        /// <summary>
        /// The exit prompts run EXIT_PROMPTED 75, EXIT_CONFIRM_EXIT 76, EXIT_PROMPTED_SYNC_SWITCH
        /// 77 and EXIT_CONFIRM_MIGRATION 78.
        /// </summary>
        [OperateEvent("EXIT_PROMPTED", BaseType = BaseCmd.PCOperate)]
        EXIT_PROMPTED,
        [OperateEvent("EXIT_CONFIRM_EXIT", BaseType = BaseCmd.PCOperate)]
        EXIT_CONFIRM_EXIT,
        [OperateEvent("EXIT_PROMPTED_SYNC_SWITCH", BaseType = BaseCmd.PCOperate)]
        EXIT_PROMPTED_SYNC_SWITCH,
        [OperateEvent("EXIT_CONFIRM_MIGRATION", BaseType = BaseCmd.PCOperate)]
        EXIT_CONFIRM_MIGRATION,
        [OperateEvent("MAXIMIZE_CLIENT", BaseType = BaseCmd.PCOperate)]
        MAXIMIZE_CLIENT,
        [OperateEvent("RESTORE_CLIENT", BaseType = BaseCmd.PCOperate)]
        RESTORE_CLIENT,
        /// <summary>
        /// LOGOUT (81) carries the same string and base type as OperateSpecialEventType.LOGOUT,
        /// whose value is 13. The two enums share the text but not the number. LOGOUT_PROMPTED (82)
        /// and LOGOUT_CONFIRM_LOGOUT (83) follow.
        /// </summary>
        [OperateEvent("LOGOUT", BaseType = BaseCmd.PCOperate)]
        LOGOUT,
        [OperateEvent("LOGOUT_PROMPTED", BaseType = BaseCmd.PCOperate)]
        LOGOUT_PROMPTED,
        [OperateEvent("LOGOUT_CONFIRM_LOGOUT", BaseType = BaseCmd.PCOperate)]
        LOGOUT_CONFIRM_LOGOUT,
        [OperateEvent("INTO_LOGIN_BTN", BaseType = BaseCmd.PCOperate)]
        INTO_LOGIN_BTN,
        [OperateEvent("COLLECTION_SCHEDULE", BaseType = BaseCmd.PCOperate)]
        COLLECTION_SCHEDULE,
        [OperateEvent("INTO_SETUP_BTN", BaseType = BaseCmd.PCOperate)]
        INTO_SETUP_BTN,
        [OperateEvent("VCF_LOAD", BaseType = BaseCmd.PCOperate)]
        VCF_LOAD,
        [OperateEvent("BisicSoftWareFunction", BaseType = BaseCmd.PCOperate)]
        BisicSoftWareFunction,
        /// <summary>
        /// PCManagerAutoLogin is 89 and PCManagerSwitchAccount is 90.
        /// </summary>
        [OperateEvent("PCManagerAutoLogin", BaseType = BaseCmd.PCOperate)]
        PCManagerAutoLogin,
        [OperateEvent("PCManagerSwitchAccount", BaseType = BaseCmd.PCOperate)]
        PCManagerSwitchAccount,
        [OperateEvent("TransferList", BaseType = BaseCmd.PCOperate)]
        TransferList,
        [OperateEvent("AboutFeedbackSucceeded", BaseType = BaseCmd.PCOperate)]
        AboutFeedbackSucceeded,
        [OperateEvent("BuySpaceWinClosed", BaseType = BaseCmd.PCOperate)]
        BuySpaceWinClosed,
        [OperateEvent("CloseSync_ConfirmClick", BaseType = BaseCmd.PCOperate)]
        CloseSync_ConfirmClick,
        /// <summary>
        /// SettingsResetDatabaseCancelClick is 95 and is a separate member from RestartDatabase at
        /// 18.
        /// </summary>
        [OperateEvent("SettingsResetDatabaseCancelClick", BaseType = BaseCmd.PCOperate)]
        SettingsResetDatabaseCancelClick,
        [OperateEvent("SetupChangeSyncFolder", BaseType = BaseCmd.PCOperate)]
        SetupChangeSyncFolder,
        [OperateEvent("UploadGalleryOrCloudDisk", BaseType = BaseCmd.PCOperate)]
        UploadGalleryOrCloudDisk,
        [OperateEvent("UploadCloudDrive", BaseType = BaseCmd.PCOperate)]
        UploadCloudDrive,
        [OperateEvent("DeleteCloudBackSingle", BaseType = BaseCmd.PCOperate)]
        DeleteCloudBackSingle,
        [OperateEvent("DeleteCloudSpaceType", BaseType = BaseCmd.PCOperate)]
        DeleteCloudSpaceType,
        /// <summary>
        /// OpenSyncFolder (101) and OpenSyncFolderInCloudView (12) are distinct members with
        /// distinct strings.
        /// </summary>
        [OperateEvent("OpenSyncFolder", BaseType = BaseCmd.PCOperate)]
        OpenSyncFolder,
        [OperateEvent("DocumentSwitch", BaseType = BaseCmd.PCOperate)]
        DocumentSwitch,
        /// <summary>
        /// DeskSwitch, value 103, is the last member. A member appended after it takes 104 and
        /// shifts nothing.
        /// </summary>
        [OperateEvent("DeskSwitch", BaseType = BaseCmd.PCOperate)]
        DeskSwitch
    }
}

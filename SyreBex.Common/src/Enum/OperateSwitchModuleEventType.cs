/*
 * Lists 13 module-switch events. All are tagged with BaseCmd.PCOperate and an attribute string
 * equal to the member name. Values run implicitly from UploadManager at 0 to SwitchCloudSpace at
 * 12.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作事件--切换模块
    /// </summary>
    public enum OperateSwitchModuleEventType
    {
        [OperateEvent("UploadManager", BaseType = BaseCmd.PCOperate)]
        UploadManager,
        /// <summary>
        /// CLICK_SWITCH_CLOUD_PICTURE_TYPE_MODULE is 1 and CLICK_SWITCH_FILE is 2. Inserting a
        /// member above them moves both values.
        /// </summary>
        [OperateEvent("CLICK_SWITCH_CLOUD_PICTURE_TYPE_MODULE", BaseType = BaseCmd.PCOperate)]
        CLICK_SWITCH_CLOUD_PICTURE_TYPE_MODULE,
        [OperateEvent("CLICK_SWITCH_FILE", BaseType = BaseCmd.PCOperate)]
        CLICK_SWITCH_FILE,
        [OperateEvent("SWITCHACCOUNT", BaseType = BaseCmd.PCOperate)]
        SWITCHACCOUNT,
        [OperateEvent("RightTuningAreaShowButtonClick", BaseType = BaseCmd.PCOperate)]
        RightTuningAreaShowButtonClick,
        [OperateEvent("IMMEDIATELYExperience", BaseType = BaseCmd.PCOperate)]
        IMMEDIATELYExperience,
        [OperateEvent("INSTALL_SUCCESS", BaseType = BaseCmd.PCOperate)]
        INSTALL_SUCCESS,
        /// <summary>
        /// The page entries run in order: MsgCenter 7, SettingPage 8, TransferPage 9, AboutPage 10
        /// and FeedbackPage 11.
        /// </summary>
        [OperateEvent("MsgCenter", BaseType = BaseCmd.PCOperate)]
        MsgCenter,
        [OperateEvent("SettingPage", BaseType = BaseCmd.PCOperate)]
        SettingPage,
        [OperateEvent("TransferPage", BaseType = BaseCmd.PCOperate)]
        TransferPage,
        [OperateEvent("AboutPage", BaseType = BaseCmd.PCOperate)]
        AboutPage,
        [OperateEvent("FeedbackPage", BaseType = BaseCmd.PCOperate)]
        FeedbackPage,
        [OperateEvent("SwitchCloudSpace", BaseType = BaseCmd.PCOperate)]
        SwitchCloudSpace
    }
}

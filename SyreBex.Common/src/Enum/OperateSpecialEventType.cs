/*
 * Lists 21 special-operation events. Each carries an OperateEvent attribute whose string equals
 * the member name. Values are implicit, running from SignOut at 0 to QuitLoginPage at 20, so a
 * member's position fixes its number.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作事件--特殊操作
    /// </summary>
    public enum OperateSpecialEventType
    {
        [OperateEvent("SignOut", BaseType = BaseCmd.PCOperate)]
        SignOut,
        [OperateEvent("BUTTON_CLICK", BaseType = BaseCmd.PCOperate)]
        BUTTON_CLICK,
        /// <summary>
        /// QUIT_SYREBEX (2), EXIT (11) and ExitApplication (19) are separate members with separate
        /// strings.
        /// </summary>
        [OperateEvent("QUIT_SYREBEX", BaseType = BaseCmd.PCOperate)]
        QUIT_SYREBEX,
        [OperateEvent("SYNCDISKSWITCH", BaseType = BaseCmd.PCOperate)]
        SYNCDISKSWITCH,
        [OperateEvent("CHOOSEDOWNLOADPATH", BaseType = BaseCmd.PCOperate)]
        CHOOSEDOWNLOADPATH,
        /// <summary>
        /// DOWNLOADTHREADNUM (5) and UPLOADTHREADNUM (6) are neighbouring members.
        /// </summary>
        [OperateEvent("DOWNLOADTHREADNUM", BaseType = BaseCmd.PCOperate)]
        DOWNLOADTHREADNUM,
        [OperateEvent("UPLOADTHREADNUM", BaseType = BaseCmd.PCOperate)]
        UPLOADTHREADNUM,
        [OperateEvent("AUTOSTART", BaseType = BaseCmd.PCOperate)]
        AUTOSTART,
        [OperateEvent("AUTOUPDATE", BaseType = BaseCmd.PCOperate)]
        AUTOUPDATE,
        [OperateEvent("CLEARCACHE", BaseType = BaseCmd.PCOperate)]
        CLEARCACHE,
        /// <summary>
        /// KeyOperate, value 10, is the only member here whose BaseType is BaseCmd.Gallery; all the
        /// others use BaseCmd.PCOperate.
        /// </summary>
        [OperateEvent("KeyOperate", BaseType = BaseCmd.Gallery)]
        KeyOperate,
        [OperateEvent("EXIT", BaseType = BaseCmd.PCOperate)]
        EXIT,
        [OperateEvent("MIN_CLIENT", BaseType = BaseCmd.PCOperate)]
        MIN_CLIENT,
        /// <summary>
        /// LOGOUT is 13 here but 81 in OperateBisicEventType, though both carry the string LOGOUT
        /// with BaseCmd.PCOperate.
        /// </summary>
        [OperateEvent("LOGOUT", BaseType = BaseCmd.PCOperate)]
        LOGOUT,
        [OperateEvent("APPFinish", BaseType = BaseCmd.PCOperate)]
        APPFinish,
        [OperateEvent("APPFormalLogPipelineFinish", BaseType = BaseCmd.PCOperate)]
        APPFormalLogPipelineFinish,
        [OperateEvent("SyncCloseShow", BaseType = BaseCmd.PCOperate)]
        SyncCloseShow,
        [OperateEvent("SetupChangeCacheFolder", BaseType = BaseCmd.PCOperate)]
        SetupChangeCacheFolder,
        [OperateEvent("SetupChangeCacheFolderModifyFolder", BaseType = BaseCmd.PCOperate)]
        SetupChangeCacheFolderModifyFolder,
        [OperateEvent("ExitApplication", BaseType = BaseCmd.PCOperate)]
        ExitApplication,
        [OperateEvent("QuitLoginPage", BaseType = BaseCmd.PCOperate)]
        QuitLoginPage
    }
}

/*
 * Backs the settings window. It loads a working copy of the shared user properties, binds folder,
 * tab and button state to it, and turns the view's toggles and buttons into prompts, logs and
 * saved changes. Save runs in two steps. SaveSetUpInfo asks the view to confirm a cache folder
 * change. ConfirmSaveSetUpInfo then applies any sync-disk switch or folder change on a background
 * task wrapped in RefreshMigrateStatus(true) and RefreshMigrateStatus(false), writes the
 * SqlData-marked properties to the UserProperties table, logs every setting that differs from
 * ShareData.UserPropertiesShow, and replaces the shared copy with a clone of the working copy. The
 * view is reached only through the public events and through Messenger notifications.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.SyncDriver;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// ViewModel for setup window
    /// </summary>
    public class SetUpWindowViewModel : BindableBase
    {
        /// <summary>
        /// Main window user info head control viewmodel
        /// </summary>
        public static MainUserInfoHeadControlViewModel _mainUserInfoHeadControlViewModel;

        /// <summary>
        /// Sync cloud folder was already set when opening sync disk
        /// </summary>
        public bool SetSyncCloudFolderInOpenSyncDisk;

        /// <summary>
        /// Working copy of the user settings. LoadSetUpData fills it from
        /// ShareData.UserPropertiesShow.CloneModel, and the window edits this object. On save, each
        /// setting here is compared with the shared copy to find what changed, and then a clone of
        /// this object becomes the new shared copy.
        /// </summary>
        private UserPropertiesShow _userPropertiesShow;

        /// <summary>
        /// user propery show
        /// </summary>
        public UserPropertiesShow userPropertiesShow
        {
            get { return _userPropertiesShow; }
            // Replaces the whole working copy. The folder properties below read from and write
            // into whatever object is held here.
            set { SetProperty<UserPropertiesShow>(ref _userPropertiesShow, value); }
        }

        private string _downloadFolder;

        /// <summary>
        /// Dowload folder
        /// </summary>
        public string DownloadFolder
        {
            get { return _downloadFolder; }
            set
            {
                // The value is always written through to the working copy, even when SetProperty
                // reports no change. The property-reflection save in ConfirmSaveSetUpInfo
                // therefore sees it. userPropertiesShow must already be set before this setter
                // first runs, which LoadSetUpData ensures by cloning first.
                SetProperty<string>(ref _downloadFolder, value);
                userPropertiesShow.DownLoadFolder = value;
            }
        }

        private string _cacheFolder;

        /// <summary>
        /// Cache folder
        /// </summary>
        public string CacheFolder
        {
            get { return _cacheFolder; }
            set
            {
                // Also copied into the working copy. ConfirmSaveSetUpInfo compares the cache
                // folder with the shared copy, and SaveSetUpInfo does the same to decide whether a
                // restart-confirmation dialog is needed.
                SetProperty<string>(ref _cacheFolder, value);
                userPropertiesShow.CacheFolder = value;
            }
        }

        private string _syncCloudFolder;

        /// <summary>
        /// Sync folder in cloud
        /// </summary>
        public string SyncCloudFolder
        {
            get { return _syncCloudFolder; }
            set
            {
                // Writes into the working copy too. ConfirmSaveSetUpInfo can set this back to
                // ShareData.OriginSyncFolder, and that reset also reaches the working copy through
                // this setter.
                SetProperty<string>(ref _syncCloudFolder, value);
                userPropertiesShow.SyncCloudFolder = value;
            }
        }

        private string _documentsSpace;

        /// <summary>
        /// Documents space
        /// </summary>
        public string DocumentsSpace
        {
            // Only a bound value. No logic in this class reads it.
            get { return _documentsSpace; }
            set { SetProperty<string>(ref _documentsSpace, value); }
        }

        private string _deskTopSpace;

        /// <summary>
        /// Desktop space
        /// </summary>
        public string DeskTopSpace
        {
            // Only a bound value. No logic in this class reads it.
            get { return _deskTopSpace; }
            set { SetProperty<string>(ref _deskTopSpace, value); }
        }

        private int _listViewIndex;

        /// <summary>
        /// ListView selected item index
        /// </summary>
        public int ListViewIndex
        {
            get { return _listViewIndex; }
            set
            {
                // The tab visibilities change only when SetProperty reports a new value. Index 0
                // shows the general tab, 1 the web tab, 2 the about tab (OtherTabVisibility) and 3
                // the cloud tab. Each case also logs its own page-switch event. Any other index
                // only stores the number and leaves every tab as it was. For example, going from 0
                // to 3 collapses the general tab and shows the cloud tab.
                if (SetProperty<int>(ref _listViewIndex, value))
                {
                    if (_listViewIndex == 0)
                    {
                        NormalTabVisibility = Visibility.Visible;
                        WebTabVisibility = Visibility.Collapsed;
                        OtherTabVisibility = Visibility.Collapsed;
                        CloudTabVisibility = Visibility.Collapsed;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.VIEWSETTINGSNOMALTAB, OperateType.UNSELECT);
                    }
                    else if (_listViewIndex == 1)
                    {
                        NormalTabVisibility = Visibility.Collapsed;
                        WebTabVisibility = Visibility.Visible;
                        OtherTabVisibility = Visibility.Collapsed;
                        CloudTabVisibility = Visibility.Collapsed;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.VIEWSETTINGSWEBTAB, OperateType.UNSELECT);
                    }
                    else if (_listViewIndex == 2)
                    {
                        NormalTabVisibility = Visibility.Collapsed;
                        WebTabVisibility = Visibility.Collapsed;
                        OtherTabVisibility = Visibility.Visible;
                        CloudTabVisibility = Visibility.Collapsed;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.VIEWSETTINGSABOUT, OperateType.UNSELECT);
                    }
                    else if (_listViewIndex == 3)
                    {
                        NormalTabVisibility = Visibility.Collapsed;
                        WebTabVisibility = Visibility.Collapsed;
                        OtherTabVisibility = Visibility.Collapsed;
                        CloudTabVisibility = Visibility.Visible;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.VIEWSETTINGSENCLOUDTAB, OperateType.UNSELECT);
                    }
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at default(Visibility), which in WPF is Visible. The
        /// other tab fields start Collapsed, which matches ListViewIndex starting at 0.
        /// </summary>
        private Visibility _normalTabVisibility;

        /// <summary>
        /// Visibility of general setting tab page 
        /// </summary>
        public Visibility NormalTabVisibility
        {
            get { return _normalTabVisibility; }
            set { SetProperty<Visibility>(ref _normalTabVisibility, value); }
        }
        private Visibility _webTabVisibility = Visibility.Collapsed;

        /// <summary>
        /// Visibility of web tab page 
        /// </summary>
        public Visibility WebTabVisibility
        {
            get { return _webTabVisibility; }
            set { SetProperty<Visibility>(ref _webTabVisibility, value); }
        }
        private Visibility _otherTabVisibility = Visibility.Collapsed;

        /// <summary>
        /// Visibility of about tab page 
        /// </summary>
        public Visibility OtherTabVisibility
        {
            get { return _otherTabVisibility; }
            set { SetProperty<Visibility>(ref _otherTabVisibility, value); }
        }
        private Visibility _cloudTabVisibility = Visibility.Collapsed;

        /// <summary>
        /// Visibility of cloud tab page 
        /// </summary>
        public Visibility CloudTabVisibility
        {
            get { return _cloudTabVisibility; }
            set { SetProperty<Visibility>(ref _cloudTabVisibility, value); }
        }
        /// <summary>
        /// Follows the saved sync-switch state when the window opens. ConfirmSaveSetUpInfo
        /// collapses it when the system-drive space check turns sync off.
        /// </summary>
        private Visibility _cloudRelatedTab = Visibility.Collapsed;

        /// <summary>
        /// Visibility of the related tab page when sync disk is opened
        /// </summary>
        public Visibility CloudRelatedTab
        {
            get { return _cloudRelatedTab; }
            set { SetProperty<Visibility>(ref _cloudRelatedTab, value); }
        }

        /// <summary>
        /// Close window action
        /// </summary>
        public event System.Action CloseWindowAction;

        /// <summary>
        /// Show problem feedback window action
        /// </summary>
        public event System.Action ShowProblemFeedbackWindowAction;

        /// <summary>
        /// No network connection notice action
        /// </summary>
        public event System.Action<string> UpdateNoNetConnectAction;

        /// <summary>
        /// Show up to date notice action
        /// </summary>
        public event System.Action ShowUpToDateNoticeAction;

        /// <summary>
        /// Change language action
        /// </summary>
        public event System.Action ChangeLanguageAction;

        /// <summary>
        /// Show go to website download dialog action
        /// </summary>
        public event System.Action ShowGotoWebsiteDownloadDialogAction;

        /// <summary>
        /// Confirm cache folder change action
        /// </summary>
        public event System.Func<bool?> ChangeCacheFolderAction;

        /// <summary>
        /// Restart after cache folder change action
        /// </summary>
        public event System.Action ChangeCacheFolderRestartAction;

        /// <summary>
        /// Loading window action
        /// </summary>
        public event System.Action<bool> LoadingWindowAction;

        /// <summary>
        /// User experience action
        /// </summary>
        public event System.Action UserExperienceAction;

        /// <summary>
        /// Close sync prompt action
        /// </summary>
        public event System.Action CloseSyncPromptAction;

        /// <summary>
        /// Open sync prompt action
        /// </summary>
        public event System.Action OpenSyncPromptAction;

        /// <summary>
        /// Document uncheck action 
        /// </summary>
        public event System.Action DocumentsUnCheckAction;

        /// <summary>
        /// Desktop uncheck action
        /// </summary>
        public event System.Action DeskTopUnCheckAction;

        /// <summary>
        /// Save migration action
        /// </summary>
        public event Action MigrateAction;

        /// <summary>
        /// Resave migration action
        /// </summary>
        public event Action MigrateDoneAction;

        /// <summary>
        /// Open experience guide window when first open sync folder
        /// </summary>
        public event Action ShowSyncDiskGuideAction;

        /// <summary>
        /// Change check status action
        /// </summary>
        public event Action ChangeCheckStatusAction;

        /// <summary>
        /// Restore check status action
        /// </summary>
        public event Action RestoreCheckStatusAction;

        /// <summary>
        /// Show disk capacity not enough action
        /// </summary>
        public event Action ShowDiskCapacityAction;

        /// <summary>
        /// Show update reminder
        /// </summary>
        public event Action<UpdateParameterModel> ShowUpdateReminderEventHandler;

        /// <summary>
        /// Shown by LoadSetUpData while ShareData reports the sync migration as not done.
        /// </summary>
        private Visibility _migrateProgressVisible = Visibility.Collapsed;

        /// <summary>
        /// Visibility of saving changes window
        /// </summary>
        public Visibility MigrateProgressVisible
        {
            get { return _migrateProgressVisible; }
            set { SetProperty<Visibility>(ref _migrateProgressVisible, value); }
        }

        /// <summary>
        /// Read from the application resources once, when the view model is built. LoadSetUpData
        /// swaps it for the Migrating_Text resource while a migration is pending. The "as string"
        /// cast yields null if the resource is not a string.
        /// </summary>
        private string _buttonConfirmText = Application.Current.FindResource("Button_Confirm") as string;

        /// <summary>
        /// Button confirm text
        /// </summary>
        public string ButtonConfirmText
        {
            get { return _buttonConfirmText; }
            set { SetProperty<string>(ref _buttonConfirmText, value); }
        }

        /// <summary>
        /// Cleared by LoadSetUpData while a migration is pending. Nothing in this class sets it
        /// back.
        /// </summary>
        private bool _isResetDatabaseEnabled = true;

        /// <summary>
        /// Is reset database enables
        /// </summary>
        public bool IsResetDatabaseEnabled
        {
            get { return _isResetDatabaseEnabled; }
            set { SetProperty<bool>(ref _isResetDatabaseEnabled, value); }
        }

        /// <summary>
        /// Controls the update button. NewShowUpdateWindowByUpdateEnabled clears it, and
        /// NewShowUpdateWindow sets it back once the check has ended, whether it succeeded or
        /// threw.
        /// </summary>
        private bool _isUpdateEnabled = true;

        /// <summary>
        /// Is update button enabled
        /// </summary>
        public bool IsUpdateEnabled
        {
            get { return _isUpdateEnabled; }
            set { SetProperty<bool>(ref _isUpdateEnabled, value); }
        }

        /// <summary>
        /// Cleared by LoadSetUpData when the window opens during a pending migration.
        /// </summary>
        private bool _isConfirmBtnEnabled = true;

        /// <summary>
        /// Is confirm save button enabled
        /// </summary>
        public bool IsConfirmBtnEnabled
        {
            get { return _isConfirmBtnEnabled; }
            set { SetProperty<bool>(ref _isConfirmBtnEnabled, value); }
        }

        /// <summary>
        /// Taken from ShareData once, at construction. After that, RefreshMigrateStatus sets this
        /// field and the shared flag together so the two stay equal.
        /// </summary>
        private bool _hasSyncMigrateDone = ShareData.hasSyncMigrateDone;

        /// <summary>
        /// Sync Folder has been moved to disk which has enough free space
        /// </summary>
        public bool HasSyncMigrateDone
        {
            get { return _hasSyncMigrateDone; }
            set { SetProperty<bool>(ref _hasSyncMigrateDone, value); ; }
        }

        /// <summary>
        /// A snapshot of ShareData.hasCaculatedDone taken when the view model is created.
        /// </summary>
        private bool _hasCaculatedDone = ShareData.hasCaculatedDone;

        /// <summary>
        /// Has caculated all disk free space
        /// </summary>
        public bool HasCaculatedDone
        {
            get { return _hasCaculatedDone; }
            set { SetProperty<bool>(ref _hasCaculatedDone, value); }
        }

        /// <summary>
        /// Save set up info command
        /// </summary>
        public RelayCommand SaveSetUpInfoCommand { get; set; }

        /// <summary>
        /// Show feedback window command
        /// </summary>
        public RelayCommand ShowProblemFeedbackWindowCommand { get; set; }

        /// <summary>
        /// Show update window window command
        /// </summary>
        public RelayCommand ShowUpdateWindowCommand { get; set; }

        /// <summary>
        /// close window  command
        /// </summary>
        public RelayCommand CloseWindowCommand { get; set; }

        /// <summary>
        /// sync switch command
        /// </summary>
        public RelayCommand SyncSwitchCommand { get; set; }

        /// <summary>
        /// desktop check command
        /// </summary>
        public RelayCommand DeskTopCheckCommand { get; set; }

        /// <summary>
        /// documents check command
        /// </summary>
        public RelayCommand DocumentsCheckCommand { get; set; }

        /// <summary>
        /// Go to command
        /// </summary>
        public RelayCommand<object> GoToCommand { get; set; }

        public RelayCommand ResetDatabaseCommand { get; set; }

        /// <summary>
        /// construct
        /// </summary>
        public SetUpWindowViewModel()
        {
            // Loads the data first, because the folder property setters need userPropertiesShow,
            // and then wires each command to its private handler. The update command goes through
            // the wrapper that disables the button before the check starts.
            LoadSetUpData();
            SaveSetUpInfoCommand = new RelayCommand(SaveSetUpInfo);
            ShowProblemFeedbackWindowCommand = new RelayCommand(ShowProblemFeedbackWindow);
            ShowUpdateWindowCommand = new RelayCommand(NewShowUpdateWindowByUpdateEnabled);
            CloseWindowCommand = new RelayCommand(CloseWindow);
            GoToCommand = new RelayCommand<object>(GoTo);
            SyncSwitchCommand = new RelayCommand(SyncSwicth);
            DocumentsCheckCommand = new RelayCommand(DocumentsCheck);
            DeskTopCheckCommand = new RelayCommand(DeskTopCheck);
        }

        /// <summary>
        /// Desktop check
        /// </summary>
        private void DeskTopCheck()
        {
            // Reads the desktop checkbox state from the working copy. When it is unchecked and the
            // saved settings still have it checked, the view is asked to confirm through
            // DeskTopUnCheckAction. Unchecking a box that was never saved as checked does nothing.
            // Checking it marks ShareData.HasDesktopChanged and logs the choice.
            if (!userPropertiesShow.IsDeskTopChecked)
            {
                if (ShareData.UserPropertiesShow.IsDeskTopChecked)
                {
                    DeskTopUnCheckAction?.Invoke();
                }
            }
            else
            {
                ShareData.HasDesktopChanged = true;
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDESKTOP, OperateType.UNSELECT, 1);
            }
        }

        /// <summary>
        /// Documents check
        /// </summary>
        private void DocumentsCheck()
        {
            // Works the same way as DeskTopCheck, but for the documents folder. It uses
            // DocumentsUnCheckAction, ShareData.HasDocumentChanged and the SYNCDOCUMENTS log
            // event.
            if (!userPropertiesShow.IsDocumentsChecked)
            {
                if (ShareData.UserPropertiesShow.IsDocumentsChecked)
                {
                    DocumentsUnCheckAction?.Invoke();
                }
            }
            else
            {
                ShareData.HasDocumentChanged = true;
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDOCUMENTS, OperateType.UNSELECT, 1);
            }
        }

        /// <summary>
        /// Sync Switch
        /// </summary>
        private void SyncSwicth()
        {
            // When the switch is off in the working copy, logs status NO and raises
            // CloseSyncPromptAction. When it is on, logs YES and then chooses between the
            // first-time guide and the ordinary open prompt.
            if (!userPropertiesShow.IsSyncSwitchOpen)
            {
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SYNCDISKSWITCH, OperateType.UNSELECT, new Dictionary<string, object> 
                {
                    {"status",(int)SyncSwitchOption.NO }
                });
                CloseSyncPromptAction?.Invoke();
            }
            else
            {
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SYNCDISKSWITCH, OperateType.UNSELECT, new Dictionary<string, object> 
                {
                    {"status",(int)SyncSwitchOption.YES }
                });
                // The guide is shown only when all four conditions hold: the saved first-open
                // status is NO, the sync disk tab is shown, HasFirstOpen has not been set in this
                // run, and the user is on a first login. If any of them fails, the ordinary
                // OpenSyncPromptAction is raised instead.
                if (ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen == (int)SyncFolderFirstStatus.NO && ShareData.UserPropertiesShow.IsSyncDiskTabShow
                && !ShareData.HasFirstOpen && ShareData.UserPropertiesShow.isFirstLogin == (int)IsFirstLogin.FIRST)
                {
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SyncDiskLogType, this.GetType().Name, "[The First Time Open SyncDisk]");
                    // Setting the in-memory flags here means a second toggle in the same run goes
                    // to the ordinary prompt. The database update below is started without being
                    // awaited, so it may not have finished by then.
                    ShareData.HasFirstOpen = true;
                    ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen = (int)SyncFolderFirstStatus.YES;
                    // The working copy must hold YES as well. Otherwise the save step, which
                    // replaces the shared copy with a clone of the working copy, would bring back
                    // the old NO value.
                    userPropertiesShow.IsSyncSwitchFirstOpen = (int)SyncFolderFirstStatus.YES;
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"Update UserProperties Set Value='{ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen}' where Key='IsSyncSwitchFirstOpen';");
                    ShowSyncDiskGuideAction?.Invoke();
                }
                else
                {
                    OpenSyncPromptAction?.Invoke();
                }
            }
        }

        /// <summary>
        /// Load set up data
        /// </summary>
        private void LoadSetUpData()
        {
            // Must run before any folder setter, because those setters write into
            // userPropertiesShow.
            userPropertiesShow = ShareData.UserPropertiesShow.CloneModel<UserPropertiesShow>();
            //Migration not Done
            if (!ShareData.hasSyncMigrateDone)
            {
                // A migration is still running from an earlier save. Confirm, update and database
                // reset are disabled, the progress panel is shown and the confirm button shows the
                // migrating text. Only RefreshMigrateStatus(false) sets the migration flags back,
                // and it does not re-enable these buttons.
                Messenger.Instance().Notify("ChangeProperty");
                IsConfirmBtnEnabled = false;
                IsUpdateEnabled = false;
                IsResetDatabaseEnabled = false;
                MigrateProgressVisible = Visibility.Visible;
                ButtonConfirmText = Application.Current.FindResource("Migrating_Text") as string;
                MigrateAction?.Invoke();
                LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name,
                    $"Migration has not Done");
            }
            // The cloud-related tab is shown only when sync was on in the saved settings.
            if (userPropertiesShow.IsSyncSwitchOpen)
            {
                CloudRelatedTab = Visibility.Visible;
            }
            else
            {
                CloudRelatedTab = Visibility.Collapsed;
            }
            // Assigning through the properties raises change notifications. Each setter writes the
            // same value back into the working copy, so the copy is unchanged.
            DownloadFolder = userPropertiesShow.DownLoadFolder;
            CacheFolder = userPropertiesShow.CacheFolder;
            SyncCloudFolder = userPropertiesShow.SyncCloudFolder;
            // Records the sync folder as it was when the window opened. ConfirmSaveSetUpInfo
            // compares against it to detect a folder move, and uses it to undo a folder edit when
            // sync is being turned off.
            ShareData.OriginSyncFolder = SyncCloudFolder;
            // Clears a low-disk result left by an earlier save. The flag is set again only if
            // ConfirmSaveSetUpInfo finds the system drive short of space.
            ShareData.isAllDiskNotEnough = false;
        }

        /// <summary>
        /// Close window
        /// </summary>
        private void CloseWindow()
        {
            CloseWindowAction?.Invoke();
        }

        /// <summary>
        /// show feedback window
        /// </summary>
        public void ShowProblemFeedbackWindow()
        {
            ShowProblemFeedbackWindowAction?.Invoke();
        }

        /// <summary>
        /// Show update window by update enabled
        /// </summary>
        public void NewShowUpdateWindowByUpdateEnabled()
        {
            // The button stays disabled until NewShowUpdateWindow has finished. This stops a
            // second check from starting while one is still running.
            IsUpdateEnabled = false;
            NewShowUpdateWindow();
        }

        /// <summary>
        /// async void, so callers cannot await it. The check runs in Task.Run, which means the
        /// events raised below fire on a thread-pool thread, not the UI thread. An exception inside
        /// the task is rethrown at the await and handled by the catch. The code after the await
        /// continues on the caller's captured context.
        /// </summary>
        public async void NewShowUpdateWindow()
        {
            string methodName = "NewShowUpdateWindow";
            BiLogManager.Instance.OperateLog(UpLogType.UpdateLogType);
            try
            {
                await Task.Run(() =>
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.VERSIONUPDATE, OperateType.UNSELECT, 1);
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.UpdateLogType, this.GetType().Name, methodName, "[Setting CheckForUpdates]", "Start");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, "[Setting CheckForUpdates]" },
                                { methodName,"Start" },
                            });
                    // Force makes the manager check now. The outcome is read from UpdateStateType.
                    // Any state not listed in the switch raises no event.
                    UpdateParameterModel _updateParameter = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Force);
                    switch (_updateParameter.UpdateStateType)
                    {
                        // Both network states show the same no-network message. The message text
                        // comes from application resources.
                        case UpdateStateTypes.NetClosed:
                        case UpdateStateTypes.NetworkDisconnected:
                            UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
                            break;
                        // Either kind of available update (the inline notes mark them as minor and
                        // forced) passes the whole parameter model to the reminder handler.
                        case UpdateStateTypes.UpdateLow://有升级，小更新
                        case UpdateStateTypes.UpdateHigh://有升级，强制升级
                            ShowUpdateReminderEventHandler?.Invoke(_updateParameter);
                            break;
                        // These failure states show the up-to-date notice, not an error message.
                        case UpdateStateTypes.UpdateRequestOutOfTimesFail:
                        case UpdateStateTypes.UpdateServerException:
                        case UpdateStateTypes.ScanOrConnUpdateDownloadLink500when1003:
                            ShowUpToDateNoticeAction?.Invoke();
                            break;
                    }
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.UpdateLogType, this.GetType().Name, methodName, "[Setting CheckForUpdates]", "CheckForUpdates:Over");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { methodName,"CheckForUpdates:Over" }
                            });
                });
            }
            catch (Exception ex)
            {
                // Any exception from the check is logged twice, once to the error log and once to
                // the BI log, and is then reported to the user as the no-network message.
                LogHelper.WriteErrorLog(@"class:" + this.GetType().Name + @"-Method:NewShowUpdateWindow-Exception:" + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                        {
                            { methodName, ex.Message }
                        });
                UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
            }
            // Reached after both the success path and the caught failure, so the update button is
            // always re-enabled.
            IsUpdateEnabled = true;
        }

        /// <summary>
        /// save new set up info
        /// </summary>
        /// <returns></returns>
        public void SaveSetUpInfo()
        {
            try
            {
                // A changed cache folder needs confirmation from the view through
                // ChangeCacheFolderAction. An unchanged one counts as confirmed. A null result
                // means either no handler or a dialog closed without a choice, and it blocks the
                // save just as false does. For example, a saved "D:\Cache" against an edited
                // "E:\Cache" shows the dialog, and cancelling it leaves every setting unsaved.
                bool? isSave = ShareData.UserPropertiesShow.CacheFolder != userPropertiesShow.CacheFolder ? ChangeCacheFolderAction?.Invoke() : true;
                if (isSave != null && (bool)isSave)
                {
                    ConfirmSaveSetUpInfo();
                    // Logged only after ConfirmSaveSetUpInfo has returned. That method catches its
                    // own exceptions, so this line runs whether or not the save succeeded.
                    OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.SWITCHACCOUNT, OperateType.UNSELECT, null, 1);
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the confirmation handler and anything
                // ConfirmSaveSetUpInfo lets escape. It only logs them, and the window is not told
                // of the failure.
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                        {
                            { "SaveSetUpInfo", ex.Message }
                        });
            }
        }

        /// <summary>
        /// Get sync exe relative path
        /// </summary>
        /// <returns></returns>
        private string GetSyncExePath()
        {
            // Joins the application base directory with the executable name.
            // DirectoryInfo.FullName then returns the absolute, normalized form of that path.
            string appDir = System.AppDomain.CurrentDomain.BaseDirectory;
            DirectoryInfo info = new DirectoryInfo($"{appDir}\\GalvorioSyncFile.exe");
            return info.FullName;
        }

        /// <summary>
        /// Rename sync folder
        /// </summary>
        /// <returns></returns>
        private string RenameSyncFolder(string syncFolder, string folderName)
        {
            // Only builds a path string and does not touch the disk. The result is
            // "<syncFolder>\<folderName>\<root>", where root comes from
            // KnownFolderHelper.GetFolderName(). For example, "D:\Sync" with "From：Desktop" and
            // root R gives "D:\Sync\From：Desktop\R".
            string rootFolder = KnownFolderHelper.GetFolderName();
            return $"{syncFolder}" + "\\" + $"{folderName}" + "\\" + $"{rootFolder}";
        }

        /// <summary>
        /// Confirm special folders such as DeskTop and Documents
        /// </summary>
        private void ConfirmSpecialFolderInfo()
        {
            // Handles the desktop first and the documents folder second, in the same way. A
            // checked folder gets a target path under the working sync folder, which is stored in
            // the shared copy, saved to the database and pushed to the sync process over IPC. An
            // unchecked folder sends the literal "false" for that resource type.
            if (userPropertiesShow.IsDeskTopChecked)
            {
                string deskTopSyncFolderName = string.Format("From：Desktop");
                string deskTopSyncFolder = RenameSyncFolder(userPropertiesShow.SyncCloudFolder, deskTopSyncFolderName);
                ShareData.UserPropertiesShow.DeskTopSyncFolder = deskTopSyncFolder;
                // Single quotes are doubled so the path stays one SQL string literal. For example,
                // a folder named a'b is written as a''b. The write is not awaited.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                    $"Update UserProperties Set Value='{ShareData.UserPropertiesShow.DeskTopSyncFolder?.Replace("'", "''")}' where Key='DeskTopSyncFolder';"
                    );
                LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Check Desktop in Settings");
                // Sends the shared copy's desktop path, the one just assigned above, under the
                // DESKTOP resource type.
                IPCClient.GetInstance().PushMessageCommand((int)ResourceTypes.DESKTOP, ShareData.UserPropertiesShow.DeskTopSyncFolder);
            }
            else
            {
                LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Not Check Desktop in Settings");
                IPCClient.GetInstance().PushMessageCommand((int)ResourceTypes.DESKTOP, "false");
            }
            if (userPropertiesShow.IsDocumentsChecked)
            {
                string documentsSyncFolderName = string.Format("From：Documents");
                string documentsSyncFolder = RenameSyncFolder(userPropertiesShow.SyncCloudFolder, documentsSyncFolderName);
                ShareData.UserPropertiesShow.DocumentsSyncFolder = documentsSyncFolder;
                // Same quoting and same fire-and-forget write as for the desktop path, but under
                // the DocumentsSyncFolder key.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                    $"Update UserProperties Set Value='{ShareData.UserPropertiesShow.DocumentsSyncFolder?.Replace("'", "''")}' where Key='DocumentsSyncFolder';"
                    );
                LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Check Documents in Settings");
                IPCClient.GetInstance().PushMessageCommand((int)ResourceTypes.DOCUMENT, ShareData.UserPropertiesShow.DocumentsSyncFolder);
            }
            else
            {
                LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Not Check Documents in Settings");
                IPCClient.GetInstance().PushMessageCommand((int)ResourceTypes.DOCUMENT, "false");
            }
        }

        /// <summary>
        /// Refresh MigrateStatus
        /// </summary>
        /// <param name="flag"></param>
        private void RefreshMigrateStatus(bool flag)
        {
            // true marks a migration as running. It sets both flags false, notifies
            // "ChangeProperty" and raises MigrateAction. false reverses this with
            // "RestoreProperty" and MigrateDoneAction. ConfirmSaveSetUpInfo calls it from its
            // background task, so these notifications and handlers run off the UI thread.
            if (flag)
            {
                ShareData.hasSyncMigrateDone = false;
                HasSyncMigrateDone = false;
                Messenger.Instance().Notify("ChangeProperty");
                MigrateAction?.Invoke();
                LogHelper.WriteBeginTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Change Properties Begins");
            }
            else
            {
                ShareData.hasSyncMigrateDone = true;
                HasSyncMigrateDone = true;
                Messenger.Instance().Notify("RestoreProperty");
                MigrateDoneAction?.Invoke();
                LogHelper.WriteEndTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Restore Properties");
            }
        }

        /// <summary>
        /// Confirm Save setting info
        /// </summary>
        private void ConfirmSaveSetUpInfo()
        {
            try
            {
                // The space check applies only when the user wants sync on. It reads the shared
                // copy's folder, not the one being edited. The first two characters are compared
                // with the systemdrive variable, so "C:\Sync" gives "C:". A folder string shorter
                // than two characters throws here, and the outer catch reports that as a failed
                // save.
                if (userPropertiesShow.IsSyncSwitchOpen)
                {
                    //check available space of system drive
                    if (ShareData.UserPropertiesShow.SyncCloudFolder.Substring(0, 2)
                        ==
                        Environment.GetEnvironmentVariable("systemdrive")
                        &&
                        FileHelper.GetDiskFreeSpace(Environment.GetEnvironmentVariable("systemdrive").Substring(0, 1)) < 100L)
                    {
                        // The system drive is below the threshold of 100 as measured by
                        // FileHelper.GetDiskFreeSpace. Sync is switched off in the working copy
                        // and the cloud tab is hidden. Because isAllDiskNotEnough is now true, the
                        // background sync work is skipped and the window closes instead of
                        // returning a save result. The other settings are still saved.
                        LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"SystemDisk Capacity is Not Enough");
                        ShareData.isAllDiskNotEnough = true;
                        ShowDiskCapacityAction?.Invoke();
                        Messenger.Instance().Notify("OpenLater_FirstOpen");
                        CloudRelatedTab = Visibility.Collapsed;
                        userPropertiesShow.IsSyncSwitchOpen = false;
                    }
                }
                // The sync work runs in the background without being awaited. The code after it
                // runs at once, so the switch state from before the clone that replaces
                // ShareData.UserPropertiesShow is captured first.
                if (!ShareData.isAllDiskNotEnough)
                {
                    // wasSyncSwitchOpen is the saved switch state. Comparing it with the working
                    // state tells whether sync is being turned on, turned off, or left as it was.
                    bool wasSyncSwitchOpen = ShareData.UserPropertiesShow.IsSyncSwitchOpen;
                    // If sync is being left off or turned off, an edited folder is put back to the
                    // original. The property setter also resets the working copy, so the edited
                    // path is never saved.
                    if (!userPropertiesShow.IsSyncSwitchOpen && ShareData.OriginSyncFolder != userPropertiesShow.SyncCloudFolder)
                    {
                        SyncCloudFolder = ShareData.OriginSyncFolder;
                    }
                    // The lambda reads userPropertiesShow and SyncCloudFolder from this view
                    // model. Because the task runs alongside the rest of this method,
                    // ShareData.UserPropertiesShow may already have been replaced by the time it
                    // runs.
                    Task.Run(() =>
                    {
                        // The migration flags are raised before any monitor or folder work starts.
                        // The finally block below always lowers them again.
                        RefreshMigrateStatus(true);
                        try
                        {
                            if (userPropertiesShow.IsSyncSwitchOpen)
                            {
                                // Sync is being turned on. The monitor is pointed at the current
                                // folder, its timer is initialized, and it is started with
                                // MonitorReset(false). The CHECK status is then logged.
                                if (wasSyncSwitchOpen != userPropertiesShow.IsSyncSwitchOpen)
                                {
                                    MonitorHelper.Instance.SetSyncRoot(SyncCloudFolder);
                                    MonitorHelper.Instance.InitTimer();
                                    MonitorHelper.Instance.MonitorReset(false);
                                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDISK, OperateType.UNSELECT, new Dictionary<string, object>
                                    {
                                    { "Status",(int)SyncDiskSwitchLogStatus.CHECK },
                                    });
                                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, "ConfirmSaveSetUpInfo", $"Open SyncDisk And Start Monitor");
                                }
                                // Applies only when sync was already on before this save and the
                                // folder has changed. If sync is being turned on and the folder
                                // changed in the same save, this block is skipped, so no move, ini
                                // write or OriginSyncFolder update happens here.
                                if (ShareData.OriginSyncFolder != SyncCloudFolder && wasSyncSwitchOpen)
                                {
                                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, "ConfirmSaveSetUpInfo", $"Modify SyncFolder Path");
                                    // Stops monitoring and tells the sync process about the change
                                    // before files are moved. Monitoring is restarted on the new
                                    // root further down in this block.
                                    MonitorHelper.Instance.MonitorReset(true);
                                    IPCClient.GetInstance().PushStatusCommand((int)SyncFolderOperateType.ResolverConflict, false);
                                    WindowOperaterHelper.OperaterFileExplorerBySyncRootChange();
                                    // SetSyncCloudFolderInOpenSyncDisk is a public field set
                                    // outside this class. When it is true, the move or copy of the
                                    // old folder's contents is skipped, but the ini file, monitor
                                    // and database are still updated.
                                    if (!SetSyncCloudFolderInOpenSyncDisk)
                                    {
                                        KnownFolderHelper.MoveOrCopy(ShareData.OriginSyncFolder, SyncCloudFolder);
                                    }
                                    WindowOperaterHelper.OperaterFileExplorerBySyncRootChange();
                                    // write sync root to config file
                                    IniFileHelper syncSettingConfig = new IniFileHelper(FileHelper.SettingSyncPath);
                                    // Saves the new root as SyncPath in the SyncSetting section of
                                    // the sync settings ini file at FileHelper.SettingSyncPath.
                                    syncSettingConfig.IniWriteValue("SyncSetting", "SyncPath", SyncCloudFolder);
                                    // Moves the reference point to the new folder, so a later save
                                    // compares against the folder in use now.
                                    ShareData.OriginSyncFolder = SyncCloudFolder;
                                    MonitorHelper.Instance.SetSyncRoot(SyncCloudFolder);
                                    MonitorHelper.Instance.InitTimer();
                                    MonitorHelper.Instance.MonitorReset(false);
                                    LogHelper.WriteTraceLog(ModuleType.MAIN, UpLogType.MainLogType, "ConfirmSaveSetUpInfo", $"Modify SyncFolder Success");
                                    BiLogManager.Instance.OperateLog(UpLogType.MainLogType,"New SyncFolder"+SyncCloudFolder);
                                    // Stores the new folder in the database, doubling any quotes.
                                    // The write is not awaited.
                                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                                        $"Update UserProperties Set Value='{SyncCloudFolder?.Replace("'", "''")}' where Key='SyncCloudFolder';"
                                        );
                                }
                            }
                            else
                            {
                                // Sync is being turned off. The UN_CHECK status is logged, the
                                // shared transfer and syncing flags are cleared, the sync process
                                // is told, and monitoring is stopped with MonitorReset(true).
                                if (wasSyncSwitchOpen != userPropertiesShow.IsSyncSwitchOpen)
                                {
                                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDISK, OperateType.UNSELECT, new Dictionary<string, object>
                                    {
                                    { "Status",(int)SyncDiskSwitchLogStatus.UN_CHECK },
                                    });
                                    ShareData.IsDriveTransfering = false;
                                    ShareData.IsDriveSyncing = false;
                                    // write sync status to sync process
                                    IPCClient.GetInstance().PushStatusCommand((int)SyncFolderOperateType.ResolverConflict, false);
                                    MonitorHelper.Instance.MonitorReset(true);
                                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"Stop SyncDisk Process Monitor");
                                    LogHelper.WriteTraceLog(ModuleType.MAIN, UpLogType.MainLogType, "ConfirmSaveSetUpInfo", $"Close SyncDisk");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the message is logged. The save carries on, and the finally
                            // block still restores the migration state.
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                        finally
                        {
                            //sleep for a second
                            Thread.Sleep(1000);
                            // Runs one second after the work ends, on success and on error alike,
                            // so the migration flags and MigrateDoneAction are always restored.
                            RefreshMigrateStatus(false);
                        }
                    });
                }
                // confirm using default download folder
                userPropertiesShow.IsDefaultDownLoadFolder = (int)IsDefaultDownLoadFolderEnum.YES;
                // check if cache folder has been changed
                bool isChangeCacheFolder = false;
                // A changed cache folder sets IsChangeCacheFolder and keeps the old real folder as
                // OriginalCacheFileRealFolder. The new real folder is the cache folder plus a
                // separator plus EncryptHelper.MD5Encrypt of the user id. For example, "E:\Cache"
                // becomes "E:\Cache\<hash of user id>".
                if (ShareData.UserPropertiesShow.CacheFolder != userPropertiesShow.CacheFolder)
                {
                    // step1. set is changeCacheFolder flag
                    ShareData.IsChangeCacheFolder = true;
                    // BI log for change cache folder
                    BiLogManager.Instance.OperateLog(UpLogType.ChangeCacheDir);
                    // step2. backup cacheFileRealFolder
                    ShareData.UserPropertiesShow.OriginalCacheFileRealFolder = userPropertiesShow.CacheFileRealFolder;
                    ShareData.UserPropertiesShow.CacheFileRealFolder = $"{userPropertiesShow.CacheFolder}{Path.DirectorySeparatorChar}{EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId)}";
                    // Both values are also put into the working copy. The shared copy is later
                    // replaced by a clone of it, and without this they would be lost.
                    userPropertiesShow.CacheFileRealFolder = ShareData.UserPropertiesShow.CacheFileRealFolder;
                    userPropertiesShow.OriginalCacheFileRealFolder = ShareData.UserPropertiesShow.OriginalCacheFileRealFolder;
                    // Makes the dispatcher block at the end of this method raise
                    // ChangeCacheFolderRestartAction.
                    isChangeCacheFolder = true;
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify cache folder,new CacheFolder:{userPropertiesShow.CacheFolder}");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify cache folder,new CacheFolder:{userPropertiesShow.CacheFolder}" }
                            });
                }

                LogHelper.WriteBeginTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, "ConfirmSaveSetUpInfo", "ConfirmSaveSetUpInfo:Start");
                BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                        {
                            { "ConfirmSaveSetUpInfo", "ConfirmSaveSetUpInfo:Start" }
                        });
                // Properties are written only when user info and its AT value are present. Every
                // public property of the working copy is checked, and only those whose first
                // SqlDataAttribute has IsSave true are saved. Each one becomes a row keyed by the
                // property's own name. The writes are not awaited.
                if (ShareData.UserInfo != null && ShareData.UserInfo.AT != null)
                {
                    PropertyInfo[] propertyInfos = userPropertiesShow.GetType().GetProperties();
                    foreach (PropertyInfo propertyInfo in propertyInfos)
                    {
                        if (propertyInfo == null)
                        {
                            continue;
                        }
                        bool isSave = false;
                        foreach (object attribute in propertyInfo.GetCustomAttributes(false))
                        {
                            // The loop stops at the first SqlDataAttribute, so that attribute
                            // alone decides. A property without the attribute is never written.
                            if (attribute is SqlDataAttribute sqlData)
                            {
                                isSave = sqlData.IsSave;
                                break;
                            }
                        }
                        if (isSave)
                        {
                            // A null value turns the whole interpolation into an empty string, so
                            // Value='' is stored. Otherwise ToString() is used, with single quotes
                            // doubled.
                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                                $"Update UserProperties Set Value='{propertyInfo.GetValue(userPropertiesShow)?.ToString().Replace("'", "''")}' where Key='{propertyInfo.Name}';"
                                );
                        }
                    }
                }
                LogHelper.WriteEndTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, "ConfirmSaveSetUpInfo", "ConfirmSaveSetUpInfo:Over");
                BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { "ConfirmSaveSetUpInfo", "ConfirmSaveSetUpInfo:Over" }
                            });
                bool isLanguageChanged = false;
                // A language change logs the old and new values and updates the shared copy right
                // away. It then sets isLanguageChanged, which raises ChangeLanguageAction after
                // the shared copy has been replaced.
                if (ShareData.UserPropertiesShow.Language != userPropertiesShow.Language)
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LANGUAGE, OperateType.UNSELECT, new Dictionary<string, object>
                            {
                                { "lang", userPropertiesShow.Language },
                                { "pre_lang", ShareData.UserPropertiesShow.Language },
                            });
                    ShareData.UserPropertiesShow.Language = userPropertiesShow.Language;
                    isLanguageChanged = true;
                }
                // Only logged here. The new download folder reaches the shared copy through the
                // clone near the end of this method.
                if (ShareData.UserPropertiesShow.DownLoadFolder != userPropertiesShow.DownLoadFolder)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.DownloadDir);
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify downLoad folder,new DownLoadFolder:{userPropertiesShow.DownLoadFolder}");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify downLoad folder,new DownLoadFolder:{userPropertiesShow.DownLoadFolder}" }
                            });
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.CHOOSEDOWNLOADPATH, OperateType.UNSELECT, 1);
                }
                // Download and upload thread counts are applied to the matching TaskManager as
                // soon as they change, before the shared copy is replaced.
                if (ShareData.UserPropertiesShow.DownloadThreadCount != userPropertiesShow.DownloadThreadCount)
                {
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.DOWNLOADTHREADNUM, OperateType.UNSELECT, new Dictionary<string, object>
                            {
                                { "originalcount", ShareData.UserPropertiesShow.DownloadThreadCount },
                                { "newcount", userPropertiesShow.DownloadThreadCount},
                            });
                    BiLogManager.Instance.OperateLog(UpLogType.DownloadThreadCountChanged, new Dictionary<string, object>
                            {
                                { "oldcount", ShareData.UserPropertiesShow.DownloadThreadCount },
                                { "newcount", userPropertiesShow.DownloadThreadCount },
                            });
                    ShareData.UserPropertiesShow.DownloadThreadCount = userPropertiesShow.DownloadThreadCount;
                    TaskManager<DownloadTask>.Instance.SetTaskCount(userPropertiesShow.DownloadThreadCount);
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify download thread count,new DownloadThreadCount:" + userPropertiesShow.DownloadThreadCount);
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify download thread count,new DownloadThreadCount:" + userPropertiesShow.DownloadThreadCount}
                            });
                }
                // Upload counterpart of the download thread count block above. The new count goes
                // to TaskManager<UploadTask>.
                if (ShareData.UserPropertiesShow.UploadThreadCount != userPropertiesShow.UploadThreadCount)
                {
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.UPLOADTHREADNUM, OperateType.UNSELECT, new Dictionary<string, object>
                            {
                                { "originalcount", ShareData.UserPropertiesShow.UploadThreadCount },
                                { "newcount", userPropertiesShow.UploadThreadCount},
                            });
                    BiLogManager.Instance.OperateLog(UpLogType.UploadThreadCountChanged, new Dictionary<string, object>
                            {
                                { "oldcount", ShareData.UserPropertiesShow.UploadThreadCount },
                                { "newcount", userPropertiesShow.UploadThreadCount },
                            });
                    ShareData.UserPropertiesShow.UploadThreadCount = userPropertiesShow.UploadThreadCount;
                    TaskManager<UploadTask>.Instance.SetTaskCount(userPropertiesShow.UploadThreadCount);
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify upload thread count,new UploadThreadCount:" + userPropertiesShow.UploadThreadCount);
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify upload thread count,new UploadThreadCount:" + userPropertiesShow.UploadThreadCount
                                },
                            });
                }
                // The registry is updated through AutoRunStart, which returns false on any error.
                // The AutoStartLogType entry is written only when that succeeds. The trace, BI and
                // event logs run either way.
                if (ShareData.UserPropertiesShow.IsAutoStartUp != userPropertiesShow.IsAutoStartUp)
                {
                    if (AutoRunStart(userPropertiesShow.IsAutoStartUp, "RalvaNia".ToUpper(), Process.GetCurrentProcess().MainModule.FileName))
                    {
                        BiLogManager.Instance.OperateLog(UpLogType.AutoStartLogType);
                    }
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify IsAutoStartUp,new IsAutoStartUp:{userPropertiesShow.IsAutoStartUp}");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify IsAutoStartUp,new IsAutoStartUp:{userPropertiesShow.IsAutoStartUp}" }
                            });
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.AUTOSTART, OperateType.UNSELECT, 
                        new Dictionary<string, object> 
                        {
                            {"Status",Convert.ToInt32(userPropertiesShow.IsAutoStartUp) }
                        });
                }
                // Only logged. The new value takes effect through the shared copy that is replaced
                // below.
                if (ShareData.UserPropertiesShow.IsAutoCheckUpdate != userPropertiesShow.IsAutoCheckUpdate)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.AutoUpdateLogType);
                    LogHelper.WriteTraceLog(ModuleType.USERINFO, UpLogType.SettingLogType, this.GetType().Name, $"ConfirmSaveSetUpInfo", $"Modify IsAutoCheckUpdate,new IsAutoCheckUpdate:{userPropertiesShow.IsAutoCheckUpdate}");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { this.GetType().Name, $"Modify IsAutoCheckUpdate,new IsAutoCheckUpdate:{userPropertiesShow.IsAutoCheckUpdate}"},
                             });
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.AUTOUPDATE, OperateType.UNSELECT, 
                        new Dictionary<string, object> 
                        {
                            {"Status",Convert.ToInt32(userPropertiesShow.IsAutoCheckUpdate) }
                        });
                }
                // Logs one entry whose key is "true" or "false" and whose value is 1 or 0,
                // depending on the new choice.
                if (ShareData.UserPropertiesShow.IsJoinUserExperiencePlan != userPropertiesShow.IsJoinUserExperiencePlan)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.JoinUserExperience, new Dictionary<string, object>() {
                        {(userPropertiesShow.IsJoinUserExperiencePlan?"true":"false"),userPropertiesShow.IsJoinUserExperiencePlan?1:0 }});
                }
                // A nonzero CompareTo result means the working and saved values differ. The new
                // value is logged as the status.
                if (userPropertiesShow.IsDelCacheFile.CompareTo(ShareData.UserPropertiesShow.IsDelCacheFile) != 0)
                {
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.CLEARCACHE, OperateType.UNSELECT, 
                        new Dictionary<string, object> 
                        {
                            {"Status",userPropertiesShow.IsDelCacheFile }
                        });
                }
                // Must come after every comparison above, because from this line the shared copy
                // equals the working copy and no further differences can be found.
                ShareData.UserPropertiesShow = userPropertiesShow.CloneModel<UserPropertiesShow>();
                // Called only after the shared copy has been replaced.
                ClientInitialize.Instance.UpdateSettings();
                if (isLanguageChanged)
                {
                    ChangeLanguageAction?.Invoke();
                }
                // The ending runs through DispatcherHelper.RunSync. If the cache folder changed,
                // the restart prompt comes first. Then either "ReturnSaveResultCommand" is sent
                // with true, or the window is closed when the low-disk check switched sync off.
                DispatcherHelper.RunSync(new Action(() =>
                {
                    if (isChangeCacheFolder)
                    {
                        ChangeCacheFolderRestartAction?.Invoke();
                    }
                    if (!ShareData.isAllDiskNotEnough)
                    {
                        Messenger.Instance().Notify("ReturnSaveResultCommand", true);
                    }
                    else
                    {
                        CloseWindowAction?.Invoke();
                    }
                }));
            }
            catch (Exception ex)
            {
                // The failure ending mirrors the success ending. It sends
                // "ReturnSaveResultCommand" with false, or closes the window if the low-disk flag
                // is set. Changes made before the exception, such as thread counts, database
                // writes and the background task, are not undone.
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.SettingLogType, new Dictionary<string, object>
                            {
                                { "ConfirmSaveSetUpInfo", ex.Message }
                            });
                if (!ShareData.isAllDiskNotEnough)
                {
                    Messenger.Instance().Notify("ReturnSaveResultCommand", false);
                }
                else
                {
                    CloseWindowAction?.Invoke();
                }
            }
        }

        /// <summary>
        /// Add or remove from auto run
        /// </summary>
        /// <param name="started"></param>
        /// <param name="exeName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool AutoRunStart(bool started, string exeName, string path)
        {
            // Uses the current user's Run key. Enabling writes a value named exeName holding the
            // quoted path followed by " /background". For example, C:\App\x.exe becomes
            // "\"C:\App\x.exe\" /background", and the quotes keep a path with spaces as one
            // argument. Disabling deletes that value. Any exception makes the method return false
            // instead of throwing.
            RegistryHepler autoStartRegistry = new RegistryHepler(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            try
            {
                if (started)
                {
                    string NewPath = $"\"{path}\" /background";
                    autoStartRegistry.Write(exeName, NewPath);
                }
                else
                {
                    autoStartRegistry.DeleteKey(exeName);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Go to the target given by the parameter
        /// </summary>
        /// <param name="para"></param>
        private void GoTo(object para)
        {
            // A parameter that is not a string becomes null and reaches the default case.
            // "UserExperience" is the only target handled, and it raises UserExperienceAction.
            string action = para as string;
            switch (action)
            {
                case "UserExperience":
                    UserExperienceAction?.Invoke();
                    break;
                default:
                    break;
            }
        }
    }
}

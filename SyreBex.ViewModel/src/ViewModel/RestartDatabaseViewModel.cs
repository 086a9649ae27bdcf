/*
 * Backs the dialog that confirms a database restart. CloseTrigger closes the dialog: Cancel sets
 * it to false directly, and Confirm queues work on the dispatcher that closes the dialog, sets
 * ShareData.IsRestartDatabase, writes the restart and sign-out operation logs, marks CloseResut
 * true and posts "MainUserInfoHeaderLogOutCommand" through the Messenger so the logout runs
 * elsewhere.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.ViewModel
{
    public class RestartDatabaseViewModel : BindableBase
    {
        /// <summary>
        /// Starts as null; both buttons close the dialog by setting it to false.
        /// </summary>
        private bool? _closeTrigger;
        public bool? CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                SetProperty(ref _closeTrigger, value);
            }
        }

        /// <summary>
        /// Stays false on Cancel; becomes true only once Confirm's queued action has run.
        /// </summary>
        public bool CloseResut
        {
            get;
            set;
        }

        public RelayCommand CancelCommand
        {
            get;
            set;
        }
        public RelayCommand ConfirmCommand
        {
            get;
            set;
        }


        public RestartDatabaseViewModel(bool isUpload = false)
        {
            CancelCommand = new RelayCommand(Cancel);
            ConfirmCommand = new RelayCommand(Confirm);
        }
        private void Cancel()
        {
            CloseTrigger = false;
        }
        private void Confirm()
        {
            try
            {
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.DataBase, UpLogType.DataBase, GetType().Name, "Confirm", "Restart database");
                    CloseTrigger = false;
                    // The restart flag is set before the logout message is posted, so the handler
                    // for that message can already see that a restart was requested.
                    ShareData.IsRestartDatabase = true;
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RestartDatabase, OperateType.Click, 1);
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SignOut, OperateType.Login, 1, null, 0, OprTypeDelayedFlag.Sync);
                    CloseResut = true;
                    Messenger.Instance().Notify("MainUserInfoHeaderLogOutCommand");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
    }
}

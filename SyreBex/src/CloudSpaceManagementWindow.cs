/*
 * Shows cloud-storage categories in a navigation list, renders a detail panel for the selected
 * one, and carries out delete requests raised by the view model. The constructor binds the view
 * model and a second view model for the error area. It then subscribes to ViewModelToViewRequest,
 * whose Method string routes to the delete-warning, backup-delete, item-selection or close
 * handlers. Every selection, whether from a click or after a delete, passes through
 * ListBoxItemOperation. That method builds a detail object for the item's type, writes a
 * page-switch log and resets ListBoxItemOperationType to Click. The selectedListItem field is
 * shared state: it suppresses repeat selections and supplies the figure logged for delete-all
 * operations.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.CloudSpaceManagement;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex
{
    /// <summary>
    /// CloudSpaceManagementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloudSpaceManagementWindow : CommonWindow, ICloudSpaceManagement
    {
        /// <summary>
        /// The window's DataContext; its Model.ItemSource feeds the navigation list, and the delete
        /// handlers below edit ItemSource and BackUpItemSource directly.
        /// </summary>
        private CloudSpaceManagementViewModel viewModel = new CloudSpaceManagementViewModel();

        /// <summary>
        /// Starts as a fresh instance rather than null, so the reference comparison in
        /// ListBoxItemOperation does not match the first real item selected.
        /// </summary>
        private CloudSpaceItem selectedListItem = new CloudSpaceItem();

        /// <summary>
        /// initialize component
        /// </summary>
        public CloudSpaceManagementWindow()
        {
            this.InitializeComponent();
            this.DataContext = this.viewModel;
            this.Closed += this.CloudSpaceManagementWindow_Closed;
            // A second view model is built from the main one and becomes the DataContext of
            // itemErrorMode only, with its refresh indicator hidden.
            this.viewModel.ItemErrorModel = new CloudSpaceManagementViewModel(this.viewModel);
            this.viewModel.ItemErrorModel.Model.RefreshLoading = Visibility.Collapsed;
            this.itemErrorMode.DataContext = this.viewModel.ItemErrorModel;
            // LoadedCommand runs when the window has loaded, not during construction.
            this.Loaded += (sender, e) => this.viewModel.LoadedCommand.Execute(null);
            // Wires the view-model-to-view channel; the requests it carries are dispatched in
            // ViewModelToViewRequest_Raised.
            this.viewModel.ViewModelToViewRequest.Raised += this.ViewModelToViewRequest_Raised;
        }

        /// <summary>
        /// The view model's requests: confirm a delete, delete a device backup, open an item, close.
        /// </summary>
        private void ViewModelToViewRequest_Raised(object sender, InteractionRequestedEventArgs e)
        {
            // Arguments arrive as an object array and only the first element is read; "Close"
            // never touches it. A Method string not listed below is ignored.
            object[] parameter = e.Context.Parameter as object[];
            switch (e.Context.Method)
            {
                case "DeleteWarn":
                    this.ShowDeleteWarn((CloudSpaceType)parameter[0]);
                    break;
                case "DeleteBackup":
                    this.DeletedBackup(parameter[0]);
                    break;
                case "ItemOperation":
                    this.ListBoxItemOperation(parameter[0]);
                    break;
                case "Close":
                    this.CloseWindow();
                    break;
            }
        }

        /// <summary>
        /// OnClosing log save action
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first, so the logged e.Cancel reflects any handler that cancelled
            // the close.
            base.OnClosing(e);
            LogHelper.WriteTraceLog("CloudSpaceManagement Closing Is Cancel " + e.Cancel);
        }

        private void CloudSpaceManagementWindow_Closed(object sender, EventArgs e)
        {
            // Logged on Closed rather than in OnClosing, so a close that is cancelled writes no
            // module-switch record.
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.SwitchCloudSpace, OperateType.Click, null, (int)OprResultCode.Success, null, 0L, OprTypeDelayedFlag.close);
            LogHelper.WriteTraceLog("CloudSpaceManagement Has Closed");
        }

        #region Interface

        /// <summary>
        /// interface ICloudSpaceManagement
        /// </summary>
        public void CloseWindow()
        {
            this.Close();
        }

        /// <summary>
        /// interface ICloudSpaceManagement
        /// </summary>
        public void DeletedBackup(object item)
        {
            // Asks for confirmation, with the backup's ModelName formatted into the DeleteDetail
            // text and a red delete button. The item must be a BackUpModel. Any result other than
            // OK does nothing.
            if (MessageBoxHelper.MessageWarning(this, string.Format(this.FindResource("DeleteDetail") as string, (item as BackUpModel).ModelName), this.FindResource("DeleteBackUp") as string, this.FindResource("Button_Delete") as string, this.FindResource("Button_Cancel") as string, new BrushConverter().ConvertFromString("#FA2A2D") as Brush) == MessageBoxResult.OK)
            {
                // Kept as a typed reference for the size and device fields written by the log
                // calls in every branch.
                BackUpModel backUpModel = (BackUpModel)item;
                // The view model performs the deletion and reports Success, Failure, or a third
                // result that the else branch treats as a partial failure.
                DeleteResult ret = this.viewModel.DeleteBackUp(item);
                if (ret == DeleteResult.Success)
                {
                    // The backup is removed from the list only on Success.
                    this.viewModel.Model.BackUpItemSource.Remove(item as BackUpModel);
                    if (this.viewModel.Model.BackUpItemSource.Count <= 0)
                    {
                        // When the last backup is gone, the BackUp category is removed as well.
                        // The break is required because continuing to enumerate a collection after
                        // removing from it throws.
                        foreach (CloudSpaceItem item2 in this.viewModel.Model.ItemSource)
                        {
                            if (item2.Icon == CloudSpaceType.BackUp)
                            {
                                this.viewModel.Model.ItemSource.Remove(item2);
                                break;
                            }
                        }

                        // If categories remain, the first one is shown and tagged Del, so its
                        // page-switch log records a delete-driven selection.
                        if (this.viewModel.Model.ItemSource.Count > 0)
                        {
                            this.viewModel.ListBoxItemOperationType = OperateType.Del;
                            this.ListBoxItemOperation(this.viewModel.Model.ItemSource[0]);
                        }
                    }

                    // The device id is logged only as its SHA-256 hash, next to the backup's size.
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DeleteCloudBackSingle, OperateType.Click, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", backUpModel.Size), Pairing.PairedWith("device", EncryptHelper.SHA256(backUpModel.DeviceId))), 0L, OprTypeDelayedFlag.open);
                }
                else if (ret == DeleteResult.Failure)
                {
                    // On Failure the DeleteError message is shown and Fail is logged; the list is
                    // left unchanged.
                    PopupDialogHelper.MessageError(this, this.FindResource("DeleteError").ToString());
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DeleteCloudBackSingle, OperateType.Click, (int)OprResultCode.Fail, OperationLogManger.GetExtend(Pairing.PairedWith("size", backUpModel.Size), Pairing.PairedWith("device", EncryptHelper.SHA256(backUpModel.DeviceId))), 0L, OprTypeDelayedFlag.open);
                }
                else
                {
                    // Any other result shows DeletePartError and logs Fail, also leaving the list
                    // as it is.
                    PopupDialogHelper.MessageError(this, this.FindResource("DeletePartError").ToString());
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DeleteCloudBackSingle, OperateType.Click, (int)OprResultCode.Fail, OperationLogManger.GetExtend(Pairing.PairedWith("size", backUpModel.Size), Pairing.PairedWith("device", EncryptHelper.SHA256(backUpModel.DeviceId))), 0L, OprTypeDelayedFlag.open);
                }
            }
        }

        /// <summary>
        /// ListBoxItemOperation
        /// </summary>
        public void ListBoxItemOperation(object item)
        {
            // A null item, such as an empty selection, only resets the operation type to Click.
            if (item == null)
            {
                this.viewModel.ListBoxItemOperationType = OperateType.Click;
                return;
            }

            CloudSpaceItem listItem = item as CloudSpaceItem;
            // This is a reference comparison: reselecting the item already shown returns early,
            // with no detail rebuild and no duplicate page log.
            if (this.selectedListItem == listItem)
            {
                return;
            }

            this.selectedListItem = listItem;
            // The handler is detached while SelectedIndex is set in code; otherwise the resulting
            // SelectionChanged would call back into this method.
            this.navList.SelectionChanged -= this.NavList_SelectionChanged;
            this.navList.Focus();

            // The item must be present in ItemSource; the next line indexes Items with the
            // position found here.
            this.navList.SelectedIndex = this.viewModel.Model.ItemSource.IndexOf(listItem);
            this.navList.ScrollIntoView(this.navList.Items[this.navList.SelectedIndex]);
            this.navList.SelectionChanged += this.NavList_SelectionChanged;
            // Each category builds its own detail object from the item's figures: Number for
            // counts, Size and RecySize formatted by CloudSpaceFilesize, and Bookmark and
            // Collection for browser data. A type with no case here leaves DetailShow unchanged
            // but still updates the selection.
            switch (listItem.Icon)
            {
                case CloudSpaceType.BrowserData:
                    // Each count is followed by its own singular or plural unit from
                    // WhetherToAdds, and the logged size is their sum. For example, Bookmark 3 and
                    // Collection 1 give "3 " plus Unit_Stripes and "1 " plus Unit_Stripe, and log
                    // 4.
                    BrowserDetailShow tempbrowser = new BrowserDetailShow
                    {
                        FirstDetail = (listItem.Bookmark + " ") + this.WhetherToAdds(listItem.Bookmark),
                        SecondDetail = (listItem.Collection + " ") + this.WhetherToAdds(listItem.Collection)
                    };
                    this.viewModel.Model.DetailShow = tempbrowser;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.BrowserData, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Bookmark + listItem.Collection)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.CalendarData:
                    // Number goes through Convert.ToInt32 before the unit is chosen, so it must
                    // hold an integer value.
                    CalendarDetailShow tempcalendar = new CalendarDetailShow
                    {
                        FirstDetail = listItem.Number + " " + this.WhetherToAdds(Convert.ToInt32(listItem.Number))
                    };
                    this.viewModel.Model.DetailShow = tempcalendar;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.CalendarData, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.BackUp:
                    // Backup detail shows only the total size, formatted by CloudSpaceFilesize.
                    CloudBackUpDetailShow tempcloudbackup = new CloudBackUpDetailShow
                    {
                        FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size)
                    };
                    this.viewModel.Model.DetailShow = tempcloudbackup;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Backup, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Size)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.CloudDisk:
                    // The cloud-disk detail shows the used size and RecySize, both formatted.
                    CloudDiskDetailShow tempclouddisk = new CloudDiskDetailShow
                    {
                        FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size),
                        SecondDetail = ConvertHelper.CloudSpaceFilesize(listItem.RecySize)
                    };
                    this.viewModel.Model.DetailShow = tempclouddisk;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.YunBan, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Size)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Contacts:
                    // Contacts always use Unit_Piece, whatever the count.
                    ContactDetailShow contact = new ContactDetailShow
                    {
                        FirstDetail = listItem.Number + " " + this.FindResource("Unit_Piece"),
                        SecondDetail = listItem.RecySize.ToString() + " " + this.FindResource("Unit_Piece")
                    };
                    // The second line, built from RecySize, is hidden when RecySize is zero or
                    // below.
                    if (listItem.RecySize <= 0)
                    {
                        contact.SecondIsShow = Visibility.Collapsed;
                    }

                    this.viewModel.Model.DetailShow = contact;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Contacts, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Gallery:
                    GalleryDetailShow gallery = new GalleryDetailShow
                    {
                        FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size),
                        SecondDetail = ConvertHelper.CloudSpaceFilesize(listItem.RecySize)
                    };
                    this.viewModel.Model.DetailShow = gallery;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Gallery, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Size)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.HixiIntervention:
                    HarassmentInterceptionDetailShow harassmentInterception = new HarassmentInterceptionDetailShow
                    {
                        FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size)
                    };
                    this.viewModel.Model.DetailShow = harassmentInterception;
                    // This branch logs HomeOperation with a fixed Click type instead of
                    // ListBoxItemOperationType.
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.HomeOperation, OperateType.Click, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Size)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.InformationData:
                    MessageDetailShow messagedata = new MessageDetailShow
                    {
                        FirstDetail = listItem.Number + " " + this.WhetherToAdds(Convert.ToInt32(listItem.Number))
                    };
                    this.viewModel.Model.DetailShow = messagedata;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.InformationData, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Notepad:
                    // The detail shows both size and count, but the log records Number as its
                    // size.
                    NotepadDetailShow notepad = new NotepadDetailShow
                    {
                        FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size),
                        SecondDetail = listItem.Number + " " + this.WhetherToAdds(Convert.ToInt32(listItem.Number))
                    };
                    this.viewModel.Model.DetailShow = notepad;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Notepad, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Phone:
                    PhoneDetailShow phonedata = new PhoneDetailShow
                    {
                        FirstDetail = listItem.Number + " " + this.WhetherToAdds(Convert.ToInt32(listItem.Number))
                    };
                    this.viewModel.Model.DetailShow = phonedata;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.PhoneData, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Recorder:
                    RecorderDetailShow recorder;
                    // The unit is chosen here instead of in WhetherToAdds. Counts of 0 or 1 take
                    // CloudBackNumUnit, and larger counts take CloudBackNumUnits; a Number of 2,
                    // for example, gives CloudBackNumUnits.
                    if (Convert.ToInt32(listItem.Number) <= 1)
                    {
                        recorder = new RecorderDetailShow
                        {
                            FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size),
                            SecondDetail = listItem.Number + " " + this.FindResource("CloudBackNumUnit")
                        };
                    }
                    else
                    {
                        recorder = new RecorderDetailShow
                        {
                            FirstDetail = ConvertHelper.CloudSpaceFilesize(listItem.Size),
                            SecondDetail = listItem.Number + " " + this.FindResource("CloudBackNumUnits")
                        };
                    }

                    this.viewModel.Model.DetailShow = recorder;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Recorder, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Size)), 0L, OprTypeDelayedFlag.open);
                    break;
                case CloudSpaceType.Wlan:
                    WlanDetailShow wlan = new WlanDetailShow
                    {
                        FirstDetail = listItem.Number + " " + this.WhetherToAdds(Convert.ToInt32(listItem.Number))
                    };
                    this.viewModel.Model.DetailShow = wlan;
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Wlan, this.viewModel.ListBoxItemOperationType, null, (int)OprResultCode.Success, OperationLogManger.GetExtend(Pairing.PairedWith("size", listItem.Number)), 0L, OprTypeDelayedFlag.open);
                    break;
            }

            // Resets the type so later plain selections log as Click; callers set Del just before
            // a call to tag that one selection.
            this.viewModel.ListBoxItemOperationType = OperateType.Click;
        }

        /// <summary>
        /// WhetherToAdds
        /// </summary>
        public string WhetherToAdds(int num)
        {
            // Plural applies only above 1: both 0 and 1 take Unit_Stripe, while 2 takes
            // Unit_Stripes.
            if (num > 1)
            {
                return this.FindResource("Unit_Stripes").ToString();
            }
            else
            {
                return this.FindResource("Unit_Stripe").ToString();
            }
        }

        /// <summary>
        /// ShowDeleteWarn
        /// </summary>
        public void ShowDeleteWarn(CloudSpaceType type)
        {
            MessageBoxResult result = MessageBoxResult.None;
            // Message, harassment-interception and phone data get a MessageBoxWindow with an error
            // icon, OK/Cancel and the DeleteAll caption. Other types use the standard warning with
            // the DeleteBackUp caption.
            if (type == CloudSpaceType.InformationData || type == CloudSpaceType.HixiIntervention || type == CloudSpaceType.Phone)
            {
                MessageBoxWindow msgbox = new MessageBoxWindow();
                result = msgbox.ShowWrining(this, this.FindResource("DeleteWarn") as string, this.FindResource("DeleteAll") as string, MessageBoxImage.Error, MessageBoxButton.OKCancel, this.FindResource("Button_Delete") as string, new BrushConverter().ConvertFromString("#FA2A2D") as Brush, this.FindResource("Button_Cancel") as string, Visibility.Visible, Visibility.Collapsed, false);
            }
            else
            {
                result = MessageBoxHelper.MessageWarning(this, this.FindResource("DeleteWarn") as string, this.FindResource("DeleteBackUp") as string, this.FindResource("Button_Delete") as string, this.FindResource("Button_Cancel") as string, new BrushConverter().ConvertFromString("#FA2A2D") as Brush);
            }

            // Only OK proceeds. The result of Delete is not used here, because Delete shows its
            // own messages and updates the list itself.
            if (result == MessageBoxResult.OK)
            {
                this.Delete(type);
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        private DeleteResult Delete(CloudSpaceType type)
        {
            // The view model performs the deletion; this method brings the navigation list into
            // line with the result and logs it.
            DeleteResult ret = this.viewModel.DeleteMessage(type);
            if (ret == DeleteResult.Success)
            {
                // The break is again required, because the collection is modified inside the
                // foreach.
                foreach (CloudSpaceItem item in this.viewModel.Model.ItemSource)
                {
                    if (item.Icon == type)
                    {
                        this.viewModel.Model.ItemSource.Remove(item);
                        break;
                    }
                }

                // Logged before the reselection below, because OperateDeleteAllLog reads
                // selectedListItem, which ListBoxItemOperation would replace.
                this.OperateDeleteAllLog(type, (int)OprResultCode.Success);

                // If categories remain, the first one is shown and tagged Del; an empty list
                // leaves the detail panel as it was.
                if (this.viewModel.Model.ItemSource.Count > 0)
                {
                    this.viewModel.ListBoxItemOperationType = OperateType.Del;
                    this.ListBoxItemOperation(this.viewModel.Model.ItemSource[0]);
                }
            }
            else if (ret == DeleteResult.Failure)
            {
                PopupDialogHelper.MessageError(this, this.FindResource("DeleteError").ToString());
                this.OperateDeleteAllLog(type, (int)OprResultCode.Fail);
            }
            else
            {
                PopupDialogHelper.MessageError(this, this.FindResource("DeletePartError").ToString());
                this.OperateDeleteAllLog(type, (int)OprResultCode.Fail);
                // The index stays 0 if no entry has this type, and then the first entry is the one
                // replaced.
                int index = 0;
                foreach (CloudSpaceItem item in this.viewModel.Model.ItemSource)
                {
                    if (item.Icon == type)
                    {
                        index = this.viewModel.Model.ItemSource.IndexOf(item);
                        break;
                    }
                }

                // The partly deleted category is replaced in place by a fresh entry from
                // GetItemSpace, which is given an empty list.
                this.viewModel.Model.ItemSource[index] = this.viewModel.GetItemSpace(type, new List<CloudSpaceItem>());
                List<CloudSpaceItem> itemlist = this.viewModel.Model.ItemSource.ToList();
                // The list is re-sorted with SpaceCompare and assigned as a new
                // ObservableCollection rather than reordered in place.
                itemlist.Sort(new SpaceCompare());
                this.viewModel.Model.ItemSource = new System.Collections.ObjectModel.ObservableCollection<CloudSpaceItem>(itemlist);
                this.viewModel.ListBoxItemOperationType = OperateType.Del;
                // The entry now at the old index is selected with type Del; after sorting this
                // need not be the refreshed category.
                this.ListBoxItemOperation(this.viewModel.Model.ItemSource[index]);
            }

            return ret;
        }

        /// <summary>
        /// Chooses which figure of selectedListItem is logged for a delete-all. Count-based types
        /// use Number, size-based types use Size, and browser data uses Bookmark plus Collection. A
        /// type with no case logs the string "0".
        /// </summary>
        private void OperateDeleteAllLog(CloudSpaceType type, int code)
        {
            object deleteType = "0";
            switch (type)
            {
                case CloudSpaceType.Contacts:
                    deleteType = this.selectedListItem.Number;
                    break;
                case CloudSpaceType.Notepad:
                    deleteType = this.selectedListItem.Number;
                    break;
                case CloudSpaceType.Gallery:
                    deleteType = this.selectedListItem.Size;
                    break;
                case CloudSpaceType.CloudDisk:
                    deleteType = this.selectedListItem.Size;
                    break;
                case CloudSpaceType.Recorder:
                    deleteType = this.selectedListItem.Size;
                    break;
                case CloudSpaceType.BackUp:
                    deleteType = this.selectedListItem.Size;
                    break;
                case CloudSpaceType.BrowserData:
                    deleteType = this.selectedListItem.Bookmark + this.selectedListItem.Collection;
                    break;
                case CloudSpaceType.HixiIntervention:
                    deleteType = this.selectedListItem.Size;
                    break;
                case CloudSpaceType.InformationData:
                    deleteType = this.selectedListItem.Number;
                    break;
                case CloudSpaceType.Phone:
                    deleteType = this.selectedListItem.Number;
                    break;
                case CloudSpaceType.Wlan:
                    deleteType = this.selectedListItem.Number;
                    break;
                case CloudSpaceType.CalendarData:
                    deleteType = this.selectedListItem.Number;
                    break;
            }

            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DeleteCloudSpaceType, OperateType.Click, code, OperationLogManger.GetExtend(Pairing.PairedWith("size", deleteType)), 0L, OprTypeDelayedFlag.open);
        }

        #endregion

        #region private

        private void NavList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections that add an item are forwarded, using the first added item. Changes
            // that only remove a selection are ignored.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                this.ListBoxItemOperation(e.AddedItems[0]);
            }
        }

        #endregion
    }
}

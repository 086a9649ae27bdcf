/*
 * Collects a feedback description, contact text and attached image or video files, and reacts to
 * view-model actions that show a busy dialog, report success or failure, or open the file picker.
 * Picked files are checked for duplicates, count and size, shown as thumbnail controls and
 * recorded both in the view model list and in a dictionary keyed by the displayed path. Removal
 * arrives by Messenger and uses that dictionary to drop the matching entry. Text boxes strip the
 * characters & < > " ( ) as the user types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using Application = System.Windows.Application;
using Bitmap = System.Drawing.Bitmap;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Image = System.Drawing.Image;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.Forms.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Path = System.IO.Path;
using TextBox = System.Windows.Controls.TextBox;
namespace SyreBex
{
    /// <summary>
    /// ProblemFeedbackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProblemFeedbackWindow : CommonWindow
    {
        private readonly ProblemFeedbackWindowViewModel _viewModel;
        private long filesSize = 0;//文件总大小
        private int picCount = 0;//添加图片数量
        /// <summary>
        /// 50 * 1024 * 1024 = 52,428,800 bytes; CheckImage refuses any file whose length exceeds
        /// this.
        /// </summary>
        private readonly long imageSize = 50 * 1024 * 1024;    //图片大小限制50M
        private List<string> lstFileNames = new List<string>();    //新增文件路径
        private LoadingBoxWindow updatingWindow = null;
        /// <summary>
        /// Maps the path shown by each picture control (a temp JPEG thumbnail, or the original file
        /// when no thumbnail was made) to the original file's name and path; CheckImage uses it to
        /// spot re-added originals and removal uses it to find the view model entry.
        /// </summary>
        private Dictionary<string, FileSimpleInfo> removeDictionary = new Dictionary<string, FileSimpleInfo>(); 
        public ProblemFeedbackWindow()
        {
            InitializeComponent();
            _viewModel = new ProblemFeedbackWindowViewModel();
         
            _viewModel.ShowOperatingWindowAction += ShowOperatingWindow;
            _viewModel.ProblemFeedbackErrorAction += ProblemFeedbackError;
            _viewModel.CommitProblemFeedbackAction += CommitProblemFeedback;
            _viewModel.AddPicAction += AddPic;
            DataContext = _viewModel;
            // Background priority defers the focus call until higher-priority dispatcher work such
            // as layout and rendering has run, so the description box gets focus after the window
            // is built.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                //改BUG自动聚焦两次问题 2016/9/27
                Keyboard.Focus(txtDescription);
            }));
        }

        /// <summary>
        /// 显示正在处理中窗口
        /// </summary>
        private void ShowOperatingWindow()
        {
            // BeginInvoke queues the modal dialog on the UI thread and returns at once, so the
            // view model's caller is not held up by ShowDialog.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                updatingWindow = new LoadingBoxWindow();
                updatingWindow.Owner = this;
                updatingWindow.Title = FindResource("Dialog_Title_Operating") as string;
                updatingWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// 提交问题反馈信息
        /// </summary>
        /// <param name="commitResult">提交结果</param>
        private void CommitProblemFeedback(string commitResult)
        {
            Dispatcher.BeginInvoke(new Action(() =>
           {
               // The success event is logged before the result is checked, so it is written for
               // every result; only the exact, case-sensitive string "Success" shows the notice,
               // and the window closes in both branches.
               OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.AboutFeedbackSucceeded,OperateType.Single,1,null,0,OprTypeDelayedFlag.none);
               if ("Success".Equals(commitResult))
               {
                   PopupDialogHelper.MessageNormal(this, FindResource("ProblemFeedbackWindow_Success_Notice") as string);
                   Close();
               }
               else
               {
                   Close();
               }
           }));
        }

        /// <summary>
        /// 提交问题反馈信息失败
        /// </summary>
        private void ProblemFeedbackError()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Offline status picks the network error text; otherwise the generic feedback
                // error is shown.
                if (!CheckNetHelper.Instance.OnlineStatus)
                {
                    PopupDialogHelper.MessageError(this, FindResource("Error_Net") as string);
                }
                else
                {
                    PopupDialogHelper.MessageError(this, FindResource("Error_ProblemFeedbackWindow") as string);
                }
            }));
        }

        /// <summary>
        /// 添加图片前校验
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private bool CheckImage(string image)
        {
            // A file passes only if no picture control already shows it, either directly or as the
            // original behind a thumbnail, and it is within the count and size limits; each failed
            // check leaves result false.
            bool result = true;
            //检查图片是否有重复添加，如果有则不添加
            foreach (UIElement item in spAddPic.Children)
            {
                ProblemPictureControl pro = item as ProblemPictureControl;
                FileSimpleInfo added;
                if (pro != null && (pro.ImageSource == image ||
                    (removeDictionary.TryGetValue(pro.ImageSource, out added) && added != null && added.filePath == image)))
                {
                    result = false;
                    break;
                }
            }

            //检查图片大小是否超标
            FileInfo fileInfo = new FileInfo(image);
            if (null != fileInfo)
            {
                // Count is checked before size, and passing it clears the warning; with a limit of
                // 5, a file is still accepted when five children exist and refused once there are
                // six.
                if (spAddPic.Children.Count > ShareData.ProblemFeedbackWindowLimitCount)
                {
                    _viewModel.WarningNotice = FindResource("ProblemFeedbackWindow_Warning_OverCount") as string;
                    result = false;
                }
                else
                {
                    _viewModel.WarningNotice = string.Empty;
                    if (fileInfo.Length > imageSize)
                    {
                        _viewModel.WarningNotice = FindResource("ProblemFeedbackWindow_Warning_OverSize") as string;
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 打开系统添加图片
        /// </summary>
        private void AddPic()
        {
            tbWarning.Text = "";
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.DefaultExt = "jpg";
                // The filter is the description, then "|", then "*" plus each image and video
                // extension followed by ";", e.g. extensions .a and .b give description|*.a;*.b;
                // as one entry listing every allowed type.
                var supportTypeFilter = "|";
                foreach (var type in GlobalConstDescription.UPLOADIMAGEFORMAT)
                {
                    supportTypeFilter = supportTypeFilter + "*" + type + ";";
                }
                foreach (var type in GlobalConstDescription.FeedBackUPLOADVIDEOFORMAT)
                {
                    supportTypeFilter = supportTypeFilter + "*" + type + ";";
                }
                dialog.Filter = (FindResource("ProblemFeedbackWindow_Notice_AddPiclimit") as string) + supportTypeFilter;
                //用户单次可选择多个文件添加
                dialog.Multiselect = true;
                picCount = spAddPic.Children.Count;
                DialogResult result = dialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Each selected file is checked on its own, and Children grows as files are
                    // inserted, so the count limit also applies within a multi-file selection.
                    foreach (string image in dialog.FileNames)
                    {
                        if (CheckImage(image))
                        {
                            //添加到问题反馈图片列表中
                            FileInfo info = new FileInfo(image);
                            
                            try
                            {
                                // A thumbnail of up to 1920 by 1920 is saved to the temp
                                // FeedBackThumbNail folder, where the timestamp prefix down to
                                // ten-thousandths of a second keeps files with the same name
                                // apart; without a thumbnail the original path is shown.
                                Bitmap bitmap = WindowsThumbnailProvider.GetThumbnail(image, 1920, 1920,
                                    ThumbnailOptions.ThumbnailOnly);
                                if (!(Directory.Exists(Path.GetTempPath() + "FeedBackThumbNail")))
                                {
                                    Directory.CreateDirectory(Path.GetTempPath() + "FeedBackThumbNail");
                                }
                                
                                string timeNow = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                                string storePath;
                                if (bitmap != null)
                                {
                                    storePath = Path.GetTempPath() + "FeedBackThumbNail\\" + timeNow + info.Name + ".jpeg";
                                    bitmap.Save(storePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                                else
                                {
                                    storePath = image;
                                }
                                ProblemPictureControl problemPictureControl =
                                    new ProblemPictureControl(storePath, Guid.NewGuid().ToString());
                                problemPictureControl.ImageSource = storePath;
                                // Messages under these keys drive ProblemFeedbackCountRefresh and
                                // ProblemFeedbackRemoveFileInfo.
                                Messenger.Instance().Register<long>("RemovePictureCommand",
                                    ProblemFeedbackCountRefresh);
                                Messenger.Instance()
                                    .Register<string>("RemovePictureFileInfo", ProblemFeedbackRemoveFileInfo);
                                _viewModel.ProblemFeedbackCount = spAddPic.Children.Count;
                                // The file name is the text after the last backslash, e.g.
                                // dir\b.png gives b.png.
                                string[] str = image.Split('\\');
                                var file = str[str.Length - 1];
                                FileSimpleInfo fileinfo = new FileSimpleInfo()
                                {
                                    fileName = file,
                                    filePath = image
                                };
                          
                                _viewModel.LstPicturePath.Add(fileinfo);
                                removeDictionary.Add(storePath,fileinfo);
                               
                                // Inserting at index 0 puts the newest picture first.
                                spAddPic.Children.Insert(0, problemPictureControl);
                                bitmap?.Dispose();
                            }
                            catch (Exception exception)
                            {
                                // Any failure while making the thumbnail or adding the control is
                                // logged and only that file is skipped; the rest of the selection
                                // continues.
                                LogHelper.WriteErrorLog("Cache Not Enough Or Image is Broken:" + exception.Message);
                            }
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// 用户反馈界面移除文件信息
        /// </summary>
        /// <param name="filePath">文件路径</param>
        private void ProblemFeedbackRemoveFileInfo(string filePath)
        {
            try
            {
                // TryGetValue overwrites this placeholder; the list and dictionary entries are
                // removed only when the looked-up info is still in the view model list, and any
                // exception is logged rather than raised.
                FileSimpleInfo fileInfo = new FileSimpleInfo();
                removeDictionary.TryGetValue(filePath, out fileInfo);
                if (_viewModel.LstPicturePath.Contains(fileInfo))
                {
                    _viewModel.LstPicturePath.Remove(fileInfo);
                    removeDictionary.Remove(filePath);
                }
            }
            catch ( System.Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
           
        }

        /// <summary>
        /// 问题反馈时添加图片数量刷新
        /// </summary>
        /// <param name="removePicSize"></param>
        private void ProblemFeedbackCountRefresh(long removePicSize)
        {
            // The shown count is one below the current child count, e.g. 4 children display 3,
            // while the over-limit warning tests the full count.
            _viewModel.ProblemFeedbackCount = spAddPic.Children.Count - 1;
            if (spAddPic.Children.Count > ShareData.ProblemFeedbackWindowLimitCount)
                _viewModel.WarningNotice = FindResource("ProblemFeedbackWindow_Warning_OverCount") as string;
            else
                _viewModel.WarningNotice = string.Empty;
        }

        /// <summary>
        /// 点击Grid界面时激活问题反馈的同意选项按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Background priority lets the click finish its own processing before focus moves to
            // the agreement checkbox.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                //改BUG自动聚焦两次问题 2016/9/27
                Keyboard.Focus(chkUserExperiencePlan);
            }));
        }

        /// <summary>
        /// Both text boxes run ForbidSpechars on every change; setting Text inside it raises
        /// TextChanged again, but that second pass finds nothing to remove and stops.
        /// </summary>
        private void TxtDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            ForbidSpechars(txtDescription);
        }

        public static void ForbidSpechars(TextBox textBox)
        {
            // The pattern matches any of & < > " ( ); its lookahead for a character from ! to ~
            // always holds for these, so e.g. "a(b)&c" becomes "abc", and the caret moves to the
            // end so typing continues after the text shrinks.
            if (System.Text.RegularExpressions.Regex.IsMatch(textBox.Text.Trim(), "((?=[\x21-\x7e]+)[&<>\"()])"))
            {
                if (textBox.Text.Length > 0)
                {
                    //特殊字符替换为空
                    textBox.Text = System.Text.RegularExpressions.Regex.Replace(textBox.Text, "((?=[\x21-\x7e]+)[&<>\"()])", "");
                    //光标跳到结尾
                    textBox.SelectionStart = textBox.Text.Length;
                }
            }
        }

        private void txtContactInformation_TextChanged(object sender, TextChangedEventArgs e)
        {
            ForbidSpechars(txtContactInformation);
        }
    }
}

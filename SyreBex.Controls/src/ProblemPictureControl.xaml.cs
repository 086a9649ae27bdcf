/*
 * One attached picture in the feedback form. The constructor binds a view model and listens for a
 * message named by controlCode. When that message arrives, RemovePicture takes the control out of
 * its parent panel and broadcasts the file size and path so the feedback window can update. The
 * size is 0 when the file is gone or cannot be read.
 */
using System;
using System.IO;
using System.Windows.Controls;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;

namespace SyreBex.Controls
{
    /// <summary>
    /// 问题反馈中的一张附图（缩略图与删除按钮）。删除时从所在面板移除自己，并通知 "RemovePictureCommand"（图片字节数）
    /// 与 "RemovePictureFileInfo"（ImageSource）
    /// </summary>
    public partial class ProblemPictureControl : UserControl
    {
        /// <summary>
        /// Stops a second message from removing and notifying twice for the same picture.
        /// </summary>
        private bool _removed;

        /// <param name="source">缩略图路径</param>
        /// <param name="controlCode">本控件的标识，视图模型的删除命令以它为消息名</param>
        public ProblemPictureControl(string source, string controlCode)
        {
            InitializeComponent();
            ImageSource = source;
            DataContext = ViewModelFactory.Create("ProblemPictureControlViewModel", source, controlCode);
            Messenger.Instance().Register(controlCode, RemovePicture);
        }

        /// <summary>
        /// 缩略图路径，反馈窗口以它判断重复与移除附件
        /// </summary>
        public string ImageSource { get; set; }

        private void RemovePicture()
        {
            Panel panel = Parent as Panel;
            // Without a parent panel nothing is removed or sent, and _removed stays false so a
            // later message can still act.
            if (_removed || panel == null)
            {
                return;
            }
            _removed = true;
            panel.Children.Remove(this);
            long size = 0;
            try
            {
                if (File.Exists(ImageSource))
                {
                    size = new FileInfo(ImageSource).Length;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            // Sent only after removal from the panel, size first and then path.
            Messenger.Instance().Notify("RemovePictureCommand", size);
            Messenger.Instance().Notify("RemovePictureFileInfo", ImageSource);
        }
    }
}

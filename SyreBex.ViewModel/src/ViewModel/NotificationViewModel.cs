/*
 * Holds the data for a notification window in one of two forms: a plain notice string, or a
 * transfer-task summary with an add flag, a task direction, and file and folder counts. Both
 * constructors wire the close command, which raises CloseWindowAction for whoever owns the window.
 */
using System;
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using SyreBex.Global;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
    public class NotificationViewModel : BindableBase
    {
        /// <summary>
        /// Notice-only form: the task fields keep their defaults, which are false, the default
        /// TaskType, and zero counts.
        /// </summary>
        public NotificationViewModel(string notice)
        {
            Notice = notice;
            CloseNotificationWindowCommand = new RelayCommand(CloseNotificationWindow);
        }

        /// <summary>
        /// Writes the backing fields directly rather than through the properties, so no change
        /// notification is raised; Notice stays null in this form.
        /// </summary>
        public NotificationViewModel(bool isAddTask, TaskType downloadorupload, int filecount, int dircount)
        {
            _isaddtask = isAddTask;
            _downloadorupload = downloadorupload;
            _filecount = filecount;
            _dircount = dircount;
            CloseNotificationWindowCommand = new RelayCommand(CloseNotificationWindow);
        }

        private string _notice;

        public string Notice
        {
            get { return _notice; }
            set
            {
                SetProperty(ref _notice, value);
            }
        }
        private int _filecount;
        public int FileCount
        {
            get { return _filecount; }
            set
            {
                SetProperty(ref _filecount, value);
            }
        }
        private int _dircount;
        public int DirCount
        {
            get { return _dircount; }
            set
            {
                SetProperty(ref _dircount, value);
            }
        }
        private bool _isaddtask;

        public bool IsAddTask
        {
            get { return _isaddtask; }
            set
            {
                SetProperty(ref _isaddtask, value);
            }
        }
        private TaskType _downloadorupload;

        public TaskType DownloadOrUpload
        {
            get { return _downloadorupload; }
            set
            {
                SetProperty(ref _downloadorupload, value);
            }
        }

        public RelayCommand CloseNotificationWindowCommand { get; set; }

        /// <summary>
        /// Raised only through CloseNotificationWindowCommand; if nothing has subscribed, the
        /// command does nothing.
        /// </summary>
        public event Action CloseWindowAction;
        private void CloseNotificationWindow()
        {
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }
    }
}

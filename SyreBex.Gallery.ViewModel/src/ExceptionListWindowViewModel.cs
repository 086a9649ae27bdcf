/*
 * Backs a window that lists exception entries. The constructor stores the given list, exposes its
 * size as ExceptionCount and wires the close command. Closing is signalled by writing
 * CloseTrigger, which goes through SetProperty like every other property here. The title message
 * is not assigned anywhere in this class.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Gallery.Model;
using SyreBex.Interface;
using System.Collections.Generic;

namespace SyreBex.Gallery.ViewModel
{
    public class ExceptionListWindowViewModel : BindableBase
    {
        public List<ExceptionModel> _exceptionModelList;

        public int _exceptionCount;
        public string _exceptionListWindow_TitleMessage;

        public RelayCommand CloseWindowCommand { get; set; }

        /// <summary>
        /// 关闭窗口触发器
        /// </summary>
        private bool? _closeTrigger;

        public bool? CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                SetProperty<bool?>(ref _closeTrigger, value);
            }
        }

        /// <summary>
        /// 异常文件列表
        /// </summary>
        public List<ExceptionModel> ExceptionModelList
        {
            get { return _exceptionModelList; }
            set
            {
                SetProperty<List<ExceptionModel>>(ref _exceptionModelList, value);
            }
        }

        /// <summary>
        /// 异常文件总个数
        /// </summary>
        public int ExceptionCount
        {
            get { return _exceptionCount; }
            set
            {
                SetProperty<int>(ref _exceptionCount, value);
            }
        }

        /// <summary>
        /// 异常文件列表Title
        /// </summary>
        public string ExceptionListWindow_TitleMessage
        {
            get { return _exceptionListWindow_TitleMessage; }
            set
            {
                SetProperty<string>(ref _exceptionListWindow_TitleMessage, value);
            }
        }

        public ExceptionListWindowViewModel(List<ExceptionModel> exceptionModels)
        {
            ExceptionModelList = exceptionModels;
            // exceptionModels must be non-null, since Count is read directly. A null list throws
            // here, after ExceptionModelList has already been set to null.
            ExceptionCount = exceptionModels.Count;
            CloseWindowCommand = new RelayCommand(CloseWindow);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Always writes false. SelectPhotoAlbumViewModel uses the same value for its close
            // path and writes true only from OK.
            CloseTrigger = false;
        }
    }
}

/*
 * Bindable content for a notice dialog: a title, message text, two button captions, a list of
 * button styles and the visibility of a go-to button. Every setter goes through SetProperty, so
 * replacing a value notifies, and no property is derived from another.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.OM;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 通知详细内容对象
    /// </summary>
    public class NoticeDetailModel : BindableBase
    {
        private string _titleString;
        /// <summary>
        /// 标题
        /// </summary>
        public string TitleString
        {
            get
            {
                return _titleString;
            }
            set
            {
                SetProperty(ref _titleString, value);
            }
        }

        private string _messageString;
        /// <summary>
        /// 展示内容
        /// </summary>
        public string MessageString
        {
            get
            {
                return _messageString;
            }
            set
            {
                SetProperty(ref _messageString, value);
            }
        }

        private string _buttonString;
        /// <summary>
        /// 按钮文字
        /// </summary>
        public string ButtonString
        {
            get
            {
                return _buttonString;
            }
            set
            {
                SetProperty(ref _buttonString, value);
            }
        }

        /// <summary>
        /// SecButtonString is independent of ButtonString and of Buttons, and nothing here keeps
        /// the captions and the button list consistent.
        /// </summary>
        private string _secButtonString;
        /// <summary>
        /// 按钮文字
        /// </summary>
        public string SecButtonString
        {
            get
            {
                return _secButtonString;
            }
            set
            {
                SetProperty(ref _secButtonString, value);
            }
        }

        /// <summary>
        /// Buttons is a List, which raises no events when items are added or removed, so a changed
        /// set of buttons is shown by assigning a new list. It is null until assigned.
        /// </summary>
        private List<ButtonStyle> _buttons;
        /// <summary>
        /// 按钮集合
        /// </summary>
        public List<ButtonStyle> Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                SetProperty(ref _buttons, value);
            }
        }

        /// <summary>
        /// GotoVisibility has no initializer and starts Visible.
        /// </summary>
        private Visibility _gotoVisibility;
        /// <summary>
        /// 前往按钮
        /// </summary>
        public Visibility GotoVisibility
        {
            get
            {
                return _gotoVisibility;
            }
            set
            {
                SetProperty(ref _gotoVisibility, value);
            }
        }


    }
}

using SyreBex.Common.Mvvm;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// 检查更新提示类
    /// </summary>
    public class UpdateReminderModel : BindableBase
    {
        /// <summary>
        /// 更新版本
        /// </summary>
        public string UpdateVersion
        {
            get { return _updateVersion; }
            set
            {
                SetProperty(ref _updateVersion, value);
                // The width is 7 per character, so "10.1.0" (6 characters) gives 42. This line
                // goes through the property, so bindings on UpdateVersionWidth are notified.
                // A null version gives a width of 0.
                UpdateVersionWidth = (_updateVersion == null ? 0 : _updateVersion.Length) * 7;
            }
        }

        /// <summary>
        /// 控件宽度的数值
        /// </summary>
        public int UpdateVersionWidth
        {
            get { return _updateVersionWidth; }
            set { SetProperty(ref _updateVersionWidth, value); }
        }

        /// <summary>
        /// This is a public field, not a property. It raises no change notification, and WPF
        /// bindings cannot target it.
        /// </summary>
        public bool ForceUpgrade;

        /// <summary>
        /// 更新内容信息
        /// </summary>
        public List<UpdateInformation> UpdateInformations
        {
            get { return _updateInformations; }
            set { SetProperty(ref _updateInformations, value); }
        }

        /// <summary>
        /// 更新感谢信息是否可见
        /// </summary>
        public Visibility TipMessageVisibility
        {
            get { return _tipMessageVisibility; }
            set { SetProperty(ref _tipMessageVisibility, value); }
        }

        /// <summary>
        /// 链接信息
        /// </summary>
        public string LinkInformation
        {
            get { return _linkInformation; }
            set { SetProperty(ref _linkInformation, value); }
        }

        private string _updateVersion;

        private int _updateVersionWidth;

        /// <summary>
        /// This field has no initializer, so the thanks message starts Visible.
        /// </summary>
        private Visibility _tipMessageVisibility;

        private string _linkInformation;

        /// <summary>
        /// The list starts empty rather than null, so a bound list shows no rows until it is
        /// replaced.
        /// </summary>
        private List<UpdateInformation> _updateInformations = new List<UpdateInformation>();
    }

    /// <summary>
    /// 检查更新提示内容类
    /// </summary>
    public class UpdateInformation
    {
        //更新感谢信息
        public string Information { get; set; }
    }
}

/*
 * Bindable holder of three skip-upgrade time texts and the visibility of the second and third, and
 * each setter raises change notifications through SetProperty. The times are kept as strings, so
 * any formatting happens before assignment.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model.UpdateModels
{
    public class UpdateLazyModel : BindableBase
    {
        /// <summary>
        /// The time texts start null.
        /// </summary>
        private string _firstTime;

        private string _secondTime;

        private string _thridTime;
        
        /// <summary>
        /// With no initializer, both visibilities start as Visibility.Visible until assigned.
        /// </summary>
        private Visibility _secondTimeVisibility;

        private Visibility _thridTimeVisibility;

        public string firstTime
        {
            get { return _firstTime; }
            set { SetProperty(ref _firstTime, value); }
        }

        public string secondTime
        {
            get { return _secondTime; }
            set { SetProperty(ref _secondTime, value); }
        }

        public string thridTime
        {
            get { return _thridTime; }
            set { SetProperty(ref _thridTime, value); }
        }

        //第二次跳过升级时间是否显示
        public Visibility secondTimeVisibility
        {
            get { return _secondTimeVisibility; }
            set { SetProperty(ref _secondTimeVisibility, value); }
        }

        //第三次跳过升级时间是否显示
        public Visibility thridTimeVisibility
        {
            get { return _thridTimeVisibility; }
            set { SetProperty(ref _thridTimeVisibility, value); }
        }
    }
}

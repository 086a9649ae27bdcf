/*
 * Hosts the gallery zoom slider. The constructor creates a GalleryZoomControlViewModel, publishes
 * it as AppManager.Instance.GalleryZoom so other code reaches the same object, and makes it the
 * DataContext for the XAML bindings. Slider changes go to the view model's
 * ChangeSliderValueCommand with NeedSaveValue as the argument, and the view model can move
 * keyboard focus onto the control's button by raising GetFocusAction.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Global;
using SyreBex.Gallery.ViewModel;
using SyreBex.Interface;

namespace SyreBex.Gallery
{
    public partial class GalleryZoomControl
    {
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(GalleryZoomControl)
                                       );

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(GalleryZoomControl)
                                       );

        /// <summary>
        /// Defaults to false, so slider changes are passed to the command as not to be saved unless
        /// a binding or setter turns it on.
        /// </summary>
        public static readonly DependencyProperty NeedSaveValueProperty =
            DependencyProperty.Register("NeedSaveValue", typeof(bool), typeof(GalleryZoomControl),
                                        new PropertyMetadata(false));



        public GalleryZoomControlViewModel _viewModel;

        [Bindable(true)]
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        [Bindable(true)]
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        [Bindable(true)]
        public bool NeedSaveValue
        {
            get { return (bool)GetValue(NeedSaveValueProperty); }
            set { SetValue(NeedSaveValueProperty, value); }
        }


        public GalleryZoomControl()
        {
            InitializeComponent();
            _viewModel = new GalleryZoomControlViewModel();
            AppManager.Instance.GalleryZoom = _viewModel;
            // The view model is stored in AppManager before it becomes the DataContext, so both
            // refer to the same instance.
            DataContext = _viewModel;
            _viewModel.GetFocusAction += _viewModel_GetFocusAction;
            
        }

        void _viewModel_GetFocusAction()
        {
            button.Focus();
        }

        /// <summary>
        /// 用户拖动滑块或点两端按钮时按新值调整每行个数；NeedSaveValue 为 true 时保存
        /// </summary>
        private void SliderPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // InitializeComponent runs before _viewModel is assigned, so a ValueChanged raised
            // while the XAML sets up the slider finds it null and is skipped.
            if (_viewModel != null)
            {
                _viewModel.ChangeSliderValueCommand.Execute(NeedSaveValue);
            }
        }

    }

}

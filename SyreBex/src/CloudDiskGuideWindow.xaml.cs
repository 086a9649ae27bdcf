/*
 * Runs a three-page guide in which each page has an image, a title and a text, and moves between
 * pages with left and right arrows or three circle buttons. Every page change goes through
 * bttnControlFormDisplay, which redraws the content, the arrows and the highlighted circle from a
 * single index. The view model decides how the window closes. Its close action only closes the
 * window, its open-sync action closes it and then shows an OpenSyncDisk dialog, and its
 * close-guide command closes it and then shows a CloudDiskNotifyWindow. The notify window is kept
 * in a static field, so one instance is reused until it is closed.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SyreBex
{
    /// <summary>
    /// CloudDiskGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloudDiskGuideWindow : CommonWindow
    {
        private readonly CloudDiskGuideWindowViewModel _viewModel;
        /// <summary>
        /// Shared by every instance; it is cleared by the window's own Closed handler, so a
        /// non-null value means a notify window is still open.
        /// </summary>
        public static CloudDiskNotifyWindow _cloudDiskNotifyWindow;
        /// <summary>
        /// Used as the owner of the notify window when that window has none yet.
        /// </summary>
        public static CloudDiskGuideWindow _cloudDiskGuideWindow;
        private static OpenSyncDisk _openSyncDisk;
        public static ResourceDictionary resourceDictionary;
        private ObservableCollection<BitmapImage> guideImageList;
        /// <summary>
        /// Index of the page being shown. bttnControlFormDisplay keeps it between 0 and 2.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Field initializers run before the constructor, so these resource keys must already exist
        /// in the application when the window is built. Application.FindResource throws if a key is
        /// missing. The lists line up by index with the three images.
        /// </summary>
        private List<string> titleList = LoadTitleResource();

        private List<string> guideList = LoadGuideResource();

        public CloudDiskGuideWindow()
        {
            _viewModel = new CloudDiskGuideWindowViewModel();
            DataContext = _viewModel;
            // The view model is wired before InitializeComponent, so its actions and the command
            // exist by the time bindings read them.
            _viewModel.CloseWindowAction += CloseWindow_Action;
            _viewModel.OpenSyncAction += _viewModel_OpenSyncAction;
            _viewModel.CloseSyncGuideWindowCommand = new RelayCommand(CloseSyncGuideWindow);
            
            this.InitializeComponent();
            // Circle buttons jump straight to page 0, 1 or 2, whatever the current index is.
            CirclebtnFirst.Click += (sender, e) => { bttnControlFormDisplay(0); };
            CirclebtnSecond.Click += (sender, e) => { bttnControlFormDisplay(1); };
            CirclebtnThird.Click += (sender, e) => { bttnControlFormDisplay(2); };
        }

        /// <summary>
        /// Closes the guide first, then queues the sync dialog on the dispatcher and awaits it, so
        /// the dialog opens after the close has been handled.
        /// </summary>
        async void _viewModel_OpenSyncAction()
        {
            CloseWindow_Action();
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                ActiveOpenSyncDisk();
            }));
        }

        /// <summary>
        /// A new OpenSyncDisk is built on each call, so its Owner starts null and is set to the
        /// application's main window.
        /// </summary>
        private void ActiveOpenSyncDisk()
        {
            _openSyncDisk = new OpenSyncDisk();
            _openSyncDisk.ShowInTaskbar = false;
            if (_openSyncDisk.Owner == null)
                _openSyncDisk.Owner = Application.Current.MainWindow;
            else
            {
                // Centering math: with a normal owner at Left 100 and width 1000, a 400-wide
                // dialog gets Left = 100 + 500 - 200 = 400. A maximized owner is measured from the
                // screen origin, so the owner's Left is left out.
                if (_openSyncDisk.Owner.WindowState == WindowState.Maximized)
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
                else
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.Left + _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.Top + _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
            }
                
            
            _openSyncDisk.ShowDialog();
            _openSyncDisk.Activate();
            _openSyncDisk.Topmost = true;
            _openSyncDisk.Topmost = false;
        }
        /// <summary>
        /// Bound to the view model's close-guide command; the guide closes before the notify dialog
        /// opens.
        /// </summary>
        private void CloseSyncGuideWindow()
        {
            Close();
            ActiveCloudDiskNotifyWindow();
        }
        private void CloseWindow_Action()
        {
            this.Close();
        }
        /// <summary>
        /// Shows one modal notify window at a time. If one exists and is visible, the method
        /// returns so that ShowDialog is not called on a window that is already shown. If one
        /// exists but is hidden, it is activated and then shown again below.
        /// </summary>
        private void ActiveCloudDiskNotifyWindow()
        {
            if (_cloudDiskNotifyWindow == null)
            {
                _cloudDiskNotifyWindow = new CloudDiskNotifyWindow();
                _cloudDiskNotifyWindow.Closed += (s, e) =>
                {
                    // Only clears the field if it still points to the window that closed, so a
                    // newer instance is not dropped by an older window's Closed event.
                    if (ReferenceEquals(_cloudDiskNotifyWindow, s))
                        _cloudDiskNotifyWindow = null;
                };
            }
            else
            {
                if (!_cloudDiskNotifyWindow.IsVisible)
                    _cloudDiskNotifyWindow.Activate();
                else
                    return;
            }
            
            if (_cloudDiskNotifyWindow.Owner == null)
                _cloudDiskNotifyWindow.Owner = _cloudDiskGuideWindow;
            else
            {
                if (_cloudDiskNotifyWindow.Owner.WindowState == WindowState.Maximized)
                {
                    _cloudDiskNotifyWindow.Left = _cloudDiskNotifyWindow.Owner.ActualWidth / 2 - _cloudDiskNotifyWindow.Width / 2;
                    _cloudDiskNotifyWindow.Top = _cloudDiskNotifyWindow.Owner.ActualHeight / 2 - _cloudDiskNotifyWindow.Height / 2;
                }
                else
                {
                    _cloudDiskNotifyWindow.Left = _cloudDiskNotifyWindow.Owner.Left + _cloudDiskNotifyWindow.Owner.ActualWidth / 2 - _cloudDiskNotifyWindow.Width / 2;
                    _cloudDiskNotifyWindow.Top = _cloudDiskNotifyWindow.Owner.Top + _cloudDiskNotifyWindow.Owner.ActualHeight / 2 - _cloudDiskNotifyWindow.Height / 2;
                }
            }
            _cloudDiskNotifyWindow.ShowDialog();
        }

        /// <summary>
        /// The left arrow starts hidden because the guide opens on page 0.
        /// </summary>
        private void GuideImage_Loaded(object sender, RoutedEventArgs e)
        {
            left.Visibility = Visibility.Hidden;
            right.Visibility = Visibility.Visible;
            GuideImageInit();
        }

        /// <summary>
        /// Highlights the first circle and loads the three images from resources. FindResource
        /// throws on a missing key, and "as" gives null if a resource is not a BitmapImage.
        /// </summary>
        private void GuideImageInit()
        {
            CirclebtnFirst.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007DFF"));
            guideImageList = new ObservableCollection<BitmapImage>();

            BitmapImage first = FindResource("CloudDiskGuide_Image") as BitmapImage;
            BitmapImage second = FindResource("CloudDiskGuide_Second_Image") as BitmapImage;
            BitmapImage third = FindResource("CloudDiskGuide_Third_Image") as BitmapImage;

            guideImageList.Add(first);
            guideImageList.Add(second);
            guideImageList.Add(third);
            
            if (guideImageList.Count > 0)
            {
                guideImage.Source = guideImageList[index];
                pageTitle.Text = titleList[index];
                pageGuide.Text = guideList[index];
            }
        }


        /// <summary>
        /// The left arrow is hidden on page 0. If the index still reaches -1,
        /// bttnControlFormDisplay resets it to 0, shows only the right arrow and leaves the content
        /// unchanged.
        /// </summary>
        private void turnToLeft(object sender, RoutedEventArgs e)
        {
            if (guideImageList.Count > 0)
            {
                index--;
                bttnControlFormDisplay(index);
            }
        }

        /// <summary>
        /// Going past page 2 gives 3, which is out of range. The index is reset to 0, both arrows
        /// are hidden, no circle is lit and the content stays as it was.
        /// </summary>
        private void turnToRight(object sender, RoutedEventArgs e)
        {
            if (guideImageList.Count > 0)
            {
                index++;
                bttnControlFormDisplay(index);
            }
        }

        /// <summary>
        /// Static because field initializers cannot call instance members.
        /// </summary>
        private static List<string> LoadTitleResource()
        {
            List<string> titleList = new List<string>
            {
                Application.Current.FindResource("Title_Page1").ToString(),
                Application.Current.FindResource("Title_Page2").ToString(),
                Application.Current.FindResource("Title_Page3").ToString()
            };
            return titleList;
        }

        private static List<string> LoadGuideResource()
        {
            List<string> guideList = new List<string>
            {
                Application.Current.FindResource("Guide_Page1").ToString(),
                Application.Current.FindResource("Guide_Page2").ToString(),
                Application.Current.FindResource("Guide_Page3").ToString()
            };
            return guideList;
        }

        /// <summary>
        /// Clears every highlight and hides both arrows, then rebuilds the state for the requested
        /// page. Page 0 shows only the right arrow, page 1 shows both, and page 2 shows only the
        /// left arrow. The index is set to 0 first, so any out-of-range value leaves it at 0.
        /// </summary>
        private void bttnControlFormDisplay(int param)
        {
            index = 0;
            left.Visibility = Visibility.Hidden;
            right.Visibility = Visibility.Hidden;
            CirclebtnFirst.Background = new SolidColorBrush(Colors.White);
            CirclebtnSecond.Background = new SolidColorBrush(Colors.White);
            CirclebtnThird.Background = new SolidColorBrush(Colors.White);
            if (param >= 0 && param < 3)
            {
                index = param;
                guideImage.Source = guideImageList[index];
                pageTitle.Text = titleList[index];
                pageGuide.Text = guideList[index];
            }
            if (param == 0)
            {
                right.Visibility = Visibility.Visible;
                CirclebtnFirst.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007DFF"));
            }
            else if (param == 1)
            {
                right.Visibility = Visibility.Visible;
                left.Visibility = Visibility.Visible;
                CirclebtnSecond.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007DFF"));
            }
            else if (param == 2)
            {
                left.Visibility = Visibility.Visible;
                CirclebtnThird.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007DFF"));
            }
            else if (param < 0)
            {
                right.Visibility = Visibility.Visible;
            }
            else { }
        }
    }
}

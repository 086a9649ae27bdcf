/*
 * Lets the user pick an album from a list, with a path to create a new one. When the view model
 * raises ShowAddPhotoAlbumWindowAction, this window opens AddPhotoAlbumWindow as a modal dialog
 * placed relative to its owner. An album returned from that dialog becomes the selection and ends
 * this dialog with DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Application = System.Windows.Application;
using SyreBex.Controls;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;

namespace SyreBex.Gallery
{
    /// <summary>
    /// SelectPhotoAlbumWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPhotoAlbumWindow : CommonWindow
    {
        public SelectPhotoAlbumViewModel _viewModel;
        /// <summary>
        /// Passed unchanged to AddPhotoAlbumWindow.
        /// </summary>
        private bool _isUpload;

        /// <summary>
        /// 选择相册窗口
        /// </summary>
        /// <param name="albums">相册集合</param>
        /// <param name="title">title</param>
        public SelectPhotoAlbumWindow(List<GalleryAlbum> albums, string title,bool isUpload=false)
        {
                _isUpload = isUpload;
                _viewModel = new SelectPhotoAlbumViewModel(albums);
                _viewModel.ShowAddPhotoAlbumWindowAction += ShowAddPhotoAlbumWindow;
                DataContext = _viewModel;
                Title = title;
                InitializeComponent();
        }
        
        /// <summary>
        /// 展示新建相册窗口
        /// </summary>
        private void ShowAddPhotoAlbumWindow()
        {
            // Shrinking to 0×0 takes this window out of view while the add-album dialog is open,
            // without closing it.
            Height = 0;
            Width = 0;
            AddPhotoAlbumWindow newPhotoAlbum = new AddPhotoAlbumWindow(Application.Current.FindResource("AddPhotoAlbumWindow_MenuItem_AddPhotoAlbum").ToString(), _isUpload);
            // The new dialog is owned by the main window, while its offsets are computed from this
            // window's Owner, which must be set.
            newPhotoAlbum.Owner = Application.Current.MainWindow;
            newPhotoAlbum.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var parentwindow = Owner;
            // Two offset sets are chosen by comparing Title with the SelectPhotoAlbumWindow_Title
            // resource: a match uses 420/440/480 and any other title uses 520/540/580. Example:
            // with a matching title, an owner at Left 100 and Width 1200 (between 1000 and 1400)
            // gives Left 540 and Top owner.Top + 70.
            if (Title == Application.Current.FindResource("SelectPhotoAlbumWindow_Title") as string)
            {
                // A maximized owner uses fixed screen coordinates instead of owner-relative ones.
                if (parentwindow.WindowState == WindowState.Maximized)
                {
                    newPhotoAlbum.Left = 480;
                    newPhotoAlbum.Top = 70;
                }
                else
                {
                    if (parentwindow.Width < 1000)
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 420;
                    }
                    else if (parentwindow.Width > 1400)
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 480;
                    }
                    else
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 440;
                    }
                    newPhotoAlbum.Top = parentwindow.Top + 70;
                }
            }
            else
            {
                if (parentwindow.WindowState == WindowState.Maximized)
                {
                    newPhotoAlbum.Left = 580;
                    newPhotoAlbum.Top = 70;
                }
                else
                {
                    if (parentwindow.Width < 1000)
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 520;
                    }
                    else if (parentwindow.Width > 1400)
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 580;
                    }
                    else
                    {
                        newPhotoAlbum.Left = parentwindow.Left + 540;
                    }
                    newPhotoAlbum.Top = parentwindow.Top + 70;
                }
            }
            // DialogResult is set to true only when a non-null album came back; a cancelled dialog
            // closes this window.
            if (newPhotoAlbum.ShowDialog() == true)
            {
                _viewModel.SelectedAlbum = newPhotoAlbum.SelectedGalleryAlbum;
                if (_viewModel.SelectedAlbum != null)
                {
                    DialogResult = true;
                }
            }
            else
            {
                Close();
            }
        }

        private void StackPanl_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving with the left button held drags the whole window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }

        }
    }
}

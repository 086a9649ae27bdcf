/*
 * Code-behind for the add-album dialog, which makes an AddPhotoAlbumViewModel its data context and
 * reacts to the view model's events. One event sets DialogResult, which closes the window when it
 * was shown with ShowDialog. The other shrinks the window to zero size. After the dialog returns,
 * callers read SelectedGalleryAlbum, which passes through the view model's value.
 */
using SyreBex.Controls;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TextBox = System.Windows.Controls.TextBox;

namespace SyreBex.Gallery
{
    /// <summary>
    /// AddPhotoAlbumWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddPhotoAlbumWindow : CommonWindow
    {
        private AddPhotoAlbumViewModel _viewModel;

        public AddPhotoAlbumWindow(string title, bool isUpload = false)
        {
            // The view model is created and set as DataContext before InitializeComponent, so the
            // XAML bindings resolve against it as the elements are built.
            this._viewModel = new AddPhotoAlbumViewModel(isUpload);
            this.DataContext = this._viewModel;
            this.Title = title;
            InitializeComponent();

            this._viewModel.DialogeResultAction += this._viewModel_DialogeResultAction;
            this._viewModel.AddPhotoAlbumToZero += _viewModel_AddPhotoAlbumToZero;
            // Focus is queued at Background priority so it runs after the window has loaded and
            // rendered, when the title box can take keyboard focus.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(()
                =>
            {
                //设置光标
                Keyboard.Focus(this.txtAlbumTitle);
            }));
        }

        private void _viewModel_CreateErrorAction(string errorMessage)
        {
            PopupDialogHelper.MessageError(this, errorMessage);
        }

        private void _viewModel_DialogeResultAction(bool dialogResult)
        {
            if (dialogResult)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void _viewModel_AddPhotoAlbumToZero()
        {
            // Zero size makes the window invisible without closing it, so the dialog stays open
            // until a DialogResult is set.
            Width = 0;
            Height = 0;
        }

        public GalleryAlbum SelectedGalleryAlbum
        {
            get
            {
                // Returns null rather than throwing when no view model is present.
                if (this._viewModel != null)
                    return this._viewModel.SelectedGalleryAlbum;
                else
                    return null;
            }
        }
    }
}

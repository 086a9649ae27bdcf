/*
 * Date-picker window that shows a list of DatePickerItem entries through AlbumDatePickerViewModel.
 * A select event stores the chosen int and hides the window, while a close event closes it.
 */
using SyreBex.Controls;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;
using System.Collections.Generic;
using System.Windows;
using ComboBox = System.Windows.Controls.ComboBox;

namespace SyreBex.Gallery
{
	/// <summary>
	/// AlbumDatePickerControl.xaml 的交互逻辑
	/// </summary>
	public partial class AlbumDatePickerControl : CommonWindow
	{
		/// <summary>
		/// Holds the last selected value and stays 0 if the window closes without a selection.
		/// </summary>
		public int selectedDate;

		public AlbumDatePickerControl(List<DatePickerItem> list)
		{
			InitializeComponent();
			_viewModel = new AlbumDatePickerViewModel(list);
			_viewModel.CloseAction += CloseWindow;
			_viewModel.SelectAction += Select;
			this.DataContext = _viewModel;
		}

		private void Select(int obj)
		{
			this.selectedDate = obj;
			// Hide rather than Close keeps this instance alive, so the caller can still read
			// selectedDate afterwards.
			Hide();
		}

		private void CloseWindow()
		{
			Close();
		}

		private readonly AlbumDatePickerViewModel _viewModel;
	}
}

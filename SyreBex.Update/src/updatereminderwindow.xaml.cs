/*
 * Shows the update prompt and routes its two outcomes. Updating now marks the parameters as a
 * forced upgrade and opens an UpdateDownloadWindow with them, handing over the main-window role if
 * this window held it. Cancelling either exits the process for a forced upgrade or opens
 * UpdateLazyTimeWindow modally and then closes. ActiveUpdateDownloadWindow lets other code bring
 * an opened download window forward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Model.UpdateModels;
using SyreBex.ViewModel.Update;
using SyreBex.Global;
using SyreBex.Common.Mvvm;

namespace SyreBex.Update
{
	/// <summary>
	/// UpdateReminderWindow.xaml 的交互逻辑
	/// </summary>
	public partial class UpdateReminderWindow : Window
	{
		private UpdateParameterModel _updateParameterModel;

		private UpdateDownloadWindow updateDownloadWindow;

		public UpdateReminderWindow(UpdateParameterModel updateParameterModel)
		{
			this.InitializeComponent();
			this._updateParameterModel = updateParameterModel;
			UpdateReminderViewModel updateReminderViewModel = new UpdateReminderViewModel(updateParameterModel);
			base.DataContext = updateReminderViewModel;
			updateReminderViewModel.CancleUpdateEventHandler += new Action<bool, CheckUpdaeStatuTimeTypes>(this._updateReminderViewModel_CancleUpdateEventHandler);
			updateReminderViewModel.ImmediateUpdateEventHandler += new Action(this._updateReminderViewModel_ImmediateUpdateEventHandler);
		}

		private void _updateReminderViewModel_ImmediateUpdateEventHandler()
		{
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				// Both fields are set to forced upgrade before the download window is constructed,
				// because that constructor builds its view model from this model.
				this._updateParameterModel.UpdateStateType = UpdateStateTypes.FORCEUPGRADE;
				this._updateParameterModel.ForceUpgrade = true;
				this.updateDownloadWindow = new UpdateDownloadWindow(this._updateParameterModel);
				// Handing over MainWindow lets the download window's CloseThisWindow recognise
				// itself as the main window and call LoginSelection.
				if (Application.Current.MainWindow == this)
				{
					Application.Current.MainWindow.Visibility = Visibility.Collapsed;
					Application.Current.MainWindow = this.updateDownloadWindow;
				}
				this.updateDownloadWindow.Show();
				this.DialogResult = new bool?(true);
				this.Close();
			}), new object[0]);
		}

		public void ActiveUpdateDownloadWindow()
		{
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				// Does nothing until an immediate update has created the download window.
				if (this.updateDownloadWindow != null)
				{
					this.updateDownloadWindow.WindowState = WindowState.Normal;
					this.updateDownloadWindow.Activate();
					base.Visibility = Visibility.Collapsed;
				}
			}), new object[0]);
		}

		private void _updateReminderViewModel_CancleUpdateEventHandler(bool forceUpgrade, CheckUpdaeStatuTimeTypes statuTime)
		{
			// Uses the synchronous Invoke, so the event's raiser waits until the exit or the
			// postpone dialog has finished.
			base.Dispatcher.Invoke(new Action(delegate
			{
				if (forceUpgrade)
				{
					// The main window, when there is one, ends the transfers and the browser first.
					Messenger.Instance().Notify("ForcedUpdateExitCommand");
					Environment.Exit(0);
				}
				else
				{
					Window window = new UpdateLazyTimeWindow();
					window.Owner = this;
					// Blocks until UpdateLazyTimeWindow has published its delay and closed, and
					// only then closes this reminder.
					window.ShowDialog();
					this.Close();
				}
			}));
		}

		private void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				this.DragMove();
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Cleared once loading is done, so after it first appears the reminder no longer stays
			// above other windows.
			base.Topmost = false;
		}
	}
}

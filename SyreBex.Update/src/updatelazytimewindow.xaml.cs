/*
 * Lets the user postpone an update. However the window ends, it publishes exactly one
 * LazyUpdateSoftWare message carrying a delay value. Confirm sends the chosen delay and the close
 * command sends 0. Closing the window any other way also sends 0, through the Closed handler.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreBex.ViewModel.Update;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Controls;

namespace SyreBex.Update
{
	/// <summary>
	/// UpdateLazyTimeWindow.xaml 的交互逻辑
	/// </summary>
	public partial class UpdateLazyTimeWindow : CommonWindow
	{
		private UpdateLazyTimeViewModel updateLazyTimeViewModel = new UpdateLazyTimeViewModel();

		/// <summary>
		/// Set by both view-model handlers before they call Close, so the Closed handler does not
		/// send a second message.
		/// </summary>
		private bool noNeedCloseSend;

		public UpdateLazyTimeWindow()
		{
			this.InitializeComponent();
			this.updateLazyTimeViewModel.CloseWindowEventHandler += new Action(this.UpdateLazyTimeViewModel_CloseWindowEventHandler);
			this.updateLazyTimeViewModel.ComfirmWindowEventHandler += new Action(this.UpdateLazyTimeViewModel_ComfirmWindowEventHandler);
			base.DataContext = this.updateLazyTimeViewModel;
			base.Closed += new EventHandler(this.UpdateLazyTimeWindow_Closed);
			base.Title = Application.Current.FindResource("Update_Lazy_Title").ToString();
			this.btnOK.Content = Application.Current.FindResource("Button_Confirm").ToString();
			this.btnCancel.Content = Application.Current.FindResource("Button_Cancel").ToString();
		}

		private void UpdateLazyTimeViewModel_ComfirmWindowEventHandler()
		{
			// The configured delays are sorted ascending, and the 1-based _currentTimeIndex picks
			// one of them. For {30,10,60} sorted to {10,30,60}, index 2 picks 30 and index 0 is
			// clamped to 10. Index 5 lies past the end, so ElementAtOrDefault yields 0.
			List<int> list = (from p in ShareData.PcclientProperties.UpdataLazyTimes
			orderby p
			select p).ToList<int>();
			if (list.Count == 0)
			{
				// With no configured delays, index 1 sends 60 and every other index sends 180.
				if (this.updateLazyTimeViewModel._currentTimeIndex == 1)
				{
					this.PublishNotify(60);
				}
				else
				{
					this.PublishNotify(180);
				}
			}
			else
			{

                int value = (this.updateLazyTimeViewModel._currentTimeIndex - 1 < 0) ? 0 : (this.updateLazyTimeViewModel._currentTimeIndex - 1);
                this.PublishNotify(list.ElementAtOrDefault(value));
			}
			// Set before Close because Close raises Closed immediately, and the flag must already
			// suppress the default 0 there.
			this.noNeedCloseSend = true;
			base.Close();
		}

		private void UpdateLazyTimeViewModel_CloseWindowEventHandler()
		{
			this.PublishNotify(0);
			this.noNeedCloseSend = true;
			base.Close();
		}

		private void UpdateLazyTimeWindow_Closed(object sender, EventArgs e)
		{
			if (!this.noNeedCloseSend)
			{
				this.PublishNotify(0);
			}
		}

		private void PublishNotify(int time)
		{
			LogHelper.WriteTraceLog(ModuleType.Win_Update, UpLogType.EnterUpdateUI, "UpdateLazyTimeWindow", "PublishNotify", "go to Notify");
			Messenger.Instance().Notify("LazyUpdateSoftWare", time);
		}
	}
}

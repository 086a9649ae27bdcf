/*
 * Holds capacity-usage data for a cloud-space window and exposes a close command that raises
 * CloseWindowAction so the view can close itself; with no handler attached, the command does
 * nothing.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.ViewModel
{
    public class CloudSpaceViewModel
    {
        public CapacityUsageModel CapacityUsageModel { get; set; }

        public RelayCommand CloseWindowCommand { get; set; }

        public event Action CloseWindowAction;

        public CloudSpaceViewModel()
        {
            CapacityUsageModel = new CapacityUsageModel { };

            CloseWindowCommand = new RelayCommand(CloseWindow);
        }

        private void CloseWindow()
        {
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }
    }
}

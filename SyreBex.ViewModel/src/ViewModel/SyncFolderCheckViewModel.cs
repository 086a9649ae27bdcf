/*
 * Offers two choices when the chosen sync folder already contains files. Each command only raises
 * its own event (MergeSyncFolderAction or ChangeFolderAction); with no handler attached, the click
 * does nothing.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 所选同步盘位置已有文件时的确认：合并到该位置，或另选位置
    /// </summary>
    public class SyncFolderCheckViewModel : BindableBase
    {
        public event Action MergeSyncFolderAction;

        public event Action ChangeFolderAction;

        public RelayCommand MergeSyncFolderCommand { get; private set; }

        public RelayCommand ChangeFolderCommand { get; private set; }

        public SyncFolderCheckViewModel()
        {
            MergeSyncFolderCommand = new RelayCommand(() => MergeSyncFolderAction?.Invoke());
            ChangeFolderCommand = new RelayCommand(() => ChangeFolderAction?.Invoke());
        }
    }
}

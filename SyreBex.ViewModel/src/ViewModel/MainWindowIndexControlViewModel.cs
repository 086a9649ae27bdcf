/*
 * Drives the home page's state. The tile and retry commands raise events that the main window
 * handles, and the window reports back through HideModuleItemloading and the Visibility
 * properties. ReInitCloudData copies storage usage from ShareData into CapacityUsageModel, both
 * after RunAsyncRefreshUserSpace's query and whenever the ReInitCloudDataCommand message arrives.
 * The bool passed with that message or call decides whether the first-load spinner is replaced by
 * the usage panel.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 首页（MainWindowIndexControl）：顶部公告、用户信息加载与重试、空间用量、模块磁贴。
    /// 空间刷新后 RefaceSpace 以 Messenger "ReInitCloudDataCommand" 通知重新填充用量
    /// </summary>
    public class MainWindowIndexControlViewModel : BindableBase
    {
        #region 事件

        /// <summary>
        /// 点击模块磁贴
        /// </summary>
        public event Action<PageType> ChangeModulesAction;

        /// <summary>
        /// 收起所有磁贴上的转圈
        /// </summary>
        public event Action HideModuleItemloadingAction;

        /// <summary>
        /// 空间将满（true）时用量条变红
        /// </summary>
        public event Action<bool> ChangeGradientStopColorAction;

        /// <summary>
        /// 重新获取头像和用户名
        /// </summary>
        public event Action RetryGetUserInfo;

        #endregion

        #region 属性

        public CapacityUsageModel CapacityUsageModel { get; private set; }

        private Visibility _topBanner = Visibility.Collapsed;
        /// <summary>
        /// 顶部公告
        /// </summary>
        public Visibility TopBanner
        {
            get { return _topBanner; }
            set { SetProperty(ref _topBanner, value); }
        }

        private string _topBannerString;
        public string TopBannerString
        {
            get { return _topBannerString; }
            set { SetProperty(ref _topBannerString, value); }
        }

        private Visibility _loadingVisibility = Visibility.Visible;
        /// <summary>
        /// 用户信息加载中，取得或失败后由主窗口收起
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        private Visibility _userInfoRetry = Visibility.Collapsed;
        /// <summary>
        /// 用户信息获取失败时的重试链接
        /// </summary>
        public Visibility UserInfoRetry
        {
            get { return _userInfoRetry; }
            set { SetProperty(ref _userInfoRetry, value); }
        }

        private bool _isModuleCanClick = true;
        /// <summary>
        /// 模块加载期间磁贴不可点击，切换结束（HideModuleItemloading）或出错时恢复
        /// </summary>
        public bool IsModuleCanClick
        {
            get { return _isModuleCanClick; }
            set { SetProperty(ref _isModuleCanClick, value); }
        }

        #endregion

        #region 命令

        public RelayCommand<PageType> ChangeModulesCommand { get; private set; }

        public RelayCommand UserInfoRetryCommand { get; private set; }

        #endregion

        public MainWindowIndexControlViewModel()
        {
            // The horizontal-values dictionary is given an empty instance up front rather than
            // being left null.
            CapacityUsageModel = new CapacityUsageModel { DicCapacityHorizontalValues = new Dictionary<string, int>() };
            ChangeModulesCommand = new RelayCommand<PageType>(ChangeModules);
            UserInfoRetryCommand = new RelayCommand(UserInfoRetryClick);
            // The message's bool payload becomes isFirstLoad.
            Messenger.Instance().Register<bool>("ReInitCloudDataCommand", ReInitCloudData);
        }

        private void ChangeModules(PageType pageType)
        {
            // Blocks further tile clicks until HideModuleItemloading sets the flag back.
            IsModuleCanClick = false;
            ChangeModulesAction?.Invoke(pageType);
        }

        private void UserInfoRetryClick()
        {
            // Hides the retry link and shows the spinner before the handler starts fetching, so
            // the retry is visibly in progress.
            UserInfoRetry = Visibility.Collapsed;
            LoadingVisibility = Visibility.Visible;
            RetryGetUserInfo?.Invoke();
        }

        /// <summary>
        /// 模块切换结束（每条路径都会调用）：磁贴恢复可点击并收起转圈
        /// </summary>
        public void HideModuleItemloading()
        {
            IsModuleCanClick = true;
            HideModuleItemloadingAction?.Invoke();
        }

        /// <summary>
        /// 后台查询空间（含分项）后刷新用量
        /// </summary>
        public async void RunAsyncRefreshUserSpace()
        {
            try
            {
                // Queries space including the category breakdown, then refreshes with isFirstLoad
                // false so the first-load display state is left alone.
                await RefaceSpace.Instance.RefaceUserSpace(true);
                ReInitCloudData(false);
            }
            catch (Exception ex)
            {
                // Being async void, the method has no Task to carry a failure back, so errors end
                // here in the log.
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 以最近一次空间查询（ShareData）填充用量；isFirstLoad 为 true 时结束首次加载的转圈。
        /// 剩余空间少于 PcclientProperties.SpaceWillBeFullSize 时显示将满提示并将用量条变红
        /// </summary>
        public void ReInitCloudData(bool isFirstLoad)
        {
            UserSpaceResponse space = ShareData.UserSpaceFromServer;
            CapacityUsageModel.ShowCount = 0;
            CapacityUsageModel.AllStorage = ShareData.AllSpace;
            CapacityUsageModel.HasUsed = ShareData.UsedSpace;
            // Without a space response, the category values keep whatever they held before.
            if (space != null)
            {
                CapacityUsageModel.Backups = space.backup;
                CapacityUsageModel.Gallery = space.gallery;
                CapacityUsageModel.Collection = space.collection;
                CapacityUsageModel.AppData = space.app;
                CapacityUsageModel.FamilyData = space.family;
            }
            long willBeFull;
            // A missing PcclientProperties or a non-numeric threshold leaves willBeFull at 0.
            long.TryParse(ShareData.PcclientProperties?.SpaceWillBeFullSize, out willBeFull);
            // An AllSpace of 0 (not yet known) never warns. Example: AllSpace 100, UsedSpace 95
            // and threshold 10 give 5 < 10, so full; with a threshold of 0 it is full only when
            // usage exceeds the total.
            bool isFull = ShareData.AllSpace > 0 && ShareData.AllSpace - ShareData.UsedSpace < willBeFull;
            CapacityUsageModel.FullStatus = isFull ? Visibility.Visible : Visibility.Collapsed;
            // Only the first load swaps the loading indicator for the usage panel; later refreshes
            // leave visibility alone.
            if (isFirstLoad)
            {
                CapacityUsageModel.ShowLoading = Visibility.Collapsed;
                CapacityUsageModel.Visibility = Visibility.Visible;
            }
            if (ChangeGradientStopColorAction != null)
            {
                // Runs the handler through DispatcherHelper.RunAsync and checks for null again
                // there, since subscribers can change before it runs.
                DispatcherHelper.RunAsync(new Action(() => ChangeGradientStopColorAction?.Invoke(isFull)));
            }
        }
    }
}

/*
 * Holds the bindable state for a self-update window. It covers update details (check and operation
 * types, download URL and directory, executable path, package SHA-256, force and const-version
 * flags, log title and features text, the raw check response, the current version), download
 * progress numbers, and a map of query tasks keyed by int. It also holds visibility switches for
 * the window's panels and notices. Each property wraps its field through SetProperty. All
 * visibility switches start Collapsed, and the countdown starts at 5.
 */
using SyreBex.Common.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SyreBex.Model
{
    public class SelfUpdateModel : BindableBase
    {

        private SelfCheckType _selfCheckType;
        public SelfCheckType SelfCheckType
        {
            get { return _selfCheckType; }
            set { SetProperty(ref _selfCheckType, value); }
        }

        private String _excuteFilePath;
        public String ExcuteFilePath
        {
            get { return _excuteFilePath; }
            set { SetProperty(ref _excuteFilePath, value); }
        }

        private String _downDirectory;
        public String DownDirectory
        {
            get { return _downDirectory; }
            set { SetProperty(ref _downDirectory, value); }
        }

        /// <summary>
        /// The maximum and the current value both start at 0, so the progress bar has no range
        /// until the maximum is set.
        /// </summary>
        private Double _downloadPgMaximum;
        public Double DownloadPgMaximum
        {
            get { return _downloadPgMaximum; }
            set { SetProperty(ref _downloadPgMaximum, value); }
        }

        private Double _downloadProgressBarValue;
        public Double DownloadProgressBarValue
        {
            get { return _downloadProgressBarValue; }
            set { SetProperty(ref _downloadProgressBarValue, value); }
        }


        private String _url;
        public String Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        private String _updateLogTitle;
        public String UpdateLogTitle
        {
            get { return _updateLogTitle; }
            set { SetProperty(ref _updateLogTitle, value); }
        }

        private String _featuresDetails;
        public String FeaturesDetails
        {
            get { return _featuresDetails; }
            set { SetProperty(ref _featuresDetails, value); }
        }

        /// <summary>
        /// Only stores the hash string; nothing in this class compares it against a downloaded
        /// package.
        /// </summary>
        private String _packageSHA256;
        public String PackageSHA256
        {
            get { return _packageSHA256; }
            set { SetProperty(ref _packageSHA256, value); }
        }

        private Boolean _isUseConstVersion;
        public Boolean IsUseConstVersion
        {
            get { return _isUseConstVersion; }
            set { SetProperty(ref _isUseConstVersion, value); }
        }

        private Boolean _isForceUpate;
        public Boolean IsForceUpate
        {
            get { return _isForceUpate; }
            set { SetProperty(ref _isForceUpate, value); }
        }

        private String _checkNewVersionResponse;
        public String CheckNewVersionResponse
        {
            get { return _checkNewVersionResponse; }
            set { SetProperty(ref _checkNewVersionResponse, value); }
        }


        /// <summary>
        /// The field is public, so callers can replace or mutate the dictionary without passing
        /// through the property. Adding or removing entries through either path never goes through
        /// the setter.
        /// </summary>
        public Dictionary<int, QueryCMDID> _queryTaskList = new Dictionary<int, QueryCMDID>();

        public Dictionary<int, QueryCMDID> QueryTaskList
        {
            get { return _queryTaskList; }
            set { SetProperty(ref _queryTaskList, value); }
        }

        private CurrentOperationType _currentOperationType;
        public CurrentOperationType CurrentOperationType
        {
            get { return _currentOperationType; }
            set { SetProperty(ref _currentOperationType, value); }
        }


        /// <summary>
        /// This and every later Visibility field start Collapsed, so the window shows none of these
        /// buttons, panels or notices until a caller switches them to Visible.
        /// </summary>
        private Visibility _closeWindowVisibility = Visibility.Collapsed;
        public Visibility CloseWindowVisibility
        {
            get { return _closeWindowVisibility; }
            set
            {
                SetProperty(ref _closeWindowVisibility, value);
            }
        }

        private Visibility _retryNetworkVisibility = Visibility.Collapsed;
        public Visibility RetryNetworkVisibility
        {
            get { return _retryNetworkVisibility; }
            set
            {
                SetProperty(ref _retryNetworkVisibility, value);
            }
        }

        private Visibility _updateVisibility = Visibility.Collapsed;
        public Visibility UpdateVisibility
        {
            get { return _updateVisibility; }
            set
            {
                SetProperty(ref _updateVisibility, value);
            }
        }

        private Visibility _showDownloadProgress = Visibility.Collapsed;
        public Visibility ShowDownloadProgress
        {
            get { return _showDownloadProgress; }
            set
            {
                SetProperty(ref _showDownloadProgress, value);
            }
        }

        private Visibility _showWithImageNotice = Visibility.Collapsed;
        public Visibility ShowWithImageNotice
        {
            get { return _showWithImageNotice; }
            set
            {
                SetProperty(ref _showWithImageNotice, value);
            }
        }

        private BitmapImage _imageNotice;
        public BitmapImage ImageNotice
        {
            get { return _imageNotice; }
            set
            {
                SetProperty(ref _imageNotice, value);
            }
        }

        private Visibility _showHasNotEnoughDiskSpaceNotice = Visibility.Collapsed;

        public Visibility ShowHasNotEnoughDiskSpaceNotice
        {
            get { return _showHasNotEnoughDiskSpaceNotice; }
            set { SetProperty(ref _showHasNotEnoughDiskSpaceNotice, value); }
        }


        private Visibility _showCancelDownload = Visibility.Collapsed;

        public Visibility ShowCancelDownload
        {
            get { return _showCancelDownload; }
            set { SetProperty(ref _showCancelDownload, value); }
        }

        /// <summary>
        /// Starts at 5; nothing in this class counts it down.
        /// </summary>
        private int _countDownNumber = 5;

        public int CountDownNumber
        {
            get { return _countDownNumber; }
            set { SetProperty(ref _countDownNumber, value); }
        }

        private Visibility _showCountdownNotice = Visibility.Collapsed;

        public Visibility ShowCountdownNotice
        {
            get { return _showCountdownNotice; }
            set { SetProperty(ref _showCountdownNotice, value); }
        }

        private Visibility _showInstallNow = Visibility.Collapsed;

        public Visibility ShowInstallNow
        {
            get { return _showInstallNow; }
            set { SetProperty(ref _showInstallNow, value); }
        }


        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private String _currentVersion = "";

        public String CurrentVersion
        {
            get { return _currentVersion; }
            set { SetProperty(ref _currentVersion, value); }
        }
        
    }
}

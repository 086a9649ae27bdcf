/*
 * Backs the About window. Version and VersionType start from ShareData.UserPropertiesShow, and
 * RangeOfYear builds a year span from the clock. GoToCommand passes a string key to GoTo, which
 * starts the matching web page with Process.Start and records the page switch in the operation
 * log.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Portal.Business;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;
using System.Windows;

namespace SyreBex.ViewModel
{
    public class AboutWindowViewModel : BindableBase
    {
        /// <summary>
        /// Goes to command.
        /// </summary>
        /// <value> The go to command.</value>
        public RelayCommand<object> GoToCommand { get; set; }

        /// <summary>
        /// 错误消息展示事件，避免直接调用视图
        /// </summary>
        public event Action<string> ShowErrorAction;

        /// <summary>
        /// Read once from ShareData when the view model is created; a later change in ShareData
        /// reaches the view only if this property is set again.
        /// </summary>
        private string _version = ShareData.UserPropertiesShow.Version;

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        /// <value>The Version.</value>
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                SetProperty(ref _version, value);
            }
        }

        private string _versionType = ShareData.UserPropertiesShow.VersionType;

        /// <summary>
        /// Gets or sets the VersionType.
        /// </summary>
        /// <value>The VersionType.</value>
        public string VersionType
        {
            get
            {
                return _versionType;
            }
            set
            {
                SetProperty(ref _versionType, value);
            }
        }

        /// <summary>
        /// rangeOfYear.
        /// </summary>
        private string _rangeOfYear;
        /// <summary>
        /// Recomputed on every read from the clock and the fixed start year, with the earlier year
        /// first, so a clock set before that year reverses the order. No change notification is
        /// raised, so a new year shows only on a fresh read.
        /// </summary>
        public string RangeOfYear
        {
            get
            {
                int currentYear = DateTime.Now.Year;
                if (currentYear >= 2019)
                {
                    _rangeOfYear = 2019.ToString() + "-" + currentYear.ToString();
                }
                else
                {
                    _rangeOfYear = currentYear.ToString() + "-" + 2019.ToString();
                }
                return _rangeOfYear;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindowViewModel"/> class.
        /// </summary>
        public AboutWindowViewModel()
        {
            GoToCommand = new RelayCommand<object>(GoTo);
        }

        /// <summary>
        /// GoTo
        /// </summary>
        /// <param name="para">参数</param>
        private void GoTo(object para)
        {
            // para + string.Empty turns null into an empty string, which falls to default and does
            // nothing. Matching is exact and case-sensitive.
            switch (para + string.Empty)
            {
                case "Mail":
                    // Only the Mail case catches a failed launch; in the other cases an exception
                    // from Process.Start leaves GoTo.
                    try
                    {
                        System.Diagnostics.Process.Start(InterfaceDescription.ContactUrl);
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Contact, OperateType.Act, InterfaceDescription.ContactUrl);
                    }
                    catch (Exception ex)
                    {
                        ShowErrorAction?.Invoke(Application.Current.FindResource("AboutWindow_Error_MailProcess") as string);
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                    break;
                case "Club":
                    System.Diagnostics.Process.Start(InterfaceDescription.GalvorioClubUrl);
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.DeviceClub, OperateType.Act, InterfaceDescription.GalvorioClubUrl);
                    break;
                case "Consumer":
                    System.Diagnostics.Process.Start(InterfaceDescription.ConsumerUrl);
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Sg, OperateType.Act, InterfaceDescription.ConsumerUrl);
                    break;
                case "Agreement":
                    // The address joins CASBaseUrl with a path whose file name holds the
                    // lowercased UI language. The same string is formatted again for the log
                    // entry.
                    System.Diagnostics.Process.Start(string.Format(InterfaceDescription.CASBaseUrl + "/AMW/portal/agreements/userAgreement/{0}_userAgreement.html?version=china&reqClientType=1", ShareData.UserPropertiesShow.Language.ToLower()));
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Agreement, OperateType.Act, string.Format(InterfaceDescription.CASBaseUrl + "/AMW/portal/agreements/userAgreement/{0}_userAgreement.html?version=china&reqClientType=1", ShareData.UserPropertiesShow.Language.ToLower()));
                    break;
                case "PrivacyStatement":
                    // Built the same way as in the Agreement case, but with the privacy-statement
                    // path.
                    System.Diagnostics.Process.Start(string.Format(InterfaceDescription.CASBaseUrl + "/AMW/portal/agreements/accPrivacyStatement/{0}_accPrivacyStatement.html?version=china&reqClientType=1", ShareData.UserPropertiesShow.Language.ToLower()));
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.PrivacyStatement, OperateType.Act, string.Format(InterfaceDescription.CASBaseUrl + "/AMW/portal/agreements/accPrivacyStatement/{0}_accPrivacyStatement.html?version=china&reqClientType=1", ShareData.UserPropertiesShow.Language.ToLower()));
                    break;
                default:
                    break;
            }
        }
    }
}

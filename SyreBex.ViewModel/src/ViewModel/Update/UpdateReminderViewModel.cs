/*
 * Prepares the data for an update reminder window and reports the user's choice through events.
 * The constructor fills UpdateReminderInfo first: it stores the update parameters, downloads the
 * update note XML and adds one entry per note line, then sets the version label and the
 * forced-upgrade texts. Both commands write an operation log and raise an event; cancelling also
 * passes whether the upgrade is forced and the parameters' check-time type. CheckPackageSHA256
 * compares a package file's hash with the one in the parameters.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel.Update
{
    public class UpdateReminderViewModel : BindableBase
    {
        #region 数据成员
        public UpdateReminderModel UpdateReminderInfo
        {
            get { return _updateReminderInfo; }
            set { SetProperty(ref _updateReminderInfo, value); }
        }
        public RelayCommand ImmediateUpdateCommand { get; set; }
        public RelayCommand CancleUpdateCommand { get; set; }
        public event Action<bool, CheckUpdaeStatuTimeTypes> CancleUpdateEventHandler;
        public event Action ImmediateUpdateEventHandler;
        #endregion
         /// <summary>
         /// Replaced by the constructor argument in InitWindowData.
         /// </summary>
         private UpdateParameterModel _updateParameterModel=new UpdateParameterModel();
        private UpdateReminderModel _updateReminderInfo = new UpdateReminderModel();
        public UpdateReminderViewModel(UpdateParameterModel updateParameterModel)
        {
            InitWindowData(updateParameterModel);
            ImmediateUpdateCommand = new RelayCommand(ImmediateUpdate);
            CancleUpdateCommand = new RelayCommand(CancleUpdate);
        }
        private void InitWindowData(UpdateParameterModel updateParameterModel)
        {
            // Must be stored before GetExplainInformation, which reads Version and UpdateNoteId
            // from this field.
            _updateParameterModel = updateParameterModel;
            // Runs synchronously inside the constructor, so the download blocks construction; any
            // failure is logged and adds no note entries.
            GetExplainInformation(_updateParameterModel.UpdateNoteInfo.url);
            // A Version of "1.2.3" shows as "V1.2.3".
            _updateReminderInfo.UpdateVersion = "V" + updateParameterModel.Version;
            _updateReminderInfo.ForceUpgrade = updateParameterModel.ForceUpgrade;
            if (updateParameterModel.ForceUpgrade)
            {
                _updateReminderInfo.LinkInformation = Application.Current.FindResource("Uninstall_Cloud_Space_CancelButton") as string;
                _updateReminderInfo.TipMessageVisibility = Visibility.Visible;
            }
            else
            {
                _updateReminderInfo.LinkInformation = Application.Current.FindResource("New_Button_Cancel") as string;
                // Hidden still reserves the tip's layout space, so the layout matches the forced
                // case.
                _updateReminderInfo.TipMessageVisibility = Visibility.Hidden;
            } 
        }
        #region 命令操作
        /// <summary>
        /// 立即更新
        /// </summary>
        private void ImmediateUpdate()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.USER_EXIT_UPDATE, OperateType.OUTSIDE, 1, null, 0, OprTypeDelayedFlag.PRECEDING_DEL);
            ImmediateUpdateEventHandler?.Invoke();
        }
        /// <summary>
        /// 取消更新
        /// </summary>
        private void CancleUpdate()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.USER_CANCEL_UPDATE, OperateType.OUTSIDE, 1, null, 0, OprTypeDelayedFlag.PRECEDING_DEL);
            CancleUpdateEventHandler?.Invoke(_updateReminderInfo.ForceUpgrade, _updateParameterModel.CheckUpdaeStatuTimeType);
        }
        #endregion
        #region  解析更新说明
        private void GetExplainInformation(string url)
        {
            try
            {
                // Path.GetFileName also splits on '/', so a URL ending in "/notes.xml" gives
                // "notes.xml".
                var xmlfile = Path.GetFileName(url);
                //先创建url中文件的parerentPath
                var dirPath = "LiveUpdateSyreBex\\full\\";
                var parentPath = Path.Combine(FileHelper.UserLocalPath, dirPath);
                // The whole folder is removed each time, so only the note for the current version
                // remains on disk.
                if (Directory.Exists(Path.Combine(parentPath)))
                {
                    FileHelper.DeleteFolderAndFiles(parentPath);
                }
                //再创建包含xml文件的files

                var filesPath = Path.Combine(parentPath, _updateParameterModel.Version);
                // File.Exists is false for a directory, so this branch runs every time;
                // CreateDirectory does nothing when the folder already exists.
                if (!File.Exists(filesPath))
                {
                    Directory.CreateDirectory(filesPath);
                }

                using (WebClient client = new WebClient())
                {
                    // DownloadFile blocks until the file is written and replaces a file of the
                    // same name.
                    client.DownloadFile(new Uri(url), Path.Combine(filesPath, xmlfile));
                }
                LogHelper.WriteTraceLog(ModuleType.CLIENT_UPGRADE,    UpLogType.CONFIRM_UPGRADE_MSG  , GetType().Name, nameof(ParseXmlFileDate), " start  ParseXmlFile  explain");
                var informations = ParseXmlFileDate(Path.Combine(filesPath, xmlfile));
                LogHelper.WriteTraceLog(ModuleType.CLIENT_UPGRADE,    UpLogType.CONFIRM_UPGRADE_MSG  , GetType().Name, nameof(ParseXmlFileDate), " over  ParseXmlFile  explain");
                foreach (var information in informations)
                {
                    _updateReminderInfo.UpdateInformations.Add(new UpdateInformation { Information = information });
                }
                LogHelper.WriteTraceLog(ModuleType.CLIENT_UPGRADE,    UpLogType.CONFIRM_UPGRADE_MSG  , nameof(UpdateReminderViewModel), nameof(GetExplainInformation), "GetExplainInformation-Exception");
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:GetExplainInformation-Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Expects a resource root whose children are named by language code; the child matching
        /// the user's language, ignoring case, must have a first child carrying name and value
        /// attributes. Returns an empty array when nothing matches or loading fails, and a later
        /// matching node replaces an earlier result.
        /// </summary>
        private string[] ParseXmlFileDate(string xmlFile)
        {
            var result = new string[] { };
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(xmlFile);
                // A file without a resource root gives null here, and the loop's
                // NullReferenceException is caught below, returning the empty array.
                XmlNode rootnode = xmlDocument.SelectSingleNode("resource");
                foreach (XmlNode node in rootnode.ChildNodes) //  resource 节点下的所有子节点
                {
                    //先提取当前语言xml节点
                    if (ShareData.UserPropertiesShow.Language.ToUpper().Equals(node.Name.ToUpper()) && node.HasChildNodes)
                    {
                        //找到 服务端下发文件id对应的 value
                        foreach (XmlAttribute att in node.FirstChild.Attributes)
                        {
                            // Attribute order matters: a name attribute that differs from
                            // UpdateNoteId stops the scan before value is read, but a value
                            // attribute placed before name is taken without the check.
                            if (att.Name == "name" && att.Value != _updateParameterModel.UpdateNoteId)
                            {
                                break;
                            }
                            if (att.Name == "value")
                            {
                                // Splits on the literal text "/n" in either case: "Fix A/nFix B"
                                // gives "Fix A" and "Fix B".
                                result = Regex.Split(att.Value, "/n", RegexOptions.IgnoreCase);
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                //记录日志
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:ParseXmlFileDate-Exception:" + e1.Message);
            }
            return result;
        }
        #region 检查文件是否被改变
        /// <summary>
        /// 检查安装包的SHA256是否与服务端下发的一致
        /// </summary>
        private bool CheckPackageSHA256(string packagefile) {
            // A missing file returns false without hashing.
            if (!File.Exists(packagefile)) {
                return false;
            }
            var sha256 = UpdateHelper.HashFile(packagefile, "sha256");
            var sha256Service = _updateParameterModel.PackageFileInfo.hash;
            // Compared after upper-casing both, so hashes that differ only in letter case match.
            if (sha256.ToUpper() == sha256Service.ToUpper())
            {
                LogHelper.WriteTraceLog(ModuleType.CLIENT_UPGRADE, UpLogType.PRE_UPGRADE_MSG, GetType().Name, nameof(CheckPackageSHA256), nameof(CheckPackageSHA256), "sucess sha256 of package");
                return true;
            }
            LogHelper.WriteTraceLog(ModuleType.CLIENT_UPGRADE, UpLogType.PRE_UPGRADE_MSG, GetType().Name, nameof(CheckPackageSHA256), nameof(CheckPackageSHA256), "fail sha256 of package");
            // A package whose hash differs is deleted before false is returned.
            File.Delete(packagefile);
            return false;
        }
        #endregion
        #endregion
    }
}

/*
 * Collects a problem report from the window (description, contact details, frequency flags,
 * picture attachments and an upload-log option) and submits it to the feedback service. The three
 * commands forward to private handlers, and results go back to the view through events, never
 * through direct UI calls. CommitFeedBack runs in two stages on a pool thread. First, if
 * requested, it zips the local log folders and uploads them through a domain, upload-info, upload
 * and confirm exchange. Second, it uploads each picture for an attachment id and posts the
 * feedback with those ids and, when confirmed, the log link. A flag blocks a second submit while
 * one is running or after one has succeeded.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static SyreBex.Service.FeedBackLogRequest;
using Application = System.Windows.Application;

namespace SyreBex.ViewModel
{
    public class ProblemFeedbackWindowViewModel : BindableBase
    {
        public ProblemFeedbackWindowViewModel()
        {
            // Each command calls a private handler with no parameter and no can-execute check;
            // re-entry for commit is guarded inside the handler.
            AddPicCommand = new RelayCommand(AddPic);
            CommitFeedBackCommand = new RelayCommand(this.CommitFeedBack);
            CancelFeedBackCommand = new RelayCommand(this.CancelFeedBack);
        }

        #region 属性
        private int _problemFeedbackCount = 0;
        public int ProblemFeedbackCount
        {
            get { return _problemFeedbackCount; }
            set
            {
                _problemFeedbackCount = value;
                OnPropertyChanged("ProblemFeedbackCount");
            }

        }

        private string _warningNotice = "";
        /// <summary>
        /// 警示语
        /// </summary>
        public string WarningNotice
        {
            get { return _warningNotice; }
            set
            {
                _warningNotice = value;
                OnPropertyChanged("WarningNotice");
            }
        }

        /// <summary>
        /// 文件的路径
        /// </summary>
        private List<FileSimpleInfo> _lstPicturePath = new List<FileSimpleInfo>();
        /// <summary>
        /// The setter raises change notification only when the whole list is replaced, not when
        /// items are added to the existing list. CommitFeedBack uploads every entry as a separate
        /// attachment.
        /// </summary>
        public List<FileSimpleInfo> LstPicturePath
        {
            get { return _lstPicturePath; }
            set
            {
                _lstPicturePath = value;
                OnPropertyChanged("LstPicturePath");
            }
        }

        private string _questionDescription = "";
        /// <summary>
        /// 问题描述
        /// </summary>
        public string QuestionDescription
        {
            get { return _questionDescription; }
            set
            {
                _questionDescription = value;
                OnPropertyChanged("QuestionDescription");
            }
        }
        private string _questionContactInformation = "";
        /// <summary>
        /// 联系方式
        /// </summary>
        public string QuestionContactInformation
        {
            get { return _questionContactInformation; }
            set
            {
                _questionContactInformation = value;
                OnPropertyChanged("QuestionContactInformation");
            }
        }

        /// <summary>
        /// 上传日志
        /// </summary>
        private bool _isUploadFeedbackLog;
        /// <summary>
        /// When true, CommitFeedBack runs the log zip and upload stage before posting the feedback;
        /// when false that stage is skipped and no log link is sent.
        /// </summary>
        public bool IsUploadFeedbackLog
        {
            get { return _isUploadFeedbackLog; }
            set
            {
                _isUploadFeedbackLog = value;
                OnPropertyChanged("IsUploadFeedbackLog");
            }
        }

        /// <summary>
        /// The four frequency flags are independent booleans and nothing here makes them exclusive;
        /// GetFrequency uses the first true one it meets while enumerating its dictionary.
        /// </summary>
        private bool _frequencyRarely;
        public bool FrequencyRarely
        {
            get { return _frequencyRarely; }
            set
            {
                _frequencyRarely = value;
                OnPropertyChanged("FrequencyRarely");
            }
        }

        private bool _frequencyOnce;
        public bool FrequencyOnce
        {
            get { return _frequencyOnce; }
            set
            {
                _frequencyOnce = value;
                OnPropertyChanged("FrequencyOnce");
            }
        }

        private bool _frequencyMultipleTimes;
        public bool FrequencyMultipleTimes
        {
            get { return _frequencyMultipleTimes; }
            set
            {
                _frequencyMultipleTimes = value;
                OnPropertyChanged("FrequencyMultipleTimes");
            }
        }

        private bool _frequencyAlways;
        public bool FrequencyAlways
        {
            get { return _frequencyAlways; }
            set
            {
                _frequencyAlways = value;
                OnPropertyChanged("FrequencyAlways");
            }
        }

        #endregion

        #region 命令
        public RelayCommand AddPicCommand { get; set; }
        public RelayCommand CommitFeedBackCommand { get; set; }
        public RelayCommand CancelFeedBackCommand { get; set; }
        #endregion

        #region 事件
        /// <summary>
        /// CommitProblemFeedbackAction receives "Cancel" or "Success", and
        /// ProblemFeedbackErrorAction signals a failed submit. Handlers for the commit and error
        /// events are invoked from inside Task.Run, so they run on a pool thread.
        /// </summary>
        public event Action ShowOperatingWindowAction;
        public event Action ProblemFeedbackErrorAction;
        public event Action<string> CommitProblemFeedbackAction;
        public event Action AddPicAction;
        #endregion


        /// <summary>
        /// Submit gate: cleared when a commit starts and set again only on a failed or thrown
        /// commit, so after a success further commits are ignored.
        /// </summary>
        private bool canUseProblemFeedBack = true;

        /// <summary>
        /// 添加图片
        /// </summary>
        private void AddPic()
        {
            // Picture selection is left to whichever handler is attached; this method itself never
            // touches LstPicturePath.
            if (AddPicAction != null)
            {
                AddPicAction();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void CancelFeedBack()
        {
            // Cancel reuses the commit event with the "Cancel" argument rather than a separate
            // event.
            if (CommitProblemFeedbackAction != null)
            {
                CommitProblemFeedbackAction("Cancel");
            }
        }

        /// <summary>
        /// 问题频率
        /// </summary>
        /// <returns></returns>
        private string GetFrequency()
        {
            // Builds a map from resource keys to the frequency flags and returns the localized
            // label of a true flag plus a colon. For example, with only FrequencyAlways set it
            // returns that resource's text followed by ":". With no flag set it returns "". A
            // missing resource makes FindResource throw, which is logged and also yields "".
            try
            {
                Dictionary<string, bool> dictFrequency = new Dictionary<string, bool>();
                dictFrequency.Add("ProblemFeedbackWindowRadioFrequencyRarely", FrequencyRarely);
                dictFrequency.Add("ProblemFeedbackWindowRadioFrequencyOnce", FrequencyOnce);
                dictFrequency.Add("ProblemFeedbackWindowRadioFrequencyMultipleTimes", FrequencyMultipleTimes);
                dictFrequency.Add("ProblemFeedbackWindowRadioFrequencyAlways", FrequencyAlways);
                foreach (var item in dictFrequency)
                {
                    if (item.Value)
                    {
                        return (Application.Current.FindResource(item.Key) as string) + ":";
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 提交反馈
        /// </summary>
        private async void CommitFeedBack()
        {
            // The check and reset happen on the calling thread before the first await, so a second
            // click during a running submit returns here at once.
            if (!canUseProblemFeedBack)
            {
                return;
            }
            canUseProblemFeedBack = false;
            string strResponse = "";
            // Declared outside the task body so results of the log stage (confirmation, upload
            // info and zip name) carry over to the submit stage.
            UploadLogSuccess uploadLogSuccess = null;
            GetUploadInfo getUploadInfoJson = null;
            var fileSimpleInfo = new FileSimpleInfo();
            // The waiting window opens before the background work starts and is closed in the
            // finally block at the end of the task.
            AppManager.Instance.App?.OpenWaitingWindow(Application.Current.FindResource("Dialog_Title_Operating") as string);

            // All network and file work runs on the thread pool. Every exception inside is caught,
            // so nothing escapes this async void method.
            await Task.Run(() =>
            {
                try
                {
                    #region 上传日志
                    // Begin and end trace entries bracket the log stage even when
                    // IsUploadFeedbackLog is false.
                    LogHelper.WriteBeginTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "CommitFeedBackLogPart", "CommitFeedBackLogPart:Start");
                    if (IsUploadFeedbackLog)
                    {
                        try
                        {
                            if (File.Exists(FileHelper.UserLocalPath + "\\logFeedback.zip"))
                            {
                                FileHelper.DeleteFile(FileHelper.UserLocalPath + "logFeedback.zip");
                            }
                            // Stages both log folders under logFeedback, zips that folder into
                            // logFeedback.zip, then removes the staging folder so only the archive
                            // remains.
                            ZipHelper.CopyDir(FileHelper.UserLocalPath + "log", FileHelper.UserLocalPath + "logFeedback\\log");
                            ZipHelper.CopyDir(FileHelper.UserLocalPath + "GalvorioDriveLog", FileHelper.UserLocalPath + "logFeedback\\GalvorioDriveLog");
                            ZipHelper.CreateZip(FileHelper.UserLocalPath + "logFeedback", FileHelper.UserLocalPath + "logFeedback.zip");
                            FileHelper.DeleteFolderAndFiles(FileHelper.UserLocalPath + "logFeedback");
                            LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "RebuildLogFeedback.zip");

                            // Step one asks the feedback log service for the upload server domain
                            // and an access token, which the later steps use in their URLs and as
                            // the token.
                            var feedBackLogRequest = new FeedBackLogRequest(InterfaceDescription.FeedBackLogUrl + InterfaceDescription.FeedBackLogGetServerDomain + "?appID=APP_ID_PLACEHOLDER", "", FeedBackLogRequestType.FeedBackLogRequestEnum.FeedBackLogGetServerDomain, getUploadInfoJson, fileSimpleInfo, null);
                            var serverDomain = JsonConvert.DeserializeObject<GetUploadserverDomain>(feedBackLogRequest.GetResponse());
                            LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, serverDomain.serverDomain);

                            // fileSimpleInfo is filled only here, after the first request was
                            // built with it empty, so the upload-info and upload steps describe
                            // logFeedback.zip.
                            fileSimpleInfo.fileName = "logFeedback.zip";
                            fileSimpleInfo.filePath = FileHelper.UserLocalPath + "logFeedback.zip";
                            var getUploadInfoRequest = new FeedBackLogRequest("https://" + serverDomain.serverDomain + InterfaceDescription.FeedBackLogGetUploadInfo + "?appID=APP_ID_PLACEHOLDER", serverDomain.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.FeedBackLogGetFileUpload, getUploadInfoJson, fileSimpleInfo, null);
                            getUploadInfoRequest.fileSimpleInfo = fileSimpleInfo;
                            getUploadInfoJson = JsonConvert.DeserializeObject<GetUploadInfo>(getUploadInfoRequest.GetResponse());
                            // Only the first entry of the returned upload list is used as the
                            // upload target; the same entry supplies the log link sent with the
                            // feedback.
                            string uploadedFileUrl = getUploadInfoJson.uploadInfoList[0].uploadUrl;
                            LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, uploadedFileUrl);

                            // The upload request returns "OK" when it succeeds; any other text
                            // skips the confirm step and leaves uploadLogSuccess null.
                            string resp = new FeedBackLogRequest.FeedBackUploadLogRequest(uploadedFileUrl, getUploadInfoJson, fileSimpleInfo, "obs.upload.example").GetResponse();
                            LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, resp);
                            if (resp == "OK")
                            {
                                // Step four asks the server to confirm the upload; its reason
                                // field decides later whether the log is attached to the feedback.
                                var judgeUploadRequest = new FeedBackLogRequest("https://" + serverDomain.serverDomain + InterfaceDescription.FeedBackLogUploadSuccessInfo + "?appID=APP_ID_PLACEHOLDER", serverDomain.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.FeedBackLogJudgeUploadSuccess, getUploadInfoJson, fileSimpleInfo, null);
                                uploadLogSuccess = JsonConvert.DeserializeObject<UploadLogSuccess>(judgeUploadRequest.GetResponse());
                                LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, uploadLogSuccess.reason);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the log stage is logged and swallowed, so the
                            // feedback is still submitted, just without a log link.
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                    LogHelper.WriteEndTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "CommitFeedBackLogPart", "CommitFeedBackLogPart:End");
                    #endregion

                    #region 提交反馈
                    LogHelper.WriteBeginTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "CommitFeedBack", "CommitFeedBack:Start");
                    //获取附件列表
                    List<string> attendIdList = new List<string>();
                    // Each picture gets its own attachment request. Only a non-empty response
                    // whose responseCode is "200" adds its attachId. Parse errors are logged and
                    // the loop moves on, so failed pictures are silently left out.
                    if (LstPicturePath != null && LstPicturePath.Count > 0)
                    {
                        LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "FeedBackGetAttachIdCount", LstPicturePath.Count.ToString());
                        foreach (var item in LstPicturePath)
                        {
                            FeedBackAnnexRequest request = new FeedBackAnnexRequest(InterfaceDescription.FeedBackAnnexUrl, "");
                            request.IsAnnex = true;
                            request.fileSimpleInfo = item;
                            strResponse = request.GetResponse();
                            if (!string.IsNullOrEmpty(strResponse))
                            {
                                try
                                {
                                    ProblemAnnexFeedbackModel annexFeedbackModel = JsonConvert.DeserializeObject<ProblemAnnexFeedbackModel>(strResponse);
                                    if (annexFeedbackModel.responseCode != null && annexFeedbackModel.responseCode.Equals("200"))
                                    {
                                        attendIdList.Add(annexFeedbackModel.responseData.attachId);
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.WriteErrorLog(e.Message);
                                }
                            }
                        }
                    }
                    // The final request carries the form data with IsAnnex false, unlike the
                    // per-picture requests above.
                    FeedBackAnnexRequest request3 = new FeedBackAnnexRequest(InterfaceDescription.FeedBackWithAnnexUrl, "");
                    request3.IsAnnex = false;
                    // The log is referenced only when the confirm step reported reason "success";
                    // otherwise the feedback goes out with no log path or upload URL.
                    if (uploadLogSuccess != null && uploadLogSuccess.reason == "success")
                    {
                        request3.logPath = fileSimpleInfo.fileName;
                        var uploadUrl = new LogZipBean()
                        {
                            filename = fileSimpleInfo.fileName,
                            url = getUploadInfoJson.uploadInfoList[0].uploadUrl
                        };
                        request3.uploadUrls.Add(uploadUrl);
                    }
                    request3.ModelCode = OSHelper.GetOSVersion();
                    request3.CountryCode = Application.Current.Resources["CountryCode"].ToString();

                    // Strips the characters & < > " ' ( ) from both free-text fields; for example
                    // "a<b>(c)" becomes "abc".
                    Regex r = new Regex("[&<>\"'()]");
                    string temQuestionDescription = r.Replace(QuestionDescription, "");
                    // The frequency label is prepended to the description, so "Always:" plus the
                    // text forms the question; with no flag chosen the description is sent alone.
                    request3.Question = GetFrequency() + temQuestionDescription;
                    string temQuestionContactInformation = r.Replace(QuestionContactInformation, "");
                    request3.QusetionContactInformation = temQuestionContactInformation;
                    request3.attendId = attendIdList;
                    strResponse = request3.GetResponse();
                    // A null response model counts as failure. If responseCode itself is null,
                    // Equals throws and the outer catch reports the error instead.
                    var n = JsonConvert.DeserializeObject<ProblemNewFeedbackModel>(strResponse);
                    if (n != null && n.responseCode.Equals("200"))
                    {
                        if (CommitProblemFeedbackAction != null)
                        {
                            CommitProblemFeedbackAction("Success");
                        }
                        LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "CommitFeedBack", "CommitFeedBack:Success");
                    }
                    else
                    {
                        if (ProblemFeedbackErrorAction != null)
                        {
                            ProblemFeedbackErrorAction();
                        }
                        LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.FeedBackWindowOperateLogFalg, this.GetType().Name, "CommitFeedBack", "CommitFeedBack:Fail");
                        // Reopening the gate only on failure lets the user retry, while a
                        // successful submit stays locked.
                        this.canUseProblemFeedBack = true;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Unexpected errors are written both to the local error log and as an operate
                    // log entry before the view is told the submit failed.
                    LogHelper.WriteErrorLog(ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.FeedBackWindowOperateLogFalg, ex.Message);
                    if (ProblemFeedbackErrorAction != null)
                    {
                        ProblemFeedbackErrorAction();
                    }
                    this.canUseProblemFeedBack = true;
                }
                finally
                {
                    // Runs on every path, including early failures, so the waiting window opened
                    // before the task is always dismissed when an app instance exists.
                    AppManager.Instance.App?.CloseWaitingWindow();
                }
            });
        }

    }
}

/*
 * Handles sound-recording requests from the portal. Play resolves a playable URL for a recording
 * and hands it to SoundPlayManager, and DownloadFile turns a JSON list of recordings into
 * OrignDownload tasks. The other actions forward straight to the player. When the URL lookup
 * returns nothing or Play throws, RecordEndException stops the player and sends an End message
 * through the Messenger. SoundPlayModel is the JSON shape that Play reads.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.Portal.Business
{
    public class SoundRecording : BaseDownload
    {
        /// <summary>
        /// The waiting window opens only for non-empty input. It is closed in finally on every
        /// later path, including the return after playback starts. A null model or an empty
        /// fullpath ends without calling RecordEndException.
        /// </summary>
        public async void Play(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            //播放详情等场景
            AppManager.Instance.App.OpenWaitingWindow();
            try
            {
                var soundModel = Newtonsoft.Json.JsonConvert.DeserializeObject<SoundPlayModel>(json);
                LogHelper.WriteTraceLog("SoundRecord BeforeGetSoundUrl");
                if (soundModel != null && !string.IsNullOrEmpty(soundModel.fullpath))
                {

                    // The URL comes from the server path via GetSoundUrl. The MediaModel keeps
                    // both, with name as the file name.
                    string url = GetSoundUrl.GetSoundPath(soundModel.fullpath);
                    if (!string.IsNullOrEmpty(url))
                    {
                        MediaModel media = new MediaModel
                        {
                            fileurl = url,
                            filename = soundModel.name,
                            serverPath  = soundModel.fullpath
                        };
                        LogHelper.WriteTraceLog("SoundRecord AppManager-Play");
                        AppManager.Instance.SoundPlayManager.Play(media);
                        return;
                    }
                    else
                    {
                        RecordEndException();
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
                RecordEndException();
            }
            finally
            {
                AppManager.Instance.App.CloseWaitingWindow();
            }
        }

        /// <summary>
        /// Stops playback first, then notifies SoundEndPCCallCommand with module Sound, the method
        /// name End and the single argument true.
        /// </summary>
        private void RecordEndException()
        {
            AppManager.Instance.SoundPlayManager.End();
            PCCallPortalEventArgs eventArgs = new PCCallPortalEventArgs(ModuleType.Sound, "End", new object[] { true });
            Messenger.Instance().Notify("SoundEndPCCallCommand", eventArgs);
        }

        public void Pause(string json)
        {
            AppManager.Instance.SoundPlayManager.Pause();
        }
        public void Delete(string paths)
        {
            AppManager.Instance.SoundPlayManager.Delete(paths);
        }

        /// <summary>
        /// The argument is JSON for a list of SoundModel, not a URL. Each task stores the server
        /// path as RelativePath, with no ServerPath. The operation log records the count even when
        /// it is 0, and AddDownloadTasks is called with an empty list when the JSON is null.
        /// </summary>
        public override void DownloadFile(string url)
        {
            ///录音详情 单个录音下载
            List<SoundModel> sounds = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SoundModel>>(url);
            List<DownloadTask> tasks = new List<DownloadTask>();
            if (sounds != null)
            {
                LogHelper.WriteBeginTraceLog(ModuleType.Sound, UpLogType.Download,this.GetType().Name, "DownloadFile", sounds.Count.ToString());

                if (sounds.Count > 0)
                {
                    //先添加所有事件到任务管理器
                    foreach (SoundModel sound in sounds)
                    {
                        DownloadTask task = new DownloadTask();
                        string transId = Guid.NewGuid().ToString();
                        task.TaskType = TaskType.OrignDownload;
                        task.TransferId = transId;
                        // The extension is taken from the last '.' of the server path; a path
                        // without '.' gives an empty extension.
                        int k1 = sound.fullpath.LastIndexOf(".");
                        string exten = k1 >= 0 ? sound.fullpath.Substring(k1) : string.Empty;
                        // Name Meeting with path rec/a.m4a gives Sound\Meeting.m4a on Windows. The
                        // extension is appended before cleaning, so invalid characters in either
                        // part are replaced.
                        task.FileName = ModuleType.Sound.ToString() + System.IO.Path.DirectorySeparatorChar + ToLocalFileName(sound.name+exten);
                        task.StartTime = DateTime.Now;
                        task.RelativePath = sound.fullpath;
                        task.TotalLength = Convert.ToInt64(sound.size);
                        tasks.Add(task);
                    }
                }
                //录音下载日志埋点
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BatchDownloadSoundsTreeList, OperateType.Act,
                    new Dictionary<string, object> { { "num", sounds.Count } });
            }

            AppManager.Instance.TransferManager.AddDownloadTasks(tasks, TaskType.OrignDownload);
        }
        public void End(string json)
        {
            AppManager.Instance.SoundPlayManager.End();
        }

        /// <summary>
        /// Invalid file-name characters become '_'. A name made only of dots and spaces also has
        /// its dots replaced, and null gives an empty string.
        /// </summary>
        private static string ToLocalFileName(string name)
        {
            string fileName = name ?? string.Empty;
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            if (fileName.Trim('.', ' ').Length == 0)
            {
                fileName = fileName.Replace('.', '_');
            }
            return fileName;
        }
    }
    /// <summary>
    /// In this file only fullpath and name are read, by Play; the other properties are filled from
    /// the same JSON by name.
    /// </summary>
    public class SoundPlayModel
    {
        public string playStatus
        {
            get;
            set;
        }
        public string fullpath
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }

        public string select
        {
            get;
            set;
        }
        public string sslUrl
        {
            get;
            set;
        }
        public string dUrl
        {
            get;
            set;
        }
        public string pUrl
        {
            get;
            set;
        }
        public string md5
        {
            get;
            set;
        }
        public string createTime
        {
            get;
            set;
        }

        public string s_index
        {
            get;
            set;
        }
    }
}

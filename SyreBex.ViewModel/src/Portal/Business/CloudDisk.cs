/*
 * Turns JSON requests from the portal into cloud-disk and drive transfers, logging each one and
 * handing the work to AppManager.Instance.TransferManager. Cloud-disk uploads and drag-drops root
 * the target under ShareData.CloudDiskPath, while the drive methods pass the server path through
 * unchanged and refuse to run while data migration is pending. DownloadFile builds DownloadTask
 * entries from the listed files and from folders expanded through batched NSP queries, and
 * DriveDownload maps entries to DriveFile objects. Both download methods run their work in
 * Task.Run, then always send a "TransferCompletePCCallCommand" message that re-enables operations
 * on "/" and queue whatever was collected. Both are async void, so callers cannot await them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System.IO;

namespace SyreBex.Portal.Business
{
    public class CloudDisk : BaseDownload
    {
        public void Upload(string json)
        {
            // No null check follows, so JSON that deserializes to null throws at the logging call
            // before any transfer starts.
            var files = JsonConvert.DeserializeObject<CloudDiskUploadType>(json);

            LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskUpload, GetType().Name, nameof(Upload), files.uploadserverpath.ToString() + files.uploadtype.ToString());
            BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskUpload, new Dictionary<string, object>()
                        {
                            {nameof(Upload),files.uploadserverpath.ToString() + files.uploadtype.ToString()}
                        });

            // The root itself gets a trailing slash and any other target is appended to the root.
            // For example, with root "/r", "/r" gives "/r/" and "/docs" gives "/r/docs".
            if (Equals(files.uploadserverpath, ShareData.CloudDiskPath))
            {
                AppManager.Instance.TransferManager.UploadCloudDisk(files.uploadtype,ShareData.CloudDiskPath + "/");
            }
            else
            {
                AppManager.Instance.TransferManager.UploadCloudDisk(files.uploadtype,ShareData.CloudDiskPath + files.uploadserverpath);

            }
        }

        /// <summary>
        /// Tasks are only collected here and are queued once, in the finally block, so tasks
        /// gathered before an exception are still queued.
        /// </summary>
        public override async void DownloadFile(string json)
        {
            var data = JsonConvert.DeserializeObject<CloudDiskModel>(json);
            var cloudDiskModel = data;
            var downloadTasks = new List<DownloadTask>();

            // Null JSON does nothing at all: no waiting window, no message, no queued tasks.
            if (cloudDiskModel != null)
            {
                // Opened on the calling thread and closed in the finally block on the pool thread.
                AppManager.Instance.App.OpenWaitingWindow();
                await Task.Run(() =>
                    {
                        try
                        {
                            // A null files or floders list throws here or below, and the outer
                            // catch logs it before the finally block runs.
                            LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskDownload, GetType().Name, nameof(DownloadFile), cloudDiskModel.files.Count().ToString());
                            BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskDownload, new Dictionary<string, object>()
                        {
                            {nameof(DownloadFile),cloudDiskModel.files.Count()}
                        });
                            // Each top-level file becomes one task. FileName is the drive label
                            // plus the name, such as "Galvorio Drive\a.pdf" on Windows.
                            // RelativePath puts CloudDiskPath in front of item.path. A non-numeric
                            // blobSize makes Convert.ToInt64 throw, which ends the whole
                            // collection step.
                            if (cloudDiskModel.files.Count > 0)
                            {
                                foreach (var item in cloudDiskModel.files)
                                {
                                    var downloadTask = new DownloadTask();
                                    var id = Guid.NewGuid().ToString();

                                    downloadTask.TaskType = Common.Enum.TaskType.DownloadCloudDisk;
                                    downloadTask.TransferId = id;
                                    downloadTask.FileName = "Galvorio Drive" + System.IO.Path.DirectorySeparatorChar + item.name;
                                    downloadTask.StartTime = System.DateTime.Now;
                                    downloadTask.RelativePath = ShareData.CloudDiskPath + item.path;
                                    downloadTask.TotalLength = Convert.ToInt64(item.blobSize);

                                    downloadTasks.Add(downloadTask);
                                }
                                OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.PCCLIENT_DOWNLOAD_ASS_CLOUDDISK_10_1, Common.Enum.OperateType.Operate, new Dictionary<string, object>
                            {
                                {"num", cloudDiskModel.files.Count}
                            });
                            }

                            // Each folder has its own try, so a failing folder is logged and the
                            // next one is still processed. Tasks already added from the failing
                            // folder stay in the list.
                            if (cloudDiskModel.floders.Count > 0)
                            {
                                foreach (var item in cloudDiskModel.floders)
                                {
                                    try
                                    {
                                        // The list starts with the folder's unrooted path and is
                                        // passed to GetFileList together with the rooted path.
                                        // Whatever it holds afterwards is what gets queried.
                                        List<string> lists = new List<string>();
                                        lists.Add(item.path);
                                        GetFilesFromNSP.GetFileList(ShareData.CloudDiskPath + item.path, lists);

                                        int mergeDirectorySize = 100;
                                        int mergeIndex = 0;
                                        int collectCount = 0;
                                        // The query runs in batches of 100 paths. With 250
                                        // entries, mergeIndex 0, 1 and 2 take entries 0-99,
                                        // 100-199 and 200-249, and the loop stops at 3 because 300
                                        // is not below 250.
                                        while (mergeIndex * mergeDirectorySize < lists.Count())
                                        {
                                            // A synchronous request on the pool thread, carrying
                                            // the user's AT and this batch only.
                                            var response1 = PCInterfaceFactory.Instance.HttpRequest<NSPResponse>(NSPRequestType.QueryFolderFilesInfo, new GetDownlodAttr(ShareData.UserInfo.AT, lists.Skip(mergeIndex * mergeDirectorySize).Take(mergeDirectorySize).ToList()));

                                            // A null response skips the batch, but mergeIndex
                                            // still advances, so the loop cannot stall.
                                            if (response1 != null)
                                            {
                                                if (response1.failList != null && response1.failList.Count > 0)
                                                {
                                                    foreach (var fail in response1.failList)
                                                    {
                                                        // An errCode of 103 on any entry aborts the whole
                                                        // download. The failure list is checked before the
                                                        // success list, so successes in the same batch are
                                                        // dropped as well.
                                                        if (103 == fail.errCode)
                                                        {
                                                            AppManager.Instance.App.CloseWaitingWindow();
                                                            AppManager.Instance.App.DirectoryNotExist();
                                                            // The return still runs the finally block. It closes
                                                            // the waiting window a second time, sends the
                                                            // message and queues this emptied list, so nothing
                                                            // from earlier files or folders is downloaded.
                                                            downloadTasks.Clear();
                                                            return;
                                                        }
                                                    }
                                                }
                                                if (response1.successList != null && response1.successList.Count > 0)
                                                {
                                                    // Counts every success entry, including the skipped
                                                    // root directory, and is logged against
                                                    // lists.Count() after the loop.
                                                    collectCount += response1.successList.Count();
                                                    foreach (var item1 in response1.successList)
                                                    {
                                                        // Directories get a trailing platform separator. The
                                                        // entry whose name equals CloudDiskPath is skipped
                                                        // so that the root is not queued as a task of its
                                                        // own.
                                                        if (item1.type == "Directory")
                                                        {
                                                            if (item1.name == ShareData.CloudDiskPath)
                                                            {
                                                                continue;
                                                            }
                                                            item1.name = item1.name + System.IO.Path.DirectorySeparatorChar;
                                                        }
                                                        // Drops the first character and turns '/' into the
                                                        // platform separator. "/r/sub/a.txt" becomes
                                                        // "r\sub\a.txt" on Windows, and a directory "/r/sub"
                                                        // becomes "r\sub\" because the separator was
                                                        // appended earlier.
                                                        var fileName = item1.name.Substring(1).Replace('/', System.IO.Path.DirectorySeparatorChar);
                                                        var downloadTask = new DownloadTask();
                                                        var id = Guid.NewGuid().ToString();
                                                        downloadTask.TaskType = Common.Enum.TaskType.DownloadCloudDisk;
                                                        downloadTask.TransferId = id;
                                                        // Everything before the first separator is replaced
                                                        // by the drive label. For example, "a\b\c.txt"
                                                        // becomes "Galvorio Drive\b\c.txt". A name with no
                                                        // separator makes IndexOf return -1 and Substring
                                                        // throw, which aborts this folder only.
                                                        downloadTask.FileName = "Galvorio Drive" + fileName.Substring(fileName.IndexOf(System.IO.Path.DirectorySeparatorChar));
                                                        downloadTask.StartTime = System.DateTime.Now;
                                                        // Takes the server name as returned, with no
                                                        // CloudDiskPath added as the top-level file branch
                                                        // does. For directories it includes the appended
                                                        // separator, so "/r/sub" is stored as "/r/sub\" on
                                                        // Windows.
                                                        downloadTask.RelativePath = item1.name;
                                                        downloadTask.TotalLength = Convert.ToInt64(item1.size);

                                                        downloadTasks.Add(downloadTask);
                                                    }
                                                }
                                            }
                                            mergeIndex++;
                                        }


                                        // Logs, per folder, how many paths were queried and how
                                        // many success entries came back.
                                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskDownloadResult, GetType().Name, nameof(DownloadFile), Pairing.PairedWith("filesCount", lists.Count()), Pairing.PairedWith("downloadInfo", collectCount));
                                        BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskDownloadResult, new Dictionary<string, object>()
                                        {
                                            {nameof(DownloadFile), lists.Count()},
                                            {"downloadInfo",collectCount}
                                        });

                                        OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.CLOUD_DISK_CILCK_PC_10_1, Common.Enum.OperateType.Operate, new Dictionary<string, object>
                                        {
                                            {"num", lists.Count()}
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        // Per-folder failures end up here, for example a name
                                        // without any separator, and the loop moves on to the next
                                        // folder.
                                        LogHelper.WriteErrorLog(ex);
                                        BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskDownloadResult, new Dictionary<string, object>()
                                        {
                                            {nameof(DownloadFile),ex.Message}
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached by failures outside a folder's own try, such as a null list
                            // or a bad blobSize.
                            LogHelper.WriteErrorLog(ex);
                            BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskDownloadResult, new Dictionary<string, object>()
                        {
                            {nameof(DownloadFile),ex.Message}
                        });
                        }
                        finally
                        {
                            // Runs after success, after any caught exception and after the errCode
                            // 103 return alike.
                            AppManager.Instance.App.CloseWaitingWindow();

                            PCCallPortalEventArgs messArgs = null;
                            FileLockObject fileLockObject = new FileLockObject();
                            fileLockObject.OperationEnable = true;
                            fileLockObject.EnablePath = "/";
                            // A one-element JSON array that sets OperationEnable to true for the
                            // path "/", sent with the module CloudDisk and the action "Download".
                            var fileOperationInfo = JsonConvert.SerializeObject(new List<FileLockObject>() { fileLockObject });
                            messArgs = new PCCallPortalEventArgs(Common.Enum.ModuleType.CloudDisk, "Download", fileOperationInfo);
                            Messenger.Instance().Notify("TransferCompletePCCallCommand", messArgs);

                            // Called even when the list is empty.
                            AppManager.Instance.TransferManager.AddDownloadTasks(downloadTasks, Common.Enum.TaskType.DownloadCloudDisk);
                            LogHelper.WriteEndTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskDownload, GetType().Name, nameof(DownloadFile), "AddCloudDiskDownload");
                        }
                    });



            }

        }

        /// <summary>
        /// Follows the same logging and path-rooting rules as Upload, but calls CloudDiskDragDrop,
        /// which is not given uploadtype, and also records a Drop operation with the target and
        /// type.
        /// </summary>
        public void DragDrop(string json)
        {
            var files = JsonConvert.DeserializeObject<CloudDiskUploadType>(json);

            LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskUpload, GetType().Name, "DragDropUpload", files.uploadserverpath.ToString() + files.uploadtype.ToString());
            BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskUpload, new Dictionary<string, object>()
                        {
                            {"DragDropUpload",files.uploadserverpath.ToString() + files.uploadtype.ToString()}
                        });


            //收集拖拽情况
            OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.PCCLIENT_10_1, Common.Enum.OperateType.Drop, new Dictionary<string, object>
                        {
                            {"DropCloudDiskTarget", files.uploadserverpath.ToString()},
                            {"DropCloudDiskType", files.uploadtype.ToString()}
                        });

            // The rooting matches Upload: the root gets "/" added and any other path is appended
            // to CloudDiskPath.
            if (Equals(files.uploadserverpath, ShareData.CloudDiskPath))
            {
                AppManager.Instance.TransferManager.CloudDiskDragDrop(ShareData.CloudDiskPath + "/");
            }
            else
            {
                AppManager.Instance.TransferManager.CloudDiskDragDrop(ShareData.CloudDiskPath + files.uploadserverpath);
            }
        }

        /// <summary>
        /// While DoPreDataMigrating is set, only the migrating window opens, and only if App is not
        /// null. Otherwise the server path goes to the drive as given. JSON that deserializes to
        /// null is ignored.
        /// </summary>
        public void DriveDragDrop(string json)
        {
            if (ShareData.UserInfo.DoPreDataMigrating)
            {
                AppManager.Instance.App?.OpenDataMigratingWindow();
                return;
            }

            var files = JsonConvert.DeserializeObject<CloudDiskUploadType>(json);
            if (files != null)
            {
                AppManager.Instance.TransferManager.DragDropUploadCloudDrive(files.uploadserverpath);
            }
        }

        /// <summary>
        /// Has the same migration gate and null handling as DriveDragDrop, and passes both the
        /// upload type and the unprefixed server path.
        /// </summary>
        public void DriveUpload(string json)
        {
            if (ShareData.UserInfo.DoPreDataMigrating)
            {
                AppManager.Instance.App?.OpenDataMigratingWindow();
                return;
            }

            var files = JsonConvert.DeserializeObject<CloudDiskUploadType>(json);
            if (files != null)
            {
                AppManager.Instance.TransferManager.UploadCloudDrive(files.uploadtype, files.uploadserverpath);
            }
        }

        /// <summary>
        /// Asks for a download location unless the user has a default folder set, meaning
        /// IsDefaultDownLoadFolder equals 1. This happens even when the JSON turns out to hold no
        /// files.
        /// </summary>
        public async void DriveDownload(string json)
        {
            // A null UserPropertiesShow counts as having no default folder, so the window is
            // shown.
            if (ShareData.UserPropertiesShow == null || ShareData.UserPropertiesShow.IsDefaultDownLoadFolder != 1)
            {
                AppManager.Instance.App.ShowDownloadWindow();
            }

            var data = JsonConvert.DeserializeObject<DriveCloudDiskDownloadFileModel>(json);
            var driveFile = new List<DriveFile>();
            // With null data or an empty list, nothing beyond the optional download window
            // happens: no message is sent and no download starts.
            if (data != null && data.files != null && data.files.Count > 0)
            {
                AppManager.Instance.App.OpenWaitingWindow();
                await Task.Run(() =>
                {
                    try
                    {
                        foreach (var item in data.files)
                        {
                            // Copies fileName, id and mimeType, and marks every entry with the
                            // fixed category "drive#file".
                            var fileInfo = new DriveFile
                            {
                                fileName = item.fileName,
                                id = item.id,
                                mimeType = item.mimeType,
                                category = "drive#file",
                            };
                            driveFile.Add(fileInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure partway through the loop keeps the entries mapped so far, and
                        // the finally block still hands those on.
                        LogHelper.WriteErrorLog("DriveDownloadFile add files:" + ex.Message);

                        BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.CloudDiskDownloadResult, new Dictionary<string, object>()
                        {
                            {"DriveDownloadFile",ex.Message}
                        });
                    }
                    finally
                    {
                        PCCallPortalEventArgs messArgs = null;
                        FileLockObject fileLockObject = new FileLockObject();
                        fileLockObject.OperationEnable = true;
                        fileLockObject.EnablePath = "/";
                        var fileOperationInfo = JsonConvert.SerializeObject(new List<FileLockObject>() { fileLockObject });
                        // The same lock-release message as DownloadFile, tagged "DriveDownload".
                        messArgs = new PCCallPortalEventArgs(Common.Enum.ModuleType.CloudDisk, "DriveDownload", fileOperationInfo);
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", messArgs);

                        AppManager.Instance.TransferManager.DriveDownloadFilesAsync(driveFile);
                        LogHelper.WriteEndTraceLog(Common.Enum.ModuleType.CloudDisk, Common.Enum.UpLogType.CloudDiskDownload, GetType().Name, "DriveDownloadFile", "AddDriveCloudDiskDownload");
                    }
                });
            }
        }

    }
}

/*
 * Transfer contract covering gallery and cloud disk uploads, drag and drop, download task queuing,
 * lookups of loading and completed tasks, and transferred size counters.
 */
using System.Collections.Generic;
using SyreBex.Common.Enum;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Interface
{
    public interface ITransferManager
    {
        void UploadGallery(string albumId);

        void SelectGalleryUploadFiles();

        void UploadCloudDisk(int uploadtype, string serverpath);

        void CloudDiskDragDrop(string serverpath);

        /// <summary>
        /// Generic in T, so AddDownloadTasks accepts a list of any element type together with a
        /// TaskType.
        /// </summary>
        void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType);

        void GetSelectAlbumId(string albumId);

        void PCDragUpload();

        void GalleryPicDetail(bool isGalleryPicDetail);

        void ShowPortalTriggerTransferError(string error);

        /// <summary>
        /// ExsitLoadingTask returns a bool for a file name, while ExsitCompleteTask returns a
        /// string for a unique id.
        /// </summary>
        bool ExsitLoadingTask(string fileName);

        string ExsitCompleteTask(string uniqueId);

        /// <summary>
        /// isTaskEmpty defaults to false; RefreshUploadSize has no such flag.
        /// </summary>
        void RefreshDownLoadSize(long size, bool isTaskEmpty=false);

        void RefreshUploadSize(long size);

        long GetDownLoadSuccessedSize();

        long GetUploadSuccessedSize();

        void UploadCloudDrive(int taskType, string uploadserverpath);

        void DriveDownloadFilesAsync<T>(T data);

        void DragDropUploadCloudDrive(string uploadserverpath);
    }
}

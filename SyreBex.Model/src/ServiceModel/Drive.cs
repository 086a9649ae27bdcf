/*
 * Holds drive file listings: DriveCloudDiskModel carries an array of DriveFile with nextCursor and
 * category, and DriveDownloadFileinfo adds size and md5 for one file.
 */
namespace SyreBex.Model.ServiceModel
{
    public class DriveCloudDiskModel
    {
        public string nextCursor;
        public DriveFile[] files;
        public string category;
    }

    public class DriveFile
    {
        public string fileName;
        public string id;
        public string mimeType;
        public string category;
    }

    public class DriveDownloadFileinfo
    {
        public string id;
        public string fileName;
        public long size;
        public string md5;
    }
}

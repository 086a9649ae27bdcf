/*
 * Walks an NSP directory tree depth-first, sending one lsdir request per directory with the
 * current user's access token from ShareData. List yields a directory's entries but drops null or
 * nameless entries and the entry that names the directory itself. GetFileList appends the paths of
 * files and folders alike, while GetAllFilesInfo appends only non-directory entries with their
 * full info. Both add to the caller's list without clearing it, and a failed listing adds nothing
 * for that subtree.
 */
using SyreBex.Global;
using System.Collections.Generic;

namespace SyreBex.Service
{
    /// <summary>
    /// 列举NSP目录下的全部文件（逐级进入子目录）
    /// </summary>
    public static class GetFilesFromNSP
    {
        /// <summary>
        /// 目录下全部文件和子目录的路径
        /// </summary>
        public static void GetFileList(string path, List<string> list)
        {
            foreach (FolderOrFilesInfo info in List(path))
            {
                list.Add(info.name);
                // Each entry's name is a full path, so it is used directly as the next directory
                // to list; a folder's own path is added before its contents.
                if ("Directory".Equals(info.type))
                {
                    GetFileList(info.name, list);
                }
            }
        }

        /// <summary>
        /// 目录下全部文件的信息（含大小）
        /// </summary>
        public static void GetAllFilesInfo(string path, List<FolderOrFilesInfo> list)
        {
            foreach (FolderOrFilesInfo info in List(path))
            {
                if ("Directory".Equals(info.type))
                {
                    GetAllFilesInfo(info.name, list);
                }
                else
                {
                    list.Add(info);
                }
            }
        }

        private static IEnumerable<FolderOrFilesInfo> List(string path)
        {
            // List is an iterator, so this request is sent when the foreach starts enumerating,
            // not at the call.
            NSPFilesResponse response = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES,
                new NSPFiles(ShareData.UserInfo.AT, new List<string> { path }));
            // A failed request or a missing list ends the enumeration with no items, so that
            // subtree just comes back empty.
            if (response == null || response.fileList == null)
            {
                yield break;
            }
            foreach (FolderOrFilesInfo info in response.fileList)
            {
                // a listing can name the folder itself; it is not walked again
                if (info != null && !string.IsNullOrEmpty(info.name) && info.name.TrimEnd('/') != path.TrimEnd('/'))
                {
                    yield return info;
                }
            }
        }
    }
}

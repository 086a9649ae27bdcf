/*
 * Defines the request bodies and responses for the NSP file service. Every request body carries
 * the service name and access token in nsp_svc and access_token. Subclasses add the paths and, for
 * attribute queries, the field names, and NSPPCRequest sends these as form fields with lists as
 * JSON text. Listing uses lsdir for both files and folders, told apart only by the type field. All
 * responses share NSP_STATUS, which is checked for a rejected token, and report per-path results
 * in successList, failList or, for listings, fileList.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.Service
{
    #region 请求体（表单字段：nsp_svc、access_token、files/fields等，列表以JSON发送）

    /// <summary>
    /// NSP请求体基类
    /// </summary>
    public abstract class NSPRequestBody
    {
        /// <summary>
        /// Both values are stored as given; NSPPCRequest leaves null members out of the form, so a
        /// null token sends no access_token field at all.
        /// </summary>
        protected NSPRequestBody(string svc, string at)
        {
            nsp_svc = svc;
            access_token = at;
        }

        /// <summary>
        /// NSP服务名
        /// </summary>
        public string nsp_svc;

        /// <summary>
        /// 访问凭证
        /// </summary>
        public string access_token;
    }

    /// <summary>
    /// 取文件属性（含下载地址sslUrl）
    /// </summary>
    public class GetDownlodAttr : NSPRequestBody
    {
        public GetDownlodAttr(string at, List<string> paths) : base("nsp.vfs.getattr", at)
        {
            files = paths;
        }

        public List<string> files;

        /// <summary>
        /// The requested field names match members of FolderOrFilesInfo, so the returned attributes
        /// land in those members when the answer is parsed.
        /// </summary>
        public List<string> fields = new List<string> { "name", "type", "size", "sslUrl", "url", "md5" };
    }

    /// <summary>
    /// 取指定属性
    /// </summary>
    public class NSPGetAttr : NSPRequestBody
    {
        public NSPGetAttr(string at, List<string> paths, List<string> attrs) : base("nsp.vfs.getattr", at)
        {
            files = paths;
            // fields is kept exactly as passed; a null list is left out of the form.
            fields = attrs;
        }

        public List<string> files;

        public List<string> fields;
    }

    /// <summary>
    /// 列举目录下的文件夹
    /// </summary>
    public class NSPFolders : NSPRequestBody
    {
        public NSPFolders(string at, List<string> paths) : base("nsp.vfs.lsdir", at)
        {
            folders = paths;
        }

        public List<string> folders;

        /// <summary>
        /// This value is the only thing that separates a folder listing from a file listing, since
        /// both use nsp.vfs.lsdir.
        /// </summary>
        public string type = "Directory";
    }

    /// <summary>
    /// 列举目录下的文件
    /// </summary>
    public class NSPFiles : NSPRequestBody
    {
        public NSPFiles(string at, List<string> paths) : base("nsp.vfs.lsdir", at)
        {
            folders = paths;
        }

        public List<string> folders;

        public string type = "File";
    }

    /// <summary>
    /// 删除文件
    /// </summary>
    public class NSPDelFiles : NSPRequestBody
    {
        public NSPDelFiles(string at, List<string> paths) : base("nsp.vfs.delete", at)
        {
            files = paths;
        }

        public List<string> files;
    }

    /// <summary>
    /// 在目录下创建文件夹
    /// </summary>
    public class NSPCreateDicrectory : NSPRequestBody
    {
        /// <param name="at">访问凭证</param>
        /// <param name="dirs">文件夹名称</param>
        /// <param name="path">所在目录</param>
        public NSPCreateDicrectory(string at, List<string> dirs, string path) : base("nsp.vfs.mkdir", at)
        {
            // Trailing slashes are cut from the parent, and both end slashes from each name, so
            // exactly one separator joins them: path "/a/" and name "b/" give "/a/b". A null path
            // gives "/" plus the name, and a null dirs gives an empty list; entries in dirs must
            // not be null.
            string parent = (path ?? string.Empty).TrimEnd('/');
            folders = (dirs ?? new List<string>()).Select(d => parent + "/" + d.Trim('/')).ToList();
        }

        /// <summary>
        /// 要创建的文件夹的完整路径
        /// </summary>
        public List<string> folders;
    }

    #endregion

    #region 应答

    /// <summary>
    /// NSP应答基类
    /// </summary>
    public class NSPBaseResponse
    {
        /// <summary>
        /// NSP状态（"102"为凭证失效），成功时为空
        /// </summary>
        public string NSP_STATUS;
    }

    /// <summary>
    /// 文件或文件夹信息（successList/failList/fileList的元素）
    /// </summary>
    public class FolderOrFilesInfo
    {
        /// <summary>
        /// 完整路径
        /// </summary>
        public string name;

        public string path;

        /// <summary>
        /// File 或 Directory
        /// </summary>
        public string type;

        public string size;

        public string space;

        public int fileCount;

        public string md5;

        public string sslUrl;

        public string url;

        public int errCode;

        public string errMsg;
    }

    /// <summary>
    /// 属性、创建、删除的应答
    /// </summary>
    public class NSPResponse : NSPBaseResponse
    {
        public List<FolderOrFilesInfo> successList;

        public List<FolderOrFilesInfo> failList;
    }

    /// <summary>
    /// 列举的应答
    /// </summary>
    public class NSPFilesResponse : NSPResponse
    {
        /// <summary>
        /// Holds the entries of a listing, separate from the per-path success and failure lists.
        /// </summary>
        public List<FolderOrFilesInfo> fileList;
    }

    /// <summary>
    /// 文件夹属性（space、fileCount）的应答
    /// </summary>
    public class NSPFoldersResponse : NSPResponse
    {
    }

    #endregion
}

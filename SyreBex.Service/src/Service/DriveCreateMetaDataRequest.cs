/*
 * Declares request bodies for creating a drive file: a metadata-only request, a completion request
 * carrying encrypted key entries and stored object lists, and a variant for completing an existing
 * file. Every member is a public field with no logic, so unset fields keep type defaults (null, 0,
 * false).
 */
namespace SyreBex.Service
{
    using System.Collections.Generic;

    /// <summary>
    /// DriveCreateMetaDataRequest
    /// </summary>
    public class DriveCreateMetaDataRequest
    {
        /// <summary>
        /// description
        /// </summary>
        public string description;

        public string fileName;

        public string mimeType;

        /// <summary>
        /// An array here, whereas both completion requests hold parentFolder as List&lt;string&gt;.
        /// </summary>
        public string[] parentFolder;
    }

    /// <summary>
    /// DriveCreateCompleteRequest
    /// </summary>
    public class DriveCreateCompleteRequest
    {
        /// <summary>
        /// description
        /// </summary>
        public string description;

        public List<CompleteEncFekList> encFekList;

        public bool favorite;

        public string fileName;

        public string md5;

        public string mimeType;

        /// <summary>
        /// Items include objectBucketId; the existing-file request uses
        /// ExistCompleteObjectInfoList, which has none.
        /// </summary>
        public List<CompleteObjectInfoList> objectInfoList;

        public List<string> parentFolder;

        public string sha256;

        public long size;
    }

    /// <summary>
    /// DriveExistCreateCompleteRequest
    /// </summary>
    public class DriveExistCreateCompleteRequest
    {
        /// <summary>
        /// description
        /// </summary>
        public string description;

        public List<CompleteEncFekList> encFekList;

        public bool favorite;

        public string fileName;

        public string md5;

        public string mimeType;

        public long size;

        /// <summary>
        /// Sits beside size; nothing in these classes relates or checks the two values.
        /// </summary>
        public long fileSize;

        public string sha256;

        public List<string> parentFolder;

        public bool recycled;

        public List<ExistCompleteObjectInfoList> objectInfoList;
    }

    /// <summary>
    /// ExistCompleteObjectInfoList
    /// </summary>
    public class ExistCompleteObjectInfoList
    {
        /// <summary>
        /// Shares CompleteAttributes with CompleteObjectInfoList, so changing that class changes
        /// both request shapes.
        /// </summary>
        public List<CompleteAttributes> attributes;

        public List<string> objectKeys;

        public long sliceSize;
    }

    /// <summary>
    /// CompleteEncFekList
    /// </summary>
    public class CompleteEncFekList
    {
        public string IV;

        public string encFek;

        public string fekEncType;

        /// <summary>
        /// An int here, while EncFekList in the download response model holds keyType as a string.
        /// </summary>
        public int keyType;

        public string keyUuid;
    }

    /// <summary>
    /// CompleteObjectInfoList
    /// </summary>
    public class CompleteObjectInfoList
    {
        public List<CompleteAttributes> attributes;

        public string objectBucketId;

        public List<string> objectKeys;

        public long sliceSize;
    }

    /// <summary>
    /// CompleteAttributes
    /// </summary>
    public class CompleteAttributes
    {
        public string name;

        public long length;
    }
}

namespace SyreBex.Service
{
    /// <summary>
    /// DriveUpStartRequest
    /// </summary>
    public class DriveUpStartRequest
    {
        /// <summary>
        /// fileSize
        /// </summary>
        public long fileSize;

        /// <summary>
        /// attachmentsSize
        /// </summary>
        public int[] attachmentsSize;

        /// <summary>
        /// fileHash
        /// </summary>
        public string fileHash;

        /// <summary>
        /// Newtonsoft writes this as "fileSha256", and by default writes null when it is unset.
        /// </summary>
        public string fileSha256;

        /// <summary>
        /// parentFolder
        /// </summary>
        public string parentFolder;
    }
}

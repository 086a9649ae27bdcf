using SyreBex.Common.Enum;
namespace SyreBex.Service
{
    /// <summary>
    /// No member here declares a server path.
    /// </summary>
    public enum NSPRequestType
    {
        //请求类型
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        GETSPACE = 0,

        [BaseUplogType(UpLogType = UpLogType.NspGetUploadAddress)]
        GETUPLOADADDRESS = 1,

        [BaseUplogType(UpLogType = UpLogType.NspCreateDirectory)]
        CREATEDICRECTORY = 2,

        /// <summary>
        /// COPY, DELETE and MOVE carry no log category, unlike the other members.
        /// </summary>
        COPY = 3,

        DELETE = 4,

        MOVE = 5,

        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        NSPGETATTR = 6,
    }
}

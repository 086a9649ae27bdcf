namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 请求实体
    /// </summary>
    public class QueryBriefingRequest
    {
        /// <summary>
        /// 请求类型
        /// </summary>
        public string cmd = "cloudphoto.file.querymodifyinfos";

        /// <summary>
        /// 指定查询的相册ID列表，最多20个(可选)
        /// </summary>
        public string[] albumIds;

        /// <summary>
        /// 指定查询的条数，范围:[1,200],缺省值200
        /// </summary>
        public int limit = 200;

        /// <summary>
        /// 指定查询开始位置(可选)
        /// </summary>
        public string cursor;

        /// <summary>
        /// 使用场景(可选)1:批量请求
        /// </summary>
        public int usescenario;
    }   
}

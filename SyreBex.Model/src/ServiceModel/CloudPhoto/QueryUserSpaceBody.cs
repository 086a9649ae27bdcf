namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// queryType "1" asks for total used space; "2" and "3" ask for the total and the remaining
    /// space.
    /// </summary>
    public class QueryUserSpaceBody
    {
        /// <summary>
        /// cmd
        /// </summary>
        public string cmd = "bapi.dbank.queryspace";

        /// <summary>
        /// 查询类型1:查询总的使用量；2:查询总量 3：查询剩余量
        /// </summary>
        public string queryType = "1";
    }
}

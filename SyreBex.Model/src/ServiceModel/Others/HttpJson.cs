namespace SyreBex.Model.ServiceModel.Others
{
    /// <summary>
    /// JSON请求返回的数据结构
    /// </summary>
    public class Response
    {

        /// <summary>
        /// 请求返回的结果
        /// </summary>
        public Result data { get; set; }

        /// <summary>
        /// 返回的Http状态码
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 返回的文本描述
        /// </summary>
        public string statusText { get; set; }
    }

    /// <summary>
    /// 刷新token返回的数据结构
    /// </summary>
    public class RefreshInfo
    {
        /// <summary>
        /// 请求返回的结果
        /// </summary>
        public Result result { get; set; }

        /// <summary>
        /// Token returned next to the result, read together with result.code.
        /// </summary>
        public string token { get; set; }
    }

    /// <summary>
    /// Status code and description; code is a string, so compare it as text, not as a number.
    /// </summary>
    public class Result
    {
        public string code { get; set; }

        public string desc { get; set; }
    }
}

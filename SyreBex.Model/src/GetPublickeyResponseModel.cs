namespace SyreBex.Model
{
    /// <summary>
    /// 响应GET /v3/users/public-key的响应
    /// </summary>
    public class GetPublickeyResponseModel
    {
        public string publicKey;
        public string version;
    }
}

namespace SyreBex.Model.Business
{
    /// <summary>
    /// Space query request; cmd defaults to "queryUserSpace" and is a public field, so it is set
    /// per instance.
    /// </summary>
    public class UserSpaceRequest
    {
        /// <summary>
        /// æäºä¸å¡å
        /// </summary>
        public string serviceType { get; set; }

        /// <summary>
        /// æä»¤
        /// </summary>
        public string cmd = "queryUserSpace";
    }
}

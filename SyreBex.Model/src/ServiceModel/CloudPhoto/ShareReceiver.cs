namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  /// <summary>
  /// privilege is an int here.
  /// </summary>
  public  class ShareReceiver
    {
        /// <summary>
        /// 接收者ID
        /// </summary>
        public string receiverId;

        /// <summary>
        /// 接收者账号
        /// </summary>
        public string receiverAcc;

        /// <summary>
        /// 共享分享状态
        /// </summary>
        public int status;

        /// <summary>
        /// Receiver privilege.
        /// </summary>
        public int privilege;
    }
}

namespace PushProxy
{
    /// <summary>
    /// 推送消息回调：参数为 PushToClientParameter
    /// </summary>
    public delegate void PushMsgDelegate(object msg);

    /// <summary>
    /// socket 事件回调：参数为字符串、收到的字节或是否重连
    /// </summary>
    public delegate void DelegateMsg(object msg);
}


namespace SyreBex.Model
{
    /// <summary>
    /// 传输云空间：任务
    /// </summary>
    public class TransferCloudTask : CloudTask
    {

    }
}

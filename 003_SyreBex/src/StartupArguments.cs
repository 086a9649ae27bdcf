using System;
using System.Linq;
using SyreBex.Global;

namespace SyreBex
{
    /// <summary>
    /// 启动参数。"/background"：开机自启，只显示托盘并自动登录；"UpgradeInitData"：安装包升级后初始化数据即退出；
    /// 含 "Restart" 的参数为注销、切换用户后的重启（不经单实例检查）："OnlyRestart"，或
    /// "Restart &lt;TaskType&gt; &lt;AcceptId&gt; &lt;haveRecycle&gt; &lt;taskId…&gt;"，把门户未完成的任务交给新进程
    /// </summary>
    public class StartupArguments
    {
        public bool IsBackground { get; private set; }

        public bool IsUpgradeInitData { get; private set; }

        /// <summary>
        /// 重启：单实例检查让行，旧进程随后自行结束
        /// </summary>
        public bool IsRestart { get; private set; }

        /// <summary>
        /// 重启时带来的门户任务（"Restart" 之后的参数），没有时为 null
        /// </summary>
        public string TaskType { get; private set; }

        public string AcceptId { get; private set; }

        public string HaveRecycle { get; private set; }

        public string[] TaskIds { get; private set; }

        public static StartupArguments Parse(string[] args)
        {
            StartupArguments result = new StartupArguments();
            string arg0 = args != null && args.Length > 0 ? args[0] ?? string.Empty : string.Empty;
            result.IsRestart = arg0.Contains("Restart");
            result.IsBackground = "/background".Equals(arg0, StringComparison.CurrentCultureIgnoreCase);
            result.IsUpgradeInitData = "UpgradeInitData".Equals(arg0, StringComparison.CurrentCultureIgnoreCase);
            if ("Restart".Equals(arg0) && args.Length >= 3)
            {
                result.TaskType = args[1];
                result.AcceptId = args[2];
                result.HaveRecycle = args.Length > 3 ? args[3] : null;
                result.TaskIds = args.Skip(4).ToArray();
            }
            return result;
        }

        /// <summary>
        /// 把重启带来的门户任务放回 ShareData：同一用户登录后由主界面与传输列表接着下载
        /// </summary>
        public void ApplyRestartTask()
        {
            if (TaskType == null)
            {
                return;
            }
            ShareData.TaskType = TaskType;
            ShareData.AcceptId = AcceptId;
            ShareData.haveRecycle = HaveRecycle;
            ShareData.TaskId = TaskIds;
        }
    }
}

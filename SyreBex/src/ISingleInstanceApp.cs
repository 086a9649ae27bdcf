using System.Collections.Generic;
using SyreBex.Utils.Helpers;
using SyreBex.Common;

namespace SyreBex
{
	/// <summary>
	/// 单实例应用程序
	/// </summary>
	public interface ISingleInstanceApp
	{
		/// <summary>
		/// 收到另一个实例的参数的时候，发信号通知这个实例已经启动了。
		/// </summary>
		/// <param name="args">命令行参数。</param>
		/// <returns>方法返回true说明确实处理了这些数据；方法返回false说明这些数据没有被处理。</returns>
		bool SignalExternalCommandLineArgs(IList<string> args);
	}
}

/*
 * Contract for calling a named method on a named script proxy with params arguments: synchronously
 * returning object, asynchronously as Task of object, or with no result.
 */
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SyreBex.Interface
{
    public interface IPortal
    {
        object EvaluateScript(string strProxy, string strMethodName, params object[] arrParams);

        Task<object> EvaluateScriptAsync(string strProxy, string strMethodName, params object[] arrParams);

        void ExecuteScriptAsync(string strProxy, string strMethodName, params object[] arrParams);
    }
}

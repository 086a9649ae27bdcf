/*
 * Abstract IPlugin base that gives ExitModuleHandle and Init empty virtual bodies, so subclasses
 * that skip overriding them get no-ops; the other five members stay abstract and must be
 * implemented.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public abstract class PluginBase : IPlugin
    {
        public abstract Task<bool> EnterModuleHandle();

        public virtual void ExitModuleHandle()
        {
        }

        public virtual void Init()
        {
        }

        public abstract Control GetMainControl();

        public abstract ModuleType GetModuleType();

        public abstract void Dispose();

        public abstract void Loaded();
    }
}

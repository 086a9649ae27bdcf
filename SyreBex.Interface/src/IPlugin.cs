/*
 * Module plugin contract extending IDisposable: it supplies a WPF Control, reports a ModuleType,
 * and has enter, exit, init and loaded hooks.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IPlugin : IDisposable
    {
        Control GetMainControl();

        /// <summary>
        /// Entering is asynchronous and yields a bool.
        /// </summary>
        Task<bool> EnterModuleHandle();

        void ExitModuleHandle();

        void Init();

        ModuleType GetModuleType();

        void Loaded();
    }
}

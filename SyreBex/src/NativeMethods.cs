/*
 * Splits a raw command line into managed argument strings using the Windows CommandLineToArgvW
 * function, and releases the native array with LocalFree afterwards. It also declares the delegate
 * shape used for window message handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace SyreBex {
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods {
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        public static string[] CommandLineToArgvW(string cmdLine) {
            IntPtr argv = IntPtr.Zero;
            try {
                int numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero) {
                    throw new Win32Exception();
                }
                string[] result = new string[numArgs];
                for (int i = 0; i < numArgs; i++) {
                    // The native result is one block holding an array of pointers to UTF-16
                    // strings. Element i sits at i times the pointer size, so on 64-bit the third
                    // argument is read at offset 16. Each string is copied into managed memory
                    // before the block is freed.
                    IntPtr currentArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currentArg);
                }
                return result;
            } finally {
                // This runs in finally, so the native block is released even when a string copy
                // throws.
                _LocalFree(argv);
            }
        }

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }

    /// <summary>
    /// Window messages a MessageHandler receives.
    /// </summary>
    public enum WM {
    }
}

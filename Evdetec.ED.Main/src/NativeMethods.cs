/*
 * Splits a command-line string into arguments the way Windows does, through the shell's
 * CommandLineToArgvW, and copies each argument into a managed string array. The native call
 * returns one block of memory, which is freed with LocalFree once the strings are copied, whether
 * copying succeeds or fails. The class also declares a delegate type for handlers of window
 * messages.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Evdetec.ED.Main
{
    /// <summary>
    /// Skips the runtime security stack walk on each call into these native functions.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        static extern IntPtr _CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        static extern IntPtr _LocalFree(IntPtr hMem);

        /// <summary>
        /// For example, app.exe "a b" c gives three elements: app.exe, a b and c.
        /// </summary>
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                var numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                // A zero pointer means the split failed, so the method throws Win32Exception and
                // returns no partial result.
                if (argv == IntPtr.Zero)
                {
                    throw new System.ComponentModel.Win32Exception();
                }
                var result = new string[numArgs];
                for (int i = 0; i < numArgs; i++)
                {
                    // Entry i sits i pointer widths into the block, so on 64-bit entry 2 is read
                    // at offset 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }
                return result;
            }
            finally
            {
                // Runs on every path, so the native block is released even when copying throws.
                _LocalFree(argv);
            }
        }

        /// <summary>
        /// A handler gets the message and its two parameters, and sets handled to report whether it
        /// dealt with the message.
        /// </summary>
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}

/*
 * Win32 interop declarations from user32 and shell32, with the struct and enum they take: hiding a
 * window, sending a message whose lParam is a COPYDATASTRUCT, and launching a file through the
 * shell.
 */
using System;
using System.Runtime.InteropServices;

namespace InsuranceHelper
{
    /// <summary>
    /// user32 / shell32
    /// </summary>
    public static class WindowsApi
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cData;
            /// <summary>
            /// LPStr marshals lpData as an ANSI null-terminated buffer; cData is the byte count the
            /// sender supplies.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public enum ShowCommands
        {
            SW_HIDE = 0
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    }
}

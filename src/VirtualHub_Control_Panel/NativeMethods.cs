/*
 * Exposes user32 calls for posting a registered window message to all top-level windows.
 */
using System;
using System.Runtime.InteropServices;

namespace VirtualHub_Control_Panel
{
    class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;

        /// <summary>
        /// Every process that registers the same string gets the same message id, so separate
        /// instances can share this message.
        /// </summary>
        public static readonly int WM_SHOWME = NativeMethods.RegisterWindowMessage("WM_SHOWME");

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
    }
}

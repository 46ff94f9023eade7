/*
 * Declares user32 hook and dialog functions, with the constants needed to install a CBT hook on a
 * thread and relabel the buttons of a dialog, such as a message box, when it is activated.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Renvirix.Utils.WinAPI
{
    public static class User32
    {
        public const int WH_CBT = 5;        // CBT フック (ウィンドウ作成/破棄などの監視用)
        public const int HCBT_ACTIVATE = 5; // ウィンドウがアクティブ化されたとき
        /// <summary>
        /// Control IDs of the standard dialog buttons (IDOK through IDNO), passed as nIDDlgItem to
        /// SetDlgItemText to change a button's text.
        /// </summary>
        public const int ID_BUT_OK = 1;
        public const int ID_BUT_CANCEL = 2;
        public const int ID_BUT_ABORT = 3;
        public const int ID_BUT_RETRY = 4;
        public const int ID_BUT_IGNORE = 5;
        public const int ID_BUT_YES = 6;
        public const int ID_BUT_NO = 7;

        /// <summary>
        /// A delegate passed to SetWindowsHookEx must stay referenced until UnhookWindowsHookEx, or
        /// the garbage collector may free it while Windows still calls it.
        /// </summary>
        public delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(IntPtr hHook);

        /// <summary>
        /// Hook procedures pass events on through this so that other hooks in the chain still run.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetDlgItemText(IntPtr hWnd, int nIDDlgItem, string lpString);
    }
}

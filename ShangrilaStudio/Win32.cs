/*
 * Declares the user32 GetWindowLong and SetWindowLong calls, which read and change a window's
 * values by index. Also defines the WM_NCHITTEST results a window procedure can return so that a
 * point acts as the caption for dragging, or as a resize edge or corner.
 */
using System;
using System.Runtime.InteropServices;

namespace Shangri_la_Studio
{
    /// <summary>
    /// Windows API
    /// </summary>
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// WM_NCHITTEST の戻り値
        /// </summary>
        public enum HitTestResult
        {
            HTCAPTION = 2,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17
        }
    }
}

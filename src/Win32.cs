using System;
using System.Runtime.InteropServices;

namespace WebGameShellCef1
{
    public static class Win32
    {
        /// <summary>
        /// Returns nothing, so a failed switch cannot be detected here.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}

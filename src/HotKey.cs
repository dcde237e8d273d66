/*
 * Declares the user32 RegisterHotKey and UnregisterHotKey calls, with a flags enum whose bits
 * match the Win32 MOD_ values, so Ctrl | Alt passes 3.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WebGameShellCef1 {
    class HotKey {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        [Flags]
        public enum KeyModifiers {
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            WindowsKey = 8
        }
    }
}

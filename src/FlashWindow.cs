/*
 * Flashes a form's caption and taskbar button with FlashWindowEx. With no delay, or with at most
 * one flash, the whole run is one API call. Otherwise one flash is sent at once, and a WinForms
 * timer sends each further flash on its own every cycle + delay milliseconds, disposing itself
 * after the last one.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    public static class FlashWindow
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_ALL = 3;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        private static bool FlashTimes(IntPtr hwnd, uint count, uint cycle)
        {
            FLASHWINFO fi = new FLASHWINFO();
            fi.cbSize = (uint)Marshal.SizeOf(fi);
            fi.hwnd = hwnd;
            fi.dwFlags = FLASHW_ALL;
            fi.uCount = count;
            fi.dwTimeout = cycle;
            return FlashWindowEx(ref fi);
        }

        //闪烁count次，每次周期cycle毫秒；delay不为0时每闪一次后停delay毫秒再闪下一次
        public static void Flash(Form form, uint count, uint cycle, uint delay)
        {
            IntPtr hwnd = form.Handle;
            // A count of 0 also takes this path, so count - 1 below never wraps around.
            if (delay == 0 || count <= 1)
            {
                FlashTimes(hwnd, count, cycle);
                return;
            }
            // Example: count 3, cycle 500 and delay 1000 flash once now, then again at ticks of
            // 1500 ms and 3000 ms. left goes 2, 1, 0, and the timer is disposed.
            uint left = count - 1;
            Timer timer = new Timer();
            timer.Interval = (int)(cycle + delay);
            timer.Tick += (s, e) =>
            {
                FlashTimes(hwnd, 1, cycle);
                if (--left == 0)
                {
                    timer.Dispose();
                }
            };
            FlashTimes(hwnd, 1, cycle);
            timer.Start();
        }
    }
}

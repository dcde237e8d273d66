/*
 * Declares value types that mirror CEF's native size struct and its per-platform window-info
 * structs, so they can be marshalled to native code. Field order and types set the memory layout
 * and must match the native definitions. Each window-info struct computes its marshalled size
 * once, in a static constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Xilium.CefGlue.Interop {
    internal struct cef_size_t {
        public int width;
        public int height;
        public cef_size_t(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }

    internal struct cef_window_info_t_windows {
        public uint ex_style;
        public cef_string_t window_name;
        public uint style;
        public int x;
        public int y;
        public int width;
        public int height;
        public IntPtr parent_window;
        public IntPtr menu;
        /// <summary>
        /// A C int used as a boolean: 0 means off and any other value means on.
        /// </summary>
        public Int32 windowless_rendering_enabled;
        public int shared_texture_enabled;
        public int external_begin_frame_enabled;
        public IntPtr window;

        private static readonly int _sizeof;
        static cef_window_info_t_windows() {
            // Marshal.SizeOf gives the unmanaged size including padding, not the managed size.
            _sizeof = Marshal.SizeOf(typeof(cef_window_info_t_windows));
        }
    }

    internal struct cef_window_info_t_linux {
        public cef_string_t window_name;
        /// <summary>
        /// Coordinates here are unsigned, unlike the signed ints in the Windows and Mac structs.
        /// </summary>
        public uint x;
        public uint y;
        public uint width;
        public uint height;
        public IntPtr parent_window;
        public Int32 windowless_rendering_enabled;
        public int shared_texture_enabled;
        public int external_begin_frame_enabled;
        public IntPtr window;
        private static readonly int _sizeof;
        static cef_window_info_t_linux() {
            _sizeof = System.Runtime.InteropServices.Marshal.SizeOf(typeof(cef_window_info_t_linux));
        }
    }

    internal struct cef_window_info_t_mac {
        public cef_string_t window_name;
        public int x;
        public int y;
        public int width;
        public int height;
        public int hidden;
        public IntPtr parent_view;
        public Int32 windowless_rendering_enabled;
        public int shared_texture_enabled;
        public int external_begin_frame_enabled;
        public IntPtr view;
        private static readonly int _sizeof;
        static cef_window_info_t_mac() {
            _sizeof = System.Runtime.InteropServices.Marshal.SizeOf(typeof(cef_window_info_t_mac));
        }
    }
}

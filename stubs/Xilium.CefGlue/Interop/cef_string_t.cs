// Stand-in for Xilium.CefGlue's native string struct, kept for the program's interop structs.
using System;

namespace Xilium.CefGlue.Interop
{
    internal struct cef_string_t
    {
        public IntPtr _str;
        public UIntPtr _length;
        public IntPtr _dtor;
    }
}

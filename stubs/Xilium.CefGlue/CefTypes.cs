// Stand-in for Xilium.CefGlue's plain types: settings, arguments, window info, requests, responses,
// process messages and enums, with the members that the program and the stand-in use.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xilium.CefGlue
{
    public enum CefRuntimePlatform
    {
        Windows,
        Linux,
        MacOSX,
    }

    public enum CefLogSeverity
    {
        Default,
        Verbose,
        Info,
        Warning,
        Error,
        Fatal,
        Disable = 99,
    }

    public enum CefThreadId
    {
        UI,
        IO,
        Renderer,
    }

    public enum CefProcessId
    {
        Browser,
        Renderer,
    }

    public enum CefWindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow,
    }

    public sealed class CefSettings
    {
        public bool MultiThreadedMessageLoop { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string LogFile { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public bool IgnoreCertificateErrors { get; set; }
        public bool NoSandbox { get; set; }
        public string Locale { get; set; }
        public string ResourcesDirPath { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string CachePath { get; set; }
    }

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
            Args = args;
        }

        public string[] Args { get; private set; }
    }

    public sealed class CefBrowserSettings
    {
    }

    public sealed class CefPopupFeatures
    {
    }

    public struct CefPoint
    {
        public CefPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }

    public struct CefRectangle
    {
        public CefRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public sealed class CefWindowInfo
    {
        private CefWindowInfo()
        {
        }

        public static CefWindowInfo Create()
        {
            return new CefWindowInfo();
        }

        public IntPtr ParentHandle { get; set; }
        public string Name { get; set; }
        public CefRectangle Bounds { get; set; }

        public void SetAsChild(IntPtr parentHandle, CefRectangle rect)
        {
            ParentHandle = parentHandle;
            Bounds = rect;
        }

        public void SetAsPopup(IntPtr parentHandle, string windowName)
        {
            ParentHandle = parentHandle;
            Name = windowName;
        }
    }

    public sealed class CefRequest
    {
        /// <summary>
        /// Nothing fills this collection, so GetHeaderMap is always empty here, unlike a real
        /// request's headers.
        /// </summary>
        private readonly NameValueCollection _headers = new NameValueCollection();

        internal CefRequest(string url)
        {
            Url = url;
            Method = "GET";
        }

        public string Url { get; set; }
        public string Method { get; set; }
        public CefPostData PostData { get; set; }

        public NameValueCollection GetHeaderMap()
        {
            return new NameValueCollection(_headers);
        }
    }

    public sealed class CefPostData
    {
        /// <summary>
        /// Never filled here, so GetElements is always empty, even for a POST.
        /// </summary>
        private readonly List<CefPostDataElement> _elements = new List<CefPostDataElement>();

        public CefPostDataElement[] GetElements()
        {
            return _elements.ToArray();
        }
    }

    public sealed class CefPostDataElement
    {
        private byte[] _bytes = new byte[0];

        public byte[] GetBytes()
        {
            return _bytes;
        }
    }

    public sealed class CefResponse
    {
        public int Status { get; set; }
        public string StatusText { get; set; }
        public string MimeType { get; set; }
    }

    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name)
        {
            Name = name;
            Arguments = new CefListValue();
        }

        public static CefProcessMessage Create(string name)
        {
            return new CefProcessMessage(name);
        }

        public string Name { get; private set; }
        public CefListValue Arguments { get; private set; }
    }

    public sealed class CefListValue
    {
        /// <summary>
        /// Only strings are kept here; CEF's list also holds other value types.
        /// </summary>
        private readonly Dictionary<int, string> _strings = new Dictionary<int, string>();

        public bool SetString(int index, string value)
        {
            _strings[index] = value;
            return true;
        }

        public string GetString(int index)
        {
            string value;
            return _strings.TryGetValue(index, out value) ? value : null;
        }
    }
}

// Stand-in for Xilium.CefGlue's CefRuntime (CEF, the Chromium Embedded Framework, is not served here).
// A single-process replacement: it renders nothing, but runs the program's handlers on the UI thread in CEF's order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        private static readonly Queue<Action> _work = new Queue<Action>();
        private static readonly Dictionary<string, CefSchemeHandlerFactory> _schemes = new Dictionary<string, CefSchemeHandlerFactory>();
        private static Thread _uiThread;
        private static SynchronizationContext _uiContext;

        internal static CefApp App { get; private set; }

        public static CefRuntimePlatform Platform
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT ? CefRuntimePlatform.Windows : CefRuntimePlatform.Linux; }
        }

        // The stand-in has no native library to load.
        public static void Load()
        {
        }

        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            foreach (var arg in args.Args)
            {
                if (arg.StartsWith("--type="))
                {
                    return 0;
                }
            }
            return -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            App = application;
            _uiThread = Thread.CurrentThread;
            _uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            if (!string.IsNullOrEmpty(settings.CachePath))
            {
                Directory.CreateDirectory(settings.CachePath);
            }
        }

        public static void Shutdown()
        {
            lock (_work)
            {
                _work.Clear();
            }
            _schemes.Clear();
            App = null;
        }

        public static void DoMessageLoopWork()
        {
            while (true)
            {
                Action action;
                lock (_work)
                {
                    if (_work.Count == 0)
                    {
                        return;
                    }
                    action = _work.Dequeue();
                }
                action();
            }
        }

        public static bool RegisterSchemeHandlerFactory(string schemeName, string domainName, CefSchemeHandlerFactory factory)
        {
            // Matches only this exact host; in CEF an empty domainName covers every domain of the
            // scheme.
            _schemes[schemeName + "://" + domainName] = factory;
            return true;
        }

        internal static CefSchemeHandlerFactory GetSchemeHandlerFactory(Uri uri)
        {
            CefSchemeHandlerFactory factory;
            return _schemes.TryGetValue(uri.Scheme + "://" + uri.Host, out factory) ? factory : null;
        }

        public static bool PostTask(CefThreadId threadId, CefTask task)
        {
            // threadId is ignored: every task runs on the UI thread, unlike CEF.
            Post(task.Run);
            return true;
        }

        public static bool CurrentlyOn(CefThreadId threadId)
        {
            return threadId == CefThreadId.UI && Thread.CurrentThread == _uiThread;
        }

        // Queues work for the UI thread, as CEF does; DoMessageLoopWork or the posted wake-up runs it.
        internal static void Post(Action action)
        {
            lock (_work)
            {
                _work.Enqueue(action);
            }
            _uiContext.Post(state => DoMessageLoopWork(), null);
        }
    }
}

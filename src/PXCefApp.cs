/*
 * Starts the embedded Chromium runtime and keeps the WinForms loop running. It builds CefSettings
 * from AllConfig's CEF fields, and CEF subprocesses leave early through ExecuteProcess. The
 * browser process then initializes CEF, registers an http scheme handler for one fixed domain,
 * shows the start form and runs the message loop until Quit. AllConfig is read throughout, so its
 * Init needs to run before Run for the settings to apply. PXCefApp supplies the render-process
 * handler, PXCefV8Handler answers JS2CSharp calls from page script, and PXRequestResourceHandler
 * echoes a request back as HTML.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;
using Xilium.CefGlue;

namespace WebGameShellCef1 {
    public class PXCefAppImpl: IDisposable {
        /// <summary>
        /// RegisterSchemes routes http requests to this host only to PXAppSchemeHandlerFactory.
        /// </summary>
        private const string DumpRequestDomain = "dump-request.demoapp.cefglue.xilium.local";

        public PXCefAppImpl() {
        }

        ~PXCefAppImpl() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// Returns RunInternal's exit code, or 1 after logging any exception that escapes it.
        /// </summary>
        public int Run(string[] args) {
            try {
                return RunInternal(args);
            } catch (Exception ex) {
                Tool.LogError(ex);

                return 1;
            }
        }

        /// <summary>
        /// Mirrors settings.MultiThreadedMessageLoop, and PlatformRunMessageLoop reads it. If
        /// CEFMESSAGELOOP holds any value other than empty, "1" or "2", neither is assigned and
        /// this stays false.
        /// </summary>
        protected bool MultiThreadedMessageLoop { get; private set; }

        private int RunInternal(string[] args) {
            CefRuntime.Load();

            var settings = new CefSettings();
            // An empty value picks the multi-threaded loop on Windows only; "1" forces it on and
            // "2" off.
            if (String.IsNullOrEmpty(AllConfig.CEFMESSAGELOOP)) {
                settings.MultiThreadedMessageLoop = MultiThreadedMessageLoop = CefRuntime.Platform == CefRuntimePlatform.Windows;
            } else if (AllConfig.CEFMESSAGELOOP == "1") {
                settings.MultiThreadedMessageLoop = MultiThreadedMessageLoop = true;
            } else if (AllConfig.CEFMESSAGELOOP == "2") {
                settings.MultiThreadedMessageLoop = MultiThreadedMessageLoop = false;
            }

            // Windowless rendering is on only when CEFOFFLINESCREEN is empty; any value turns it
            // off.
            if (String.IsNullOrEmpty(AllConfig.CEFOFFLINESCREEN)) {
                settings.WindowlessRenderingEnabled = true;
            } else {
                settings.WindowlessRenderingEnabled = false;
            }

            settings.LogFile = Program.CEFLOGFILE;
            // Only the main process deletes the previous log, so subprocesses do not remove the
            // file the main process is already writing.
            try {
                if (!Program.IS_CEF_SUB_PROCESS)
                    System.IO.File.Delete(Program.CEFLOGFILE);
            } catch (Exception) { }

            // An empty or unrecognized value disables logging; "2" through "7" map to rising
            // severities, with "2" and "3" both Verbose.
            if (string.IsNullOrEmpty(AllConfig.CEFLOGLEVEL)) {
                settings.LogSeverity = CefLogSeverity.Disable;
            } else if (AllConfig.CEFLOGLEVEL == "2") {
                settings.LogSeverity = CefLogSeverity.Verbose;
            } else if (AllConfig.CEFLOGLEVEL == "3") {
                settings.LogSeverity = CefLogSeverity.Verbose;
            } else if (AllConfig.CEFLOGLEVEL == "4") {
                settings.LogSeverity = CefLogSeverity.Info;
            } else if (AllConfig.CEFLOGLEVEL == "5") {
                settings.LogSeverity = CefLogSeverity.Warning;
            } else if (AllConfig.CEFLOGLEVEL == "6") {
                settings.LogSeverity = CefLogSeverity.Error;
            } else if (AllConfig.CEFLOGLEVEL == "7") {
                settings.LogSeverity = CefLogSeverity.Fatal;
            } else {
                settings.LogSeverity = CefLogSeverity.Disable;
            }

            if (string.IsNullOrEmpty(AllConfig.CEFSSL)) {
                settings.IgnoreCertificateErrors = false;
            } else {
                settings.IgnoreCertificateErrors = false;
            }

            // An empty CEFSANDBOX disables the sandbox, and any value enables it.
            if (string.IsNullOrEmpty(AllConfig.CEFSANDBOX)) {
                settings.NoSandbox = true;
            } else {
                settings.NoSandbox = false;
            }

            settings.Locale = "zh-CN";

            // CodeBase is a file URI, so LocalPath turns it into a path; resources are taken from
            // the entry assembly's directory.
            settings.ResourcesDirPath = System.IO.Path.GetDirectoryName(
                                              new Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase).LocalPath
                                            );

            // The remote debugging port opens only where the dev tools are installed, as in Tool.CheckShowCefDevtools.
            if (File.Exists(Path.Combine(Program.appPath, "devtools_resources.pak"))) {
                settings.RemoteDebuggingPort = (int)NetPortUseEnum.CefRemoteDebugging;
            }
            settings.CachePath = System.IO.Path.Combine(Program.appPath, Program.CEFCACHEPATH);

            var mainArgs = args;
            // On other platforms CEF expects argv[0] to be the program name, which .NET's args
            // leave out. A "-" placeholder is therefore put first: ["--type=renderer"] becomes
            // ["-", "--type=renderer"].
            if (CefRuntime.Platform != CefRuntimePlatform.Windows) {
                mainArgs = new String[args.Length + 1];
                Array.Copy(args, 0, mainArgs, 1, args.Length);
                mainArgs[0] = "-";
            }

            var cefMainArgs = new CefMainArgs(mainArgs);

            var app = new PXCefApp();
            // ExecuteProcess returns -1 in the browser process and the subprocess's exit code
            // otherwise, so a subprocess returns here without initializing CEF.
            var exitCode = CefRuntime.ExecuteProcess(cefMainArgs, app, IntPtr.Zero);
            if (exitCode != -1) {
                return exitCode;
            }

            // A "--type=" argument marks a subprocess, so -2 is returned instead of initializing
            // CEF as a browser process.
            foreach (var arg in args) {
                if (arg.StartsWith("--type=")) {
                    return -2;
                }
            }

            CefRuntime.Initialize(cefMainArgs, settings, app, IntPtr.Zero);

            RegisterSchemes();
            RegisterMessageRouter();

            PlatformInitialize();

            // Subprocesses show no window. NORMALSTARTWIN "1" picks FormStartTiny over FormStart,
            // and both get this instance so they can call Quit.
            if (!Program.IS_CEF_SUB_PROCESS) {
                if (Program.NORMALSTARTWIN == "1") {
                    var fStart = new FormStartTiny(this);
                    fStart.Show();
                } else {
                    var fStart = new FormStart(this);
                    fStart.Show();
                }
            }

            // Blocks until Application.Exit runs through Quit; CEF is shut down afterwards, on the
            // thread that initialized it.
            PlatformRunMessageLoop();

            CefRuntime.Shutdown();
            PlatformShutdown();

            return 0;
        }

        public void Quit() {
            PlatformQuitMessageLoop();
        }

        protected void PlatformInitialize() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        protected void PlatformRunMessageLoop() {
            // With a single-threaded loop CEF works only when WinForms goes idle; with the
            // multi-threaded loop CEF runs its own UI thread and needs no pumping here.
            if (!MultiThreadedMessageLoop) {
                Application.Idle += (s, e) => {
                    CefRuntime.DoMessageLoopWork();
                };
            }

            Application.Run();
        }

        protected void PlatformQuitMessageLoop() {
            Application.Exit();
        }

        protected void PlatformShutdown() {
        }

        private void RegisterSchemes() {
            CefRuntime.RegisterSchemeHandlerFactory("http", DumpRequestDomain, new PXAppSchemeHandlerFactory());
        }

        /// <summary>
        /// Wraps a delegate as a CefTask; _action is cleared after it runs so the task no longer
        /// references its target.
        /// </summary>
        internal sealed class ActionTask : CefTask {
            public Action _action;

            public ActionTask(Action action) {
                _action = action;
            }

            protected override void Execute() {
                _action();
                _action = null;
            }
        }
        public delegate void Action();

        /// <summary>
        /// Queues the action to run later on the given CEF thread.
        /// </summary>
        public static void PostTask(CefThreadId threadId, Action action) {
            CefRuntime.PostTask(threadId, new ActionTask(action));
        }

        private void RegisterMessageRouter() {
            // When called from another thread, the method reposts itself to the CEF UI thread.
            if (!CefRuntime.CurrentlyOn(CefThreadId.UI)) {
                PostTask(CefThreadId.UI, RegisterMessageRouter);
                return;
            }
        }
    }

    /// <summary>
    /// Creates a new handler per request because each handler keeps its own response buffer and
    /// read position.
    /// </summary>
    internal sealed class PXAppSchemeHandlerFactory : CefSchemeHandlerFactory {
        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request) {
            return new PXRequestResourceHandler();
        }

    }

    class PXCefV8Handler : CefV8Handler {
        /// <summary>
        /// Only the name JS2CSharp is handled: the first argument's string goes to
        /// JSMessageObject.INS.JS2CSharp and its result is returned to script, while other names
        /// return "". Returning true with a null exception tells CEF the call succeeded without a
        /// script error. A call with no arguments throws at arguments[0].
        /// </summary>
        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception) {
            string str = string.Empty;
            if (name == "JS2CSharp") {
                str = JSMessageObject.INS.JS2CSharp(arguments[0].GetStringValue(), true);
            } else {
                str = "";
            }
            returnValue = CefV8Value.CreateString(str);
            exception = null;
            return true;
        }
    }

}

namespace WebGameShellCef1 {
    internal sealed class PXCefApp : CefApp {
        /// <summary>
        /// Created once, so CEF gets the same render-process handler every time it asks.
        /// </summary>
        private readonly CefRenderProcessHandler renderProcessHandler = new WebGameShellCef1.browser.cef.PXRenderProcessHandler();

        protected override CefRenderProcessHandler GetRenderProcessHandler() {
            return renderProcessHandler;
        }
    }

    /// <summary>
    /// Answers the dump-request domain with a page that lists the request's method, URL, headers
    /// and post data.
    /// </summary>
    internal sealed class PXRequestResourceHandler : CefResourceHandler {
        /// <summary>
        /// Filled once per request in ProcessRequest; position counts the bytes ReadResponse has
        /// already written.
        /// </summary>
        private byte[] responseData;
        private int position;

        protected override bool ProcessRequest(CefRequest request, CefCallback callback) {
            var sb = new System.Text.StringBuilder();
            // Every value is HTML-encoded, so a '<' in a header or in post data shows as text;
            // post data elements are decoded as UTF-8.
            sb.Append("<html><body><h3>Method</h3><p>").Append(HttpUtility.HtmlEncode(request.Method)).Append("</p>");
            sb.Append("<h3>URL</h3><p>").Append(HttpUtility.HtmlEncode(request.Url)).Append("</p><h3>Headers</h3><ul>");
            var headers = request.GetHeaderMap();
            foreach (string key in headers) {
                sb.Append("<li>").Append(HttpUtility.HtmlEncode(key + ": " + headers[key])).Append("</li>");
            }
            sb.Append("</ul><h3>Post data</h3>");
            if (request.PostData != null) {
                foreach (var element in request.PostData.GetElements()) {
                    sb.Append("<pre>").Append(HttpUtility.HtmlEncode(System.Text.Encoding.UTF8.GetString(element.GetBytes()))).Append("</pre>");
                }
            }
            sb.Append("</body></html>");
            responseData = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
            position = 0;
            // The page is fully built at this point, so Continue is called before returning true
            // and CEF moves straight on to GetResponseHeaders.
            callback.Continue();
            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl) {
            response.MimeType = "text/html";
            response.Status = 200;
            response.StatusText = "OK";
            // The full length is known in advance, so CEF knows when the body is complete.
            responseLength = responseData.Length;
            redirectUrl = null;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback) {
            // Copies at most bytesToRead from position. A 5000-byte page read in 4096-byte
            // requests gives 4096, then 904, then 0, and returning false on 0 ends the response.
            bytesRead = Math.Min(bytesToRead, responseData.Length - position);
            response.Write(responseData, position, bytesRead);
            position += bytesRead;
            return bytesRead > 0;
        }
    }
}

// Stand-in for Xilium.CefGlue's CefBrowser, CefBrowserHost and CefFrame: one main frame a browser,
// navigation through the client's handlers, scheme handler factories and the app's render-process handler.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser : IDisposable
    {
        private readonly CefBrowserHost _host;
        private readonly CefFrame _mainFrame;

        internal CefBrowser(CefClient client)
        {
            Client = client;
            _host = new CefBrowserHost();
            _mainFrame = new CefFrame(this);
        }

        internal CefClient Client { get; private set; }

        public CefBrowserHost GetHost()
        {
            return _host;
        }

        public CefFrame GetMainFrame()
        {
            return _mainFrame;
        }

        public void Reload()
        {
            _mainFrame.LoadUrl(_mainFrame.Url);
        }

        // Pages load at once here, so there is nothing to stop.
        public void StopLoad()
        {
        }

        public void Dispose()
        {
            _mainFrame.Close();
        }
    }

    public sealed class CefBrowserHost
    {
        public bool HasDevTools { get; private set; }

        public static void CreateBrowser(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, string url)
        {
            CefRuntime.Post(() =>
            {
                var browser = new CefBrowser(client);
                var lifeSpan = client.LifeSpanHandler;
                if (lifeSpan != null)
                {
                    lifeSpan.AfterCreated(browser);
                }
                browser.GetMainFrame().LoadUrl(url);
            });
        }

        public void ShowDevTools(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings browserSettings, CefPoint inspectElementAt)
        {
            // Only sets the flag in this stub; CEF opens a DevTools window.
            HasDevTools = true;
        }
    }

    public sealed class CefFrame
    {
        private static readonly Regex CallPattern = new Regex(@"^\s*(?:window\.)?(\w+)\s*\(\s*((?:'(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*"")(?:\s*,\s*(?:'(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*""))*)?\s*\)\s*;?\s*$");
        private static readonly Regex ArgPattern = new Regex(@"'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""");
        private readonly CefBrowser _browser;
        private int _navigation;
        private bool _closed;
        private string _source = "";

        internal CefFrame(CefBrowser browser)
        {
            _browser = browser;
            Url = "";
        }

        public string Url { get; private set; }

        public bool IsMain
        {
            // Always true in this stub, which has one frame; in CEF a subframe returns false.
            get { return true; }
        }

        public CefV8Context V8Context { get; private set; }

        internal void Close()
        {
            _closed = true;
            V8Context = null;
        }

        public void LoadUrl(string url)
        {
            if (_closed)
            {
                return;
            }
            int navigation = ++_navigation;
            var client = _browser.Client;
            var request = new CefRequest(url);
            var requestHandler = client.RequestHandler;
            if (requestHandler != null && requestHandler.BeforeBrowse(_browser, this, request))
            {
                return;
            }
            if (navigation != _navigation)
            {
                return;
            }
            Url = url;
            _source = "";
            var displayHandler = client.DisplayHandler;
            if (displayHandler != null)
            {
                displayHandler.AddressChange(_browser, this, url);
            }
            if (navigation != _navigation)
            {
                return;
            }
            Uri uri;
            CefSchemeHandlerFactory factory = Uri.TryCreate(url, UriKind.Absolute, out uri) ? CefRuntime.GetSchemeHandlerFactory(uri) : null;
            if (factory != null)
            {
                ReadResource(factory.CreateHandler(_browser, this, uri.Scheme, request), request);
            }
            V8Context = new CefV8Context(_browser);
            var app = CefRuntime.App;
            var renderHandler = app != null ? app.RenderProcessHandler : null;
            if (renderHandler != null)
            {
                renderHandler.ContextCreated(_browser, this, V8Context);
            }
        }

        private void ReadResource(CefResourceHandler handler, CefRequest request)
        {
            if (handler == null)
            {
                return;
            }
            var callback = new CefCallback(() =>
            {
                long length;
                string redirectUrl;
                // The length and redirectUrl are ignored here; CEF follows a redirectUrl that is
                // set.
                handler.ResponseHeaders(new CefResponse(), out length, out redirectUrl);
                var content = new MemoryStream();
                int read;
                while (handler.Read(content, 4096, out read) && read > 0)
                {
                }
                _source = Encoding.UTF8.GetString(content.ToArray());
            });
            handler.Process(request, callback);
        }

        public void GetSource(CefStringVisitor visitor)
        {
            visitor.VisitString(_source);
        }

        // No JavaScript engine: only a script that is one call of a window function with string-literal arguments runs.
        public void ExecuteJavaScript(string code, string url, int line)
        {
            var match = CallPattern.Match(code ?? "");
            if (!match.Success || V8Context == null)
            {
                return;
            }
            var args = new System.Collections.Generic.List<CefV8Value>();
            foreach (Match arg in ArgPattern.Matches(match.Groups[2].Value))
            {
                string text = arg.Groups[1].Success ? arg.Groups[1].Value : arg.Groups[2].Value;
                args.Add(CefV8Value.CreateString(Regex.Unescape(text)));
            }
            string name = match.Groups[1].Value;
            if (name == "open" && args.Count > 0)
            {
                Open(args[0].GetStringValue());
                return;
            }
            var function = V8Context.GetGlobal().GetValue(name);
            if (function != null && function.IsFunction)
            {
                function.ExecuteFunctionWithContext(V8Context, V8Context.GetGlobal(), args.ToArray());
            }
        }

        private void Open(string targetUrl)
        {
            var client = _browser.Client;
            var settings = new CefBrowserSettings();
            var windowInfo = CefWindowInfo.Create();
            var lifeSpan = client.LifeSpanHandler;
            bool noJavascriptAccess = false;
            if (lifeSpan == null || !lifeSpan.BeforePopup(_browser, this, targetUrl, "", CefWindowOpenDisposition.NewPopup, true, new CefPopupFeatures(), windowInfo, ref client, settings, ref noJavascriptAccess))
            {
                CefBrowserHost.CreateBrowser(windowInfo, client, settings, targetUrl);
            }
        }

        public void SendProcessMessage(CefProcessId targetProcess, CefProcessMessage message)
        {
            // targetProcess is ignored: the message goes back to this browser's own client as if
            // it came from the renderer, unlike CEF, which delivers it to the target process.
            CefRuntime.Post(() => _browser.Client.ProcessMessageReceived(_browser, this, CefProcessId.Renderer, message));
        }
    }
}

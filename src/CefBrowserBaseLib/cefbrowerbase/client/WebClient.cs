/*
 * Hands CEF one fixed set of handlers per client. The constructor builds a life-span, display and
 * request handler, each holding the same WebBrowser, and the Get...Handler overrides return those
 * same instances on every call. CEF callbacks then flow straight into the WebBrowser's On...
 * methods. Process messages with any other name are left unhandled by returning false.
 */
using WebGameShellCef1;
using Xilium.CefGlue;
using Xilium.CefGlue.Demo.Browser;

namespace CefBrowserBaseLib.cefbrowerbase.client
{
    /// <summary>
    /// The CEF client of one WebBrowser: its handlers raise the WebBrowser's events, and the
    /// renderer's "js2cspp" message runs the page bridge in the browser process.
    /// </summary>
    public sealed class WebClient : CefClient
    {
        private readonly WebLifeSpanHandler lifeSpanHandler;
        private readonly WebDisplayHandler displayHandler;
        private readonly WebRequestHandler requestHandler;

        /// <summary>
        /// All three handlers are bound to core here, so every callback this client receives
        /// reaches that one WebBrowser.
        /// </summary>
        public WebClient(WebBrowser core)
        {
            lifeSpanHandler = new WebLifeSpanHandler(core);
            displayHandler = new WebDisplayHandler(core);
            requestHandler = new WebRequestHandler(core);
        }

        protected override CefLifeSpanHandler GetLifeSpanHandler()
        {
            return lifeSpanHandler;
        }

        protected override CefDisplayHandler GetDisplayHandler()
        {
            return displayHandler;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            return requestHandler;
        }

        protected override bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
        {
            // Only the first argument is read, as a string; returning true tells CEF the message
            // was consumed.
            if (message.Name == "js2cspp")
            {
                JSMessageObject.INS.J2CSharpAsynProcess(message.Arguments.GetString(0));
                return true;
            }
            return false;
        }
    }

    internal sealed class WebLifeSpanHandler : CefLifeSpanHandler
    {
        private readonly WebBrowser core;

        public WebLifeSpanHandler(WebBrowser core)
        {
            this.core = core;
        }

        protected override void OnAfterCreated(CefBrowser browser)
        {
            core.OnCreated(browser);
        }

        /// <summary>
        /// Returning true cancels the popup CEF would create. Only its URL is passed to
        /// OnOpenNewUrl, which leaves it to the WebBrowser what to open.
        /// </summary>
        protected override bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            core.OnOpenNewUrl(targetUrl);
            return true;
        }
    }

    internal sealed class WebDisplayHandler : CefDisplayHandler
    {
        private readonly WebBrowser core;

        public WebDisplayHandler(WebBrowser core)
        {
            this.core = core;
        }

        protected override void OnAddressChange(CefBrowser browser, CefFrame frame, string url)
        {
            // Address changes inside subframes are dropped, so OnAddressChanged sees only the
            // top-level page URL.
            if (frame.IsMain)
            {
                core.OnAddressChanged(url);
            }
        }
    }

    internal sealed class WebRequestHandler : CefRequestHandler
    {
        private readonly WebBrowser core;

        public WebRequestHandler(WebBrowser core)
        {
            this.core = core;
        }

        protected override bool OnBeforeBrowse(CefBrowser browser, CefFrame frame, CefRequest request, bool userGesture, bool isRedirect)
        {
            core.OnBeforeBrowse(request.Url);
            // Returning false lets every navigation go ahead, redirects included. OnBeforeBrowse
            // is told the URL, but it cannot cancel the navigation from here.
            return false;
        }
    }
}

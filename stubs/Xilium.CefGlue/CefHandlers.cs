// Stand-in for Xilium.CefGlue's handler base classes: the program overrides their protected members,
// and the stand-in calls them through the internal members beside each.
using System;
using System.IO;

namespace Xilium.CefGlue
{
    public abstract class CefApp
    {
        protected virtual CefRenderProcessHandler GetRenderProcessHandler()
        {
            return null;
        }

        /// <summary>
        /// Read in the same process here; CEF asks for this handler only in render processes.
        /// </summary>
        internal CefRenderProcessHandler RenderProcessHandler
        {
            get { return GetRenderProcessHandler(); }
        }
    }

    public abstract class CefRenderProcessHandler
    {
        protected virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        internal void ContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            OnContextCreated(browser, frame, context);
        }
    }

    public abstract class CefClient
    {
        protected virtual CefLifeSpanHandler GetLifeSpanHandler()
        {
            return null;
        }

        protected virtual CefDisplayHandler GetDisplayHandler()
        {
            return null;
        }

        protected virtual CefRequestHandler GetRequestHandler()
        {
            return null;
        }

        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }

        internal CefLifeSpanHandler LifeSpanHandler
        {
            get { return GetLifeSpanHandler(); }
        }

        internal CefDisplayHandler DisplayHandler
        {
            get { return GetDisplayHandler(); }
        }

        internal CefRequestHandler RequestHandler
        {
            get { return GetRequestHandler(); }
        }

        internal bool ProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return OnProcessMessageReceived(browser, frame, sourceProcess, message);
        }
    }

    public abstract class CefLifeSpanHandler
    {
        protected virtual void OnAfterCreated(CefBrowser browser)
        {
        }

        protected virtual bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            return false;
        }

        internal void AfterCreated(CefBrowser browser)
        {
            OnAfterCreated(browser);
        }

        internal bool BeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            return OnBeforePopup(browser, frame, targetUrl, targetFrameName, targetDisposition, userGesture, popupFeatures, windowInfo, ref client, settings, ref noJavascriptAccess);
        }
    }

    public abstract class CefDisplayHandler
    {
        protected virtual void OnAddressChange(CefBrowser browser, CefFrame frame, string url)
        {
        }

        internal void AddressChange(CefBrowser browser, CefFrame frame, string url)
        {
            OnAddressChange(browser, frame, url);
        }
    }

    public abstract class CefRequestHandler
    {
        protected virtual bool OnBeforeBrowse(CefBrowser browser, CefFrame frame, CefRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        internal bool BeforeBrowse(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            // userGesture and isRedirect are always false here; CEF passes the real values.
            return OnBeforeBrowse(browser, frame, request, false, false);
        }
    }

    public abstract class CefTask
    {
        protected abstract void Execute();

        internal void Run()
        {
            Execute();
        }
    }

    public abstract class CefSchemeHandlerFactory
    {
        protected abstract CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request);

        internal CefResourceHandler CreateHandler(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            return Create(browser, frame, schemeName, request);
        }
    }

    public abstract class CefResourceHandler
    {
        protected abstract bool ProcessRequest(CefRequest request, CefCallback callback);

        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        protected abstract bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback);

        internal bool Process(CefRequest request, CefCallback callback)
        {
            return ProcessRequest(request, callback);
        }

        internal void ResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            GetResponseHeaders(response, out responseLength, out redirectUrl);
        }

        internal bool Read(Stream response, int bytesToRead, out int bytesRead)
        {
            // The callback is always null here; CEF passes one so that a handler can finish
            // reading later.
            return ReadResponse(response, bytesToRead, out bytesRead, null);
        }
    }

    public sealed class CefCallback
    {
        private Action _continue;

        internal CefCallback(Action onContinue)
        {
            _continue = onContinue;
        }

        public void Continue()
        {
            var action = _continue;
            _continue = null;
            if (action != null)
            {
                action();
            }
        }
    }

    public abstract class CefStringVisitor
    {
        protected abstract void Visit(string value);

        internal void VisitString(string value)
        {
            Visit(value);
        }
    }
}

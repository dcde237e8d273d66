/*
 * A WinForms control whose window becomes the parent of a CEF browser. StartUrl and the control's
 * size are read only once, when the first handle is created. Changing them later does not affect
 * the existing browser. The CEF browser is disposed along with the control.
 */
using System;
using System.Windows.Forms;
using Xilium.CefGlue;
using WebBrowser = Xilium.CefGlue.Demo.Browser.WebBrowser;

namespace WebGameShellCef1
{
    /// <summary>
    /// Hosts a CEF browser as a child of this control's window; the browser is created with the
    /// handle, at StartUrl.
    /// </summary>
    public sealed class CefWebBrowser : Control
    {
        private bool browserCreated = false;

        public CefWebBrowser()
        {
            StartUrl = "about:blank";
            WebBrowser = new WebBrowser(this, new CefBrowserSettings());
        }

        public string StartUrl { get; set; }

        public WebBrowser WebBrowser { get; private set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // WinForms can recreate a control's handle, and this flag keeps a second CEF browser
            // from being created for the new handle.
            if (browserCreated)
            {
                return;
            }
            browserCreated = true;
            var windowInfo = CefWindowInfo.Create();
            windowInfo.SetAsChild(Handle, new CefRectangle(0, 0, Width, Height));
            WebBrowser.Create(windowInfo, StartUrl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && WebBrowser.CefBrowser != null)
            {
                WebBrowser.CefBrowser.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Adds a NewWindow3 event to the WinForms WebBrowser. When the control builds its event sink, it
 * also opens a COM connection point to DWebBrowserEvents2 on the ActiveX instance, with an
 * EventSink as the receiver. The browser calls the sink's NewWindow3, which passes the URL to
 * OnNewWindow3, and the event's Cancel value is written back to the browser. DetachSink
 * disconnects that connection before the base sink goes away.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtendedWebBrowser
{
    public class WebBrowserNewWindowEventArgs : CancelEventArgs
    {
        public string Url;

        public WebBrowserNewWindowEventArgs(string url)
        {
            Url = url;
        }
    }

    //带 NewWindow3 事件的 IE 浏览器控件，可取得弹出窗口的地址并取消弹出
    public class WebBrowserEx : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;

        public event EventHandler<WebBrowserNewWindowEventArgs> NewWindow3;

        protected override void CreateSink()
        {
            base.CreateSink();
            // The cookie is kept so that DetachSink can disconnect this connection point.
            cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        private bool OnNewWindow3(string url)
        {
            WebBrowserNewWindowEventArgs e = new WebBrowserNewWindowEventArgs(url);
            if (NewWindow3 != null)
            {
                NewWindow3(this, e);
            }
            // With no subscribers, Cancel stays false, so the new window is allowed.
            return e.Cancel;
        }

        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface DWebBrowserEvents2
        {
            /// <summary>
            /// Events are dispatched by this id, so it must match the id the browser uses for
            /// NewWindow3; the method name plays no part.
            /// </summary>
            [DispId(273)]
            void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel, uint dwFlags, [MarshalAs(UnmanagedType.BStr)] string bstrUrlContext, [MarshalAs(UnmanagedType.BStr)] string bstrUrl);
        }

        [ClassInterface(ClassInterfaceType.None)]
        private class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowserEx browser;

            public EventSink(WebBrowserEx browser)
            {
                this.browser = browser;
            }

            public void NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
            {
                Cancel = browser.OnNewWindow3(bstrUrl);
            }
        }
    }
}

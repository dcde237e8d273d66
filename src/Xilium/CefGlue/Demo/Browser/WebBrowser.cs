using System;
using CefBrowserBaseLib.cefbrowerbase.client;

namespace Xilium.CefGlue.Demo.Browser
{
    /// <summary>
    /// One CEF browser and the events that the forms follow: AddressChanged for the main frame,
    /// BeforeBrowse for every navigation and OpenNewUrl for a popup, which is cancelled.
    /// </summary>
    public sealed class WebBrowser
    {
        private readonly object owner;
        private readonly CefBrowserSettings settings;

        /// <summary>
        /// owner is passed as the sender of every event, so handlers never receive this WebBrowser
        /// itself.
        /// </summary>
        public WebBrowser(object owner, CefBrowserSettings settings)
        {
            this.owner = owner;
            this.settings = settings;
        }

        /// <summary>
        /// Null until OnCreated runs; Create only asks CEF, which makes the browser later.
        /// </summary>
        public CefBrowser CefBrowser { get; private set; }

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<UrlEventArgs> BeforeBrowse;
        public event EventHandler<UrlEventArgs> OpenNewUrl;

        public void Create(CefWindowInfo windowInfo, string url)
        {
            // Each call makes a new WebClient bound to this object, and all of them share the same
            // settings.
            CefBrowserHost.CreateBrowser(windowInfo, new WebClient(this), settings, url);
        }

        internal void OnCreated(CefBrowser browser)
        {
            CefBrowser = browser;
        }

        internal void OnAddressChanged(string address)
        {
            if (AddressChanged != null) AddressChanged(owner, new AddressChangedEventArgs(address));
        }

        internal void OnBeforeBrowse(string url)
        {
            if (BeforeBrowse != null) BeforeBrowse(owner, new UrlEventArgs(url));
        }

        internal void OnOpenNewUrl(string url)
        {
            if (OpenNewUrl != null) OpenNewUrl(owner, new UrlEventArgs(url));
        }
    }

    public sealed class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }

    public sealed class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}

using Xilium.CefGlue;

namespace WebGameShellCef1.browser.cef
{
    /// <summary>
    /// Binds window.JS2CSharp to PXCefV8Handler in every new page context.
    /// </summary>
    internal sealed class PXRenderProcessHandler : CefRenderProcessHandler
    {
        protected override void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            context.GetGlobal().SetValue("JS2CSharp", CefV8Value.CreateFunction("JS2CSharp", new PXCefV8Handler()), CefV8PropertyAttribute.None);
        }
    }
}

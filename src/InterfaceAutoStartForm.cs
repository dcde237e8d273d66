/*
 * Contract for a form that is handed a URL through a single callback.
 */
namespace WebGameShellCef1
{
    public interface InterfaceAutoStartForm
    {
        void OnGetAutoStartUrl(string url);
    }
}

/*
 * Named integer codes; any int casts to this enum, whether listed or not.
 */
namespace WebGameShellCef1
{
    public enum NamedPipeMsgMode
    {
        EXITING = 1,
        SHOW_WINDOW = 3,
        BRING_TO_TOP = 4,
        REQUEST_NEW_CONNECTION = 11,
        NEW_CONNECTION_ACCEPTED = 11,
    }
}

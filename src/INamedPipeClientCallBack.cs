/*
 * NamedPipeClient calls both methods through its UI synchronization context, never from its reader
 * thread.
 */
namespace WebGameShellCef1
{
    public interface INamedPipeClientCallBack
    {
        void OnReceiveMsg(int cmd, byte[] data);

        void OnConnectionBroken(object obj);
    }
}

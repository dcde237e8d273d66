/*
 * Names for fixed local port numbers; cast a member to int to get its port.
 */
namespace WebGameShellCef1
{
    //程序固定绑定的本地端口，值不能重复
    public enum NetPortUseEnum
    {
        PolicySocket = 843,
        CefRemoteDebugging = 20480
    }
}

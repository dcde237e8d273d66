namespace WebGameShellCef1.platform
{
    public class PlatformBase
    {
    }
}

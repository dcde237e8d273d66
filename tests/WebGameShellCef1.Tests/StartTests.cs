/*
 * Checks start-up against the portal stub: the portal parameters reach AllConfig and are cached in
 * params.bin, a cached params.bin is used when the portal is down, and a bad agent.bin or portal
 * answer shows an error box, exits with -1 and deletes params.bin.
 */
using System.IO;
using WebGameShellCef1;
using Xunit;

namespace WebGameShellCef1.Tests
{
    public class StartTests : System.IDisposable
    {
        public void Dispose()
        {
            App.Stop();
        }

        [Fact]
        public void PortalParamsReachConfigAndAreKept()
        {
            App.Setup();
            var launcher = App.StartLauncher();
            Assert.Equal("演示《测试》登录器", App.UI(() => launcher.Text));
            Assert.Equal(App.StartUrl, App.UI(() => launcher.cefWebBrowser1.WebBrowser.CefBrowser.GetMainFrame().Url));
            Assert.Equal(new System.Drawing.Size(1000, 700), AllConfig.STARTWINSIZE);
            Assert.Equal(App.DemoParams, File.ReadAllText(Path.Combine(App.Dir, "params.bin")));
        }

        [Fact]
        public void PortalDownFallsBackToParamsBinWithoutUpdateUrls()
        {
            App.Setup();
            File.WriteAllText(Path.Combine(App.Dir, "params.bin"), App.DemoParams);
            // With the portal stopped, start-up must log the fetch error and use the cached
            // params.bin, whose update URLs are empty.
            App.StopPortal();
            try
            {
                App.StartLauncher();
                Assert.Equal("演示", AllConfig.AGENTNAME);
                Assert.Equal("", AllConfig.UPDATEURLORG4);
                Assert.Contains("[ERROR]远程参数获取错误", App.Log());
                Assert.Equal(App.DemoParams, File.ReadAllText(Path.Combine(App.Dir, "params.bin")));
                // The second start also relies on the file, which shows the fallback kept it
                // unchanged.
                App.Stop();
                App.StartLauncher();
                Assert.Equal("演示", AllConfig.AGENTNAME);
            }
            finally
            {
                // The portal is restarted even on failure, because later tests depend on it.
                App.StartPortal();
            }
        }

        [Theory]
        [InlineData(null, "启动配置读取数据错误，请重新安装")]
        [InlineData("nobody|1|1", "参数获取失败，请检测网络环境")]
        [InlineData("other|1|1", "参数获取平台异常，请重新安装other:demo")]
        public void BadStartShowsErrorBoxAndExitsWithMinusOne(string agentBin, string reason)
        {
            App.Setup("", agentBin);
            // Only this case writes a cached params.bin first, so start-up gets far enough to
            // compare its platform with the agent's, and the message names both.
            if (agentBin == "other|1|1")
            {
                File.WriteAllText(Path.Combine(App.Dir, "params.bin"), App.DemoParams);
            }
            App.Start();
            // Carriage returns are stripped so the expected text matches on either line ending.
            Assert.StartsWith("初始化失败：\n" + reason, App.Answer().Replace("\r", ""));
            Assert.True(App.Ended());
            Assert.Equal(-1, App.ExitCode);
            Assert.False(File.Exists(Path.Combine(App.Dir, "params.bin")));
        }
    }
}

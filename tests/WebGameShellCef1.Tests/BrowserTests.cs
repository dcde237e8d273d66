/*
 * Checks the program's browser behaviour end to end, mostly by running Main in this process
 * through App and resetting it in Dispose. The tests cover the boot-page hand-over from launcher
 * to game window, closing with and without closeback, and which agents treat a MainApp URL as the
 * boot page. They also cover bad URLs, popups, page source, refresh with dev tools and the CEF
 * sub-process start. The no-closeback test runs the program as a separate mono process and drives
 * it through X tools.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xunit;

namespace WebGameShellCef1.Tests
{
    public class BrowserTests : IDisposable
    {
        public void Dispose()
        {
            App.Stop();
        }

        private static CefFrame Frame(CefWebBrowser browser)
        {
            return browser.WebBrowser.CefBrowser.GetMainFrame();
        }

        [Fact]
        public void BootPageHandsTheLauncherBrowserToTheGameWindow()
        {
            App.Setup("&closeback=0");
            var launcher = App.StartLauncher();
            var browser = launcher.cefWebBrowser1;
            // With full=play_gamecode in the query, FULLWIN ends up "1", and the same
            // CefWebBrowser instance moves into the game window instead of a new one being made,
            // as the two Assert.Same lines check.
            App.UI(() => launcher.GotoUrl(App.BootUrl + "?full=play_gamecode"));
            App.Until(() => App.Find<FormBaseCef>() != null && App.UI(() => App.Find<FormBaseCef>().Visible));
            var game = App.Find<FormBaseCef>();
            Assert.False(App.UI(() => launcher.Visible));
            Assert.Equal("演示《测试》", App.UI(() => game.Text));
            Assert.Same(browser, App.UI(() => App.GameBrowser(game)));
            Assert.Same(game, App.UI(() => browser.FindForm()));
            Assert.Equal("1", AllConfig.FULLWIN);
        }

        [Fact]
        public void CloseBackOneOpensOwnBrowserAndClosingShowsLauncherAgain()
        {
            // With cefexpendtype=2 the game window gets its own browser on the boot page while the
            // launcher's stays on the start page; the demo closeback=1 makes closing prompt and
            // bring the launcher back.
            App.Setup("&cefexpendtype=2");
            var game = App.StartGame();
            var launcher = FormStartTiny.Ins;
            Assert.Equal(App.BootUrl, App.UI(() => Frame(App.GameBrowser(game)).Url));
            Assert.Equal(App.StartUrl, App.UI(() => Frame(launcher.cefWebBrowser1).Url));
            Assert.Equal(AllConfig.STARTWINSIZE, App.UI(() => game.Size));
            App.Post(game.Close);
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.Yes));
            App.Until(() => App.UI(() => launcher.Visible && game.IsDisposed));
        }

        [Fact]
        public void WithoutCloseBackClosingTheGameWindowEndsTheProgram()
        {
            // Run as its own process, since the program ends with Environment.Exit; the start page is the boot page.
            App.Setup("&closeback=0&starturl=" + Uri.EscapeDataString(App.BootUrl));
            string exe = Path.Combine(App.Dir, "WebGameShellCef1.exe");
            var program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            try
            {
                // The game window's top-level line in `xwininfo -root -tree`, once at its STARTWINSIZE width: "演示《测试》": ()  WxH+X+Y
                System.Text.RegularExpressions.Match game = null;
                // The width must be 1000, so a line from before the window reaches its start size
                // is not matched; groups 1 to 3 are width, X and Y.
                App.Until(() => (game = System.Text.RegularExpressions.Regex.Match(App.Run("xwininfo", "-root -tree"), @"^     0x\w+ ""演示《测试》"": \(\)  (1000)x\d+\+(\d+)\+(\d+)", System.Text.RegularExpressions.RegexOptions.Multiline)).Success, 30000);
                // Click the drawn close button at the top right (again while the window is still settling), then Yes in the quit prompt.
                int right = int.Parse(game.Groups[2].Value) + int.Parse(game.Groups[1].Value);
                // For a window at X=100 with width 1000, right is 1100 and the click lands at
                // (1089, Y+11), 11 pixels in from the top-right corner.
                string close = "mousemove " + (right - 11) + " " + (int.Parse(game.Groups[3].Value) + 11) + " click 1";
                // Each pass clicks the close button and any OK or Yes box, then waits up to 1 s
                // for exit; repeating covers clicks made before the window or prompt was ready.
                App.Until(() => { App.Run("xdotool", close); App.ClickDialogButton(); return program.WaitForExit(1000); }, 30000);
                Assert.Equal(0, program.ExitCode);
            }
            finally
            {
                // Ends any copy still running, found by the exe path in its command line.
                App.Kill(exe);
            }
        }

        [Theory]
        [InlineData("demo", "http://login.gameportal.example/MainApp/index.html", false)]
        [InlineData("phoentx", "http://login.gameportal.example/MainApp/index.html", true)]
        public void MainAppSegmentIsTheBootPageOnlyForPhoentAgents(string agent, string url, bool expands)
        {
            App.Setup("&agent=" + agent, agent + "|1|1");
            var launcher = App.StartLauncher();
            App.UI(() => launcher.GotoUrl(url));
            // Only one message-loop pass is taken before the check, so the game window must open
            // during the navigation or that pass.
            App.UI(() => CefRuntime.DoMessageLoopWork());
            Assert.Equal(expands, App.Find<FormBaseCef>() != null);
        }

        [Fact]
        public void MalformedUrlIsLoggedAndBrowsingGoesOn()
        {
            App.Setup();
            var launcher = App.StartLauncher();
            App.UI(() => launcher.GotoUrl("not a url"));
            Assert.Contains("not a url", App.Log());
            Assert.Equal("not a url", App.UI(() => Frame(launcher.cefWebBrowser1).Url));
            Assert.True(App.UI(() => launcher.Visible));
        }

        [Fact]
        public void PopupIsCancelledAndHandedToTheSystemBrowser()
        {
            App.Setup();
            var launcher = App.StartLauncher();
            // Only log entries written after this point are searched, through
            // Substring(before.Length).
            string before = App.Log();
            App.UI(() => Frame(launcher.cefWebBrowser1).ExecuteJavaScript("window.open('http://example.test/news')", App.StartUrl, 0));
            // Mono 6.8 cannot shell-open a URL, so Tool.OpenUrlOutside logs the failed hand-off.
            Assert.Contains("[ERROR]Cannot find the specified file", App.Log().Substring(before.Length));
            Assert.Equal(App.StartUrl, App.UI(() => Frame(launcher.cefWebBrowser1).Url));
        }

        /// <summary>
        /// Keeps the last string passed to Visit; the test reads Text straight after GetSource, so
        /// the visit must have happened by the time App.UI returns.
        /// </summary>
        private sealed class SourceVisitor : CefStringVisitor
        {
            public string Text;

            protected override void Visit(string value)
            {
                Text = value;
            }
        }

        [Fact]
        public void DumpRequestPageListsTheRequest()
        {
            App.Setup();
            var launcher = App.StartLauncher();
            // This host answers with a page describing the request, so the source must show the
            // GET method and the full URL with its query.
            const string url = "http://dump-request.demoapp.cefglue.xilium.local/?q=1";
            var visitor = new SourceVisitor();
            App.UI(() =>
            {
                Frame(launcher.cefWebBrowser1).LoadUrl(url);
                Frame(launcher.cefWebBrowser1).GetSource(visitor);
            });
            Assert.Contains("<h3>Method</h3><p>GET</p>", visitor.Text);
            Assert.Contains(url, visitor.Text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RefreshMenuReloadsAndAsksForDevToolsWhenThePakExists(bool pak)
        {
            App.Setup();
            var game = App.StartGame();
            if (pak)
            {
                // An empty file is enough, as only its presence is tested; Setup deletes it, so
                // the false case starts without it.
                File.WriteAllText(Path.Combine(App.Dir, "devtools_resources.pak"), "");
            }
            var browser = App.UI(() => App.GameBrowser(game));
            var context = App.UI(() => Frame(browser).V8Context);
            App.Post(() => App.Call(game, "重置刷新ToolStripMenuItem_Click", game, EventArgs.Empty));
            Assert.Equal("确认是否刷新游戏？", App.Answer(DialogResult.Yes));
            // A new V8 context on the main frame shows the reload after Yes has happened, so
            // HasDevTools is read only afterwards.
            App.Until(() => App.UI(() => Frame(browser).V8Context != context));
            Assert.Equal(pak, App.UI(() => browser.WebBrowser.CefBrowser.GetHost().HasDevTools));
        }

        [Fact]
        public void CefSubProcessExitsWithZeroAndClearsTheCacheWhenFlagged()
        {
            App.Setup();
            string cache = Path.Combine(App.Dir, Program.CEFCACHEPATH);
            string flag = Path.Combine(App.Dir, Program.CEFCACHEDELFILE);
            Directory.CreateDirectory(Path.Combine(cache, "sub"));
            File.WriteAllText(Path.Combine(cache, "sub", "x.dat"), "x");
            File.WriteAllText(flag, "1");
            // As a renderer sub-process Main shows no window and returns 0; because the flag file
            // exists, it also deletes the cache folder, nested file included, and the flag.
            App.Start("--type=renderer");
            Assert.True(App.Ended());
            Assert.Equal(0, App.ExitCode);
            Assert.False(Directory.Exists(cache));
            Assert.False(File.Exists(flag));
        }
    }
}

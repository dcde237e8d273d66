/*
 * Drives the window.JS2CSharp bridge of the launcher and game windows. Each test starts the
 * program through App and calls the bridge, either as a V8 function or by running page script. It
 * then checks the resulting answer, form, tray balloon, stderr line or prompt. Messages are
 * pipe-separated with the numeric code first, and URL arguments arrive percent-encoded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xunit;

namespace WebGameShellCef1.Tests
{
    /// <summary>Page script calls window.JS2CSharp("code|arg|..."), played through the CEF stand-in's ExecuteJavaScript.</summary>
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so App.Stop runs
        /// after every test, failed ones included, and the next start sees no leftover forms or
        /// config.
        /// </summary>
        public void Dispose()
        {
            App.Stop();
        }

        private static CefFrame Frame(CefWebBrowser browser)
        {
            return browser.WebBrowser.CefBrowser.GetMainFrame();
        }

        // Runs the script on the UI thread, then the queued js2cspp message in the browser process.
        private static void Page(CefWebBrowser browser, string script)
        {
            App.UI(() =>
            {
                Frame(browser).ExecuteJavaScript(script, Frame(browser).Url, 0);
                CefRuntime.DoMessageLoopWork();
            });
        }

        /// <summary>
        /// Codes 1000 and 1005 are answered with "1", while an empty message and the unknown 9999
        /// both give "", so the returned string tells the page whether the code was accepted.
        /// </summary>
        [Theory]
        [InlineData("1000", "1")]
        [InlineData("1005|bye", "1")]
        [InlineData("", "")]
        [InlineData("9999", "")]
        public void JS2CSharpAnswersCheckAndForwardsKnownCodes(string message, string expected)
        {
            App.Setup();
            var launcher = App.StartLauncher();
            string answer = App.UI(() =>
            {
                var context = Frame(launcher.cefWebBrowser1).V8Context;
                var function = context.GetGlobal().GetValue("JS2CSharp");
                return function.ExecuteFunctionWithContext(context, context.GetGlobal(), new[] { CefV8Value.CreateString(message) }).GetStringValue();
            });
            Assert.Equal(expected, answer);
        }

        [Fact]
        public void FlashCodeFlashesTheGameWindow()
        {
            App.Setup();
            var game = App.StartGame();
            // No assert follows: App.Stderr waits for this exact line, with the window handle in
            // lowercase hex and count 3 and timeout 500 taken from the message, and its Until
            // fails the test on timeout.
            string flash = "FlashWindowEx cbSize=32 hwnd=0x" + App.UI(() => game.Handle).ToString("x") + " flags=3 count=3 timeout=500";
            App.Stderr(() => Page(App.GameBrowser(game), "JS2CSharp('1001|3|500|0|0')"), flash);
        }

        [Fact]
        public void BubbleCodeShowsTheTrayBalloon()
        {
            App.Setup();
            var game = App.StartGame();
            var tray = (NotifyIcon)App.Get(game, "notifyIcon1");
            bool shown = false;
            App.UI(() => tray.BalloonTipShown += (s, e) => shown = true);
            Page(App.GameBrowser(game), "JS2CSharp('1002|标题|内容|3000|1|0')");
            App.Until(() => shown);
            // Mono's balloon outlives the test otherwise, and its finalizer fails once X is gone.
            App.UI(() => tray.Visible = false);
        }

        [Fact]
        public void ExpandCodeFromTheLauncherPageOpensTheGameWindow()
        {
            App.Setup();
            var launcher = App.StartLauncher();
            // A bare 1003 with no arguments from the launcher page is enough to show the game
            // window and hide the launcher.
            Page(launcher.cefWebBrowser1, "window.JS2CSharp(\"1003\");");
            App.Until(() => App.UI(() => App.Find<FormBaseCef>() != null && App.Find<FormBaseCef>().Visible && !launcher.Visible));
        }

        [Fact]
        public void FrameUrlCodeShowsOneReusableMiniWindow()
        {
            App.Setup();
            var game = App.StartGame();
            Page(App.GameBrowser(game), "JS2CSharp('1004|http%3A%2F%2Flogin.gameportal.example%2Fmini%3Fa%3D1|320|240|小窗')");
            App.Until(() => App.Find<FormMiniFrame>() != null && App.UI(() => App.Find<FormMiniFrame>().Visible));
            var mini = App.Find<FormMiniFrame>();
            var browser = (CefWebBrowser)App.Get(mini, "cefWebBrowser");
            App.Until(() => App.UI(() => browser.WebBrowser.CefBrowser != null && Frame(browser).Url == "http://login.gameportal.example/mini?a=1"));
            Assert.Equal("小窗", App.UI(() => mini.Text));
            Assert.Equal(new Size(320, 240), App.UI(() => mini.Size));
            App.UI(() => mini.Close());
            // Closing the mini window only hides it and leaves it undisposed, so the next 1004
            // reuses the same form with the new URL, as Assert.Same below checks.
            Assert.False(App.UI(() => mini.Visible || mini.IsDisposed));
            Page(App.GameBrowser(game), "JS2CSharp('1004|http%3A%2F%2Flogin.gameportal.example%2Fother|300|200|二')");
            App.Until(() => App.UI(() => mini.Visible && Frame(browser).Url == "http://login.gameportal.example/other"));
            Assert.Same(mini, App.Find<FormMiniFrame>());
        }

        [Fact]
        public void QuitTextCodeIsUsedByTheQuitPrompt()
        {
            App.Setup();
            var game = App.StartGame();
            // The nnn in the text becomes Environment.NewLine in the quit prompt, as the expected
            // string below shows; answering No keeps the game window open.
            Page(App.GameBrowser(game), "JS2CSharp('1005|要走了nnn确定吗|走|留')");
            App.Post(() => App.Call(game, "退出ToolStripMenuItem1_Click", game, EventArgs.Empty));
            Assert.Equal("要走了" + Environment.NewLine + "确定吗", App.Answer(DialogResult.No));
            Assert.True(App.UI(() => game.Visible));
        }

        [Fact]
        public void WithJsQuitClosingAsksThePageAndQuitGameCodeCloses()
        {
            App.Setup("&jsquit=1");
            var game = App.StartGame();
            var launcher = FormStartTiny.Ins;
            // With jsquit=1 a close request is held back and the window stays visible; only the
            // page's 1006 brings up the quit prompt, and Yes disposes the game window and shows
            // the launcher again.
            App.UI(() => game.Close());
            Assert.True(App.UI(() => game.Visible));
            Page(App.GameBrowser(game), "JS2CSharp('1006')");
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.Yes));
            App.Until(() => App.UI(() => game.IsDisposed && launcher.Visible));
        }
    }
}

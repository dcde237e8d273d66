/*
 * Exercises the game window's title-bar buttons, tray icon, context menu, exit confirmation and
 * boss hot key by calling its handlers through App.Call instead of real input. Each test runs
 * App.Setup, then App.StartGame, then drives the window. Dispose stops the program between tests.
 * Handlers that open a modal dialog are queued with App.Post so the test thread stays free to
 * answer the dialog through App.Answer. Hot-key behaviour is checked by capturing the user32 calls
 * that App.Stderr collects and searching them for handle, id, modifier and key values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WebGameShellCef1.Tests
{
    public class GameWindowTests : IDisposable
    {
        public void Dispose()
        {
            App.Stop();
        }

        /// <summary>
        /// Runs the control's OnClick directly and waits for it, so use it only for buttons that
        /// open no modal dialog; the close button is wrapped in App.Post for that reason.
        /// </summary>
        private static void Click(FormBaseCef game, string control)
        {
            App.UI(() => App.Call(App.Get(game, control), "OnClick", EventArgs.Empty));
        }

        /// <summary>
        /// Queued rather than awaited, because some menu handlers open a confirmation or a dialog;
        /// callers must poll with App.Until or answer with App.Answer afterwards.
        /// </summary>
        private static void Menu(FormBaseCef game, string handler)
        {
            App.Post(() => App.Call(game, handler, game, EventArgs.Empty));
        }

        [Fact]
        public void TitleBarButtonsTrayAndMenuWork()
        {
            App.Setup();
            var game = App.StartGame();
            var tray = (NotifyIcon)App.Get(game, "notifyIcon1");
            Assert.True(App.UI(() => tray.Visible && tray.Text == "演示《测试》"));
            Click(game, "imageButtonHide");
            Assert.False(App.UI(() => game.Visible));
            // Double-clicking the tray icon must both show the window again and bring it forward,
            // which shows up as a SwitchToThisWindow call on the window's own handle.
            string calls = App.Stderr(() => App.UI(() => App.Call(game, "notifyIcon1_DoubleClick", tray, EventArgs.Empty)));
            Assert.True(App.UI(() => game.Visible));
            Assert.Contains("SwitchToThisWindow " + Hwnd(game), calls);
            Menu(game, "显示隐藏ToolStripMenuItem_Click");
            // Menu only queues the handler, so the hidden state is polled instead of asserted at
            // once.
            App.Until(() => !App.UI(() => game.Visible));
            Menu(game, "显示隐藏ToolStripMenuItem_Click");
            App.Until(() => App.UI(() => game.Visible));
            App.Post(() => Click(game, "imageButtonClose"));
            // Answering No must leave the game window open, which the next assertion checks.
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.No));
            Assert.True(App.UI(() => game.Visible));
            Menu(game, "退出ToolStripMenuItem1_Click");
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.Yes));
            // After Yes the game window is disposed and the launcher becomes visible again.
            App.Until(() => App.UI(() => game.IsDisposed && FormStartTiny.Ins.Visible));
        }

        [Fact]
        public void MenuButtonOpensTheMenu()
        {
            App.Setup();
            var game = App.StartGame();
            Click(game, "imageButtonSet");
            Assert.True(App.UI(() => ((ContextMenuStrip)App.Get(game, "contextMenuStrip1")).Visible));
        }

        private static bool HasBossKeyItem(FormBaseCef game)
        {
            // The menu item is found by its Tag, and comparing from the literal side also handles
            // items whose Tag is null.
            return App.UI(() => ((ContextMenuStrip)App.Get(game, "contextMenuStrip1")).Items.Cast<ToolStripItem>().Any(i => "bosshotkey".Equals(i.Tag)));
        }

        /// <summary>Opens 老板键设置, sets Ctrl and the key with the dialog's own controls, clicks OK and returns what libuser32 got.</summary>
        private static string SetBossKey(FormBaseCef game, bool ctrl, Keys key, string answer)
        {
            return App.Stderr(() =>
            {
                Menu(game, "toolStripMenuItem1_Click_2");
                FormHotKey dialog = null;
                // Polls until a visible FormHotKey exists, assigning it inside the lambda so the
                // dialog can be used after the loop.
                App.Until(() => (dialog = App.UI(() => Application.OpenForms.OfType<FormHotKey>().FirstOrDefault(f => f.Visible))) != null);
                App.UI(() =>
                {
                    ((CheckBox)App.Get(dialog, "checkBoxCtrl")).Checked = ctrl;
                    ((ComboBox)App.Get(dialog, "comboBoxKey")).SelectedItem = key;
                    // OK is posted because its handler shows a message box; a blocking call here
                    // would hang before App.Answer could reply.
                    App.Post(((Button)App.Get(dialog, "buttonOK")).PerformClick);
                });
                Assert.Equal(answer, App.Answer());
            });
        }

        private static string Hwnd(FormBaseCef game)
        {
            // Formats the handle the same way the logged user32 calls do, as lowercase hex: a
            // handle of 0x1A2B gives "hwnd=0x1a2b".
            return "hwnd=0x" + App.UI(() => game.Handle).ToString("x");
        }

        [Fact]
        public void BossKeySetByItsDialogIsRegisteredForEachGameWindow()
        {
            App.Setup("&bosshotkey=1&cefexpendtype=2");
            var game = App.StartGame();
            // Xvfb has no window manager to activate the window, so the test raises the activation.
            App.UI(() => App.Call(game, "OnActivated", EventArgs.Empty));
            Assert.True(HasBossKeyItem(game));
            string calls = SetBossKey(game, true, Keys.F8, "成功注册快捷键：Ctrl F8");
            // The old key is unregistered before the new one is registered, under the same id 102.
            Assert.Contains("UnregisterHotKey " + Hwnd(game) + " id=102", calls);
            // mods=2 is the Win32 MOD_CONTROL flag and vk=119 is 0x77, the F8 virtual-key code,
            // matching the Ctrl and F8 set in the dialog.
            Assert.Contains("RegisterHotKey " + Hwnd(game) + " id=102 mods=2 vk=119", calls);

            Menu(game, "退出ToolStripMenuItem1_Click");
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.Yes));
            App.Until(() => App.UI(() => game.IsDisposed && FormStartTiny.Ins.Visible));
            // HandOver opens a fresh game window from the launcher; activating it must register
            // the saved key on the new handle without reopening the dialog.
            var next = App.HandOver(FormStartTiny.Ins);
            Assert.NotSame(game, next);
            calls = App.Stderr(() => App.UI(() => App.Call(next, "OnActivated", EventArgs.Empty)));
            Assert.Contains("RegisterHotKey " + Hwnd(next) + " id=102 mods=2 vk=119", calls);

            // Clearing Ctrl makes the dialog cancel the registration instead of setting a plain
            // F8.
            calls = SetBossKey(next, false, Keys.F8, "取消注册快捷键");
            Assert.Contains("UnregisterHotKey " + Hwnd(next) + " id=102", calls);
            // Every "UnregisterHotKey hwnd" also contains "RegisterHotKey hwnd", so those matches
            // are removed before checking that nothing new was registered.
            Assert.DoesNotContain("RegisterHotKey hwnd", calls.Replace("UnregisterHotKey hwnd", ""));
        }

        [Fact]
        public void WithoutBossKeyTheMenuItemIsGoneAndNothingIsRegistered()
        {
            App.Setup();
            var game = App.StartGame();
            string calls = App.Stderr(() => App.UI(() => App.Call(game, "OnActivated", EventArgs.Empty)));
            Assert.False(HasBossKeyItem(game));
            Assert.DoesNotContain("RegisterHotKey", calls);
        }

        [Fact]
        public void HotKeyMessageTogglesTheGameWindow()
        {
            App.Setup("&bosshotkey=1");
            var game = App.StartGame();
            // 0x0312 is WM_HOTKEY, and wParam 102 is the id used for the boss key, so this acts
            // like a key press and hides the visible window.
            App.UI(() => App.Call(game, "WndProc", Message.Create(game.Handle, 0x0312, (IntPtr)102, IntPtr.Zero)));
            Assert.False(App.UI(() => game.Visible));
        }
    }
}

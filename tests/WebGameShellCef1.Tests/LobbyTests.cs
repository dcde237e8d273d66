/*
 * Plays the lobby end of the named pipe against the launcher and checks the handshake, the
 * commands in both directions, and how the program ends. Launch creates the server pipe, starts
 * the launcher with the pipe suffix in PROCPARA, waits for the connection and reads the handshake.
 * Send and Next then write and read framed messages through NamedPipeClient's own helpers. Each
 * test uses a random pipe name, which Dispose also uses to kill any leftover processes. One test
 * instead runs the external QQGameLobby.exe and reads its standard output.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebGameShellCef1;
using Xunit;

namespace WebGameShellCef1.Tests
{
    /// <summary>The test plays the QQ game lobby on the pipe QQGAME&lt;name&gt;.</summary>
    public class LobbyTests : IDisposable
    {
        /// <summary>
        /// Eight hex digits from a fresh Guid keep each test's pipe and process lookups apart from
        /// other tests.
        /// </summary>
        private readonly string name = "lt" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private NamedPipeServerStream lobby;

        public void Dispose()
        {
            // The finally block still releases the server pipe and kills stray processes when
            // disconnecting or App.Stop throws.
            try
            {
                // Closed from this side first, so that no broken-pipe exit reaches a later test's program.
                var pipe = Program.msghander == null ? null : App.Get(Program.msghander, "pipe") as NamedPipeClient;
                if (pipe != null)
                {
                    pipe.Disconnect();
                }
                App.Stop();
            }
            finally
            {
                if (lobby != null)
                {
                    lobby.Dispose();
                }
                App.Kill("PROCPARA=" + name);
            }
        }

        private FormStartTiny Launch(string key = "k1")
        {
            // The server allows a single client and is asynchronous, so the wait for the
            // launcher's connection can be given a 15 second limit.
            lobby = new NamedPipeServerStream("QQGAME" + name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var launcher = App.StartLauncher("ID=o1,Key=" + key + ",PROCPARA=" + name);
            Assert.True(lobby.WaitForConnectionAsync().Wait(15000));
            // Exactly as many bytes as the client's handshake constant are read, so any pipe
            // message that follows is left unread.
            Assert.Equal("HELLO QQGAME", Encoding.ASCII.GetString(new BinaryReader(lobby).ReadBytes(NamedPipeClient.HANDSHAKE.Length)));
            return launcher;
        }

        private void Send(NamedPipeMsgMode cmd, params byte[] data)
        {
            NamedPipeClient.WriteMessage(lobby, (int)cmd, data);
        }

        /// <summary>The next command from the game, or -1 when the pipe ends.</summary>
        private int Next()
        {
            // The blocking read runs on a task so that a silent game fails the test after 15
            // seconds instead of hanging it; a false result from ReadMessage, meaning the pipe
            // ended, becomes -1.
            var read = Task.Run(() =>
            {
                int cmd;
                byte[] data;
                return NamedPipeClient.ReadMessage(lobby, out cmd, out data) ? cmd : -1;
            });
            Assert.True(read.Wait(15000), "nothing from the game");
            return read.Result;
        }

        [Fact]
        public void HandshakeReachesLobbyAndOpenIdGoesToPortalAndStartUrl()
        {
            // PortalLog is shared with the portal stub, so it is cleared under its lock to keep
            // only this test's requests.
            lock (App.PortalLog)
            {
                App.PortalLog.Clear();
            }
            App.Setup("&pf=qq");
            // The key travels escaped, so '+' and '&' in it reach the portal and the page as they are.
            var launcher = Launch("k1+&x");
            // Escaping turns "k1+&x" into "k1%2b%26x", with lowercase hex digits, in both the
            // start URL and the portal query.
            string url = App.StartUrl + "?pf=qq&openid=o1&openkey=k1%2b%26x";
            Assert.Equal(url, AllConfig.STARTURL);
            Assert.Equal(url, App.UI(() => launcher.cefWebBrowser1.WebBrowser.CefBrowser.GetMainFrame().Url));
            // The portal request may arrive after the page loads, so the log is polled under its
            // lock until both the endpoint and the credentials appear.
            App.Until(() => { lock (App.PortalLog) { return App.PortalLog.ToString().Contains("get_start_params.php?agent=demo&") && App.PortalLog.ToString().Contains("&openid=o1&openkey=k1%2b%26x&"); } });
        }

        [Fact]
        public void BossKeyHidesAndShowsLauncherThenGameWindow()
        {
            App.Setup();
            var launcher = Launch();
            // SHOW_WINDOW carries a four-byte int: 0 hides and 1 shows whichever window is
            // current.
            Send(NamedPipeMsgMode.SHOW_WINDOW, BitConverter.GetBytes(0));
            App.Until(() => !App.UI(() => launcher.Visible));
            Send(NamedPipeMsgMode.SHOW_WINDOW, BitConverter.GetBytes(1));
            App.Until(() => App.UI(() => launcher.Visible));

            // After the hand-over the same commands must target the game window, and the launcher
            // must stay hidden.
            var game = App.HandOver(launcher);
            Send(NamedPipeMsgMode.BRING_TO_TOP);
            Send(NamedPipeMsgMode.SHOW_WINDOW, BitConverter.GetBytes(0));
            App.Until(() => !App.UI(() => game.Visible));
            Send(NamedPipeMsgMode.SHOW_WINDOW, BitConverter.GetBytes(1));
            App.Until(() => App.UI(() => game.Visible));
            Assert.False(App.UI(() => launcher.Visible));
        }

        [Fact]
        public void NewConnectionAcceptedStartsAnInstanceOnTheNewPipe()
        {
            App.Setup();
            // Starts the lobby program under mono with the game's path, the pipe suffix, an openid
            // and a key; its output lines are collected to follow its connections.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(App.Dir, "QQGameLobby.exe") + "\" \"" + Path.Combine(App.Dir, "WebGameShellCef1.exe") + "\" " + name + " o2 k2")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            var lines = new BlockingCollection<string>();
            var p = Process.Start(info);
            try
            {
                p.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
                p.BeginOutputReadLine();
                // Any other output is skipped until the handshake line for this pipe appears.
                WaitLine(lines, "[" + name + "] HELLO QQGAME");
                // The "new" command makes the lobby accept a connection on the pipe with the "b"
                // suffix, and a second game instance must greet on it.
                p.StandardInput.WriteLine("new " + name + "b");
                p.StandardInput.Flush();
                WaitLine(lines, "[" + name + "b] HELLO QQGAME");
            }
            finally
            {
                // The lobby process is killed and released on every path, so it cannot outlive the
                // test.
                if (!p.HasExited)
                {
                    p.Kill();
                }
                p.Dispose();
            }
        }

        private static void WaitLine(BlockingCollection<string> lines, string expected)
        {
            string line;
            do
            {
                // Each wait allows 30 seconds, and lines that do not match are dropped until the
                // expected one arrives.
                Assert.True(lines.TryTake(out line, 30000), "no line " + expected);
            }
            while (line != expected);
        }

        [Fact]
        public void RealCloseSendsExitingAndClosesThePipe()
        {
            App.Setup("&closeback=2");
            var launcher = Launch();
            var game = App.HandOver(launcher);
            // With CLOSEBACK=2 the launcher ends the whole process once the game window has closed: not the test runner.
            App.UI(() => game.FormClosed -= launcher.FormBaseClosedHandler);
            App.Post(game.Close);
            Assert.Equal("确认要退出游戏吗？", App.Answer(DialogResult.Yes));
            // A real close must send EXITING first and then close the pipe, which Next reports as
            // -1.
            Assert.Equal((int)NamedPipeMsgMode.EXITING, Next());
            Assert.Equal(-1, Next());
            App.Until(() => App.Processes("PROCPARA=" + name).Length > 0);
        }

        [Fact]
        public void LobbyBreakingThePipeEndsTheProgram()
        {
            App.Setup();
            Launch();
            // Breaking the pipe from the lobby side is what must end the game program.
            lobby.Dispose();
            // Application.Exit closes the launcher, which still asks first.
            Assert.Equal("确定退出吗？", App.Answer(DialogResult.Yes));
            // App.Ended confirms that the program stopped after the launcher's exit was confirmed.
            Assert.True(App.Ended());
        }
    }
}

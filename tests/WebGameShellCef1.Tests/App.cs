using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WebGameShellCef1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebGameShellCef1.Tests
{
    /// <summary>
    /// Runs the program's own Main on a UI thread of this process, with the portal stand-in on
    /// 127.0.0.1:80 (login.gameportal.example is mapped there by tests/run.sh), and plays the user.
    /// </summary>
    public static class App
    {
        public const string DemoParams = "agent=demo&agentname=%E6%BC%94%E7%A4%BA&gamename=%E6%B5%8B%E8%AF%95&gamenamesimple=demo&gamenamesimpleagent=demo&version=1"
            + "&starturl=http%3A%2F%2Flogin.gameportal.example%2Fgame%2Fstart.php&beginwinsize=800%2C600&startwinsize=1000%2C700&closeback=1&errorreportlimitsize=16"
            + "&logerrorurl=http%3A%2F%2Flogin.gameportal.example%2Fexe%2Freport_error.php"
            + "&updateurlorg4=http%3A%2F%2Flogin.gameportal.example%2Fupdate%2F{2}%2Fversion.txt&updateurlcdn4=http%3A%2F%2Flogin.gameportal.example%2Fupdate%2F{2}%2Fversion.txt";
        public const string StartUrl = "http://login.gameportal.example/game/start.php";
        public const string BootUrl = "http://login.gameportal.example/game/phoenix_gameboot.php";

        public static readonly string Dir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        public static readonly string PortalData = Path.Combine(Path.GetTempPath(), "portal-test-data");
        public static readonly StringBuilder PortalLog = new StringBuilder();
        private static Process portal;
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        private static readonly ManualResetEvent ended = new ManualResetEvent(true);
        private static Thread uiThread;
        public static int ExitCode;

        /// <summary>Writes the portal's parameter line (the demo line with extra pairs) and agent.bin.</summary>
        public static void Setup(string extra = "", string agentBin = "demo|1|1")
        {
            // No update is published unless a test does so: an in-process update would replace the runner exe.
            if (Directory.Exists(Path.Combine(PortalData, "update")))
            {
                Directory.Delete(Path.Combine(PortalData, "update"), true);
            }
            Directory.CreateDirectory(Path.Combine(PortalData, "update"));
            // A pair in extra replaces the demo pair of the same key, since a repeated key spoils the whole line.
            var pairs = (DemoParams + extra).Split('&').GroupBy(p => p.Split('=')[0]).Select(g => g.Last());
            File.WriteAllText(Path.Combine(PortalData, "params.txt"), string.Join("&", pairs) + "\n");
            foreach (var f in new[] { "params.bin", "logs.txt", "agent.bin", "devtools_resources.pak" })
            {
                File.Delete(Path.Combine(Dir, f));
            }
            if (agentBin != null)
            {
                File.WriteAllText(Path.Combine(Dir, "agent.bin"), agentBin);
            }
            StartPortal();
        }

        public static void StartPortal()
        {
            if (portal != null && !portal.HasExited)
            {
                return;
            }
            var python = Process.Start(new ProcessStartInfo("python3", "-c \"import sys; print(sys.executable)\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string exe = python.StandardOutput.ReadToEnd().Trim();
            var info = new ProcessStartInfo(exe, "\"" + Path.Combine(Root, "stubs/portal/portal.py") + "\" --data \"" + PortalData + "\"") { UseShellExecute = false, RedirectStandardError = true };
            portal = Process.Start(info);
            portal.ErrorDataReceived += (s, e) => { lock (PortalLog) { PortalLog.AppendLine(e.Data); } };
            portal.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => StopPortal();
            Until(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", 80).Close(); return true; } catch (Exception) { return false; } });
        }

        public static void StopPortal()
        {
            if (portal != null && !portal.HasExited)
            {
                portal.Kill();
                portal.WaitForExit();
            }
        }

        /// <summary>
        /// Starts Program.Main(args) on the UI thread, as the program starts. One STA thread runs
        /// every start, since Mono ends only the first thread's message loop on Application.Exit.
        /// </summary>
        public static void Start(params string[] args)
        {
            if (uiThread == null)
            {
                uiThread = new Thread(() => { foreach (var w in work.GetConsumingEnumerable()) w(); });
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.IsBackground = true;
                uiThread.Start();
            }
            ExitCode = int.MinValue;
            ended.Reset();
            var main = typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            work.Add(() =>
            {
                try
                {
                    ExitCode = (int)main.Invoke(null, new object[] { args });
                }
                finally
                {
                    // An Application.Exit without a message loop (a failed start) leaves its quit
                    // pending on the thread: a short loop takes it before the next start.
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (s, e) => { timer.Stop(); Application.Exit(); };
                    timer.Start();
                    Application.Run();
                    timer.Dispose();
                    ended.Set();
                }
            });
        }

        public static bool Ended(int timeoutMs = 15000)
        {
            return ended.WaitOne(timeoutMs);
        }

        /// <summary>Starts the program and waits until the launcher is shown.</summary>
        public static FormStartTiny StartLauncher(params string[] args)
        {
            Start(args);
            Until(() => FormStartTiny.Ins != null && UI(() => FormStartTiny.Ins.Visible && FormStartTiny.Ins.cefWebBrowser1.WebBrowser.CefBrowser != null));
            return FormStartTiny.Ins;
        }

        /// <summary>Starts the program and hands over to the game window through the boot page.</summary>
        public static FormBaseCef StartGame(params string[] args)
        {
            return HandOver(StartLauncher(args));
        }

        /// <summary>Sends the launcher to the boot page and waits for the game window and its browser.</summary>
        public static FormBaseCef HandOver(FormStartTiny launcher)
        {
            UI(() => launcher.GotoUrl(BootUrl));
            Until(() => UI(() => Application.OpenForms.OfType<FormBaseCef>().Any(f => f.Visible && GameBrowser(f) != null && GameBrowser(f).WebBrowser.CefBrowser != null)));
            return Find<FormBaseCef>();
        }

        public static CefWebBrowser GameBrowser(FormBaseCef game)
        {
            return (CefWebBrowser)Get(game, "cefWebBrowser");
        }

        public static T UI<T>(Func<T> f)
        {
            var target = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.IsHandleCreated && !x.IsDisposed && !IsMessageBox(x));
            if (target == null || !target.InvokeRequired)
            {
                return f();
            }
            return (T)target.Invoke(f);
        }

        /// <summary>
        /// Runs a later on the UI thread, from a timer tick, as a click that opens a modal dialog
        /// must not block the test. (Mono sometimes drops a BeginInvoke made after modal loops.)
        /// </summary>
        public static void Post(Action a)
        {
            UI(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 1 };
                timer.Tick += (s, e) => { timer.Dispose(); a(); };
                timer.Start();
            });
        }

        public static void UI(Action a)
        {
            UI(() => { a(); return 0; });
        }

        public static void Until(Func<bool> condition, int timeoutMs = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "timed out; logs.txt: " + Log());
                Thread.Sleep(50);
            }
        }

        public static T Find<T>() where T : Form
        {
            return UI(() => Application.OpenForms.OfType<T>().FirstOrDefault());
        }

        private static bool IsMessageBox(Form f)
        {
            return f.GetType().Name == "MessageBoxForm";
        }

        /// <summary>Waits for a message box, answers it and returns its text.</summary>
        public static string Answer(DialogResult result = DialogResult.OK)
        {
            Form box = null;
            Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => IsMessageBox(f) && f.Visible)) != null);
            string text = (string)Get(box, "msgbox_text");
            box.Invoke((Action)(() => box.DialogResult = result));
            Until(() => !Application.OpenForms.Cast<Form>().Contains(box));
            return text;
        }

        public static object Get(object o, string field)
        {
            return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>Processes of this machine whose command line holds the given text.</summary>
        public static Process[] Processes(string commandLinePart)
        {
            return Process.GetProcesses().Where(p =>
            {
                try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(commandLinePart); }
                catch (IOException) { return false; }
            }).ToArray();
        }

        /// <summary>Kills the processes whose command line holds the given text.</summary>
        public static void Kill(string commandLinePart)
        {
            foreach (var p in Processes(commandLinePart))
            {
                try { p.Kill(); p.WaitForExit(); }
                catch (InvalidOperationException) { }
            }
        }

        public static string Run(string program, string args)
        {
            var p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>Clicks OK or Yes of a message box shown by a program run as its own process (xdotool, real pointer events).</summary>
        public static void ClickDialogButton()
        {
            Run("xdotool", "search --onlyvisible --name ^(OK|Yes)$ mousemove --window %1 5 5 click 1");
        }

        public static string Log()
        {
            string path = Path.Combine(Dir, "logs.txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>Ends the running program without its prompts and resets its static state.</summary>
        public static void Stop()
        {
            if (!ended.WaitOne(0))
            {
                while (Application.OpenForms.Cast<Form>().Any(f => IsMessageBox(f) && f.Visible))
                {
                    Answer(DialogResult.Yes);
                }
                UI(() =>
                {
                    Program.msghander = null;
                    AllConfig.CLOSEBACK = "1";
                    foreach (var f in Application.OpenForms.OfType<FormBaseCef>().ToList())
                    {
                        f.isRealClose = true;
                    }
                    if (FormStartTiny.Ins != null)
                    {
                        FormStartTiny.Ins.GetType().GetField("isRealClose", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(FormStartTiny.Ins, true);
                    }
                });
                // From a timer tick: after two modal loops, Mono ignores an Exit that arrives through Invoke.
                Post(Application.Exit);
                Assert.True(Ended(), "the program did not end");
            }

            foreach (var f in typeof(AllConfig).GetFields().Where(f => f.FieldType == typeof(string)))
            {
                f.SetValue(null, "");
            }
            Program.msghander = null;
            Program.isQQGameProcess = false;
            Program.IS_CEF_SUB_PROCESS = false;
            Program.startParamsString = null;
            Program.quitNoticeText = "";
            Program.bossHotKey1 = HotKey.KeyModifiers.None;
            Program.bossHotKey2 = Keys.D;
            typeof(FormHotKey).GetField("initedForm", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            JSMessageObject.INS.form = null;
            FormStartTiny.Ins = null;
            // Left-over tray icons are finalized now, while the X connection that they need is open.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [DllImport("libc")]
        private static extern int dup(int fd);
        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);
        [DllImport("libc")]
        private static extern int open(string path, int flags, int mode);
        [DllImport("libc")]
        private static extern int close(int fd);

        /// <summary>
        /// Runs a with this process's stderr (where libuser32.so writes) sent to a file, until that
        /// holds waitFor when given, and returns what was written.
        /// </summary>
        public static string Stderr(Action a, string waitFor = null)
        {
            string path = Path.GetTempFileName();
            int saved = dup(2);
            int fd = open(path, 0x241, 420);
            dup2(fd, 2);
            close(fd);
            try
            {
                a();
                if (waitFor != null)
                {
                    Until(() => File.ReadAllText(path).Contains(waitFor));
                }
            }
            finally
            {
                dup2(saved, 2);
                close(saved);
            }
            return File.ReadAllText(path);
        }
    }
}

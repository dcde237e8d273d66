/*
 * Checks the self-update run at start-up by publishing an update under the portal stub's data
 * folder. The update is a version.txt holding an md5, a pipe character and the escaped download
 * URL, plus an optional file. The tests cover three outcomes: a failed download or md5 check shows
 * why and then opens the launcher; a matching md5 skips the update; a new exe is swapped in and
 * the program restarts. Dispose deletes the published folder so no update leaks into the next
 * test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using WebGameShellCef1;
using Xunit;

namespace WebGameShellCef1.Tests
{
    public class UpdateTests : IDisposable
    {
        static readonly string UpdateDir = Path.Combine(App.PortalData, "update", "demo");
        const string WrongMd5 = "0123456789abcdef0123456789abcdef";

        public void Dispose()
        {
            if (Directory.Exists(UpdateDir)) Directory.Delete(UpdateDir, true);
            App.Stop();
        }

        /// <summary>
        /// Lowercase hex without dashes, the same form as the md5 in version.txt; an IOException
        /// gives "", which matters while the exe is being replaced.
        /// </summary>
        static string Md5(string path)
        {
            try { return BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(path))).Replace("-", "").ToLower(); }
            catch (IOException) { return ""; }
        }

        /// <summary>
        /// With null data only version.txt is written, so the URL either points at a missing file
        /// or reuses one already published.
        /// </summary>
        static void Publish(string md5, string file, byte[] data)
        {
            Directory.CreateDirectory(UpdateDir);
            if (data != null) File.WriteAllBytes(Path.Combine(UpdateDir, file), data);
            File.WriteAllText(Path.Combine(UpdateDir, "version.txt"), md5 + "|" + Uri.EscapeDataString("http://login.gameportal.example/update/demo/" + file));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FailedUpdateSaysWhyAndLauncherGoesOn(bool published)
        {
            App.Setup();
            // Inside the test run the program's own exe is the runner, so an unchanged runner md5
            // shows that nothing was swapped after the failure.
            string runner = Path.Combine(App.Dir, "xunit.console.exe"), md5 = Md5(runner);
            Publish(WrongMd5, "new.exe", published ? new byte[] { 1, 2, 3 } : null);
            App.Start();
            // Three published bytes give a length of 3 and an md5 that cannot match the advertised
            // one; without a file the download itself fails.
            Assert.Equal("更新失败！\n" + (published ? "文件下载后md5不匹配 数据长度：3 5289df737df57326fcdd22597afb1fac:" + WrongMd5 : "下载文件失败"), App.Answer().Replace("\r", ""));
            Assert.Equal(md5, Md5(runner));
            App.Until(() => FormStartTiny.Ins != null && App.UI(() => FormStartTiny.Ins.Visible));
        }

        [Fact]
        public void UnchangedExeIsNotUpdated()
        {
            App.Setup();
            string md5 = Md5(Path.Combine(App.Dir, "xunit.console.exe"));
            // The md5 equals the current exe's, so the missing file must never be fetched.
            Publish(md5, "missing.exe", null);
            // UPDATE_MD5 is reset so the wait below can tell when this run's check has finished.
            Tool.UPDATE_MD5 = null;
            var launcher = App.StartLauncher();
            App.Until(() => Tool.UPDATE_MD5 == md5);
            Assert.True(App.UI(() => launcher.Visible && !((Form)App.Get(launcher, "formProgress")).IsHandleCreated
                && Application.OpenForms.Cast<Form>().All(f => f.GetType().Name != "MessageBoxForm")));
        }

        [Fact]
        public void NewerExeIsSwappedAndProgramRestarts()
        {
            App.Setup();
            string dir = Path.Combine(Path.GetTempPath(), "wgs-update-" + Guid.NewGuid().ToString("N"));
            string exe = Path.Combine(dir, "Game.exe");
            Directory.CreateDirectory(dir);
            try
            {
                // The copied program needs its libraries and agent.bin next to it to start from
                // the temporary folder.
                foreach (var f in Directory.GetFiles(App.Dir).Where(f => f.EndsWith(".dll") || f.EndsWith(".so") || f.EndsWith("agent.bin")))
                {
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
                }
                File.Copy(Path.Combine(App.Dir, "WebGameShellCef1.exe"), exe);
                File.Copy(Path.Combine(App.Dir, "WebGameShellCef1.exe.config"), exe + ".config");
                // One extra zero byte makes the published exe differ from the running one. It is
                // published once to write the file, and then again with the file's own md5.
                Publish("", "Game.exe", File.ReadAllBytes(exe).Concat(new byte[] { 0 }).ToArray());
                string md5 = Md5(Path.Combine(UpdateDir, "Game.exe"));
                Publish(md5, "Game.exe", null);
                Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = dir });
                // The update is complete once the exe has the new md5 and the old copy is kept as
                // *.exeold.
                App.Until(() => Md5(exe) == md5 && Directory.GetFiles(dir, "*.exeold").Any(), 30000);
                // "更新成功，即将重启程序", then Application.Restart's "确定退出吗？" (Yes is the default)
                App.Until(() =>
                {
                    // Dialog buttons are clicked every second until the *.exeold file is gone,
                    // which marks that the restarted program is running.
                    App.ClickDialogButton();
                    Thread.Sleep(1000);
                    return !Directory.GetFiles(dir, "*.exeold").Any();
                }, 30000);
                Assert.Equal(md5, Md5(exe));
                // Exactly one process from the folder must remain after the restart.
                App.Until(() => App.Processes(dir).Length == 1);
            }
            finally
            {
                App.Kill(dir);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EveryWindowOpensWithItsResources()
        {
            App.Setup();
            App.StartLauncher();
            var makers = new Func<Form>[]
            {
                () => { var f = new FormStart(new PXCefAppImpl()); f.Show(); return f; },
                () => { var f = new FormBaseCef(); f.DoShow(new CefWebBrowser(), App.StartUrl); return f; },
                () => { var f = new FormNormalCef(); f.DoShow(new CefWebBrowser(), App.StartUrl); return f; },
                () => { var f = new FormBase(); f.DoShow(new ExtendedWebBrowser.WebBrowserEx(), new Uri(App.StartUrl)); return f; },
            };
            foreach (var make in makers)
            {
                // Each window is built and shown on the UI side, and it must be visible with no
                // fatal error in the log.
                var form = App.UI(make);
                try
                {
                    Assert.True(App.UI(() => form.Visible) && !App.Log().Contains("致命错误"), form.GetType().Name);
                }
                finally
                {
                    // Each window is disposed before the next is made, even when the assertion
                    // fails.
                    App.UI(() => form.Dispose());
                }
            }
        }
    }
}

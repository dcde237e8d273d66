/*
 * Downloads a replacement executable, trying each URL in Tool.UPDATE_EXE_URLS in turn while the
 * progress bar tracks the transfer. It checks the data's MD5 against Tool.UPDATE_MD5 and writes it
 * over the program file. Success closes the form with DialogResult Yes; other outcomes close it
 * with the reason in ErrString.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace WebGameShellCef1
{

    public partial class FormProgress : Form
    {
        string errString;
        public string ErrString { get { return errString; } }

        /// <summary>
        /// Index of the next URL to try. Load resets it, and Shown starts the download only while
        /// it is still 0.
        /// </summary>
        int urlIdx;
        public FormProgress()
        {
            InitializeComponent();

        }

        private void FormProgress_Load(object sender, EventArgs e)
        {
            urlIdx = 0;
            errString = null;
        }

        private void FormProgress_Shown(object sender, EventArgs e)
        {
            if (urlIdx == 0)
                DoDownloadNextUrl();
        }

        private void SetError(string s)
        {
            errString = s;
        }

        private void DoDownloadNextUrl()
        {
            // A null or exhausted URL list ends the attempt with an error.
            if (Tool.UPDATE_EXE_URLS == null || urlIdx >= Tool.UPDATE_EXE_URLS.Length)
            {
                SetError("下载文件失败");
                Close();
                return;
            }
            // Post-increment, so a failure here or in the completed handler moves on to the next
            // URL.
            string url = Tool.UPDATE_EXE_URLS[urlIdx++];

            WebClient wc = null;
            try
            {
                this.progressBar1.Value = 0;
                //不使用代理
                System.Net.WebRequest.DefaultWebProxy = null;
                wc = new WebClient();
                wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                wc.Proxy = null;
                wc.DownloadDataCompleted += this.webclient_DownloadDataCompleted;
                wc.DownloadProgressChanged += this.webclient_DownloadProgressChanged;
                wc.DownloadDataAsync(new Uri(url));



            }
            catch (Exception ex)
            {
                // A synchronous failure, such as a malformed URL, is logged. Cleanup errors are
                // logged too, and the next URL is tried.
                Tool.LogError(ex);
                try
                {
                    wc.DownloadDataCompleted -= this.webclient_DownloadDataCompleted;
                    wc.DownloadProgressChanged -= webclient_DownloadProgressChanged;
                    wc.Dispose();

                }
                catch (Exception e2)
                {
                    Tool.LogError(e2);
                }
                DoDownloadNextUrl();
            }
        }

        private void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        private void webclient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            WebClient wc = sender as WebClient;
            if (wc == null)
            {
                SetError("严重错误 (wc == null)");
                this.Close();
                return;
            }
            // The client is detached and disposed before its result is checked; each try uses a
            // new client.
            wc.DownloadDataCompleted -= this.webclient_DownloadDataCompleted;
            wc.DownloadProgressChanged -= webclient_DownloadProgressChanged;
            wc.Dispose();
            // Needs no error, a non-empty result and no cancellation; anything else falls through
            // to the next URL.
            if (e.Error == null && e.Result.Length > 0 && !e.Cancelled)
            {
                byte[] data = e.Result;
                string md5 = Tool.GetMemMD5(data).ToLower();
                // The lowercased digest is compared case-sensitively, so Tool.UPDATE_MD5 must be
                // lowercase to match. A mismatch closes the form without trying further URLs.
                bool md5compare = md5.Equals(Tool.UPDATE_MD5);
                if (!md5compare)
                {
                    SetError("文件下载后md5不匹配 数据长度：" + e.Result.Length + " " + md5 + ":" + Tool.UPDATE_MD5);
                }
                if (md5compare && DoChangeExe(data))
                {
                    DialogResult = DialogResult.Yes;
                }
                this.Close();
                return;
            }
            DoDownloadNextUrl();
        }

        /// <summary>
        /// Moves the current program file aside under a fresh random name, then writes the new
        /// bytes to its path. If that write fails, the bytes go to the NEW_EXE_EXT file in the
        /// program folder instead, but false is still returned and ErrString is set.
        /// </summary>
        private bool DoChangeExe(byte[] exedata)
        {
            string oldExePath = Path.ChangeExtension(Program.appPathName, Tool.EXE_EXT);
            string newExePath = Path.Combine(Program.appPath, Tool.NEW_EXE_EXT);
            string renameExePath = null;
            // Loops until the random name is unused, so the move never collides with an earlier
            // leftover.
            do
            {   //尝试过了变成老版本的文件名
                renameExePath = oldExePath + Path.GetRandomFileName() + Tool.OLD_EXE_EXT;
            } while (File.Exists(renameExePath));
            if (File.Exists(oldExePath))
            {   //将目前的执行程序 换一个名字
                try
                {
                    File.Move(oldExePath, renameExePath);
                }
                catch (Exception e)
                {
                    Tool.LogError(e);
                }
                // A file still present means the move failed. Deleting is the fallback, and if
                // that also fails the update stops.
                if (File.Exists(oldExePath))
                {
                    try
                    {
                        File.Delete(oldExePath);
                    }
                    catch (Exception e)
                    {
                        Tool.LogError(e);
                        SetError("删除老版本程序失败，请尝试使用管理员权限启动！");
                        return false;
                    }
                }
            }
            try
            {
                File.WriteAllBytes(oldExePath, exedata);
            }
            catch (Exception e)
            {
                Tool.LogError(e);
                SetError("写最新执行程序错误，请尝试使用管理员权限启动！");
                try
                {
                    File.WriteAllBytes(newExePath, exedata);
                }
                catch (Exception e2)
                {
                    Tool.LogError(e2);
                }
                return false;
            }
            return true;
        }

    }
}

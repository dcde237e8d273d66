/*
 * Static helpers for the launcher: logging to a file, image conversion, working-set trimming,
 * cache and directory removal, MD5 hashing, HTML element lookup and the self-update check. Many
 * helpers read Program's static fields (appPath, appPathName, IS_USE_CEF, CEFCACHEPATH) and
 * AllConfig values, so these must be set before the helpers are called. CheckUpdate fills
 * UPDATE_MD5 and UPDATE_EXE_URLS for later use, and its return code tells the caller whether the
 * running executable differs from the published one. Logging does nothing until LogFilePath is
 * set, and it swallows write errors, so a log call never throws.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CefBrowserBaseLib.cefbrowerbase.client;
using WebGameShellCef1.browser.cef;


namespace WebGameShellCef1
{
    public class Tool
    {
        /// <summary>
        /// Extensions used for replaced, current and downloaded executables; RemoveAllOldExe
        /// deletes files ending in OLD_EXE_EXT.
        /// </summary>
        public readonly static String OLD_EXE_EXT = ".exeold";
        public readonly static String EXE_EXT = ".exe";
        public readonly static String NEW_EXE_EXT = ".exenew";
        public readonly static String RES_UPDATE_NAME = "helperupdate.exe";
        /// <summary>
        /// Filled by CheckUpdate with the download URLs, split on '#' and each URL-decoded.
        /// </summary>
        public static String[] UPDATE_EXE_URLS = null;
        /// <summary>
        /// Lower-case hex MD5 expected for the published executable; it is reset to null at the
        /// start of every CheckUpdate.
        /// </summary>
        public static string UPDATE_MD5 = null;
        public static bool CloseWinButHide = false;

        /// <summary>
        /// Null turns off all logging. Program sets it to logs.txt under appPath before loading
        /// parameters in the main process.
        /// </summary>
        public static string LogFilePath = null;
        /// <summary>
        /// Each message becomes one '[INFO]' line appended to the file, and write failures are
        /// ignored.
        /// </summary>
        public static void Log(String s)
        {
            if (LogFilePath != null)
            {
                try
                {
                    File.AppendAllText(LogFilePath, "[INFO]" + s + Environment.NewLine);
                }
                catch (Exception ex)
                {

                }
            }
        }
        public static void LogError(String s)
        {
            if (LogFilePath != null)
            {
                try
                {
                    File.AppendAllText(LogFilePath, "[ERROR]" + s + Environment.NewLine);
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Only the exception message is written, not the stack trace. A null exception throws
        /// inside the try and is swallowed there.
        /// </summary>
        public static void LogError(Exception logex)
        {
            if (LogFilePath != null)
            {
                try
                {
                    File.AppendAllText(LogFilePath, "[ERROR]" + logex.Message + Environment.NewLine);
                }
                catch (Exception ex)
                {

                }
            }
        }

        public const int WS_CLIPCHILDREN = 0x02000000;
        public const int WS_MINIMIZEBOX = 0x00020000;
        public const int WS_MAXIMIZEBOX = 0x00010000;
        public const int WS_SYSMENU = 0x00080000;
        public const int CS_DBLCLKS = 0x8;

        /// <summary>
        /// Passing -1 for both sizes asks Windows to trim the working set as far as it can;
        /// ReleaseWeb uses this.
        /// </summary>
        [DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern bool SetProcessWorkingSetSize(IntPtr pProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);
        [DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// DevTools open in a separate popup only in CEF mode, when devtools_resources.pak sits
        /// next to the executable and the browser already exists; otherwise nothing happens.
        /// </summary>
        public static void CheckShowCefDevtools(CefWebBrowser cefWeb)
        {
            if (Program.IS_USE_CEF && File.Exists(Path.Combine(Program.appPath, "devtools_resources.pak")) && cefWeb.WebBrowser.CefBrowser != null)
            {
                var windowInfo = Xilium.CefGlue.CefWindowInfo.Create();
                windowInfo.SetAsPopup(IntPtr.Zero, "DevTools");
                cefWeb.WebBrowser.CefBrowser.GetHost().ShowDevTools(
                    windowInfo, new DevToolsWebClient(), new Xilium.CefGlue.CefBrowserSettings(), new Xilium.CefGlue.CefPoint(0, 0));
            }
        }

        /// <summary>
        /// With a launch URL, a new process is started with the saved joined arguments and this
        /// method does not end the current process. Without one, Application.Restart closes and
        /// relaunches the application.
        /// </summary>
        public static void AutoRestartApp()
        {
            if (Program.startParamUrl != null)
            {
                Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location, Program.startParamsString);
            }
            else
            {
                Application.Restart();
            }
        }
        /// <summary>
        /// On any failure, including null data or bytes that are not an image, a blank 4x4 bitmap
        /// is returned instead of null and the error is logged.
        /// </summary>
        public static System.Drawing.Bitmap BytesToBmp(byte[] data)
        {
            MemoryStream stream = null;
            System.Drawing.Bitmap result;
            try
            {
                stream = new MemoryStream(data);
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream))
                {
                    result = (System.Drawing.Bitmap)bmp.Clone();
                }
            }
            catch (Exception ex)
            {
                result = new System.Drawing.Bitmap(4, 4);
                Tool.LogError(ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Unlike BytesToBmp, a failure here returns null. FromStream is asked to validate the
        /// image data, so corrupt bytes fail at load time.
        /// </summary>
        public static System.Drawing.Image BytesToImage(byte[] data)
        {
            MemoryStream stream = null;
            System.Drawing.Image result = null;
            try
            {
                stream = new MemoryStream(data);
                // A copy, since an image read from a stream needs that stream for its lifetime.
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream, true, true))
                {
                    result = new System.Drawing.Bitmap(image);
                }

            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null and logs when the conversion throws; a null icon also ends there.
        /// </summary>
        public static System.Drawing.Image IconToImage(System.Drawing.Icon icon)
        {
            System.Drawing.Image ret = null;
            try
            {
                ret = icon.ToBitmap();
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
            }
            return ret;
        }
        /// <summary>
        /// Collects garbage, trims the working set, then collects again so that memory freed by the
        /// trim is also reclaimed. Failures are only logged.
        /// </summary>
        public static void ReleaseWeb()
        {
            try
            {
                System.GC.Collect();
                SetProcessWorkingSetSize(Tool.GetCurrentProcess(), -1, -1);
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
            }
        }
        /// <summary>
        /// Process.Start with a URL hands it to the shell's default handler, and a failure is only
        /// logged.
        /// </summary>
        public static void OpenUrlOutside(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Tool.LogError(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when the user answers Yes; Program.quitNoticeText, when set, replaces
        /// the built-in prompt.
        /// </summary>
        public static bool ShowCheckQuit()
        {
            if (!String.IsNullOrEmpty(Program.quitNoticeText))
            {
                return MessageBox.Show(Program.quitNoticeText, AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            return MessageBox.Show("确认要退出游戏吗？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
        /// <summary>
        /// In CEF mode this deletes the cache folder under appPath and ignores errors. Otherwise it
        /// runs RunDll32 with the InetCpl.cpl ClearMyTracksByProcess command and blocks until that
        /// process exits.
        /// </summary>
        public static void ClearCache()
        {
            if (Program.IS_USE_CEF)
            {
                string cachePath = Path.Combine(Program.appPath, Program.CEFCACHEPATH);
                try
                {
                    Tool.DeleteDir(cachePath);
                }
                catch (Exception ex)
                {
                }

            }
            else
            {
                try
                {
                    Process proc = new Process();
                    proc.StartInfo.FileName = "RunDll32.exe";
                    proc.StartInfo.Arguments = "InetCpl.cpl,ClearMyTracksByProcess 255";
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardInput = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.Start();
                    proc.WaitForExit();
                }
                catch (Exception ex)
                {
                    Tool.LogError(ex.Message);
                }
            }

        }
        /// <summary>
        /// Subdirectories are handled first, then each file is deleted on its own with failures
        /// logged, then the directory itself is deleted recursively to remove anything left. An
        /// empty directory returns at once and is not deleted. A missing directory throws from
        /// GetDirectories to the caller.
        /// </summary>
        public static void DeleteDir(String dir)
        {
            DirectoryInfo info = new DirectoryInfo(dir);
            if (info.GetDirectories().Length == 0 && info.GetFiles().Length == 0)
            {
                return;
            }
            DirectoryInfo[] infos = info.GetDirectories();
            foreach (DirectoryInfo d in infos)
            {
                Tool.DeleteDir(d.FullName);
            }
            FileInfo[] fs = info.GetFiles();
            foreach (FileInfo f in fs)
            {
                try
                {
                    f.Delete();
                }
                catch (Exception ex)
                {
                    Tool.LogError(ex.Message);
                }
            }
            try
            {
                info.Delete(true);
            }
            catch (Exception ex)
            {
                Tool.LogError(ex.Message);
            }
        }
        /// <summary>
        /// FileInfo.Extension is the part from the last dot, so 'game.exeold' matches. Each failed
        /// delete is logged and the loop goes on.
        /// </summary>
        public static void RemoveAllOldExe()
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(Program.appPath);
                FileInfo[] fs = info.GetFiles();
                foreach (FileInfo f in fs)
                {
                    if (f.Extension.EndsWith(Tool.OLD_EXE_EXT))
                    {
                        try
                        {
                            f.Delete();
                        }
                        catch (Exception e)
                        {
                            Tool.LogError(e.Message + " RemoveAllOldExe1");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tool.LogError(e.Message + " RemoveAllOldExe2");
            }
        }
        /// <summary>
        /// Returns the 32-character upper-case hex MD5 of the file, and CheckUpdate lower-cases it
        /// before comparing. An open or read error throws to the caller.
        /// </summary>
        public static String GetFileMD5(String path)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] hash = md5.ComputeHash(stream);
            stream.Close();
            return BitConverter.ToString(hash).Replace("-", "");
        }
        /// <summary>
        /// Same format as GetFileMD5, computed over an in-memory buffer.
        /// </summary>
        public static String GetMemMD5(byte[] data)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            MemoryStream stream = new MemoryStream(data);
            byte[] hash = md5.ComputeHash(stream);
            stream.Close();
            return BitConverter.ToString(hash).Replace("-", "");
        }
        /// <summary>
        /// The 'classname' attribute must equal className as a whole string, so an element with
        /// several classes does not match one of them. Matches are appended as children of a new
        /// element created with an empty tag name.
        /// </summary>
        public static HtmlElement GetElementsByClassName(HtmlDocument doc, String className)
        {
            HtmlElementCollection tags = doc.All;
            HtmlElement ret = doc.CreateElement("");
            foreach (HtmlElement tag in tags)
            {
                if (tag.GetAttribute("classname") == className)
                {
                    ret.AppendChild(tag);
                }
            }
            return ret;
        }
        public static HtmlElement GetElementsRefById(HtmlDocument doc, String id)
        {
            return findElementsById(doc.All, id);
        }
        /// <summary>
        /// Depth-first: each element is tested, then its descendants, before the next sibling; the
        /// first match is returned, or null if there is none.
        /// </summary>
        public static HtmlElement findElementsById(HtmlElementCollection collection, String id)
        {
            foreach (HtmlElement element in collection)
            {
                if (element.GetAttribute("id") == id)
                {
                    return element;
                }
                HtmlElement re = findElementsById(element.All, id);
                if (re != null)
                {
                    return re;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns 1 when the server MD5 differs from the running executable's MD5. It returns 0
        /// when no update is needed or when an expected step fails, and 2 when an exception escapes
        /// the inner handlers. The CDN URL is tried first, and the origin URL only if the CDN
        /// download throws.
        /// </summary>
        public static int CheckUpdate()
        {
            try
            {
                string realupdateurlorg = AllConfig.UPDATEURLORG;
                string realupdateurlcdn = AllConfig.UPDATEURLCDN;
                // On runtime version 4 or later, the '4' URL pair is used instead.
                if (Environment.Version.Major >= 4)
                {
                    realupdateurlorg = AllConfig.UPDATEURLORG4;
                    realupdateurlcdn = AllConfig.UPDATEURLCDN4;
                }
                // Blank URLs, as set in Program's local-parameters mode, skip the check.
                if (String.IsNullOrEmpty(realupdateurlorg) || String.IsNullOrEmpty(realupdateurlcdn))
                {
                    return 0;
                }
                // An executable whose file name starts with WebGameShellCef never checks for
                // updates.
                if (Path.GetFileNameWithoutExtension(Program.appPathName).StartsWith("WebGameShellCef"))
                {
                    return 0;
                }
                string updatedata = null;
                string localmd5 = null;
                UPDATE_MD5 = null;
                try
                {
                    System.Net.WebClient webcdn = new System.Net.WebClient();
                    webcdn.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                    webcdn.Proxy = null;
                    updatedata = webcdn.DownloadString(realupdateurlcdn);
                }
                catch (Exception ex)
                {
                    updatedata = null;
                    Tool.LogError(ex);
                }
                if (updatedata == null)
                {
                    try
                    {
                        System.Net.WebClient web = new System.Net.WebClient();
                        web.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                        web.Proxy = null;
                        updatedata = web.DownloadString(realupdateurlorg);
                    }
                    catch (Exception ex)
                    {
                        updatedata = null;
                        Tool.LogError(ex.Message);
                        return 0;
                    }
                }

                try
                {
                    // The response has the form 'md5|url1#url2'. For example, 'AB12|u1#u2' gives
                    // UPDATE_MD5 'ab12' and URLs 'u1' and 'u2'. Fewer than two '|' fields shows an
                    // error and returns 0.
                    String[] updatedatas = updatedata.Split('|');
                    if (updatedatas.Length < 2)
                    {
                        MessageBox.Show("更新版本数据长度错误");
                        return 0;
                    }
                    UPDATE_MD5 = updatedatas[0];
                    UPDATE_EXE_URLS = updatedatas[1].Split('#');
                    if (String.IsNullOrEmpty(UPDATE_MD5) || UPDATE_EXE_URLS == null || UPDATE_EXE_URLS.Length == 0)
                    {
                        MessageBox.Show("更新版本数据内容错误");
                        return 0;
                    }                 
                    for (int i = 0; i < UPDATE_EXE_URLS.Length; i++)
                    {
                        UPDATE_EXE_URLS[i] = HttpUtility.UrlDecode(UPDATE_EXE_URLS[i]);
                        // Any decoded URL shorter than 2 characters rejects the whole response
                        // with 0. UPDATE_MD5 and the URLs already set stay in place.
                        if (UPDATE_EXE_URLS[i].Length < 2) { return 0; }
                    }

                    UPDATE_MD5 = UPDATE_MD5.ToLower();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("获取本地文件MD5失败" + updatedata);
                    Tool.LogError(ex.Message);
                    return 0;
                }
                try
                {
                    localmd5 = GetFileMD5(Program.appPathName).ToLower();
                }
                catch (Exception e)
                {
                    MessageBox.Show("获取本地文件MD5失败");
                    Tool.LogError(e.Message);
                    return 0;
                }
                // Both sides are lower-case hex, so differences in letter case from the server do
                // not count as an update.
                if (UPDATE_MD5 != localmd5)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                Tool.LogError(e.Message);
                return 2;
            }
        }


        /// <summary>
        /// An empty CefClient with no handlers, used as the client of the DevTools popup.
        /// </summary>
        private class DevToolsWebClient : Xilium.CefGlue.CefClient
        {
        }
    }
}

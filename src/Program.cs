/*
 * Starts the launcher and chooses one of two runs from the command line. A run with arguments that
 * lacks the PROCPARA and ID markers is treated as a CEF sub-process: it loads settings only from
 * the cached params.bin, runs the CEF app, and afterwards clears the cache directory if a flag
 * file asks for it. Any other run installs exception handlers and sets the log path. It then reads
 * the agent from agent.bin, asks the parameter server for the startup settings, falls back to
 * params.bin, checks the agent and only then runs the CEF app. The static fields hold settings
 * shared with Tool and other classes, so they are filled before the browser starts.
 */
namespace WebGameShellCef1
{
    using WebGameShellCef1.platform;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    internal static class Program
    {
        public static bool startState = true;
        /// <summary>
        /// When non-null, this overrides AllConfig.STARTURL after the settings load, and it makes
        /// Tool.AutoRestartApp start a new process with the saved arguments instead of calling
        /// Application.Restart.
        /// </summary>
        public static string startParamUrl = null;
        public static string VER = "1";//这个为与服务端进行比对的版本号
        public static string NORMALSTARTWIN = "1";
        public static string appPath;
        public static string appPathName;
        public static bool IS_USE_CEF = true;
        public static bool IS_CEF_SUB_PROCESS = false;//标记是cef 的子进程
        /// <summary>
        /// Name of the cache directory under appPath; Tool.ClearCache deletes it in CEF mode.
        /// </summary>
        public static string CEFCACHEPATH = "cacheroot81";
        /// <summary>
        /// Name of a flag file under appPath. When it exists after a sub-process run, the cache
        /// directory is cleared, and the flag is removed only if the directory is really gone.
        /// </summary>
        public static string CEFCACHEDELFILE = "deletecacheflag.bin";
        public static string CEFLOGFILE = "cef.log";
        /// <summary>
        /// All command-line arguments joined by single spaces, used to detect the PROCPARA/ID
        /// launch and to relaunch in Tool.AutoRestartApp.
        /// </summary>
        public static string startParamsString = null;
        public static bool isQQGameProcess = false;
        public static WebGameShellCef1.platform.PlatformBase platform;
        public static MsgHandler msghander;
        /// <summary>
        /// appId and domainSID come from the second and third '|' fields of agent.bin and are sent
        /// with the parameter request.
        /// </summary>
        public static string appId = "";
        public static string domainSID = "";
        /// <summary>
        /// When non-empty, this replaces the built-in quit prompt in Tool.ShowCheckQuit.
        /// </summary>
        public static string quitNoticeText = "";
        public static string quitNoticeOkBtn = "";
        public static string quitNoticeCancelBtn = "";




        public static HotKey.KeyModifiers bossHotKey1 = HotKey.KeyModifiers.None;
        public static Keys bossHotKey2 = Keys.D;


        public static IntPtr startHandle;
        [STAThread]
        static int Main(string[] param)
        {
            appPath = Application.StartupPath;
            appPathName = Application.ExecutablePath;

            if (param != null)
            {
                startParamsString = String.Join(" ", param);
            }
            // Both substrings are searched anywhere in the joined arguments, so their order and
            // position do not matter. Such a launch builds a MsgHandler, whose openID and openKey
            // are later added to the parameter request.
            if (startParamsString != null &&  startParamsString.Contains("PROCPARA") && startParamsString.Contains("ID"))
            {
                isQQGameProcess = true;
                msghander = new MsgHandler(param);


            }

            // Any other launch with arguments takes this sub-process branch. It sets no exception
            // handlers and no log path, so Tool logging writes nothing here, and Main returns the
            // CEF exit code directly.
            if (IS_USE_CEF && param != null && param.Length>0 && !isQQGameProcess)
            {
                Program.IS_CEF_SUB_PROCESS = true;
                Program.PrepareInitParamsCefSub();



                    using (var app = new PXCefAppImpl())
                    {
                        var exitCode = app.Run(param);
                        //清理缓存
                        try
                        {
                            // The cleanup runs only after app.Run has returned, and any exception
                            // in it is swallowed so that the exit code is still returned.
                            string flagFile = Path.Combine(appPath, Program.CEFCACHEDELFILE);
                            if (File.Exists(flagFile))
                            {
                                string cacheDir = Path.Combine(appPath, Program.CEFCACHEPATH);
                                if (Directory.Exists(cacheDir))
                                {
                                    Tool.ClearCache();
                                    // Tool.ClearCache hides its own errors, so the directory is
                                    // checked again. The flag is kept if the directory survives,
                                    // and the next sub-process exit tries again.
                                    if (!Directory.Exists(cacheDir))
                                    {
                                        File.Delete(flagFile);
                                    }
                                }
                            }

                        }
                        catch (Exception)
                        {
                        }
                        return exitCode;
                    }



            }

            // The handlers are installed before any settings work, so failures during the
            // parameter download and CEF startup are logged or shown. CatchException sends
            // UI-thread exceptions to Application_ThreadException.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // The log path must be set before PrepareInitParams, because Tool logging writes
            // nothing while it is null.
            Tool.LogFilePath = Path.Combine(appPath, "logs.txt");

            //初始化参数设置
            string initparamsresult = PrepareInitParams(param);
            // A non-null result is an error message for the user; null means AllConfig has been
            // initialised.
            if (initparamsresult != null)
            {
                MessageBox.Show("初始化失败：" + Environment.NewLine + initparamsresult);
                Application.Exit();
                return -1;
            }
            platform = new PlatformBase();


            int RET_CODE = 0;
            //加载主程序
            if (IS_USE_CEF)
            {
                using (var app = new PXCefAppImpl())
                {
                    RET_CODE = app.Run(param);
                }
            }
            else
            {
                // Without CEF nothing is started, and the process exits with 0.
                return 0;
            }
            return RET_CODE;
        }
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only an exception that ends the process shows a dialog; any other is appended to the
            // log.
            if (e.IsTerminating)
            {
                MessageBox.Show("发生致命错误1" + sender + e.ToString() + e.ExceptionObject, "系统错误"+e.IsTerminating.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Tool.Log("发生致命错误1" + sender + e.ToString() + e.ExceptionObject);
            }
        }
        /// <summary>
        /// Logs the message, stack trace, target site and help link of a UI-thread exception, and
        /// the application keeps running.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {

            string err = "";
            if (e.Exception != null)
            {
                err += e.Exception.Message + Environment.NewLine;
                err += e.Exception.StackTrace + Environment.NewLine;
                err += e.Exception.TargetSite + Environment.NewLine;
                err += e.Exception.HelpLink + Environment.NewLine;
            }
     
            Tool.Log("发生致命错误2" + sender + e.ToString() + err);
        }
        /// <summary>
        /// agent.bin holds 'agent|appId|domainSID'. For example, 'a1|42|s9' gives agent 'a1', appId
        /// '42' and domainSID 's9', while 'a1' alone leaves the two fields unchanged. A missing
        /// file returns null.
        /// </summary>
        static string ReadBootAgent()
        {
            string agent = null;
            string filePath = Path.Combine(appPath, "agent.bin");
            if (File.Exists(filePath))
            {
                string data = File.ReadAllText(filePath);
                if (data != null)
                {
                    string[] datas = data.Split('|');
                    if (datas.Length >= 1)
                    {
                        agent = datas[0];
                    }
                    if (datas.Length >= 3)
                    {
                        appId = datas[1];
                        domainSID = datas[2];
                    }
                }
            }
            return agent;
        }

        /// <summary>
        /// Returns null on success or an error text. The steps run in order: agent from agent.bin,
        /// remote fetch, fallback to params.bin, AllConfig.Init, agent check, then caching the
        /// fresh response. The cached file is deleted each time the settings fail a check, so a bad
        /// cache is not read again.
        /// </summary>
        static string PrepareInitParams(string[] param)
        {
            string boot_agent = null;

            boot_agent = ReadBootAgent();


            if (string.IsNullOrEmpty(boot_agent))
            {
                return "启动配置读取数据错误，请重新安装";
            }
            string paramData = DoDownloadAgentCfgUrl(boot_agent);
            // A failed or '-'-prefixed response is only logged here. StringParamsToDic turns both
            // into an empty dictionary, and that triggers the local fallback below.
            if (paramData == null)
            {
                Tool.LogError("远程参数获取错误");
            }
            else if (paramData.StartsWith("-"))
            {
                Tool.LogError("参数获取异常:" + paramData);
            }

            string paramsFile = Path.Combine(appPath, "params.bin");
            Dictionary<string, string> dic = StringParamsToDic(paramData);
            if (dic == null || dic.Count == 0)
            {
                if (File.Exists(paramsFile))
                {
                    dic = StringParamsToDic(File.ReadAllText(paramsFile));
                }
                if (dic == null || dic.Count == 0)
                {
                    if (File.Exists(paramsFile))
                    {
                        File.Delete(paramsFile);
                    }
                    return "参数获取失败，请检测网络环境" + paramsFile;
                }
                else
                {
                    //使用本地参数模式
                    paramData = null;
                    // In local mode paramData was cleared just above, so params.bin is not
                    // rewritten. Blanking the update URLs makes Tool.CheckUpdate return 0 before
                    // any download.
                    if (dic.ContainsKey("updateurlorg")) { dic["updateurlorg"] = ""; }
                    if (dic.ContainsKey("updateurlcdn")) { dic["updateurlcdn"] = ""; }
                    if (dic.ContainsKey("updateurlorg4")) { dic["updateurlorg4"] = ""; }
                    if (dic.ContainsKey("updateurlcdn4")) { dic["updateurlcdn4"] = ""; }
                }
            }
            AllConfig.Init(dic);
            // A launch URL, when set, takes priority over the configured start URL.
            if (startParamUrl != null)
            {
                AllConfig.STARTURL = startParamUrl;
            }
            if (String.IsNullOrEmpty(AllConfig.AGENT))
            {
                if (File.Exists(paramsFile))
                {
                    File.Delete(paramsFile);
                }
                return "参数获取平台失败，请重新安装";
            }
            // The agent inside the parameters must equal the one from agent.bin. A mismatch
            // rejects the settings, deletes the cache and shows both values.
            if (boot_agent != AllConfig.AGENT)
            {
                if (File.Exists(paramsFile))
                {
                    File.Delete(paramsFile);
                }
                return "参数获取平台异常，请重新安装" + boot_agent + ":" + AllConfig.AGENT;
            }
            try
            {
                // Only a fresh remote response is cached; a write failure is logged and does not
                // stop startup.
                if (paramData != null) File.WriteAllText(paramsFile, paramData);
            }
            catch (Exception ex)
            {
                Tool.LogError(ex.Message);
            }


            return null;
        }
        //cef 子进程
        static void PrepareInitParamsCefSub()
        {
            // The sub-process variant never contacts the server and never reports failure. With no
            // usable params.bin it returns without calling AllConfig.Init.
            string boot_agent = null;
            if (String.IsNullOrEmpty(boot_agent))
            {
                boot_agent = ReadBootAgent();
            }

            string paramsFile = Path.Combine(appPath, "params.bin");
            Dictionary<string, string> dic = null;
            if (dic == null || dic.Count == 0)
            {
                if (File.Exists(paramsFile))
                {
                    dic = StringParamsToDic(File.ReadAllText(paramsFile));
                }
                if (dic == null || dic.Count == 0)
                {
                    return;
                }
                else
                {
                    //使用本地参数模式
                    if (dic.ContainsKey("updateurlorg")) { dic["updateurlorg"] = ""; }
                    if (dic.ContainsKey("updateurlcdn")) { dic["updateurlcdn"] = ""; }
                    if (dic.ContainsKey("updateurlorg4")) { dic["updateurlorg4"] = ""; }
                    if (dic.ContainsKey("updateurlcdn4")) { dic["updateurlcdn4"] = ""; }
                }
            }
            AllConfig.Init(dic);
        }

        /// <summary>
        /// Builds the parameter request as a query string and returns the response body, or null
        /// after any download error. The os field comes from pointer size: 4 bytes gives win32 and
        /// 8 gives win64. Only openID and openKey are URL-encoded.
        /// </summary>
        static string DoDownloadAgentCfgUrl(string agent)
        {
            string downurl = "http://login.gameportal.example/exe/get_start_params.php";
            downurl += "?agent=" + agent;
            downurl += "&mainver=" + VER;
            downurl += "&appid=" + appId;
            downurl += "&domainsid=" + domainSID;
            downurl += "&normalstartwin=" + NORMALSTARTWIN;
            if (IntPtr.Size == 4)
            {
                downurl = downurl + "&os=win32";
            }
            else if (IntPtr.Size == 8)
            {
                downurl = downurl + "&os=win64";
            }
            else
            {
                downurl = downurl + "&os=unknow";
            }
            if (msghander != null)
            {
                if (!String.IsNullOrEmpty(msghander.openID))
                {
                    downurl = downurl + "&openid=" + System.Web.HttpUtility.UrlEncode(msghander.openID);
                }
                if (!String.IsNullOrEmpty(msghander.openKey))
                {
                    downurl = downurl + "&openkey=" + System.Web.HttpUtility.UrlEncode(msghander.openKey);
                }
            }

            // The current millisecond (0 to 999) is appended, so repeated requests usually differ
            // in URL, alongside the no-cache policy below.
            downurl = downurl + "&version=" + DateTime.Now.Millisecond;
            string ret = null;

            try
            {
                // Clearing both the default proxy and the client proxy sends the request directly
                // instead of through a system proxy.
                System.Net.WebRequest.DefaultWebProxy = null;
                using (System.Net.WebClient webclient = new System.Net.WebClient())
                {
                    webclient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                    webclient.Proxy = null;
                    ret = webclient.DownloadString(downurl);
                }
            }
            catch (Exception ex)
            {
                ret = null;
                Tool.LogError(ex);
            }

            return ret;
        }
        /// <summary>
        /// Parses 'k1=v1&amp;k2=v2' into a dictionary. For example, 'a=1&amp;b=x=y' gives a to 1
        /// and b to 'x=y', because only the first '=' splits. Null or '-'-prefixed input gives an
        /// empty dictionary, and empty segments as in 'a=1&amp;&amp;b=2' are skipped.
        /// </summary>
        static Dictionary<string, string> StringParamsToDic(string paramsStr)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            if (paramsStr == null)
            {
                return ret;
            }

            if (paramsStr.StartsWith("-"))
            {
                return ret;
            }

            try
            {

                string[] kvs = paramsStr.Split('&');
                for (int i = 0; i < kvs.Length; i++)
                {
                    if (!String.IsNullOrEmpty(kvs[i]))
                    {
                        string[] kv = kvs[i].Split(new char[] { '=' }, 2);
                        // A segment without '=' makes kv[1] throw, and so does a repeated key in
                        // Add. The catch then empties the dictionary, so one bad pair discards
                        // every parameter.
                        ret.Add(kv[0], kv[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
                ret.Clear();
                return ret;

            }

            return ret;
        }


    }
}

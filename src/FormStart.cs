/*
 * Hosts the skinned launcher window: it embeds a CEF browser for the start page, watches where
 * that browser navigates, and on reaching a game-boot page hides itself and hands the page to a
 * FormBaseCef window. Browser navigation events feed CheckExpand, which arms timer1. Its tick
 * calls Expand, which sets isExpandState so later triggers are ignored until UnExpand clears it.
 * When the game window closes, FormBaseClosedHandler either brings the launcher back (CLOSEBACK
 * "1") or disposes the browser, quits CEF and ends the process. The Shown handler runs the update
 * check once before Start, and with a start URL given on the command line it expands at once.
 */
using CCWin;
using ExtendedWebBrowser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;
using Xilium.CefGlue.Demo.Browser;

namespace WebGameShellCef1
{
    public partial class FormStart : SkinMain, InterfaceAutoStartForm
    {
        /// <summary>
        /// Assigned at the end of the constructor, so it is still null while construction runs and
        /// afterwards refers to the most recently constructed form.
        /// </summary>
        public static FormStart Ins;

        /// <summary>
        /// Shown modally when the update check returns 1; a DialogResult of Yes means the update
        /// succeeded, and ErrString supplies the text of the failure message.
        /// </summary>
        FormProgress formProgress = new FormProgress();

        /// <summary>
        /// True while the game is shown in the FormBaseCef window; Expand sets it and UnExpand
        /// clears it, and CheckExpand, DoExpand, Expand and OnGetAutoStartUrl return early while it
        /// is set.
        /// </summary>
        private bool isExpandState = false;
        private bool isStartState = false;
        /// <summary>
        /// Guards the Shown handler so the update check and startup run a single time even if Shown
        /// is raised again.
        /// </summary>
        private bool isShown = false;


        /// <summary>
        /// Button images decoded from resource bytes in the constructor and handed to SetImages;
        /// each button takes its size from its first image.
        /// </summary>
        private Bitmap bmpMinn;
        private Bitmap bmpMino;
        private Bitmap bmpClosen;
        private Bitmap bmpCloseo;

        private Bitmap bmpClearn;
        private Bitmap bmpClearo;
        /// <summary>
        /// Skin buttons drawn over the background; imageButtonMinWin's click loads STARTURL in the
        /// browser rather than changing the window state.
        /// </summary>
        ImageButton imageButtonMinWin = new ImageButton();
        ImageButton imageButtonQuit = new ImageButton();
        ImageButton imageButtonClear = new ImageButton();

        /// <summary>
        /// CEF application supplied by the caller; Quit is called on it after the form closes, on
        /// user quit, on the CEF cache-clear path and when the game window closes without
        /// CLOSEBACK.
        /// </summary>
        private PXCefAppImpl _cefImpl;
        public CefWebBrowser cefWebBrowser1;

        /// <summary>
        /// Starts empty, and a lookup miss or a mapped port of 0 means the constructor starts no
        /// auto-start wait.
        /// </summary>
        Dictionary<string, int> autoStartPort = new Dictionary<string, int>()
        {
            //在同一台电脑上的多个登录器需要分别绑定不同的端口
        };

        /// <summary>
        /// Started by StartWait in the constructor when a port is configured; Clear is called on
        /// application exit and in Expand, with errors logged instead of thrown.
        /// </summary>
        AutoStartGameTool autoStartTool = new AutoStartGameTool();
        /// <summary>
        /// Builds the browser and skin buttons in code after InitializeComponent, so the designer's
        /// timers already exist when timer2.Interval is set at the end.
        /// </summary>
        public FormStart(PXCefAppImpl cefImpl)
        {
            InitializeComponent();
            this.Text = AllConfig.AGENTNAME + "《" + AllConfig.GAMENAME + "》";

            _cefImpl = cefImpl;

            //设置常驻端口
            Dictionary<int, int> dicTmp = new Dictionary<int, int>();
            // Rejects NetPortUseEnum members sharing a value: GetValues yields every member, so
            // two names with the same number hit ContainsKey on the second one, show a message,
            // request exit and return before the browser and buttons are built.
            foreach (var port in Enum.GetValues(typeof(NetPortUseEnum)))
            {
                if (dicTmp.ContainsKey((int)port))
                {
                    MessageBox.Show("端口枚举重复，请修改！");
                    Application.Exit();
                    return;
                }
                dicTmp.Add((int)port, (int)port);
            }
            if (autoStartPort.ContainsKey(AllConfig.AGENT))
            {
                int port = autoStartPort[AllConfig.AGENT];
                if (port != 0)
                {
                    autoStartTool.StartWait(this, AllConfig.GAMENAMESIMPLE, AllConfig.AGENT, port);
                }
            }

            //cef webbrowser
            this.cefWebBrowser1 = new CefWebBrowser();
            // 
            // cefWebBrowser1
            // 
            this.cefWebBrowser1.Location = new System.Drawing.Point(0, 100);
            // At (0,100) with size 960x545 the browser fills the 645-pixel client height below a
            // 100-pixel band; the skin buttons are placed at y 24, 40 and 66.
            this.cefWebBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.cefWebBrowser1.Name = "cefWebBrowser1";
            this.cefWebBrowser1.Size = new System.Drawing.Size(960, 545);
            this.cefWebBrowser1.TabIndex = 1;
            this.cefWebBrowser1.Text = "cefWebBrowser1";

            // The control is configured even without CEF but is then never added to the form, and
            // the browser event hooks further down are skipped too.
            if (Program.IS_USE_CEF)
            {
                this.Controls.Add(this.cefWebBrowser1);
            }

            Application.ApplicationExit += ApplicationExitHandler;
            // With a start URL on the command line the launcher skin is not shown: the browser is
            // hidden, a 1x1 bitmap replaces the background, and the Shown handler later expands
            // straight to the game window.
            if (Program.startParamUrl != null)
            {
                if (Program.IS_USE_CEF)
                {
                    this.cefWebBrowser1.Visible = false;
                }
                this.SkinBack = new Bitmap(1, 1);
            }
            else
            {
                this.SkinBack = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.bg);
            }

            this.bmpMinn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.minn);
            this.bmpMino = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.mino);
            this.bmpClosen = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.closen);
            this.bmpCloseo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.closeo);
            this.bmpClearn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.clearn);
            this.bmpClearo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.clearo);
            this.imageButtonMinWin.Size = this.bmpMinn.Size;
            this.imageButtonQuit.Size = this.bmpClosen.Size;
            this.imageButtonClear.Size = this.bmpClearn.Size;

            this.imageButtonMinWin.BackColor = Color.Transparent;
            this.imageButtonQuit.BackColor = Color.Transparent;
            this.imageButtonClear.BackColor = Color.Transparent;

            this.imageButtonQuit.Location = new Point(960, 24);
            this.imageButtonMinWin.Location = new Point(902, 40);
            this.imageButtonClear.Location = new Point(782, 66);

            imageButtonMinWin.SetImages(this.bmpMinn, this.bmpMino, this.bmpMinn);
            imageButtonQuit.SetImages(this.bmpClosen, this.bmpCloseo, this.bmpClosen);
            imageButtonClear.SetImages(this.bmpClearn, this.bmpClearo, this.bmpClearn);

            imageButtonQuit.Click += new EventHandler(imageButtonQuit_Click);
            imageButtonMinWin.Click += new EventHandler(imageButtonMinWin_Click);
            imageButtonClear.Click += new EventHandler(imageButtonClearWin_Click);


            // Buttons are added to the form only in normal launcher mode; in start-URL mode they
            // are created and wired but never placed on the form.
            if (Program.startParamUrl == null)
            {
                this.Controls.Add(imageButtonMinWin);
                this.Controls.Add(imageButtonQuit);
                this.Controls.Add(imageButtonClear);
            }
            imageButtonClear.Visible = false;

            // These hooks drive expansion: BeforeBrowse and AddressChanged can call CheckExpand
            // depending on CEFEXPENDTYPE, and OpenNewUrl passes new-window URLs to
            // Tool.OpenUrlOutside.
            if (Program.IS_USE_CEF)
            {
                this.cefWebBrowser1.WebBrowser.AddressChanged += new EventHandler<AddressChangedEventArgs>(CefWebBrowser_AddressChanged);
                this.cefWebBrowser1.WebBrowser.BeforeBrowse += new EventHandler<UrlEventArgs>(CefWebBrowser_BeforeBrowse);
                this.cefWebBrowser1.WebBrowser.OpenNewUrl += new EventHandler<UrlEventArgs>(CefWebBrowser_OpenNewUrl);
            }

            this.FormClosed += FormStart_FormClosed;

            Ins = this;

            // STARTDELAY gives timer2's interval in milliseconds: empty or unparsable text leaves
            // 1, and values below 1 are raised to 1 because Timer.Interval rejects values of 0 or
            // less; for example "-5" gives 1 and "300" gives 300.
            int delay = 1;
            if (!string.IsNullOrEmpty(AllConfig.STARTDELAY))
            {
                int parsed;
                if (int.TryParse(AllConfig.STARTDELAY, out parsed))
                {
                    delay = parsed;
                }
                if (delay < 1)
                {
                    delay = 1;
                }

            }
            timer2.Interval = delay;
        }
        /// <summary>
        /// Replaces the browser control: the old one is removed from the form and disposed, then a
        /// new one gets the same layout plus StartUrl set to STARTURL and, with CEF, is added and
        /// wired to the same three handlers as in the constructor.
        /// </summary>
        void recreateCefWeb()
        {
            if (cefWebBrowser1 != null)
            {
                this.Controls.Remove(this.cefWebBrowser1);
                this.cefWebBrowser1.Dispose();
                this.cefWebBrowser1 = null;
            }
            this.cefWebBrowser1 = new CefWebBrowser();
            // 
            // cefWebBrowser1
            // 
            this.cefWebBrowser1.Location = new System.Drawing.Point(0, 100);
            this.cefWebBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.cefWebBrowser1.Name = "cefWebBrowser1";
            this.cefWebBrowser1.Size = new System.Drawing.Size(960, 545);
            this.cefWebBrowser1.StartUrl = AllConfig.STARTURL;
            this.cefWebBrowser1.TabIndex = 1;
            this.cefWebBrowser1.Text = "cefWebBrowser1";

            if (Program.IS_USE_CEF)
            {
                this.Controls.Add(this.cefWebBrowser1);
                this.cefWebBrowser1.WebBrowser.AddressChanged += new EventHandler<AddressChangedEventArgs>(CefWebBrowser_AddressChanged);
                this.cefWebBrowser1.WebBrowser.BeforeBrowse += new EventHandler<UrlEventArgs>(CefWebBrowser_BeforeBrowse);
                this.cefWebBrowser1.WebBrowser.OpenNewUrl += new EventHandler<UrlEventArgs>(CefWebBrowser_OpenNewUrl);
            }
        }
        /// <summary>
        /// Runs before each navigation: a URL containing full=play_gamecode sets FULLWIN to "1",
        /// and when CEFEXPENDTYPE is null or empty the expansion test runs here; with "2" it runs
        /// on AddressChanged instead.
        /// </summary>
        private void CefWebBrowser_BeforeBrowse(object sender, UrlEventArgs e)
        {
            if (e != null && e.Url != null)
            {
                if (e.Url.Contains("full=play_gamecode"))
                {
                    AllConfig.FULLWIN = "1";
                }

                if (AllConfig.CEFEXPENDTYPE == null || AllConfig.CEFEXPENDTYPE == "")
                {
                    CheckExpand(new Uri(e.Url));
                }
            }

        }
        private void CefWebBrowser_OpenNewUrl(object sender, UrlEventArgs e)
        {
            Tool.OpenUrlOutside(e.Url);
        }

        /// <summary>
        /// Other non-empty CEFEXPENDTYPE values besides "2" skip the expansion test both here and
        /// in BeforeBrowse.
        /// </summary>
        private void CefWebBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            if (AllConfig.CEFEXPENDTYPE == "2")
            {
                CheckExpand(new Uri(e.Address));
            }
        }

        /// <summary>
        /// Disposes the native browser before the base closing logic, skipping it when the control
        /// is disposed or the native browser was never created.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.cefWebBrowser1 != null && !this.cefWebBrowser1.IsDisposed && this.cefWebBrowser1.WebBrowser.CefBrowser != null)
            {
                this.cefWebBrowser1.WebBrowser.CefBrowser.Dispose();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// CEF is quit only after the base close logic has run.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (_cefImpl != null)
            {
                _cefImpl.Quit();
            }
        }

        void FormStart_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Loads a URL delivered by the auto-start path, but ignores it once the game has moved to
        /// the other window.
        /// </summary>
        public void OnGetAutoStartUrl(string url)
        {
            if (this.isExpandState)
            {
                return;
            }
            GotoUrl(url);

        }
        /// <summary>
        /// With CEF the cache is not cleared in place: a CEFCACHEDELFILE file under appPath gets
        /// the text "1", then the browser is disposed, CEF quit and the form closed; without CEF
        /// Tool.ClearCache runs directly.
        /// </summary>
        private void imageButtonClearWin_Click(Object sender, EventArgs e)
        {
            if (MessageBox.Show("是否清理缓存？" + Environment.NewLine + "（为了确保清理成功请不要多开）", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                if (Program.IS_USE_CEF)
                {
                    File.WriteAllText(Path.Combine(Program.appPath, Program.CEFCACHEDELFILE), "1");
                    MessageBox.Show("清理完毕");

                    if (this.cefWebBrowser1 != null)
                    {
                        this.cefWebBrowser1.Dispose();
                    }
                    if (_cefImpl != null)
                    {
                        _cefImpl.Quit();
                    }
                    Close();
                    return;
                }
                Tool.ClearCache();

            }
        }
        /// <summary>
        /// Cancels a new-window request whose URL is non-empty and opens that URL outside; any
        /// exception is logged by message only.
        /// </summary>
        private void webBrowser_NewWindow_3(object sender, WebBrowserNewWindowEventArgs e)
        {
            try
            {
                string str = e.Url.ToString();
                if (!string.IsNullOrEmpty(str))
                {
                    e.Cancel = true;
                    Tool.OpenUrlOutside(str);
                }
            }
            catch (Exception ex)
            {
                Tool.LogError(ex.Message);
            }
        }


        public void ApplicationExitHandler(object sender, EventArgs e)
        {
            try
            {
                this.autoStartTool.Clear();
            }
            catch (Exception em)
            {
                Tool.LogError(em);
            }
        }
        /// <summary>
        /// Attached to each FormBaseCef that Expand opens: with CLOSEBACK "1" closing it restores
        /// the launcher, otherwise the browser is disposed if still alive, CEF is quit and
        /// Environment.Exit ends the process immediately.
        /// </summary>
        public void FormBaseClosedHandler(object sender, FormClosedEventArgs e)
        {
            if (AllConfig.CLOSEBACK == "1")
            {
                this.UnExpand();
            }
            else
            {
                if (Program.IS_USE_CEF)
                {
                    if (cefWebBrowser1 != null && !cefWebBrowser1.IsDisposed)
                    {
                        cefWebBrowser1.Dispose();
                    }
                    if (_cefImpl != null)
                    {
                        _cefImpl.Quit();
                    }
                    Environment.Exit(0);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Registers this form with Program.msghander when that handler exists.
        /// </summary>
        private void FormStart_Load(object sender, EventArgs e)
        {
            if (Program.msghander != null)
            {
                Program.msghander.SetFormStart(this);
            }
        }
        //全部初始化完毕后
        void FormStart_Shown(object sender, EventArgs e)
        {
            if (this.isShown)
            {
                return;
            }
            this.isShown = true;

            // Startup after first display: CheckUpdate returning 1 shows the progress dialog and
            // restarts on success or falls back to Start, 2 shows an error and exits, and any
            // other value goes straight to Start.
            Tool.RemoveAllOldExe();

            //禁止多开程序检测系统代理
            System.Net.WebRequest.DefaultWebProxy = null;

            int retUpdate = Tool.CheckUpdate();
            if (retUpdate == 1)
            {
                if (this.formProgress.ShowDialog(this) == System.Windows.Forms.DialogResult.Yes)
                {
                    MessageBox.Show("更新成功，即将重启程序");
                    Tool.AutoRestartApp();
                }
                else
                {
                    MessageBox.Show("更新失败！" + Environment.NewLine + this.formProgress.ErrString);
                    Start();
                }
            }
            else if (retUpdate == 2)//更新失败
            {
                MessageBox.Show("检测更新出现严重错误，建议重新安装程序！");
                Application.Exit();
            }
            else//错误或无需更新都都进入主界面
            {
                Start();
            }
            // Start-URL mode expands right after the update step instead of waiting for a
            // navigation trigger.
            if (Program.startParamUrl != null && !this.isExpandState)
            {
                Expand();
            }
        }

        //开始启动
        public void Start()
        {

        }

        //检查是否需要收缩界面，只有url含有phoenix_gameboot.php 才会收缩
        private void CheckExpand(Uri url)
        {
            if (url == null)
            {
                return;
            }
            if (this.isExpandState)
            {
                return;
            }

            bool ifExpand = false;

            foreach (string e in url.Segments)
            {
                string searchStr;
                if (AllConfig.AGENT.StartsWith("phoent"))
                {
                    if (e.Contains("MainApp"))
                    {
                        ifExpand = true;
                    }
                    searchStr = "phoenix_gameboot.php";
                }
                else
                {
                    searchStr = "phoenix_gameboot.php";
                }

                if (e.Contains(searchStr))
                {
                    ifExpand = true;
                }
            }
            if (ifExpand)
            {
                this.DoExpand();
            }
        }
        public delegate void ExpandDelegate();
        /// <summary>
        /// Does not expand directly: it starts timer1, whose 500 ms tick invokes Expand and stops
        /// the timer, so the switch comes half a second after the triggering navigation.
        /// </summary>
        public void DoExpand()
        {
            if (this.isExpandState)
            {
                return;
            }
            this.timer1.Start();
        }
        /// <summary>
        /// Hides the launcher and opens a FormBaseCef for the game; with CLOSEBACK "1" the new
        /// window receives only the current URL and this browser returns to STARTURL for a later
        /// UnExpand, otherwise this browser control itself is passed to DoShow.
        /// </summary>
        private void Expand()
        {
            if (this.isExpandState)
            {
                return;
            }
            // Set first so that timer ticks or navigation events arriving during the switch return
            // at once.
            this.isExpandState = true;

            try
            {
                this.autoStartTool.Clear();
            }
            catch (Exception em)
            {
                Tool.LogError(em);
            }

            this.AllHide();


            this.Visible = false;

            if (Program.IS_USE_CEF)
            {
                FormBaseCef formBaseCef = new FormBaseCef();
                formBaseCef.FormClosed += FormBaseClosedHandler;

                cefWebBrowser1.Visible = true;
                // A browser hidden since the start (start URL on the command line) has not been
                // created yet; its page is then STARTURL.
                string url = this.cefWebBrowser1.WebBrowser.CefBrowser != null ? this.cefWebBrowser1.WebBrowser.CefBrowser.GetMainFrame().Url : AllConfig.STARTURL;

                if (AllConfig.CLOSEBACK == "1")
                {
                    formBaseCef.DoShow(null, url);
                    this.GotoUrl(AllConfig.STARTURL);
                }
                else
                {
                    formBaseCef.DoShow(cefWebBrowser1, url);
                }
            }
        }



        /// <summary>
        /// Stops any load in progress and loads the URL in the main frame; if the native browser
        /// does not exist yet, the null access throws and is only logged.
        /// </summary>
        public void GotoUrl(string url)
        {
            try
            {
                if (Program.IS_USE_CEF)
                {
                    this.cefWebBrowser1.WebBrowser.CefBrowser.StopLoad();
                    this.cefWebBrowser1.WebBrowser.CefBrowser.GetMainFrame().LoadUrl(url);
                }
            }
            catch (Exception e)
            {
                Tool.LogError(e.Message);
            }
        }
        /// <summary>
        /// Clears the session's server, player and account values and shows the launcher again,
        /// re-enabling the expansion checks.
        /// </summary>
        public void UnExpand()
        {
            AllConfig.SERVER_ID = "";
            AllConfig.PLAYERNAME = "";
            AllConfig.ACCOUNT = "";
            this.isExpandState = false;
            this.AllShow();
            this.Visible = true;
        }

        private void imageButtonMinWin_Click(object sender, EventArgs e)
        {
            this.GotoUrl(AllConfig.STARTURL);
        }

        /// <summary>
        /// Ends the process only after Tool.ShowCheckQuit returns true; with CEF the browser is
        /// disposed and CEF quit first.
        /// </summary>
        private void imageButtonQuit_Click(object sender, EventArgs e)
        {
            if (Tool.ShowCheckQuit())
            {
                if (Program.IS_USE_CEF)
                {
                    if (cefWebBrowser1 != null)
                    {
                        cefWebBrowser1.Dispose();
                    }
                    if (_cefImpl != null)
                    {
                        _cefImpl.Quit();
                    }
                    Environment.Exit(0);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Expand's own isExpandState guard keeps any repeated tick from opening a second game
        /// window.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Invoke(new ExpandDelegate(() =>
            {
                this.Expand();

            }));
            this.timer1.Stop();
        }

        private void timer2_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// For a browser not yet created only StartUrl is set; a live browser also navigates to
        /// STARTURL at once.
        /// </summary>
        private void ResetStartUrl()
        {
            if (this.cefWebBrowser1.WebBrowser.CefBrowser == null)
            {
                this.cefWebBrowser1.StartUrl = AllConfig.STARTURL;
            }
            else
            {
                this.cefWebBrowser1.StartUrl = AllConfig.STARTURL;
                this.GotoUrl(AllConfig.STARTURL);
            }
        }
    }
}

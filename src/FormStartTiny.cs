/*
 * Plain-form launcher variant: a CEF browser docked to fill a window sized from BEFINWINSIZE runs
 * the same navigation checks as FormStart and, on reaching a game-boot page, hides the form and
 * hands the game to a FormBaseCef. Here DoExpand invokes Expand immediately instead of arming
 * timer1, and the navigation handlers catch and log their own errors. A user close asks for
 * confirmation until isRealClose is set, which Expand also does so later closes go through. The
 * constructor publishes the window handle in Program.startHandle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xilium.CefGlue.Demo.Browser;

namespace WebGameShellCef1
{
    public partial class FormStartTiny : Form,InterfaceAutoStartForm
    {
        /// <summary>
        /// Assigned near the end of the constructor, referring to the most recently constructed
        /// form.
        /// </summary>
        public static FormStartTiny Ins;
        public delegate void ExpandDelegate();

        FormProgress formProgress = new FormProgress();

        /// <summary>
        /// Set by Expand and cleared by UnExpand; CheckExpand, DoExpand, Expand and
        /// OnGetAutoStartUrl return early while it is true.
        /// </summary>
        private bool isExpandState = false;
        private bool isShown = false;

        private PXCefAppImpl _cefImpl;
        public CefWebBrowser cefWebBrowser1;

        /// <summary>
        /// Same duplicate-port check as FormStart: a repeated NetPortUseEnum value shows a message,
        /// requests exit and leaves the constructor before the browser is built.
        /// </summary>
        public FormStartTiny(PXCefAppImpl cefImpl)
        {
            InitializeComponent();

            this.Text = AllConfig.AGENTNAME + "《" + AllConfig.GAMENAME + "》";

            _cefImpl = cefImpl;

            //设置常驻端口
            Dictionary<int, int> dicTmp = new Dictionary<int, int>();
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

            // BEFINWINSIZE sets the outer window size, and the docked browser fills whatever
            // client area remains.
            this.Size = new System.Drawing.Size(AllConfig.BEFINWINSIZE.Width, AllConfig.BEFINWINSIZE.Height);

            //cef webbrowser
            this.cefWebBrowser1 = new CefWebBrowser();
            // 
            // cefWebBrowser1
            // 
            this.cefWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.cefWebBrowser1.Name = "cefWebBrowser1";
            this.cefWebBrowser1.Dock = DockStyle.Fill;
            this.cefWebBrowser1.StartUrl = AllConfig.STARTURL;
            this.cefWebBrowser1.TabIndex = 1;
            this.cefWebBrowser1.Text = "cefWebBrowser1";
           
            // The designer's panel is hidden; the browser is added to the form itself rather than
            // to the panel.
            this.panel1.Visible = false;

            if (Program.IS_USE_CEF)
            {
                this.Controls.Add(this.cefWebBrowser1);
            }

            Application.ApplicationExit += ApplicationExitHandler;
            // In start-URL mode the browser stays hidden until Expand makes it visible for the
            // game window.
            if (Program.startParamUrl != null && Program.IS_USE_CEF)
            {
                this.cefWebBrowser1.Visible = false;
            }

            if (Program.IS_USE_CEF)
            {
                this.cefWebBrowser1.WebBrowser.AddressChanged += new EventHandler<AddressChangedEventArgs>(CefWebBrowser_AddressChanged);
                this.cefWebBrowser1.WebBrowser.BeforeBrowse += new EventHandler<UrlEventArgs>(CefWebBrowser_BeforeBrowse);
                this.cefWebBrowser1.WebBrowser.OpenNewUrl += new EventHandler<UrlEventArgs>(CefWebBrowser_OpenNewUrl);
            }
            

            this.FormClosed += FormStart_FormClosed;

            Ins = this;


            // Overwrites the title set earlier with the same text plus a suffix.
            this.Text = AllConfig.AGENTNAME + "《" + AllConfig.GAMENAME + "》登录器";

            // Reading Handle forces the window handle to be created here, before the form is
            // shown.
            Program.startHandle = this.Handle;
        }

        /// <summary>
        /// Same rules as FormStart's handler, but a URL that makes new Uri throw is logged together
        /// with the URL instead of propagating.
        /// </summary>
        private void CefWebBrowser_BeforeBrowse(object sender, UrlEventArgs e)
        {
            try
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
            catch (Exception me)
            {
                Tool.LogError(me.ToString() + e.Url);
            }
        }
        private void CefWebBrowser_OpenNewUrl(object sender, UrlEventArgs e)
        {
            try
            {
                Tool.OpenUrlOutside(e.Url);
            }
            catch (Exception me)
            {
                Tool.LogError(me);
            }
        }

        /// <summary>
        /// Runs the expansion test only when CEFEXPENDTYPE is "2"; parse errors are logged with the
        /// address.
        /// </summary>
        private void CefWebBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            try
            {
                if (AllConfig.CEFEXPENDTYPE == "2")
                {
                    CheckExpand(new Uri(e.Address));
                }
            }
            catch (Exception me)
            {
                Tool.LogError(me.ToString() + e.Address);
            }
        }

        /// <summary>
        /// CEF is quit after the base close logic has run.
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

        public void OnGetAutoStartUrl(string url)
        {
            if (this.isExpandState)
            {
                return;
            }
            GotoUrl(url);
        }
        public void ApplicationExitHandler(object sender, EventArgs e)
        {
           
        }
        /// <summary>
        /// Same as FormStart: CLOSEBACK "1" restores this form, otherwise the browser is disposed,
        /// CEF quit and the process exited.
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
        
        private void FormStartTiny_Load(object sender, EventArgs e)
        {
            if (Program.msghander != null)
            {
                Program.msghander.SetFormStart(this);
            }
        }
        //全部初始化完毕后
        void FormStartTiny_Shown(object sender, EventArgs e)
        {
            // Runs the startup sequence once: old executables removed, default proxy cleared, then
            // the update result chooses restart, exit or Start.
            if (this.isShown)
            {
                return;
            }
            this.isShown = true;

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
            // Start-URL mode goes straight to the game window after the update step.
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
            // Same segment test as FormStart: phoenix_gameboot.php anywhere in a path segment, or
            // MainApp for AGENT values starting with phoent.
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

        /// <summary>
        /// Invokes Expand immediately rather than arming timer1; Invoke runs it on the UI thread
        /// and blocks until it returns.
        /// </summary>
        public void DoExpand()
        {
            if (this.isExpandState)
            {
                return;
            }
            this.Invoke(new ExpandDelegate(() =>
            {
                this.Expand();

            }));
        }
        
        /// <summary>
        /// Also clears Program.startState and hides the form; without CLOSEBACK "1" the browser
        /// control is handed over with a null URL.
        /// </summary>
        private void Expand()
        {
            if (this.isExpandState)
            {
                return;
            }
            // Setting isRealClose first means the later close of this form skips the quit confirmation.
            this.isRealClose = true;
            this.isExpandState = true;

            Program.startState = false;
            this.Hide();
            this.Visible = false;


            if (Program.IS_USE_CEF)
            {
                FormBaseCef formBaseCef = new FormBaseCef();
                formBaseCef.FormClosed += FormBaseClosedHandler;

                cefWebBrowser1.Visible = true;

                if (AllConfig.CLOSEBACK == "1")
                {
                    // A browser hidden since the start (start URL on the command line) has not been
                    // created yet; its page is then STARTURL.
                    formBaseCef.DoShow(null, this.cefWebBrowser1.WebBrowser.CefBrowser != null ? this.cefWebBrowser1.WebBrowser.CefBrowser.GetMainFrame().Url : AllConfig.STARTURL);
                    this.GotoUrl(AllConfig.STARTURL);
                }
                else
                {
                    formBaseCef.DoShow(cefWebBrowser1, null);
                }
            }
        }

        /// <summary>
        /// Stops any current load and loads the URL in the main frame; exceptions, such as a native
        /// browser not yet created, are logged by message.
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
        /// Clears the session's server, player and account before showing the launcher again;
        /// isRealClose stays true, so closing it later no longer asks for confirmation.
        /// </summary>
        public void UnExpand()
        {
            AllConfig.SERVER_ID = "";
            AllConfig.PLAYERNAME = "";
            AllConfig.ACCOUNT = "";
            isExpandState = false;
            this.Show();
            this.Visible = true;
        }

        /// <summary>
        /// Invokes Expand once and stops timer1; Expand's guard makes a repeat tick harmless.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Invoke(new ExpandDelegate(() =>
            {
                this.Expand();

            }));
            this.timer1.Stop();
        }

        /// <summary>
        /// False until the user confirms a close or Expand runs; while false, FormClosing shows the
        /// quit prompt.
        /// </summary>
        bool isRealClose = false;
        /// <summary>
        /// Asks for confirmation only on the first user close; Yes sets isRealClose so the close goes
        /// ahead, and No cancels it.
        /// </summary>
        private void FormStartTiny_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!isRealClose)
            {
                DialogResult dr = MessageBox.Show("确定退出吗？", "提示", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                {
                    isRealClose = true;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void FormStartTiny_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}

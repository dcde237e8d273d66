/*
 * Hosts a browser control inside a borderless, resizable window and lets page script drive that
 * window through special popup URLs. DoShow stores the browser and address to use and shows the
 * form; Load sizes and centres it, and Shown either adopts the passed browser or creates a new one
 * inside panelWeb. Popup requests pass through webBrowser_NewWindow3, where local client_command
 * URLs go to parseParam to resize, restart, exit, refresh or retitle the window, and other web
 * links open outside. Drawn image buttons stand in for the designer buttons, and WndProc turns the
 * form's own surface into resize borders and a drag area. The isRealClose flag decides whether
 * closing asks for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using CCWin;

namespace WebGameShellCef1
{
    public partial class FormBase : Form
    {
        #region 属性跟字段
        #region 常量
        /// <summary>
        /// Win32 message sent to learn which part of a window lies under the cursor; the HT_ values
        /// below are the hit-test answers WndProc returns for it, telling Windows to treat that
        /// spot as a resize edge, a corner or the caption.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HT_LEFT = 10;
        private const int HT_RIGHT = 11;
        private const int HT_TOP = 12;
        private const int HT_TOPLEFT = 13;
        private const int HT_TOPRIGHT = 14;
        private const int HT_BOTTOM = 15;
        private const int HT_BOTTOMLEFT = 16;
        private const int HT_BOTTOMRIGHT = 17;
        private const int HT_CAPTION = 2;
        /// <summary>
        /// Width in pixels of the resize strip along each edge; corners use twice this, so with 3 a
        /// corner zone reaches 6 px in from both of its edges.
        /// </summary>
        private const int BOARD_SIZE = 3;
        #endregion


        #region 自绘按钮用到的属性字段等
        /// <summary>
        /// When true, FormBase_FormClosing lets the form close without asking; RestartApp, the
        /// shell=3 command and the exit menu set it before closing or exiting.
        /// </summary>
        private bool isRealClose = false;

        /// <summary>
        /// Browser currently docked in panelWeb and the target of the refresh and element commands;
        /// null until Shown runs, and swapped out by createWebBrowser.
        /// </summary>
        ExtendedWebBrowser.WebBrowserEx webBrowser = null;
        /// <summary>
        /// Set by DoShow; the exit menu uses it to choose between calling Close (which asks through
        /// FormClosing) and asking by itself.
        /// </summary>
        private bool isShowd;

        /// <summary>
        /// SizeChanged sets this true on Maximized and false on Normal, and WindowMax sets it true
        /// when called while minimized.
        /// </summary>
        bool isBeforeMax = false;

        //按钮图片
        private Bitmap bmpHiden;//隐藏
        private Bitmap bmpHideo;
        private Bitmap bmpMinn;//最小化
        private Bitmap bmpMino;
        private Bitmap bmpMaxn;//最大化
        private Bitmap bmpMaxo;
        private Bitmap bmpMaxdn;//还原
        private Bitmap bmpMaxdo;
        private Bitmap bmpClosen;//关闭
        private Bitmap bmpCloseo;
        private Bitmap bmpSetn;//设置
        private Bitmap bmpSeto;
        /// <summary>
        /// Drawn buttons that replace the designer buttons; imageButtonMax and imageButtonMaxd sit
        /// at the same spot and SizeChanged shows exactly one of them.
        /// </summary>
        ImageButton imageButtonHide = new ImageButton();
        ImageButton imageButtonMin = new ImageButton();
        ImageButton imageButtonMax = new ImageButton();
        ImageButton imageButtonMaxd = new ImageButton();
        ImageButton imageButtonClose = new ImageButton();
        ImageButton imageButtonSet = new ImageButton();

        #endregion

        //参数情况下，打开要使用的webbrowser，避免频繁打开关闭
        ExtendedWebBrowser.WebBrowserEx paramBaseWeb = null;
        /// <summary>
        /// Address handed to DoShow; Shown navigates to it only when no browser was passed in,
        /// since the adopted browser is not navigated here.
        /// </summary>
        Uri paramUri = null;

        #endregion

        #region 实现

        #region constructor

        /// <summary>
        /// Order matters: InitializeComponent must run first, because the drawn buttons copy the
        /// designer buttons' locations and anchors and the menu filter walks the designer menu
        /// items.
        /// </summary>
        public FormBase()
        {
            InitializeComponent();
            // These colours replace the ones set in the designer.
            BackColor = Color.FromArgb(38, 25, 19);
            panelWeb.BackColor = Color.FromArgb(86, 58, 34);
            labelTitle.ForeColor = Color.FromArgb(247, 212, 109);

            #region 自绘按钮
            //获取位图
            bmpHiden = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.shiden);
            bmpHideo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.shideo);
            bmpMinn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.sminn);
            bmpMino = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.smino);
            bmpMaxn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.smaxn);
            bmpMaxo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.smaxo);
            bmpMaxdn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.smaxdn);
            bmpMaxdo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.smaxdo);
            bmpClosen = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.sclosen);
            bmpCloseo = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.scloseo);
            bmpSetn = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.soptionn);
            bmpSeto = Tool.BytesToBmp(WebGameShellCef1.Properties.Resources.soptiono);
            //设置大小
            imageButtonHide.Size = bmpHiden.Size;
            imageButtonMin.Size = bmpMinn.Size;
            imageButtonMax.Size = bmpMaxn.Size;
            imageButtonMaxd.Size = bmpMaxdn.Size;
            imageButtonClose.Size = bmpClosen.Size;
            imageButtonSet.Size = bmpSeto.Size;
            //设置透明
            imageButtonHide.BackColor = Color.Transparent;
            imageButtonMin.BackColor = Color.Transparent;
            imageButtonMax.BackColor = Color.Transparent;
            imageButtonMaxd.BackColor = Color.Transparent;
            imageButtonClose.BackColor = Color.Transparent;
            imageButtonSet.BackColor = Color.Transparent;
            //设置位置
            imageButtonHide.Location = buttonHide.Location;
            // Copying Location here and Anchor below from the hidden designer buttons keeps the
            // drawn buttons pinned to the top-right corner as the window resizes.
            imageButtonMin.Location = buttonMin.Location;
            imageButtonMax.Location = buttonMax.Location;
            imageButtonMaxd.Location = buttonMax.Location;
            imageButtonClose.Location = buttonClose.Location;
            imageButtonSet.Location = buttonSet.Location;
            //设置图片
            imageButtonHide.SetImages(bmpHiden, bmpHideo, bmpHiden);
            // The same bitmap is passed as the first and third image of each button.
            imageButtonMin.SetImages(bmpMinn, bmpMino, bmpMinn);
            imageButtonMax.SetImages(bmpMaxn, bmpMaxo, bmpMaxn);
            imageButtonMaxd.SetImages(bmpMaxdn, bmpMaxdo, bmpMaxdn);
            imageButtonClose.SetImages(bmpClosen, bmpCloseo, bmpClosen);
            imageButtonSet.SetImages(bmpSetn, bmpSeto, bmpSetn);
            //设置响应
            imageButtonHide.Click += buttonHide_Click;
            imageButtonMin.Click += buttonMin_Click;
            imageButtonMax.Click += buttonMax_Click;
            // Both maximize buttons share one handler, which toggles between maximized and normal.
            imageButtonMaxd.Click += buttonMax_Click;
            imageButtonClose.Click += buttonClose_Click;
            imageButtonSet.Click += buttonSet_Click;
            //设置anchor和原来一样
            imageButtonHide.Anchor = buttonHide.Anchor;
            imageButtonMin.Anchor = buttonMin.Anchor;
            imageButtonMax.Anchor = buttonMax.Anchor;
            imageButtonMaxd.Anchor = buttonMax.Anchor;
            imageButtonClose.Anchor = buttonClose.Anchor;
            imageButtonSet.Anchor = buttonSet.Anchor;
            //添加自绘按钮
            this.Controls.Add(imageButtonHide);
            this.Controls.Add(imageButtonMin);
            this.Controls.Add(imageButtonMaxd);
            this.Controls.Add(imageButtonMax);
            this.Controls.Add(imageButtonClose);
            this.Controls.Add(imageButtonSet);
            //原生按钮隐藏
            buttonHide.Visible = false;
            // The designer buttons stay in Controls, only hidden: buttonSet is still the anchor
            // point for the settings menu, and buttonMax's text is still updated in SizeChanged.
            buttonMin.Visible = false;
            buttonMax.Visible = false;
            buttonClose.Visible = false;
            buttonSet.Visible = false;

            //tag属性 右键菜单去掉菜单项
            List<ToolStripItem> dellist = new List<ToolStripItem>();
            // Matching items are collected first and removed in a second loop, because removing
            // from Items while the foreach enumerates it would break the loop. With the designer
            // menu this drops 刷新ToolStripMenuItem and toolStripSeparator2, leaving four items.
            foreach (ToolStripItem ti in contextMenuStrip1.Items)
            {
                if ("refresh".Equals(ti.Tag))
                {
                    dellist.Add(ti);
                }
                else if ("great".Equals(ti.Tag))
                {
                    dellist.Add(ti);
                }
            }

            foreach (ToolStripItem ti in dellist)
            {
                contextMenuStrip1.Items.Remove(ti);
            }
            #endregion

            pictureBox1.Image = Tool.IconToImage(WebGameShellCef1.Properties.Resources.icon);

            //添加CEF通知退出关闭的处理
            Application.ApplicationExit += Application_ApplicationExit;

            //在此处理最大化不能全屏的问题
            LocationChanged += FormBase_LocationChanged;
        }

        /// <summary>
        /// 移动的是设置最大范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormBase_LocationChanged(object sender, EventArgs e)
        {
            // Caps MaximumSize at the working area of the screen the form now sits on, so
            // maximizing this borderless form fills that area rather than covering the taskbar; a
            // 1920x1080 screen with a 40 px taskbar gives 1920x1040. The cap also limits manual
            // resizing and the size commands.
            Screen sc = Screen.FromControl(this);
            if (sc == null)
            {
                sc = Screen.PrimaryScreen;
            }
            if (sc != null)
            {
                MaximumSize = new Size(sc.WorkingArea.Width, sc.WorkingArea.Height);
            }
        }
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
        }

        #endregion

        #region 调用方法
        /// <summary>
        /// 打开基本容器窗体 外部调用这个进行显示登录窗口
        /// </summary>
        /// <param name="baseWeb"></param>
        /// <param name="url"></param>
        public void DoShow(ExtendedWebBrowser.WebBrowserEx baseWeb, Uri url)
        {
            // The browser and address must be stored before Show, because the first Show raises
            // Load and then Shown, and Shown reads them.
            isShowd = true;
            ResetMaxSize();
            paramBaseWeb = baseWeb;
            paramUri = url;
            // The label text set here is rebuilt by UpdateTitle in Load on the first Show.
            labelTitle.Text = AllConfig.GAMEFULLNAME;
            notifyIcon1.Text = AllConfig.GAMEFULLNAME;
            // The tray icon appears from here on; FormClosing and RestartApp hide it again.
            notifyIcon1.Visible = true;
            this.Text = AllConfig.GAMEFULLNAME;
            Show();
        }

        private void FormBase_Shown(object sender, EventArgs e)
        {
            // Registers this form with the shared scripting object before either branch sets that
            // object as ObjectForScripting on the browser.
            JSMessageObject.INS.form = this;
            if (paramBaseWeb != null)
            {
                #region 复用
                // Adopts the passed browser as it is: docked into panelWeb and wired to the same
                // popup handler and scripting object that createWebBrowser uses.
                webBrowser = paramBaseWeb;
                paramBaseWeb.Dock = DockStyle.Fill;
                paramBaseWeb.Location = new Point(0, 0);
                paramBaseWeb.NewWindow3 += webBrowser_NewWindow3;
                paramBaseWeb.ScriptErrorsSuppressed = true;
                paramBaseWeb.ObjectForScripting = JSMessageObject.INS;
                panelWeb.Controls.Add(paramBaseWeb);
                #endregion
            }
            else
            {
                // paramBaseWeb is null in this branch, so a new browser is created and navigated
                // to paramUri with nothing old to dispose.
                createWebBrowser(paramBaseWeb, paramUri);
            }
            if (paramBaseWeb != null && webBrowser != paramBaseWeb)
            {
                paramBaseWeb.Dispose();
                paramBaseWeb = null;
            }

            //为了解决JS6输入框下载状态有一个蒙版的问题
            //先让窗口尺寸设置后自动调整
            timerSize.Start();
        }

        #endregion
        private void crossProcessNotice(string action)
        {
            // Takes the same query-string form as popup command URLs; parseParam ignores
            // everything before the first '?'.
            parseParam(action);
        }

        private void FormBase_Load(object sender, EventArgs e)
        {
            // Runs during the first Show, before Shown: sizes the window from config, rebuilds the
            // title, then centres the window at that size.
            Size = AllConfig.STARTWINSIZE;
            UpdateTitle();
            CenterToScreen();
        }


        #region 寄放仓

        private void webBrowser_NewWindow3(object sender, ExtendedWebBrowser.WebBrowserNewWindowEventArgs e)
        {
            // Every popup with a non-empty URL is cancelled; the URL is then handled as a local
            // command or, if it is an absolute http or https address, opened outside. Anything
            // else, such as a relative or other-scheme URL, is dropped.
            try
            {
                // A null Url throws here, so that case goes to the catch and is logged.
                e.Url.ToString();

                if (!string.IsNullOrEmpty(e.Url))
                {
                    e.Cancel = true; //屏蔽弹出窗口
                    //处理协议
                    if (e.Url.IndexOf("127.0.0.1") >= 0 && e.Url.IndexOf("client_command") >= 0)
                    {
                        parseParam(e.Url);
                    }
                    else
                    {
                        Uri target;
                        if (Uri.TryCreate(e.Url, UriKind.Absolute, out target)
                            && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                        {
                            Tool.OpenUrlOutside(e.Url);
                        }
                    }

                }
            }
            catch (Exception e1)
            {
                Tool.LogError(e1.Message);
            }

          
        }

        private void parseParam(string url)
        {
            try
            {
                url = url.Trim();
                
                // Only the text between the first and second '?' is read; a URL with no '?' throws
                // on arrq[1] and is logged with nothing applied.
                string[] arrq = url.Split('?');
                //例如: http://127.0.0.1/client_command?screen=0&other=full
                string param = arrq[1];

                string[] arrb = param.Split('&');
                foreach (string p in arrb)
                {
                    // Each pair must contain '='; a pair without it throws, so the pairs after it
                    // are skipped while earlier ones stay applied. Only the part up to a second
                    // '=' is kept, so "a=b=c" gives value "b", and values are used without URL
                    // decoding.
                    string[] arr = p.Split('=');
                    string pk = arr[0];
                    string pv = arr[1];
                    if (pk == "screen")
                    {
                        // Only "full" acts; WindowMax maximizes from Normal and leaves an already
                        // maximized window alone.
                        if (pv == "full")
                        {
                            WindowMax();
                        }
                    }
                    else if (pk == "winsizeex")
                    {
                        // The value is "width|height", e.g. 1280|720; a non-numeric part makes
                        // int.Parse throw into the catch. Unlike winsize, the location stays
                        // unchanged.
                        string[] arr1 = pv.Split('|');
                        int w = int.Parse(arr1[0]);
                        int h = int.Parse(arr1[1]);

                        Size = new Size(w, h);
                    }
                    else if (pk == "winsize")
                    {
                        string[] arr1 = pv.Split('|');
                        int w = int.Parse(arr1[0]);
                        int h = int.Parse(arr1[1]);

                        Size = new Size(w, h);

                        Rectangle rc = Screen.GetWorkingArea(this);

                        // Centres within the working area, e.g. working area 1920x1040 at 0,0 with size
                        // 1280x720 gives left 320, top 160. Size is read back after assignment, so
                        // any clamping by Min/MaximumSize is used.
                        int left = rc.Left + (rc.Width - Size.Width) / 2;
                        int top = rc.Top + (rc.Height - Size.Height) / 2;

                        Location = new Point(left, top);
                    }
                    else if (pk == "shell")
                    {
                        /**
                         * http://127.0.0.1/client_command?shell=1
                         * http://127.0.0.1/client_command?shell=2
                         * 比如我修改了固定路径文件，要重启客户端
                         * 就重启 
                         */
                        if (pv == "1")
                        {
                            // Starts a new copy of the program and closes this form without the
                            // quit prompt.
                            RestartApp();
                        }
                        else if (pv == "2")
                        {
                            Tool.AutoRestartApp();
                        }
                        else if (pv == "3")
                        {
                            //退出
                            isRealClose = true;
                            // isRealClose is set first so FormClosing does not ask for
                            // confirmation during exit.
                            Application.Exit();
                        }
                        else if (pv == "4")
                        {
                            //刷新
                            if (webBrowser != null)
                            {
                                webBrowser.Refresh(WebBrowserRefreshOption.Completely);
                            }
                        }
                        else if (pv == "5")
                        {
                            if (webBrowser != null)
                            {
                                webBrowser.Refresh(WebBrowserRefreshOption.Normal);
                            }
                        }
                    }
                    else if (pk == "refresh")
                    {
                        if (pv == "1")
                        {
                            // ReleaseWeb is called both before and after the refresh.
                            Tool.ReleaseWeb();
                            if (webBrowser != null)
                            {
                                webBrowser.Refresh(WebBrowserRefreshOption.Normal);
                            }

                            Tool.ReleaseWeb();
                        }
                        else if (pv == "2")
                        {
                            //create web
                            createWebBrowser(webBrowser, webBrowser.Url);
                        }
                    }
                    else if (pk == "server")
                    {
                        // Each identity key stores its value in AllConfig and rebuilds the title
                        // at once, so a URL carrying both server and playername calls UpdateTitle
                        // twice.
                        AllConfig.SERVER_ID = pv;
                        UpdateTitle();
                    }
                    else if (pk == "playername")
                    {
                        AllConfig.PLAYERNAME = pv;
                        UpdateTitle();
                    }
                    else if (pk == "account")
                    {
                        AllConfig.ACCOUNT = pv;
                        UpdateTitle();
                    }
                    //http://127.0.0.1/client_command?htmlelement=guild-connect-tips-item
                    else if (pk == "htmlelement")
                    {
                        if (webBrowser != null)
                        {
                            // Empties the element Tool.GetElementsByClassName returns for the
                            // class name given as the value; a null result leaves the page as it
                            // is.
                            HtmlElement htmle = Tool.GetElementsByClassName(webBrowser.Document, pv);
                            if (htmle != null)
                            {
                                htmle.InnerText = "";
                                htmle.InnerHtml="";
                            }
                        }

                    }

                }
            }
            catch (Exception e)
            {
                // Any failure stops the remaining pairs; only the exception message is logged.
                Tool.LogError(e.Message);
            }
        }


        #endregion
        #region window

        private void ResetMaxSize()
        {
        }


        #endregion

        #region 其他



        /// <summary>
        /// 更新标题
        /// </summary>
        public void UpdateTitle()
        {
            // With SERVER_ID "12" and PLAYERNAME "abc" the label becomes the game name followed by
            // "12-abc"; with an empty SERVER_ID only the game name shows. Only labelTitle changes,
            // not the form's Text or the tray text.
            if (AllConfig.SERVER_ID != "")
            {
                labelTitle.Text = AllConfig.GAMEFULLNAME + AllConfig.SERVER_ID + "-" + AllConfig.PLAYERNAME;
            }
            else
            {
                labelTitle.Text = AllConfig.GAMEFULLNAME;
            }
        }

        
        #endregion

        #region 窗口限制
        private void FormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close not flagged by isRealClose asks through Tool.ShowCheckQuit: a yes hides
            // the tray icon and lets the close go on, a no cancels it.
            if (!isRealClose)
            {
                if (Tool.ShowCheckQuit())
                {
                    notifyIcon1.Visible = false;
                }
                else
                {
                    e.Cancel = true;

                }
            }
        }

        /// <summary>
        /// 图标按钮最大化切换
        /// </summary>
        private void FormBase_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                isBeforeMax = true;
            }
            else
            {
                if (WindowState == FormWindowState.Normal)
                {
                    isBeforeMax = false;
                }
            }

            // A minimized window also takes the else branch, showing the maximize-style button.
            if (WindowState == FormWindowState.Maximized)
            {
                imageButtonMaxd.Visible = true;
                imageButtonMax.Visible = false;
                buttonMax.Text = "■";
            }
            else
            {
                imageButtonMax.Visible = true;
                imageButtonMaxd.Visible = false;
                buttonMax.Text = "□";
            }
        }

        private void 退出ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // After DoShow this only calls Close and leaves the question to FormClosing; otherwise
            // it asks here and sets isRealClose so FormClosing does not ask again.
            if (isShowd)
            {
                this.Close();
            }
            else
            {
                if (Tool.ShowCheckQuit())
                {
                    // With CLOSEBACK "1" only this form and its browser are torn down; with any
                    // other value the whole application exits.
                    if (AllConfig.CLOSEBACK == "1")
                    {
                        isRealClose = true;
                        if (webBrowser != null)
                        {
                            webBrowser.Dispose();
                        }
                        Tool.ReleaseWeb();
                        Close();
                        this.Dispose();
                    }
                    else
                    {
                        isRealClose = true;
                        Application.Exit();
                    }
                }


            }

        }



        public void WindowMax()
        {
            // Releases mouse capture before changing state. From Normal it maximizes; when
            // minimized it only sets isBeforeMax; when already maximized nothing happens.
            this.Capture = false;
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                if (WindowState == FormWindowState.Minimized)
                {

                    isBeforeMax = true;

                }
            }
        }

        public void WindowShowOrHide()
        {
            this.Capture = false;
            ResetMaxSize();

            // Hiding keeps the form alive behind its tray icon; on showing, the window is brought
            // forward through Win32.SwitchToThisWindow unless it is minimized.
            if (this.Visible)
            {
                this.Visible = false;
            }
            else
            {
                this.Visible = true;
                if (WindowState != FormWindowState.Minimized)
                {
                    Win32.SwitchToThisWindow(this.Handle, true);
                }
            }
        }
        public void WindowMaxOrNormal()
        {
            this.Capture = false;
            ResetMaxSize();
            // Toggles between Normal and Maximized; a minimized window is left as it is.
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;

            }
            else
            {
                if (WindowState == FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Normal;
                }
            }
        }






        #endregion

        private void 清理缓存ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Clearing runs only after a Yes answer, and the done message shows once
            // Tool.ClearCache returns.
            if (MessageBox.Show("确认开始清理缓存吗？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                Tool.ClearCache();
                MessageBox.Show("清理完毕");
            }

        }

        private void 显示隐藏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        private void 刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The constructor removes this item from the tray menu, so while that filter stays
            // this handler is not reached from the menu.
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Tool.ReleaseWeb();
                if (webBrowser != null)
                {
                    webBrowser.Refresh(WebBrowserRefreshOption.Completely);
                }
                Tool.ReleaseWeb();
            }
        }


        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the tray icon toggles visibility the same way as the hide button.
            WindowShowOrHide();
        }
        #endregion
        #region 自绘按钮实现

        protected override CreateParams CreateParams
        {
            get
            {
                //无边框窗口增加WS_MINIMIZEBOX，使任务栏可以最小化
                CreateParams cp = base.CreateParams;
                // With FormBorderStyle.None the style is otherwise missing and the taskbar button
                // can't minimize the window.
                cp.Style |= Tool.WS_MINIMIZEBOX;
                return cp;
            }
        }

        /// <summary>
        /// 重载窗口消息响应System.Windows.Forms.Form.WndProc(ref System.Windows.Forms.Message)方法
        /// </summary>
        /// <param name="m">Windows System.Windows.Forms.Message，他表示要被处理的Windows消息</param>
        protected override void WndProc(ref Message m)
        {
            // Only the form's own surface gets these answers, since each child control answers its
            // own hit test; with panelWeb covering most of the client area, the resize strips are
            // the thin margins around it and the title row. A maximized or minimized window goes
            // to base, so it is neither resized nor dragged this way.
            if (m.Msg == WM_NCHITTEST && WindowState == FormWindowState.Normal)
            {
                //鼠标移动消息 处理改变form size的问题
                short cursorX = (short)(m.LParam.ToInt64() & 0xffff);
                // LParam holds screen coordinates as two signed 16-bit halves; the short casts
                // keep negative values on monitors left of or above the primary one. Left, Top,
                // Right and Bottom of a top-level form are screen coordinates too, so they compare
                // directly.
                short cursorY = (short)(m.LParam.ToInt64() >> 16);
                // Corners are tested before edges so the 6 px corner zones win, and everything
                // else answers as caption so the window can be dragged from any bare spot. With
                // Right 500 and Bottom 400, cursor 496,396 is bottom-right, 498,200 is the right
                // edge and 496,200 is caption.
                if (cursorX >= this.Right - BOARD_SIZE * 2 && cursorY >= this.Bottom - BOARD_SIZE * 2)
                {
                    //右下角
                    m.Result = new System.IntPtr(HT_BOTTOMRIGHT);
                }
                else if (cursorX <= this.Left + BOARD_SIZE * 2 && cursorY <= this.Top + BOARD_SIZE * 2)
                {
                    //左上角
                    m.Result = new System.IntPtr(HT_TOPLEFT);
                }
                else if (cursorX <= this.Left + BOARD_SIZE * 2 && cursorY >= this.Bottom - BOARD_SIZE * 2)
                {
                    //左下角
                    m.Result = new System.IntPtr(HT_BOTTOMLEFT);
                }
                else if (cursorX >= this.Right - BOARD_SIZE * 2 && cursorY <= this.Top + BOARD_SIZE * 2)
                {
                    //右上角
                    m.Result = new System.IntPtr(HT_TOPRIGHT);
                }
                else if (cursorX >= this.Right - BOARD_SIZE)
                {
                    //右
                    m.Result = new System.IntPtr(HT_RIGHT);
                }
                else if (cursorY >= this.Bottom - BOARD_SIZE)
                {
                    //下
                    m.Result = new System.IntPtr(HT_BOTTOM);
                }
                else if (cursorX <= this.Left + BOARD_SIZE)
                {
                    //左
                    m.Result = new System.IntPtr(HT_LEFT);
                }
                else if (cursorY <= this.Top + BOARD_SIZE)
                {
                    //上
                    m.Result = new System.IntPtr(HT_TOP);
                }
                else
                {
                    //其他
                    m.Result = new System.IntPtr(HT_CAPTION);
                }
            }
            else
            {
                base.WndProc(ref m);//将windows消息传递给基类处理
            }
        }


        #endregion

        #region 按钮的实现
        private void buttonMax_Click(object sender, EventArgs e)
        {
            WindowMaxOrNormal();
        }

        private void buttonMin_Click(object sender, EventArgs e)
        {
            // Minimizes from Maximized or Normal; an already minimized window is left alone.
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Minimized;
            }
            else
            {
                if (WindowState == FormWindowState.Normal)
                {
                    WindowState = FormWindowState.Minimized;

                }
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, which asks for confirmation unless isRealClose is set.
            Close();
        }

        private void buttonHide_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        private void FormBase_DoubleClick(object sender, EventArgs e)
        {
            // In Normal state WndProc answers the form's surface as caption, so clicks there
            // become non-client ones; this handler therefore acts on a maximized window, restoring
            // it to Normal.
            this.Capture = false;
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                ResetMaxSize();
            }
        }
        #endregion

        private void createWebBrowser(ExtendedWebBrowser.WebBrowserEx old, System.Uri url)
        {
            // Gets the same popup handler and scripting object as an adopted browser, so commands
            // and script calls work after a rebuild.
            ExtendedWebBrowser.WebBrowserEx web = new ExtendedWebBrowser.WebBrowserEx();
            web.TabIndex = 0;
            web.Dock = DockStyle.Fill;
            web.Location = new Point(0, 0);
            web.ScrollBarsEnabled = false;
            web.ScriptErrorsSuppressed = true;
            web.NewWindow3 += webBrowser_NewWindow3;
            web.ObjectForScripting = JSMessageObject.INS;
            // The new browser is added and navigated before the old one is disposed, so panelWeb
            // always holds a browser during the swap.
            panelWeb.Controls.Add(web);
            web.Navigate(url);
            web.ScriptErrorsSuppressed = true;
            web.AllowWebBrowserDrop = false;

            // webBrowser is switched before the old control is disposed, so later commands use the
            // new one.
            webBrowser = web;
            if (old != null)
            {
                old.Dispose();
            }
            Tool.ReleaseWeb();
        }
        #region 按钮

        private void buttonSet_Click(object sender, EventArgs e)
        {
            // The menu opens at buttonSet's bottom-right corner, 18,18 inside the 18x18 button;
            // buttonSet is hidden but shares its position with imageButtonSet.
            contextMenuStrip1.Show(buttonSet, new Point(buttonSet.Width, buttonSet.Height));
        }
        #endregion

        private void 重置刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // A Yes answer restarts the whole program through RestartApp.
                RestartApp();
            }
        }

        private void RestartApp()
        {
            // isRealClose and the hidden tray icon are set before Close, so FormClosing skips the
            // prompt; the new process gets the same executable path and Program.startParamsString
            // as its arguments.
            isRealClose = true;
            notifyIcon1.Visible = false;
            Process.Start(Assembly.GetExecutingAssembly().Location, Program.startParamsString);
            Close();
        }


        private void timerRestart_Tick(object sender, EventArgs e)
        {

        }
        #region 崩溃处理部分

        private void timercheckcrash_Tick(object sender, EventArgs e)
        {
        }
        #endregion

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
        }

        private void timerSize_Tick(object sender, EventArgs e)
        {
            //为了解决JS6输入框下载状态有一个蒙版的问题
            //先让窗口尺寸设置后自动调整
            if (WindowState != FormWindowState.Maximized)
            {
                // Runs once, 500 ms after Shown starts the timer: a normal-state window loses one
                // pixel of height to force a relayout, and the timer stops right after.
                if (this.Width == Size.Width)
                {
                    Size = new Size(this.Width, this.Height - 1);
                }
            }
            timerSize.Stop();
        }
        #region new

        /// <summary>
        /// 显示气泡
        /// </summary>
        /// <param name="title"></param>
        /// <param name="context"></param>
        /// <param name="time"></param>
        /// <param name="icontype"></param>
        /// <param name="showtype"></param>
        public void ShowBubble(string title, string context, int time, int icontype, int showtype)
        {
            //0:全部显示
            //1:窗口最小化
            //2:窗口隐藏
            //3:窗口最小化或隐藏
            //4:窗口最小化且隐藏
            //5:窗口显示
            //6:非最小化
            //7:非最小化或窗口显示
            //8:非最小化且窗口显示
            bool canshow=false;
            // Visible and Minimized are checked separately, so type 3 fires for a hidden normal
            // window and type 4 only for one both hidden and minimized. An unknown showtype, e.g.
            // 9, leaves canshow false and no balloon appears.
            if (showtype==0)
            {
                canshow = true;
            }
            else if (showtype==1)
            {
                canshow=this.WindowState==FormWindowState.Minimized;
            }
            else if (showtype==2)
            {
                canshow=!this.Visible;
            }
            else if (showtype==3)
            {
                canshow=this.WindowState==FormWindowState.Minimized || !this.Visible;
            }
            else if (showtype==4)
            {
                canshow = this.WindowState == FormWindowState.Minimized && !this.Visible;
            }
            else if (showtype==5)
            {
                canshow=this.Visible;
            }
            else if (showtype==6)
            {
                canshow = this.WindowState != FormWindowState.Minimized;
            }
            else if (showtype==7)
            {
                canshow = this.WindowState != FormWindowState.Minimized || this.Visible;
            }
            else if (showtype==8)
            {
                canshow=this.WindowState != FormWindowState.Minimized && this.Visible;
            }
            if (canshow)
            {
                ToolTipIcon icon = ToolTipIcon.None;
                // icontype 1, 2 and 3 map to Info, Warning and Error; any other value shows no
                // icon.
                if (icontype == 1)
                {
                    icon = ToolTipIcon.Info;
                }
                else if (icontype == 2)
                {
                    icon = ToolTipIcon.Warning;
                }
                else if (icontype == 3)
                {
                    icon = ToolTipIcon.Error;
                }
                if (time <= 0)
                {
                    // A zero or negative time becomes 1000 ms before being passed to
                    // ShowBalloonTip as its timeout.
                    time = 1000;
                }
                this.notifyIcon1.ShowBalloonTip(time, title, context, icon);
            }
        }
        #endregion
    }
}

/*
 * Hosts a Cef browser in a borderless window that draws its own title bar, resize edges, tray icon
 * and boss hot key. The constructor swaps the designer buttons for image buttons and prunes the
 * tray menu by config. DoShow stores the browser and URL, and Show runs Load and then Shown, which
 * attaches that browser or builds a new one in panelWeb. FormClosing reads jsEndFlag, isRealClose
 * and AllConfig.CLOSEBACK to choose between the page's quit script, a confirm prompt, a restart or
 * a plain close. WndProc answers hit tests for resizing and dragging, and runs the show/hide
 * toggle when hot key 102 fires.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    public partial class FormBaseCef : Form
    {
        #region 增加窗口样式以实现窗口大小可变
        /// <summary>
        /// True means closing skips the page's quit script. The constructor clears it when
        /// AllConfig.JSQUIT is "1", and ForceClose sets it again so the next close goes to the
        /// confirm prompt.
        /// </summary>
        private bool jsEndFlag = true;
        /// <summary>
        /// ORs Tool.WS_MINIMIZEBOX into the base style, so the window keeps that style even though
        /// FormBorderStyle is None. The getter runs each time the window handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.Style |= Tool.WS_MINIMIZEBOX;
                return param;
            }
        }
        #endregion
        #region 改变鼠标样式实现窗口可拉伸大小
        /// <summary>
        /// Win32 hit-test message and result codes. BOARD_SIZE is the 3 px band along each edge
        /// that resizes, and CORNER_SIZE is the 6 px reach that counts as a corner.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int HT_LEFT = 10;
        private const int HT_RIGHT = 11;
        private const int HT_TOP = 12;
        private const int HT_TOPLEFT = 13;
        private const int HT_TOPRIGHT = 14;
        private const int HT_BOTTOM = 15;
        private const int HT_BOTTOMLEFT = 16;
        private const int HT_BOTTOMRIGHT = 17;
        private const int HT_CAPTION = 0x2;
        private const int BOARD_SIZE = 3;
        private const int CORNER_SIZE = 6;
        #endregion
        #region 修改代码使窗口可以移动
        protected override void WndProc(ref Message m)
        {
            // Hit tests are answered here only while Normal. A maximized or minimized window falls
            // through to default handling, so it can't be resized or dragged by the edges.
            if (m.Msg == WM_NCHITTEST && WindowState == FormWindowState.Normal)
            {
                // LParam holds screen coordinates. Each word is cast to short so that positions
                // left of or above the primary monitor stay negative; ToInt64, since a 64-bit
                // LParam can exceed the int range.
                short X = (short)(m.LParam.ToInt64() & 0xFFFF), Y = (short)(m.LParam.ToInt64() >> 16);
                // Corners are tested before edges because a corner point also passes an edge test.
                // Example: Left 100, Right 500, Top 50, Bottom 350. (497,348) has X >= 494 and Y
                // >= 344, so it is HT_BOTTOMRIGHT. (498,200) is near no corner and X >= 497, so it
                // is HT_RIGHT. (300,52) is HT_TOP. (300,200) is HT_CAPTION, so dragging there
                // moves the window.
                if (X >= Right - CORNER_SIZE && Y >= Bottom - CORNER_SIZE) m.Result = new IntPtr(HT_BOTTOMRIGHT);
                else if (X <= Left + CORNER_SIZE && Y <= Top + CORNER_SIZE) m.Result = new IntPtr(HT_TOPLEFT);
                else if (X <= Left + CORNER_SIZE && Y >= Bottom - CORNER_SIZE) m.Result = new IntPtr(HT_BOTTOMLEFT);
                else if (X >= Right - CORNER_SIZE && Y <= Top + CORNER_SIZE) m.Result = new IntPtr(HT_TOPRIGHT);
                else if (X >= Right - BOARD_SIZE) m.Result = new IntPtr(HT_RIGHT);
                else if (Y >= Bottom - BOARD_SIZE) m.Result = new IntPtr(HT_BOTTOM);
                else if (X <= Left + BOARD_SIZE) m.Result = new IntPtr(HT_LEFT);
                else if (Y <= Top + BOARD_SIZE) m.Result = new IntPtr(HT_TOP);
                else m.Result = new IntPtr(HT_CAPTION);
                // Returning early keeps base.WndProc from overwriting m.Result with the default
                // hit-test answer.
                return;
            }
            else if (m.Msg == 0x0312)
            {
                // 0x0312 is WM_HOTKEY, and WParam holds the id given at registration. 102 is the
                // id UpdateBossHotKey registers.
                var id = m.WParam.ToInt32();
                if (id == 102)
                {
                    WindowShowOrHide();
                }
            }
            // Every other message, and the hot key message after it has been handled, still gets
            // default processing.
            base.WndProc(ref m);
        }
        #endregion

        /// <summary>
        /// Created on the first ShowFrameUrl call and reused after that.
        /// </summary>
        private FormMiniFrame formminiframe;
        /// <summary>
        /// Set by DoShow. The tray exit item uses it to choose between Close(), which goes through
        /// FormClosing, and its own confirm-and-exit path.
        /// </summary>
        private bool isShowd;
        /// <summary>
        /// Holds the last non-minimized state. SizeChanged leaves it alone while minimized, so it
        /// still tells whether the window was maximized before.
        /// </summary>
        private bool isBeforeMax;
        /// <summary>
        /// Browser handed in by DoShow and picked up in Shown, where it becomes cefWebBrowser.
        /// </summary>
        private CefWebBrowser paramBaseWeb;
        private string paramUrl;

        /// <summary>
        /// Loads twelve bitmaps, two for each of the six image buttons. Each image button takes the
        /// location and anchor of its designer button, whose Click handler it shares.
        /// imageButtonMax and imageButtonMaxd both sit on buttonMax's spot, and SizeChanged shows
        /// only one of them.
        /// </summary>
        public FormBaseCef()
        {
            InitializeComponent();

            BackColor = Color.FromArgb(38, 25, 19);
            this.panelWeb.BackColor = Color.FromArgb(86, 58, 34);
            labelTitle.ForeColor = Color.FromArgb(247, 212, 109);
            bmpHiden = Tool.BytesToBmp(Properties.Resources.shiden);
            bmpHideo = Tool.BytesToBmp(Properties.Resources.shideo);
            bmpMinn = Tool.BytesToBmp(Properties.Resources.sminn);
            bmpMino = Tool.BytesToBmp(Properties.Resources.smino);
            bmpMaxn = Tool.BytesToBmp(Properties.Resources.smaxn);
            bmpMaxo = Tool.BytesToBmp(Properties.Resources.smaxo);
            bmpMaxdn = Tool.BytesToBmp(Properties.Resources.smaxdn);
            bmpMaxdo = Tool.BytesToBmp(Properties.Resources.smaxdo);
            bmpClosen = Tool.BytesToBmp(Properties.Resources.sclosen);
            bmpCloseo = Tool.BytesToBmp(Properties.Resources.scloseo);
            bmpSetn = Tool.BytesToBmp(Properties.Resources.soptionn);
            bmpSeto = Tool.BytesToBmp(Properties.Resources.soptiono);
            //CCWin.ImageButton
            this.imageButtonHide.Size = this.bmpHiden.Size;
            this.imageButtonMin.Size = this.bmpMinn.Size;
            this.imageButtonMax.Size = this.bmpMaxn.Size;
            this.imageButtonMaxd.Size = this.bmpMaxdn.Size;
            this.imageButtonClose.Size = this.bmpClosen.Size;
            this.imageButtonSet.Size = this.bmpSeto.Size;
            this.imageButtonHide.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonMin.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonMax.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonMaxd.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonClose.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonSet.BackColor = System.Drawing.Color.Transparent;
            this.imageButtonHide.Location = this.buttonHide.Location;
            this.imageButtonMin.Location = this.buttonMin.Location;
            this.imageButtonMax.Location = this.buttonMax.Location;
            this.imageButtonMaxd.Location = this.buttonMax.Location;
            this.imageButtonClose.Location = this.buttonClose.Location;
            this.imageButtonSet.Location = this.buttonSet.Location;
            // The first and third images are the plain bitmap and the second is the "o" variant.
            this.imageButtonHide.SetImages(bmpHiden, bmpHideo, bmpHiden);
            this.imageButtonMin.SetImages(bmpMinn, bmpMino, bmpMinn);
            this.imageButtonMax.SetImages(bmpMaxn, bmpMaxo, bmpMaxn);
            this.imageButtonMaxd.SetImages(bmpMaxdn, bmpMaxdo, bmpMaxdn);
            this.imageButtonClose.SetImages(bmpClosen, bmpCloseo, bmpClosen);
            this.imageButtonSet.SetImages(bmpSetn, bmpSeto, bmpSetn);
            // Image button clicks go to the same handlers as the hidden designer buttons, so both
            // paths act alike.
            this.imageButtonHide.Click += new System.EventHandler(this.buttonHide_Click);
            this.imageButtonMin.Click += new System.EventHandler(this.buttonMin_Click);
            this.imageButtonMax.Click += new System.EventHandler(this.buttonMax_Click);
            this.imageButtonMaxd.Click += new System.EventHandler(this.buttonMax_Click);
            this.imageButtonClose.Click += new System.EventHandler(this.buttonClose_Click);
            this.imageButtonSet.Click += new System.EventHandler(this.buttonSet_Click);
            this.imageButtonHide.Anchor = this.buttonHide.Anchor;
            this.imageButtonMin.Anchor = this.buttonMin.Anchor;
            this.imageButtonMax.Anchor = this.buttonMax.Anchor;
            this.imageButtonMaxd.Anchor = this.buttonMax.Anchor;
            this.imageButtonClose.Anchor = this.buttonClose.Anchor;
            this.imageButtonSet.Anchor = this.buttonSet.Anchor;
            this.Controls.Add(this.imageButtonHide);
            this.Controls.Add(this.imageButtonMin);
            this.Controls.Add(this.imageButtonMaxd);
            this.Controls.Add(this.imageButtonMax);
            this.Controls.Add(this.imageButtonClose);
            this.Controls.Add(this.imageButtonSet);
            // The designer buttons are hidden but stay in place. buttonSet is still the anchor for
            // the tray menu popup.
            this.buttonHide.Visible = false;
            this.buttonMin.Visible = false;
            this.buttonMax.Visible = false;
            this.buttonClose.Visible = false;
            this.buttonSet.Visible = false;
            // Items to remove are gathered first, because removing from Items inside the foreach
            // would break the enumeration.
            var rms = new List<ToolStripItem>();
            foreach (ToolStripItem tsi in contextMenuStrip1.Items)
            {
                // The "errorreport" tag is on toolStripSeparator1, which is removed when
                // LOGERRORURL is empty. The "bosshotkey" item is removed unless BOSSHOTKEY is "1".
                if ("errorreport".Equals(tsi.Tag) && string.IsNullOrEmpty(AllConfig.LOGERRORURL))
                {
                    rms.Add(tsi);
                }
                if ("bosshotkey".Equals(tsi.Tag) && AllConfig.BOSSHOTKEY != "1")
                {
                    rms.Add(tsi);
                }
            }
            foreach (ToolStripItem tsi in rms)
            {
                contextMenuStrip1.Items.Remove(tsi);
            }
            pictureBox1.Image = Tool.IconToImage(Properties.Resources.icon);
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(this.Application_ApplicationExit);
            // After each move, the maximum size follows the working area of the screen the form is
            // now on.
            LocationChanged += FormBaseCef_LocationChanged;
            // A single hot key dialog is created here and reused by toolStripMenuItem1_Click_2.
            formHotKey = new FormHotKey();
            #region 特殊处理
            if (AllConfig.JSQUIT == "1")
            {
                jsEndFlag = false;//js退出标记
            }
            #endregion
        }
        /// <summary>
        /// Screen.FromControl picks the screen holding most of the form. Example: a move onto a
        /// screen whose working area is 1920x1040 sets MaximumSize to 1920x1040, which bounds the
        /// size of the borderless window when it is maximized.
        /// </summary>
        private void FormBaseCef_LocationChanged(object sender, EventArgs e)
        {
            Screen scr = Screen.FromControl(this);
            if (scr == null) scr = Screen.PrimaryScreen;
            if (scr != null)
            {
                MaximumSize = new Size(scr.WorkingArea.Width, scr.WorkingArea.Height);
            }
        }
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// When true, FormClosing lets the close go straight through and only calls GameExit.
        /// RestartApp and the tray exit path set it.
        /// </summary>
        public bool isRealClose = false;
        private CefWebBrowser cefWebBrowser;
        /// <summary>
        /// Stores the browser and URL for FormBaseCef_Shown, then sets the titles and shows the
        /// tray icon.
        /// </summary>
        public void DoShow(CefWebBrowser baseWeb,String url)
        {
            isShowd = true;
            ResetMaxSize();
            paramBaseWeb = baseWeb;
            paramUrl = url;
            labelTitle.Text = AllConfig.GAMEFULLNAME;
            notifyIcon1.Text = AllConfig.GAMEFULLNAME;
            notifyIcon1.Visible = true;
            this.Text = AllConfig.GAMEFULLNAME;

            // On the first Show, Load runs after the title was set above, and UpdateTitle can
            // replace labelTitle with the server and player form.
            Show();
        }
        /// <summary>
        /// Registers this form with the message handler and JSMessageObject before a browser
        /// exists. It then adopts the browser from DoShow, or creates one for paramUrl when none
        /// was given.
        /// </summary>
        private void FormBaseCef_Shown(object sender, EventArgs e)
        {
            if(Program.msghander != null) Program.msghander.SetForm(this);
            JSMessageObject.INS.form = this;
            //第一次不会部署到原来的
            if (paramBaseWeb != null)
            {
                cefWebBrowser = paramBaseWeb;
                paramBaseWeb.Dock = DockStyle.Fill;
                paramBaseWeb.Location = new Point();
                panelWeb.Controls.Add(paramBaseWeb);
            }
            else
            {
                // paramBaseWeb is null in this branch, so createWebBrowser has no old browser to
                // dispose.
                createWebBrowser(paramBaseWeb, paramUrl);
            }
            //!!旧版旧的销毁
            if (paramBaseWeb != null && cefWebBrowser != paramBaseWeb)
            {
                paramBaseWeb.Dispose();
                paramBaseWeb = null;
            }
            // timerSize fires once, 1500 ms after show, and stops itself.
            timerSize.Start();
            Activate();
        }

        /// <summary>
        /// The size is applied before CenterToScreen, so centering uses the configured size.
        /// FULLWIN "1" then maximizes.
        /// </summary>
        private void FormBaseCef_Load(object sender, EventArgs e)
        {
            this.Size = AllConfig.STARTWINSIZE;
            UpdateTitle();
            CenterToScreen();
            if (AllConfig.FULLWIN == "1")
            {
                WindowMaxOrNormal();
            }
        }


        private void ResetMaxSize()
        {
        }

        /// <summary>
        /// Example: GAMEFULLNAME "G", SERVER_ID "12", PLAYERNAME "p" gives "G12-p". Only labelTitle
        /// changes, not the form Text or the tray text.
        /// </summary>
        public void UpdateTitle()
        {
            if (AllConfig.SERVER_ID != "")
            {
                labelTitle.Text = AllConfig.GAMEFULLNAME + AllConfig.SERVER_ID + "-" + AllConfig.PLAYERNAME;
            }
            else
            {
                labelTitle.Text = AllConfig.GAMEFULLNAME;
            }
        }

        /// <summary>
        /// When isRealClose is false, the order is: page quit script if enabled, then the confirm
        /// prompt, then restart or dispose by CLOSEBACK. When it is true, only GameExit runs.
        /// </summary>
        private void FormBaseCef_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!isRealClose)
            {
                //!!不能用callback啊，直接交互回调，会彻底退出程序

                #region JS退出游戏
                if (jsEndFlag == false && cefWebBrowser != null && cefWebBrowser.WebBrowser != null && cefWebBrowser.WebBrowser.CefBrowser != null)
                {
                    var frame = cefWebBrowser.WebBrowser.CefBrowser.GetMainFrame();
                    if (frame != null)
                    {
                        try
                        {
                            string jsstr = "window.weltatraquit();";
                            frame.ExecuteJavaScript(jsstr, frame.Url, 0);
                            e.Cancel = true;
                            return;
                        }
                        catch (Exception)
                        {
                            ;
                        }
                    }
                }
                #endregion

                //提示用户确认退出
                if (!Tool.ShowCheckQuit()) { 
                    // The user declined, so the window stays open.
                    e.Cancel = true; return;
                }
                //再变化的游戏，关闭立即刷新程序并退出
                if (AllConfig.CLOSEBACK == "2")
                {
                    // CLOSEBACK "2" cancels this close and disposes the browser. RestartApp sets
                    // isRealClose, so its own Close() passes straight through.
                    e.Cancel = true;
                    if (cefWebBrowser != null) cefWebBrowser.Dispose();
                    // Deferred: a Close() inside FormClosing closes without its events under Mono.
                    BeginInvoke(new ShowUrlDelegate(RestartApp));
                    return;
                }
                else
                {
                    // Any other CLOSEBACK value lets the close go ahead after the browser is
                    // disposed and the tray icon hidden.
                    if (cefWebBrowser != null) cefWebBrowser.Dispose();
                    notifyIcon1.Visible = false;
                }
            }
            //真正关闭
            else
            {
                // This path is taken after RestartApp, the tray exit with CLOSEBACK "1", or
                // Application.Exit from that menu.
                if (Program.msghander != null) Program.msghander.GameExit();
            }
        }

        /// <summary>
        /// Minimized changes neither flag. It only swaps the two max image buttons and the text of
        /// the hidden buttonMax.
        /// </summary>
        private void FormBaseCef_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                isBeforeMax = true;
            }
            else if (WindowState == FormWindowState.Normal)
            {
                isBeforeMax = false;
            }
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

        /// <summary>
        /// isShowd is true after DoShow, and then FormClosing handles everything. Otherwise:
        /// CLOSEBACK "1" does a real close with the browser released, "2" restarts, and any other
        /// value exits the application.
        /// </summary>
        private void 退出ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (isShowd)
            {
                Close();
            }
            else
            {
                if (Tool.ShowCheckQuit())
                {
                    if (AllConfig.CLOSEBACK == "1")
                    {

                        isRealClose = true;
                        if (cefWebBrowser != null) cefWebBrowser.Dispose();
                        Tool.ReleaseWeb();
                        Close();
                        Dispose();
                    }
                    else if (AllConfig.CLOSEBACK == "2")
                    {
                        if (cefWebBrowser != null) cefWebBrowser.Dispose();
                        RestartApp();
                    }
                    else
                    {
                        this.isRealClose = true;
                        Application.Exit();
                    }
                }
            }
        }

        /// <summary>
        /// Capture = false releases the mouse so a drag in progress ends. When minimized, only
        /// isBeforeMax is set, marking that a restore from the taskbar should come back maximized.
        /// </summary>
        public void WindowMax()
        {
            Capture = false;
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
            else if (WindowState == FormWindowState.Minimized)
            {
                //从任务栏放大时，是否是原来最大化也通知下，否则可能会不是正常的大小
                isBeforeMax = true;
            }
        }

        /// <summary>
        /// Shared by the hot key, a tray double click, the tray menu and the hide button. Hiding
        /// leaves WindowState as it is. Showing a window that is not minimized also brings it to
        /// the front.
        /// </summary>
        public void WindowShowOrHide()
        {
            Capture = false;
            ResetMaxSize();
            if (Visible)
            {
                Visible = false;
            }
            else
            {
                Visible = true;
                if (WindowState != FormWindowState.Minimized)
                {
                    Win32.SwitchToThisWindow(Handle, true);
                }
            }
        }

        /// <summary>
        /// Toggles only between Normal and Maximized. A minimized window is left as it is.
        /// </summary>
        public void WindowMaxOrNormal()
        {
            Capture = false;
            ResetMaxSize();
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                if (WindowState == FormWindowState.Maximized)
                    WindowState = FormWindowState.Normal;
            }
        }

        private void 显示隐藏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        private void 刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tool.CheckShowCefDevtools(cefWebBrowser);
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Tool.ReleaseWeb();
                if (cefWebBrowser != null) cefWebBrowser.Refresh();
                Tool.ReleaseWeb();
            }
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        private void buttonMax_Click(object sender, EventArgs e)
        {
            WindowMaxOrNormal();
        }

        /// <summary>
        /// Minimizes from either Maximized or Normal. A window that is already minimized is left
        /// unchanged.
        /// </summary>
        private void buttonMin_Click(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
                WindowState = FormWindowState.Minimized;
            else
            {
                if (WindowState == FormWindowState.Normal)
                    WindowState = FormWindowState.Minimized;
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonHide_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        /// <summary>
        /// A double click only restores from Maximized and never maximizes.
        /// </summary>
        private void FormBaseCef_DoubleClick(object sender, EventArgs e)
        {
            Capture = false;
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                ResetMaxSize();
            }
        }
        /// <summary>
        /// The new browser fills panelWeb, starts at url and becomes cefWebBrowser. The old one is
        /// disposed only after its replacement has been added.
        /// </summary>
        private void createWebBrowser(CefWebBrowser old, string url)
        {
            var b = new CefWebBrowser();
            b.TabIndex = 0;
            b.Dock = DockStyle.Fill;
            b.Location = new Point();
            b.StartUrl = url;
            panelWeb.Controls.Add(b);
            cefWebBrowser = b;
            if (old != null) old.Dispose();
            Tool.ReleaseWeb();
        }

        private void buttonSet_Click(object sender, EventArgs e)
        {
            // Opens the menu at buttonSet's bottom-right corner. buttonSet is hidden but has the
            // same position as imageButtonSet, whose clicks also come here.
            contextMenuStrip1.Show(buttonSet, buttonSet.Width, buttonSet.Height);
        }

        /// <summary>
        /// Asks for confirmation, then reloads the current page in the existing browser rather than
        /// creating a new one.
        /// </summary>
        private void 重置刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tool.CheckShowCefDevtools(cefWebBrowser);
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes && cefWebBrowser.WebBrowser.CefBrowser != null)
            {
                cefWebBrowser.WebBrowser.CefBrowser.Reload();
            }
        }

        /// <summary>
        /// isRealClose is set before Close(), so FormClosing skips every prompt. The new process
        /// gets the same executable path and Program.startParamsString.
        /// </summary>
        private void RestartApp()
        {
            this.isRealClose = true;
            notifyIcon1.Visible = false;
            System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location, Program.startParamsString);
            this.Close();
        }

        private void timerRestart_Tick(object sender, EventArgs e)
        {
        }

        private void timercheckcrash_Tick(object sender, EventArgs e)
        {

        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {

        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Width always equals Size.Width, so any non-maximized window loses one pixel of height.
        /// For example, 1000x700 becomes 1000x699, which raises one resize after show.
        /// </summary>
        private void timerSize_Tick(object sender, EventArgs e)
        {
            //窗口是否为最大化
            if (this.WindowState != FormWindowState.Maximized)
            {
                if (this.Width == this.Size.Width)
                {
                    this.Size = new Size(this.Width, this.Height - 1);
                }
            }
            timerSize.Stop();
        }
        /// <summary>
        /// Parameterless delegate used for every BeginInvoke post in this form.
        /// </summary>
        public delegate void ShowUrlDelegate();

        /// <summary>
        /// The mini frame is created and configured on the calling thread. Only ShowUrl is posted
        /// to this form's thread, where it runs after the current message.
        /// </summary>
        public void ShowFrameUrl(string tourl, string title,int tow, int toh)
        {
            if (formminiframe == null)
            {
                formminiframe = new FormMiniFrame();
            }
            formminiframe.title = title;
            formminiframe.tourl = tourl;
            formminiframe.SetSize(tow,toh);
            this.BeginInvoke(new ShowUrlDelegate(delegate(){
                formminiframe.ShowUrl();
            }));
        }

        #region 特殊处理
        /// <summary>
        /// Posted to the form's thread. With jsEndFlag true, FormClosing skips the page's quit
        /// script, but the confirm prompt still appears because isRealClose stays false.
        /// </summary>
        public void ForceClose()
        {
            this.BeginInvoke(new ShowUrlDelegate(delegate()
            {
                this.jsEndFlag = true;
                Close();
            }));
        }
        #endregion

        /// <summary>
        /// showtype 0 always shows, 1 when minimized, 2 when hidden, 3 when minimized or hidden, 4
        /// when both, 5 when visible, 6 when not minimized, 7 when not minimized or visible, and 8
        /// when both. Other values show nothing. Example: showtype 3 on a hidden Normal window
        /// shows the balloon.
        /// </summary>
        public void ShowBubble(string title, string context, int time,int icontype,int showtype)
        {
            bool isShow = false;
            if (showtype == 0)
            {
                isShow = true;
            }
            else if (showtype == 1)
            {
                isShow = WindowState == FormWindowState.Minimized ;
            }
            else if (showtype == 2)
            {
                isShow = !Visible;
            }
            else if (showtype == 3)
            {
                isShow = WindowState == FormWindowState.Minimized || !Visible;
            }
            else if (showtype == 4)
            {
                isShow = WindowState == FormWindowState.Minimized && !Visible;
            }
            else if (showtype == 5)
            {
                isShow = Visible;
            }
            else if (showtype == 6)
            {
                isShow = WindowState != FormWindowState.Minimized;
            }
            else if (showtype == 7)
            {
                isShow = WindowState != FormWindowState.Minimized || Visible;
            }
            else if (showtype == 8)
            {
                isShow = WindowState != FormWindowState.Minimized && Visible;
            }
            if (isShow)
            {
                ToolTipIcon ico = ToolTipIcon.None;
                // icontype 1 to 3 map to Info, Warning and Error. Any other value shows no icon.
                if (icontype == 1)
                {
                    ico = ToolTipIcon.Info;
                }
                else if (icontype == 2)
                {
                    ico = ToolTipIcon.Warning;
                }
                else if (icontype == 3)
                {
                    ico = ToolTipIcon.Error;
                }
                // A time of zero or less becomes 1000 ms.
                if (time <= 0) time = 1000;
                notifyIcon1.ShowBalloonTip(time, title, context, ico);
            }
        }

        private void toolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            // formErrorReport is a single instance created with the form, so each call reopens the
            // same dialog modally.
            formErrorReport.ShowDialog(this);
        }

        private void toolStripMenuItem2_Click_1(object sender, EventArgs e)
        {
            Tool.CheckShowCefDevtools(cefWebBrowser);
            // Restarts only after the user confirms.
            if (MessageBox.Show("确认是否重启游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                RestartApp();
            }
        }
        private FormHotKey formHotKey;
        /// <summary>
        /// Runs on every activation while BOSSHOTKEY is "1", not only the first.
        /// </summary>
        private void FormBaseCef_Activated(object sender, EventArgs e)
        {
            //初始化快捷键
            if (AllConfig.BOSSHOTKEY == "1")
            {
                FormHotKey.InitBossHotKey(this);
            }
        }
        /// <summary>
        /// 更新快捷键
        /// </summary>
        /// <param name="init">初始化</param>
        public void UpdateBossHotKey(bool init)
        {
            // Unregistering id 102 first means a new key pair replaces the old registration.
            // Modifiers of None only remove it. init suppresses the result message box.
            if (AllConfig.BOSSHOTKEY != "1")
            {
                return;
            }
            //注册快捷键
            if (Program.bossHotKey1 != HotKey.KeyModifiers.None)
            {
                //注销快捷键
                HotKey.UnregisterHotKey(this.Handle, 102);
                HotKey.RegisterHotKey(Handle, 102, Program.bossHotKey1, Program.bossHotKey2);
                if (!init)
                {
                    MessageBox.Show("成功注册快捷键：" + Program.bossHotKey1 + " " + Program.bossHotKey2);
                }
            }
            //删除快捷键
            else
            {
                //注销快捷键
                HotKey.UnregisterHotKey(this.Handle, 102);
                if (!init)
                {
                    MessageBox.Show("取消注册快捷键");
                }
            }
        }

        private void toolStripMenuItem1_Click_2(object sender, EventArgs e)
        {
            //设置老板键
            formHotKey.ShowDialog(this);
        }
    }
}

/*
 * Hosts a preloaded CEF browser control in a window with a tray icon and tray menu, and handles
 * quitting, restarting and refreshing the game. A caller hands over the browser and URL through
 * DoShow. The first Show then raises Load, which sizes and titles the window, and Shown, which
 * docks the browser, registers the form with JSMessageObject and starts a one-shot resize timer.
 * Every close passes FormClosing, which uses isRealClose to tell a user close apart from one the
 * code has already decided on. A user close must be confirmed and may become a restart.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Reflection;
using System.Diagnostics;
using System.Web;
using System.Management;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace WebGameShellCef1
{
    public partial class FormNormalCef : Form
    {
        /// <summary>
        /// One dialog instance is created with the form and reused each time the menu item opens
        /// it.
        /// </summary>
        FormErrorReport formErrorReport = new FormErrorReport();



        public FormNormalCef()
        {
            InitializeComponent();
             
            this.BackColor = Color.FromArgb(38, 25, 19);
            // Items tagged "errorreport" (the report item and its separator) are dropped when no
            // error-log URL is configured. They are gathered first and removed in a second loop,
            // because removing from Items while enumerating it would throw.
            List<ToolStripItem> RemoveItems = new List<ToolStripItem>();
            foreach (ToolStripItem item in this.contextMenuStrip1.Items)
            {
                if ("errorreport".Equals(item.Tag) && String.IsNullOrEmpty(AllConfig.LOGERRORURL))
                {
                    RemoveItems.Add(item);
                }
            }
            foreach (ToolStripItem item in RemoveItems)
            {
                contextMenuStrip1.Items.Remove(item);
            }

            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            // Re-capping on every move ties the size limit to whichever monitor now holds the
            // window.
            this.LocationChanged += new EventHandler(FormNormalCef_LocationChanged);
        }
      
        /// <summary>
        /// Set just before a close the code itself has chosen, so FormClosing skips the quit prompt
        /// and the CLOSEBACK handling.
        /// </summary>
        bool isRealClose;

        void FormNormalCef_LocationChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Screen nowScreen = Screen.FromControl(this);
            if (nowScreen == null)
            {
                nowScreen = Screen.PrimaryScreen;
            }
            if (nowScreen != null)
            {
                // Caps the size at the screen's working area, e.g. 1920x1040 on a 1920x1080 screen
                // with a 40-pixel taskbar.
                this.MaximumSize = new Size(nowScreen.WorkingArea.Width, nowScreen.WorkingArea.Height);
            }
        }

        void Application_ApplicationExit(object sender, EventArgs e)
        {
        }
        CefWebBrowser cefWebBrowser;

        bool isShowd;
        /// <summary>
        /// Stores the browser and URL for the Shown handler and puts the game name on the title and
        /// tray tooltip. isShowd sends the Exit menu item down the plain Close path.
        /// </summary>
        public void DoShow(CefWebBrowser baseWeb,string url)
        {
          
            isShowd = true;
            ResetMaxSize();
            paramBaseWeb = baseWeb;
            paramUrl = url;
            this.Text = AllConfig.GAMEFULLNAME;
            this.notifyIcon1.Text = AllConfig.GAMEFULLNAME;
            this.notifyIcon1.Visible = true;
            this.Text = AllConfig.GAMEFULLNAME;
            // The first Show raises Load, whose UpdateTitle call may replace this title with one
            // including server and player.
            this.Show();
        }



        void FormNormalCef_Shown(object sender, EventArgs e)
        {
            // Gives JSMessageObject a reference to this form so its calls can reach the window
            // methods.
            JSMessageObject.INS.form = this;

            cefWebBrowser = paramBaseWeb;
            paramBaseWeb.Dock = DockStyle.Fill;
            paramBaseWeb.Location = new Point(0, 0);
            this.Controls.Add(paramBaseWeb);
            if (paramBaseWeb != null && cefWebBrowser != paramBaseWeb)
            {
                //显示的不是预加载的，但是预加载的还存在 摧毁
                paramBaseWeb.Dispose();
                paramBaseWeb = null;

            }
            // The tick handler stops the timer, so it fires once, 500 ms after the form appears.
            this.timerSize.Start();

            this.Activate();
        }

        bool isBeforeMax;
      
      
        CefWebBrowser paramBaseWeb;
        string paramUrl;
 

        void FormNormalCef_Load(object sender, EventArgs e)
        {
            // Size is set before centering so the centering uses it. FULLWIN "1" then maximizes,
            // since the window is still Normal here.
            Size = AllConfig.STARTWINSIZE;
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
        /// With a server id, name "G", server "12" and player "P" give "G12-P"; an empty server id
        /// leaves just the name.
        /// </summary>
        public void UpdateTitle()
        {
            if (AllConfig.SERVER_ID != "")
            {
                this.Text = AllConfig.GAMEFULLNAME + AllConfig.SERVER_ID + "-" + AllConfig.PLAYERNAME;
            }
            else
            {
                this.Text = AllConfig.GAMEFULLNAME;
            }
         
        }
        /// <summary>
        /// A refused confirmation cancels the close. With CLOSEBACK "2" the close is cancelled and
        /// replaced by RestartApp, which sets isRealClose and closes again, so this handler lets
        /// that second close through.
        /// </summary>
        private void FormNormalCef_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!isRealClose)
            {
                if (!Tool.ShowCheckQuit())
                {
                    e.Cancel = true;
                    return;
                }
               
                    if (AllConfig.CLOSEBACK == "2")
                    {
                        e.Cancel = true;
                        RestartApp();
                        return;
                    }
            
                notifyIcon1.Visible = false;
              
            }
        }

        /// <summary>
        /// After DoShow, exiting goes through Close and so through FormClosing. Otherwise CLOSEBACK
        /// picks the outcome: "1" closes only this form after disposing the browser, "2" restarts,
        /// and any other value ends the application.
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
                        // Set first so the Close below passes FormClosing without a second prompt.
                        isRealClose = true;
                        if (cefWebBrowser != null)
                        {
                            cefWebBrowser.Dispose();
                        }
                        Tool.ReleaseWeb();
                        Close();
                        Dispose();
                      
                    }
                    else if (AllConfig.CLOSEBACK == "2")
                    {
                        RestartApp();
                    }
                    else
                    {

                        isRealClose = true;
                        Application.Exit();
                    }
                }
            }
        }
       

        /// <summary>
        /// Maximizes only from Normal; a minimized window is left as is and only records
        /// isBeforeMax.
        /// </summary>
        public void WindowMax()
        {
            this.Capture = false;
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
            else if (WindowState == FormWindowState.Minimized)
            {
                //最小化为最近的状态
                isBeforeMax = true;
             
            }
        }

        /// <summary>
        /// A hidden form leaves only the tray icon. On showing, SwitchToThisWindow brings the
        /// window forward unless it is minimized.
        /// </summary>
        public void WindowShowOrHide()
        {
            this.Capture = false;
            ResetMaxSize();
            if (this.Visible)
            {
                //可见 则 隐藏
                this.Visible = false;
                return;
            }
         

            this.Visible = true;
            //不是最小化才切换显示
            if (WindowState != FormWindowState.Minimized)
            {
                Win32.SwitchToThisWindow(this.Handle, true);
            }
        }


        /// <summary>
        /// Toggles Normal and Maximized; a minimized window is unchanged.
        /// </summary>
        public void WindowMaxOrNormal()
        {
            this.Capture = false;
            ResetMaxSize();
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

        private void 显示隐藏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        private void 刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Tool.CheckShowCefDevtools runs before the prompt; on Yes the refresh sits between
            // two Tool.ReleaseWeb calls.
            Tool.CheckShowCefDevtools(cefWebBrowser);
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Tool.ReleaseWeb();
                if (cefWebBrowser != null)
                {
                    cefWebBrowser.Refresh();
                }
                Tool.ReleaseWeb();
            }

        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 在创建窗口时，添加WS_MINIMIZEBOX样式标志
                cp.Style |= Tool.WS_MINIMIZEBOX;
                return cp;
            }
        }

        private void buttonMax_Click(object sender, EventArgs e)
        {
            WindowMaxOrNormal();
        }

        private void buttonMin_Click(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Minimized;
            }
            else
            {
           
                if (WindowState == FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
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
        private void FormNormalCef_DoubleClick(object sender, EventArgs e)
        {
            this.Capture = false;
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                ResetMaxSize();
            }
        }
        /// <summary>
        /// isRealClose comes first so the Close below neither prompts nor restarts again. The new
        /// process runs this same executable with Program.startParamsString.
        /// </summary>
        private void RestartApp()
        {

            isRealClose = true;
            notifyIcon1.Visible = false;
            ProcessStartInfo processStartInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, Program.startParamsString);
            Process.Start(processStartInfo);
            Close();
        }


        void 重置刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // cefWebBrowser must already have been set by the Shown handler.
                this.cefWebBrowser.WebBrowser.CefBrowser.Reload();
            }

        }

        private void timerRestart_Tick(object sender, EventArgs e)
        {

        }

        private void timercheckcrash_Tick(object sender, EventArgs e)
        {

        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            formErrorReport.ShowDialog(this);
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            Tool.CheckShowCefDevtools(cefWebBrowser);
            if (MessageBox.Show("确认是否重启游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                RestartApp();
            }
        }

        /// <summary>
        /// Outside Maximized the height drops by one pixel, and the browser, docked to fill,
        /// resizes with the client area. The timer stops either way, so this runs once per Start.
        /// </summary>
        private void timerSize_Tick(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Maximized)
            {
                
                //非最大化才
                if (this.Width == Size.Width)
                {
                    this.Size = new Size(this.Width, this.Height - 1);
                    
                }
            }

            this.timerSize.Stop();
        }

        /// <summary>
        /// A hidden form (Visible false) sits only in the tray. showtype: 0 always, 1 minimized, 2
        /// hidden, 3 either, 4 both, 5 visible, 6 not minimized, 7 not minimized or visible, 8 not
        /// minimized and visible. Any other value shows nothing. E.g. showtype 3 with a hidden
        /// Normal window shows the balloon.
        /// </summary>
        public void ShowBubble(string title,string context,int time,int icontype,int showtype)
        {
            bool isShowBubble = false;
            if (showtype == 0)
            {
                isShowBubble = true;
            }
            else if (showtype == 1)
            {
                isShowBubble = WindowState == FormWindowState.Minimized;//最小化
            }
            else if (showtype == 2)
            {
                isShowBubble = !Visible;//资源管理器
            }
            else if (showtype == 3)
            {
                isShowBubble = WindowState == FormWindowState.Minimized || !Visible;//最小化或资源管理器
            }
            else if (showtype == 4)
            {
                isShowBubble = WindowState == FormWindowState.Minimized && !Visible;//最小化且资源管理器
            }
            else if (showtype == 5)
            {
                isShowBubble = Visible;//非资源管理器
            }
            else if (showtype == 6)
            {
                isShowBubble =WindowState != FormWindowState.Minimized ;//非最小化
            }
            else if (showtype == 7)
            {
                isShowBubble =WindowState != FormWindowState.Minimized || Visible;//非最小化或非资源管理器
            }
            else if (showtype == 8)
            {
                isShowBubble = WindowState != FormWindowState.Minimized && Visible;//非最小化且非资源管理器
            }
            if (isShowBubble)
            {

                // icontype 1, 2 and 3 give Info, Warning and Error; other values give no icon.
                ToolTipIcon rtype = ToolTipIcon.None;

                if (icontype == 1)
                {
                    rtype = ToolTipIcon.Info;
                }
                else if (icontype == 2)
                {
                    rtype = ToolTipIcon.Warning;
                }
                else if (icontype == 3)
                {
                    rtype = ToolTipIcon.Error;
                }
                // A zero or negative time becomes 1000 ms.
                if (time <= 0)
                {
                    time = 1000;
                }
                this.notifyIcon1.ShowBalloonTip(time, title, context,rtype);
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a left double-click on the tray icon toggles the window.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                WindowShowOrHide();
            }

        }

    }
}

namespace WebGameShellCef1
{
    partial class FormBaseCef
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBaseCef));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.重置刷新ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.显示隐藏ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.退出ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.清理缓存ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonMax = new System.Windows.Forms.Button();
            this.buttonMin = new System.Windows.Forms.Button();
            this.panelWeb = new System.Windows.Forms.Panel();
            this.buttonHide = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonSet = new System.Windows.Forms.Button();
            this.timerRestart = new System.Windows.Forms.Timer(this.components);
            this.timercheckcrash = new System.Windows.Forms.Timer(this.components);
            this.timerSize = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.重置刷新ToolStripMenuItem,
            this.toolStripMenuItem1,
            this.显示隐藏ToolStripMenuItem,
            this.toolStripSeparator1,
            this.退出ToolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 120);
            // 
            // 重置刷新ToolStripMenuItem
            // 
            this.重置刷新ToolStripMenuItem.Name = "重置刷新ToolStripMenuItem";
            this.重置刷新ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.重置刷新ToolStripMenuItem.Text = "刷新";
            this.重置刷新ToolStripMenuItem.Click += new System.EventHandler(this.重置刷新ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem1.Tag = "bosshotkey";
            this.toolStripMenuItem1.Text = "老板键设置";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click_2);
            // 
            // 显示隐藏ToolStripMenuItem
            // 
            this.显示隐藏ToolStripMenuItem.Name = "显示隐藏ToolStripMenuItem";
            this.显示隐藏ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.显示隐藏ToolStripMenuItem.Text = "显示/隐藏";
            this.显示隐藏ToolStripMenuItem.Click += new System.EventHandler(this.显示隐藏ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            this.toolStripSeparator1.Tag = "errorreport";
            // 
            // 退出ToolStripMenuItem1
            // 
            this.退出ToolStripMenuItem1.Name = "退出ToolStripMenuItem1";
            this.退出ToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
            this.退出ToolStripMenuItem1.Text = "退出";
            this.退出ToolStripMenuItem1.Click += new System.EventHandler(this.退出ToolStripMenuItem1_Click);
            // 
            // 清理缓存ToolStripMenuItem
            // 
            this.清理缓存ToolStripMenuItem.Name = "清理缓存ToolStripMenuItem";
            this.清理缓存ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.清理缓存ToolStripMenuItem.Text = "清理缓存";
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.退出ToolStripMenuItem.Text = "退出";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.ForeColor = System.Drawing.Color.DarkGray;
            this.labelTitle.Location = new System.Drawing.Point(25, 5);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(35, 12);
            this.labelTitle.TabIndex = 3;
            this.labelTitle.Text = "title";
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(380, 2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(18, 18);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "×";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonMax
            // 
            this.buttonMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMax.Location = new System.Drawing.Point(363, 2);
            this.buttonMax.Name = "buttonMax";
            this.buttonMax.Size = new System.Drawing.Size(18, 18);
            this.buttonMax.TabIndex = 1;
            this.buttonMax.Text = "□";
            this.buttonMax.UseVisualStyleBackColor = true;
            this.buttonMax.Click += new System.EventHandler(this.buttonMax_Click);
            // 
            // buttonMin
            // 
            this.buttonMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMin.Location = new System.Drawing.Point(346, 2);
            this.buttonMin.Name = "buttonMin";
            this.buttonMin.Size = new System.Drawing.Size(18, 18);
            this.buttonMin.TabIndex = 0;
            this.buttonMin.TabStop = false;
            this.buttonMin.Text = "-";
            this.buttonMin.UseVisualStyleBackColor = true;
            this.buttonMin.Click += new System.EventHandler(this.buttonMin_Click);
            // 
            // panelWeb
            // 
            this.panelWeb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWeb.BackColor = System.Drawing.Color.Khaki;
            this.panelWeb.Location = new System.Drawing.Point(2, 20);
            this.panelWeb.Name = "panelWeb";
            this.panelWeb.Size = new System.Drawing.Size(395, 276);
            this.panelWeb.TabIndex = 3;
            // 
            // buttonHide
            // 
            this.buttonHide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonHide.Location = new System.Drawing.Point(329, 2);
            this.buttonHide.Name = "buttonHide";
            this.buttonHide.Size = new System.Drawing.Size(18, 18);
            this.buttonHide.TabIndex = 4;
            this.buttonHide.TabStop = false;
            this.buttonHide.Text = "↓";
            this.buttonHide.UseVisualStyleBackColor = true;
            this.buttonHide.Click += new System.EventHandler(this.buttonHide_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(2, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(20, 20);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // buttonSet
            // 
            this.buttonSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSet.Location = new System.Drawing.Point(312, 2);
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.Size = new System.Drawing.Size(18, 18);
            this.buttonSet.TabIndex = 6;
            this.buttonSet.TabStop = false;
            this.buttonSet.Text = "@";
            this.buttonSet.UseVisualStyleBackColor = true;
            this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
            // 
            // timerRestart
            // 
            this.timerRestart.Enabled = true;
            this.timerRestart.Tick += new System.EventHandler(this.timerRestart_Tick);
            // 
            // timercheckcrash
            // 
            this.timercheckcrash.Enabled = true;
            this.timercheckcrash.Interval = 1000;
            this.timercheckcrash.Tick += new System.EventHandler(this.timercheckcrash_Tick);
            // 
            // timerSize
            // 
            this.timerSize.Interval = 1500;
            this.timerSize.Tick += new System.EventHandler(this.timerSize_Tick);
            // 
            // FormBaseCef
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkOliveGreen;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this.buttonSet);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonHide);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.panelWeb);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonMax);
            this.Controls.Add(this.buttonMin);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "FormBaseCef";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "游戏程序";
            this.Activated += new System.EventHandler(this.FormBaseCef_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBaseCef_FormClosing);
            this.Load += new System.EventHandler(this.FormBaseCef_Load);
            this.Shown += new System.EventHandler(this.FormBaseCef_Shown);
            this.SizeChanged += new System.EventHandler(this.FormBaseCef_SizeChanged);
            this.DoubleClick += new System.EventHandler(this.FormBaseCef_DoubleClick);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 清理缓存ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 显示隐藏ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem1;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonMax;
        private System.Windows.Forms.Button buttonMin;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panelWeb;
        private System.Windows.Forms.Button buttonHide;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonSet;
        private System.Windows.Forms.ToolStripMenuItem 重置刷新ToolStripMenuItem;
        private System.Windows.Forms.Timer timerRestart;
        private System.Windows.Forms.Timer timercheckcrash;
        private System.Windows.Forms.Timer timerSize;
        private CCWin.ImageButton imageButtonHide  = new CCWin.ImageButton();
        private CCWin.ImageButton imageButtonMin = new CCWin.ImageButton();
        private CCWin.ImageButton imageButtonMax = new CCWin.ImageButton();
        private CCWin.ImageButton imageButtonMaxd = new CCWin.ImageButton();
        private CCWin.ImageButton imageButtonClose = new CCWin.ImageButton();
        private CCWin.ImageButton imageButtonSet = new CCWin.ImageButton();
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Drawing.Bitmap bmpHiden ;
        private System.Drawing.Bitmap bmpHideo ;
        private System.Drawing.Bitmap bmpMinn ;
        private System.Drawing.Bitmap bmpMino ;
        private System.Drawing.Bitmap bmpMaxn ;
        private System.Drawing.Bitmap bmpMaxo ;
        private System.Drawing.Bitmap bmpMaxdn ;
        private System.Drawing.Bitmap bmpMaxdo ;
        private System.Drawing.Bitmap bmpClosen ;
        private System.Drawing.Bitmap bmpCloseo ;
        private System.Drawing.Bitmap bmpSetn;
        private System.Drawing.Bitmap bmpSeto;
        //  错误日志
        private FormErrorReport formErrorReport = new FormErrorReport();
    }
}

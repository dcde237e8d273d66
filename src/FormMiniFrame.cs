/*
 * Reusable window that shows one page in a docked CefWebBrowser. Callers set title and tourl and
 * then call ShowUrl. ShowUrl loads the URL into the existing browser, or sets it as the start URL
 * if the browser does not exist yet, and then shows and activates the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    public partial class FormMiniFrame : Form
    {
        public string title;
        public string tourl;
        private CefWebBrowser cefWebBrowser;

        public FormMiniFrame()
        {
            InitializeComponent();

            //cef webbrowser
            this.cefWebBrowser = new CefWebBrowser();
            this.cefWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.cefWebBrowser.Name = "cefWebBrowser";
            this.cefWebBrowser.Dock = DockStyle.Fill;
            this.cefWebBrowser.TabIndex = 0;
            this.Controls.Add(this.cefWebBrowser);
        }

        public void SetSize(int w, int h)
        {
            // Size is the outer window size, with border and caption included.
            this.Size = new Size(w, h);
        }

        public void ShowUrl()
        {
            this.Text = title;
            if (cefWebBrowser.WebBrowser.CefBrowser != null)
            {
                cefWebBrowser.WebBrowser.CefBrowser.GetMainFrame().LoadUrl(tourl);
            }
            else
            {
                //浏览器还未创建，创建时打开
                cefWebBrowser.StartUrl = tourl;
            }
            this.Show();
            this.Activate();
        }

        private void FormMiniFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            //窗口重复使用，关闭只隐藏
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}

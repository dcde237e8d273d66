/*
 * Feedback dialog. Submit posts three form fields, the typed description, the end of the log file
 * and AllConfig.AGENT, to AllConfig.LOGERRORURL with no proxy. If any step throws, the error is
 * logged and shown, and the dialog stays open with its text. On success the text is cleared and
 * the dialog closes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    public partial class FormErrorReport : Form
    {
        public FormErrorReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 日志文件末尾最多 ERRORREPORTLIMITSIZE 字节，非正数时取整个文件
        /// </summary>
        private string ReadLogTail()
        {
            // A missing log file sends an empty log field instead of failing the report.
            if (!File.Exists(Tool.LogFilePath))
            {
                return "";
            }
            byte[] data = File.ReadAllBytes(Tool.LogFilePath);
            int limit;
            // A setting that is not a number is treated like a non-positive one. Example: a limit
            // of 1000 on a 5000-byte file decodes bytes 4000 to 4999. The cut can split a
            // multi-byte UTF-8 character, which then decodes as a replacement character.
            if (int.TryParse(AllConfig.ERRORREPORTLIMITSIZE, out limit) && limit > 0 && data.Length > limit)
            {
                return Encoding.UTF8.GetString(data, data.Length - limit, limit);
            }
            return Encoding.UTF8.GetString(data);
        }

        private void buttonSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                NameValueCollection values = new NameValueCollection();
                values.Add("desc", textBoxDesc.Text);
                values.Add("log", ReadLogTail());
                values.Add("agent", AllConfig.AGENT);
                using (WebClient wc = new WebClient())
                {
                    //不使用代理
                    wc.Proxy = null;
                    wc.UploadValues(AllConfig.LOGERRORURL, "POST", values);
                }
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
                MessageBox.Show("提交失败：" + ex.Message, AllConfig.GAMEFULLNAME);
                return;
            }
            MessageBox.Show("提交成功，感谢您的反馈！", AllConfig.GAMEFULLNAME);
            textBoxDesc.Text = "";
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

/*
 * Parses '|'-delimited strings whose first field is a numeric code and carries out window actions
 * on the form held in `form`: flashing it, showing a balloon tip, expanding the start window,
 * opening a framed URL, storing quit-dialog text and forcing a close. JS2CSharp runs these actions
 * directly, or, when its cef flag is set, sends the raw string unchanged to the browser process as
 * a "js2cspp" process message from the current V8 context. J2CSharpAsynProcess runs the same
 * actions on a string with no forwarding option. Fields after the code are read by helpers that
 * give 0 or null when a field is missing.
 */
using Xilium.CefGlue;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;


namespace WebGameShellCef1 {
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class JSMessageObject {

        /// <summary>
        /// Shared instance, so the `form` assigned to it is the target that every handler reads.
        /// </summary>
        public static JSMessageObject INS = new JSMessageObject();

        /// <summary>
        /// The codes are compared with the first field; a missing or non-numeric first field yields
        /// 0 and matches none of them.
        /// </summary>
        public static int CHECK = 1000;
        public static int LIGHTING = 1001;
        public static int BUBBLE = 1002;
        public static int EXPENDSTART = 1003;
        public static int FRAMEURL = 1004;
        public static int QUITTEXT = 1005;
        public static int QUITGAME = 1006;

        /// <summary>
        /// The type tests in the handlers choose which form method runs; a null form fails every
        /// test.
        /// </summary>
        public Form form;
        /// <summary>
        /// Returns "1" for CHECK or after a successful forward. It returns "" when an action ran
        /// locally, for unknown codes, for empty input and after an error.
        /// </summary>
        public string JS2CSharp(string msgstr, bool cef) {
            string ret = "";
            try {
                if (string.IsNullOrEmpty(msgstr)) {
                    return ret;
                }

                // Set when a known code should go to the browser process instead of being handled
                // here.
                Boolean IsCef = false;
                string[] arr = msgstr.Split('|');
                // For example, "1004|url|800|600|id" gives 1004.
                int msgno = SelfGetInt(arr, 0);

                if (msgno == CHECK) {
                    ret = "1";
                }
                else if (msgno == LIGHTING) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoLightingWin(arr);
                    }
                }
                else if (msgno == BUBBLE) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoBubble(arr);
                    }
                }
                else if (msgno == EXPENDSTART) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoExpend(arr);
                    }
                }
                else if (msgno == FRAMEURL) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoFrameUrl(arr);
                    }
                }
                else if (msgno == QUITTEXT) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoQuitText(arr);
                    }
                }
                else if (msgno == QUITGAME) {
                    if (cef) {
                        IsCef = true;
                    } else {
                        this.DoQuitGame(arr);
                    }
                }

                // Every link in the chain is checked because forwarding needs a current V8 context
                // with a browser and a main frame. If any link is missing, nothing is sent, no
                // local action runs and the result stays "".
                if (IsCef && CefV8Context.GetCurrentContext() != null && CefV8Context.GetCurrentContext().GetBrowser() != null && CefV8Context.GetCurrentContext().GetBrowser().GetMainFrame() != null) {
                    CefProcessMessage message = CefProcessMessage.Create("js2cspp");
                    // The whole original string travels as argument 0, so the receiver splits and
                    // parses it again.
                    message.Arguments.SetString(0, msgstr);
                    CefV8Context.GetCurrentContext().GetBrowser().GetMainFrame().SendProcessMessage(CefProcessId.Browser, message);
                    ret = "1";
                }

            }
            catch (Exception ex) {
                // Every exception is logged and turned into an empty result, so the caller never
                // sees the failure.
                ret = "";
                Tool.LogError(ex);
            }
            return ret;
        }

        /// <summary>
        /// Uses the same dispatch as the non-cef branch of JS2CSharp but returns nothing, and CHECK
        /// has no case here.
        /// </summary>
        public void J2CSharpAsynProcess(string msgstr) {
            try {
                if (string.IsNullOrEmpty(msgstr)) {
                    return;
                }

                string[] arr = msgstr.Split('|');
                int msgno = SelfGetInt(arr, 0);

                if (msgno == LIGHTING) {
                    this.DoLightingWin(arr);
                }
                else if (msgno == BUBBLE) {
                    this.DoBubble(arr);
                }
                else if (msgno == EXPENDSTART) {
                    this.DoExpend(arr);
                }
                else if (msgno == FRAMEURL) {
                    this.DoFrameUrl(arr);
                }
                else if (msgno == QUITTEXT) {
                    this.DoQuitText(arr);
                }
                else if (msgno == QUITGAME) {
                    this.DoQuitGame(arr);
                }
            }
            catch (Exception ex) {
                Tool.LogError(ex);
            }
        }

        /// <summary>
        /// The message fields are not used. Program.NORMALSTARTWIN equal to "1" selects
        /// FormStartTiny, and any other value selects FormStart; nothing happens when the chosen
        /// instance is null.
        /// </summary>
        private void DoExpend(String[] arr) {
            if (Program.NORMALSTARTWIN == "1") {
                if (FormStartTiny.Ins != null) {
                    FormStartTiny.Ins.DoExpand();
                }
            }
            else {
                if (FormStart.Ins != null) {
                    FormStart.Ins.DoExpand();
                }
            }
        }

        //氣泡
        private void DoBubble(string[] arr) {
            // Example "1002|t|c|5000|1|0": title t, text c, 5000 ms, info icon, in any window state.
            // Missing numbers become 0 and missing strings become null.
            string title = this.SelfGetString(arr, 1);
            string context = this.SelfGetString(arr, 2);
            int time = this.SelfGetInt(arr, 3);
            int icontype = this.SelfGetInt(arr, 4);
            int showtype = this.SelfGetInt(arr, 5);
            // The first matching type wins, and a form of any other type ignores the bubble.
            if (this.form is FormBase) {
                (this.form as FormBase).ShowBubble(title, context, time, icontype, showtype);
            }
            else if (this.form is FormBaseCef) {
                (this.form as FormBaseCef).ShowBubble(title, context, time, icontype, showtype);
            }
            else if (this.form is FormNormalCef) { //cef的情况下
                (this.form as FormNormalCef).ShowBubble(title, context, time, icontype, showtype);
            }
        }

        private void DoFrameUrl(String[] arr) {
            String url = this.SelfGetString(arr, 1);
            //url解码方式
            if (url != null) {
                // Decoding happens after the split, so a URL can carry '|' as %7C without breaking
                // the fields; HttpUtility also turns '+' into a space.
                url = HttpUtility.UrlDecode(url);
            }
            int width = this.SelfGetInt(arr, 2);
            int height = this.SelfGetInt(arr, 3);
            String openId = this.SelfGetString(arr, 4);
            // Only FormBaseCef can show a framed URL; other forms ignore this message.
            if (this.form is FormBaseCef) {
                (this.form as FormBaseCef).ShowFrameUrl(url, openId, width, height);
            }
        }

        private void DoQuitText(String[] arr) {
            String Text = this.SelfGetString(arr, 1);
            //替换换行符
            if (Text != null) {
                // "nnn" marks a line break, so "Quit?nnnSee you" becomes two lines.
                Text = Text.Replace("nnn", Environment.NewLine);
            }
            // Nothing is shown here; the text and both button labels are only stored in Program,
            // and missing fields store null.
            Program.quitNoticeText = Text;
            Program.quitNoticeOkBtn = this.SelfGetString(arr, 2);
            Program.quitNoticeCancelBtn = this.SelfGetString(arr, 3);
            return;
        }

        private void DoQuitGame(String[] arr) {
            // Only a FormBaseCef is closed; other form types ignore QUITGAME.
            if (this.form is FormBaseCef) {
                (this.form as FormBaseCef).ForceClose();
            }
        }

        //闪动窗口
        private void DoLightingWin(string[] arr) {
            uint count = this.SelfGetUInt(arr, 1);  //闪烁次数
            uint cycle = this.SelfGetUInt(arr, 2);  //闪烁周期
            uint delay = this.SelfGetUInt(arr, 3);  //每次闪烁后的延迟时间
            int winType = this.SelfGetInt(arr, 4);  //窗口类型 0表示不处理, 1表示如果隐藏则显示,并置顶  2表示不显示则最小化

            // The window state is adjusted only for a FormBase. The flash below runs for every
            // winType, including 0 and unlisted values.
            if (winType != 0) {
                if (this.form is FormBase) {
                    if (winType == 1) {
                        if (!(this.form as FormBase).Visible) {
                            (this.form as FormBase).WindowShowOrHide();
                        }
                        else {
                            // A window that is already visible is brought to the foreground
                            // instead.
                            Win32.SwitchToThisWindow(this.form.Handle, true);
                        }
                    }
                    else if (winType == 2) {
                        if (!(this.form as FormBase).Visible) {
                            (this.form as FormBase).WindowShowOrHide();  //托盘显示出来
                            // A window that was already visible is left as it is for type 2.
                            if (this.form.WindowState != FormWindowState.Minimized) {
                                this.form.WindowState = FormWindowState.Minimized;  //任务栏图标最小化
                            }
                        }
                    }
                    else if (winType == 3) {
                        // Type 3 only makes a hidden window visible again, without focusing or
                        // minimizing it.
                        if (!(this.form as FormBase).Visible) {
                            (this.form as FormBase).WindowShowOrHide();  //托盘显示出来
                        }
                    }
                }
            }

            // Fields 1 to 3 give the count, cycle and delay, each 0 when missing or unparsable.
            FlashWindow.Flash(this.form, count, cycle, delay);

        }

        /// <summary>
        /// An index past the end leaves 0, and a failed parse resets to 0, so "abc" gives 0 and
        /// "-5" gives -5.
        /// </summary>
        private int SelfGetInt(string[] arr, int idx) {
            int ret = 0;
            if (idx < arr.Length && !(int.TryParse(arr[idx], out ret))) {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Negative text fails uint parsing, so "-5" gives 0.
        /// </summary>
        private uint SelfGetUInt(string[] arr, int idx) {
            uint ret = 0;
            if (idx < arr.Length && !(uint.TryParse(arr[idx], out ret))) {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Returns null only past the end; an empty field such as the middle of "1005||x" returns
        /// "".
        /// </summary>
        private string SelfGetString(string[] arr, int idx) {
            if (idx < arr.Length) {
                return arr[idx];
            }
            return null;
        }

    }

}

/*
 * Starts with command-line data, connects this process as a client to a named pipe and reacts to
 * the commands that arrive on it. The constructor reads ID, Key and PROCPARA from the first
 * argument and exits the application unless all three are non-empty and the pipe connects.
 * Incoming commands show, hide or raise the game form, or the start form when no game form is set.
 * NEW_CONNECTION_ACCEPTED launches another copy of this executable with the same ID and Key but a
 * new pipe name. A broken pipe exits the application, and GameExit notifies the server before
 * disconnecting.
 */
using System;
using System.Windows.Forms;

namespace WebGameShellCef1 {
    class MsgHandler : INamedPipeClientCallBack {

        private FormBaseCef form = null;
        private Form formStart = null;
        private NamedPipeClient pipe = null;
        public string openID = "";
        public string openKey = "";
        private string pipeName = "";

        /// <summary>
        /// Expects one argument such as "ID=a,Key=b,PROCPARA=pipe1". A pair that does not split
        /// into exactly two parts is skipped, and a repeated name overwrites the earlier value.
        /// After Application.Exit the constructor returns without connecting.
        /// </summary>
        public MsgHandler(string[] arguments) {
            if (arguments.Length < 1) {
                Application.Exit();
                return;
            }
            
            string[] arr1 = arguments[0].Split(',');
            foreach (string s in arr1) {
                string[] arr2 = s.Split('=');
                if (arr2.Length == 2) {
                    if (arr2[0] == "ID") {
                        this.openID = arr2[1];
                    }
                    else if (arr2[0] == "Key") {
                        this.openKey = arr2[1];
                    }
                    else if (arr2[0] == "PROCPARA") {
                        this.pipeName = arr2[1];
                    }
                }
            }

            if (this.openID == "" || this.openKey == "" || this.pipeName == "") {
                Application.Exit();
                return;
            }

            this.pipe = new NamedPipeClient(this);

            // If the connection fails within the 5000 timeout, the application exits; the handler
            // object is still constructed.
            if (!this.pipe.Connect(this.pipeName, 5000)) {
                Application.Exit();
            }
            
        }

        public void SetForm(FormBaseCef f) {
            this.form = f;
        }

        public void SetFormStart(Form f) {
            this.formStart = f;
        }

        /// <summary>
        /// Command codes other than these three are ignored.
        /// </summary>
        public void OnReceiveMsg(int cmd, byte[] data) {
            switch (cmd) {
                case (int)NamedPipeMsgMode.SHOW_WINDOW: {
                    this.OnBossKey(data);
                    break;
                }
                case (int)NamedPipeMsgMode.BRING_TO_TOP: {
                    this.OnBringToTop();
                    break;
                }
                case (int)NamedPipeMsgMode.NEW_CONNECTION_ACCEPTED: {
                    this.OnNewConnectionAccepted(data);
                    break;
                }
                default: {
                    break;
                }
            }
        }

        public void OnConnectionBroken(object obj) {
            // Only the break of this handler's own pipe exits the application; breaks reported for
            // other objects are ignored.
            if (this.pipe == obj) {
                this.pipe = null;
                Application.Exit();
            }
        }

        public void ReqestNewConnection() {
            this.pipe.SendMsg((int)NamedPipeMsgMode.REQUEST_NEW_CONNECTION, new byte[0]);
        }

        public void GameExit() {
            // EXITING must be sent before Disconnect, while the pipe is still open.
            this.pipe.SendMsg((int)NamedPipeMsgMode.EXITING, new byte[0]);
            this.pipe.Disconnect();
        }

        private void OnBossKey(byte[] data) {
            // The first four bytes hold the flag: 0 hides and any other value shows. The game form
            // takes precedence over the start form, and WindowShowOrHide runs only when the
            // current visibility differs from the requested one.
            int visible = BitConverter.ToInt32(data, 0);
            if (this.form != null) {
                if (visible == 0) {
                    if (this.form.Visible) {
                        this.form.WindowShowOrHide();
                    }
                }
                else {
                    if (!this.form.Visible) {
                        this.form.WindowShowOrHide();
                    }
                }
            }
            else if (this.formStart != null) {
                if (visible == 0) {
                    if (this.formStart.Visible) {
                        this.formStart.Visible = false;
                    }
                }
                else {
                    if (!this.formStart.Visible) {
                        this.formStart.Visible = true;
                    }
                }
            }
        }

        private void OnBringToTop() {
            // The game form, once set, takes precedence over the start form.
            if (this.form != null) {
                this.form.BringToFront();
            }
            else if (this.formStart != null) {
                this.formStart.BringToFront();
            }
        }

        private void OnNewConnectionAccepted(byte[] data) {
            string arg = System.Text.Encoding.ASCII.GetString(data);
            // The data is read as ASCII and its last character is dropped, so "pipe2" plus one
            // trailing byte gives PROCPARA=pipe2. The data must hold at least one byte for
            // Substring to succeed.
            string sArguments = "ID=" + this.openID + ",Key=" + this.openKey + ",PROCPARA=" + arg.Substring(0, arg.Length - 1);
            string[] args = Environment.GetCommandLineArgs();
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            // Element 0 of GetCommandLineArgs is this program's own path, so a new instance of the
            // same executable is started.
            process.StartInfo.FileName = args[0];
            process.StartInfo.Arguments = sArguments;
            process.Start();
            // Dispose only releases this Process object; the started process keeps running.
            process.Dispose();
        }

        private void OnNewConnectionRefused() {
        }

    }

}

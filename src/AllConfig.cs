using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net;
using System.Management;
using System.IO;
using System.Threading;
using System.Web;
using System.Drawing;

namespace WebGameShellCef1 {
    /// <summary>
    /// Every string field starts as "" rather than null, so a key that never arrives reads as
    /// empty, and callers such as the CEF setup test these fields with string.IsNullOrEmpty.
    /// </summary>
    public static class AllConfig {
        public static string AGENT = "";
        public static string AGENTNAME = "";
        public static string PF = "";
        public static string STARTURL = "";
        public static string STARTURLAUTO = "";
        public static string AUTOALWAYS = "";
        public static string VERSION = "";
        public static string GAMENAME = "";
        public static string UPDATEURLORG = "";
        public static string UPDATEURLCDN = "";
        public static string UPDATEURLORG4 = "";
        public static string UPDATEURLCDN4 = "";
        public static string STARTFRAMEW = "";
        public static string STARTFRAMEH = "";
        public static string LOGERRORURL = "";
        public static string BOSSHOTKEY = "";
        public static string STARTDELAY = "";
        /// <summary>
        /// Size is a struct held in a field, so ParseOneItem can set Width and Height in place;
        /// this default of 1540x900 stays unless a "startwinsize" key arrives.
        /// </summary>
        public static Size STARTWINSIZE = new Size(1540, 900);
        /// <summary>
        /// Set from the key "beginwinsize"; the default is 800x600.
        /// </summary>
        public static Size BEFINWINSIZE = new Size(800, 600);
        public static string GAMENAMESIMPLE = "";
        public static string GAMENAMESIMPLEAGENT = "";
        public static string GAMEFULLNAME = "";
        public static string CLOSEBACK = "";
        public static string AUTOSETUP = "";
        public static string ALONEWEB = "";
        public static string SHELLSLIENTSETUP = "";
        public static string FULLWIN = "";
        public static string ERRORREPORTLIMITSIZE = "";
        
        public static string CEFNEWWIN = "";
        public static string CEFEXPENDTYPE = "";
        public static string CEFSANDBOX = "";
        public static string CEFLOGLEVEL = "";
        public static string CEFOFFLINESCREEN = "";
        public static string CEFSSL = "";
        public static string CEFMESSAGELOOP = "";
        public static string CEFCRASHAUTOREFRESH = "";
        public static string JSQUIT = "";
        public static string LOGOWEB = "";
        public static string LOGODOWN = "";
        /// <summary>
        /// Starts as an empty array rather than null, so callers can iterate it before or without a
        /// "close_url" key; that key's decoded value is split on '|', e.g. "a|b" gives two entries.
        /// </summary>
        public static string[] CLOSE_URLS = new string[0];

        /// <summary>
        /// No key in ParseOneItem sets these three fields.
        /// </summary>
        public static string SERVER_ID = "";
        public static string PLAYERNAME = "";
        public static string ACCOUNT = "";

        /// <summary>
        /// Keys match exactly and case-sensitively, and unknown keys are ignored. Values that hold
        /// URLs, names, sizes or the close list are URL-decoded first, while flags and the
        /// remaining values are stored as given.
        /// </summary>
        private static void ParseOneItem(string key, string value) {
            if (key == "agent")
                AGENT = value;
            else if (key == "agentname")
                AGENTNAME = HttpUtility.UrlDecode(value);
            else if (key == "closeback")
                CLOSEBACK = value;
            else if (key == "aloneweb")
                ALONEWEB = value;
            else if (key == "fullwin")
                FULLWIN = value;
            else if (key == "autosetup")
                AUTOSETUP = value;
            else if (key == "shellslientsetup")
                SHELLSLIENTSETUP = value;
            else if (key == "errorreportlimitsize")
                ERRORREPORTLIMITSIZE = value;
            else if (key == "cefcrashautorefresh")
                CEFCRASHAUTOREFRESH = value;
            else if (key == "startframew")
                STARTFRAMEW = value;
            else if (key == "startframeh")
                STARTFRAMEH = value;
            else if (key == "cefnewwin")
                CEFNEWWIN = value;
            else if (key == "cefexpendtype")
                CEFEXPENDTYPE = value;
            else if (key == "cefsandbox")
                CEFSANDBOX = value;
            else if (key == "cefloglevel")
                CEFLOGLEVEL = value;
            else if (key == "cefofflinescreen")
                CEFOFFLINESCREEN = value;
            else if (key == "cefmessageloop")
                CEFMESSAGELOOP = value;
            else if (key == "cefssl")
                CEFSSL = value;
            else if (key == "jsquit")
                JSQUIT = value;
            else if (key == "starturl")
                STARTURL = HttpUtility.UrlDecode(value);
            else if (key == "starturlauto")
                STARTURLAUTO = HttpUtility.UrlDecode(value);
            else if (key == "autoalways")
                AUTOALWAYS = value;
            else if (key == "pf")
                PF = value;
            else if (key == "logerrorurl")
                LOGERRORURL = HttpUtility.UrlDecode(value);
            else if (key == "bosshotkey")
                BOSSHOTKEY = value;
            else if (key == "startdelay")
                STARTDELAY = value;
            else if (key == "version")
                VERSION = value;
            else if (key == "gamename")
                GAMENAME = HttpUtility.UrlDecode(value);
            else if (key == "gamenamesimple")
                GAMENAMESIMPLE = HttpUtility.UrlDecode(value);
            else if (key == "gamenamesimpleagent")
                GAMENAMESIMPLEAGENT = value;
            else if (key == "startwinsize") {
                // A decoded value of "1280,720" gives Width 1280 and Height 720. A value with no
                // comma throws IndexOutOfRangeException and a non-number throws FormatException;
                // nothing here catches either, so Init stops partway through the dictionary.
                string[] a = HttpUtility.UrlDecode(value).Split(',');
                STARTWINSIZE.Width = int.Parse(a[0]);
                STARTWINSIZE.Height = int.Parse(a[1]);
            } else if (key == "beginwinsize") {
                // Same parsing as startwinsize, but stored in BEFINWINSIZE.
                string[] a = HttpUtility.UrlDecode(value).Split(',');
                BEFINWINSIZE.Width = int.Parse(a[0]);
                BEFINWINSIZE.Height = int.Parse(a[1]);
            }
            else if (key == "updateurlorg")
                UPDATEURLORG = HttpUtility.UrlDecode(value);
            else if (key == "updateurlcdn")
                UPDATEURLCDN = HttpUtility.UrlDecode(value);
            else if (key == "updateurlorg4")
                UPDATEURLORG4 = HttpUtility.UrlDecode(value);
            else if (key == "updateurlcdn4")
                UPDATEURLCDN4 = HttpUtility.UrlDecode(value);
            else if (key == "logoweb")
                LOGOWEB = value;
            else if (key == "logodown")
                LOGODOWN = value;
            else if (key == "close_url")
                CLOSE_URLS = HttpUtility.UrlDecode(value).Split('|');
        }

        /// <summary>
        /// Call once, after the dictionary is complete: the steps after the loop combine values
        /// from several keys whatever their order. A second call would format the URLs again and
        /// append another "?pf=" to STARTURL.
        /// </summary>
        public static void Init(Dictionary<string, string> dic) {
            foreach (var item in dic)
                ParseOneItem(item.Key, item.Value);

            // Each update URL is a composite format string. {0} becomes GAMENAMESIMPLE
            // (GAMENAMESIMPLEAGENT for the CDN ones), {1} becomes GAMENAMESIMPLE and {2} becomes
            // AGENT. For example "/{0}/{2}/v.txt" with gamenamesimple "abc" and agent "7" gives
            // "/abc/7/v.txt". An unmatched brace in a template throws FormatException.
            UPDATEURLORG = string.Format(UPDATEURLORG, GAMENAMESIMPLE, GAMENAMESIMPLE, AGENT);
            UPDATEURLCDN = string.Format(UPDATEURLCDN, GAMENAMESIMPLEAGENT, GAMENAMESIMPLE, AGENT);
            UPDATEURLORG4 = string.Format(UPDATEURLORG4, GAMENAMESIMPLE, GAMENAMESIMPLE, AGENT);
            UPDATEURLCDN4 = string.Format(UPDATEURLCDN4, GAMENAMESIMPLEAGENT, GAMENAMESIMPLE, AGENT);

            // For example AGENTNAME "A" and GAMENAME "B" give "A《B》".
            GAMEFULLNAME = AGENTNAME + "《" + GAMENAME + "》";

            //PF
            if (!string.IsNullOrEmpty(PF)) {
                // '?' is added without checking, so this step assumes STARTURL has no query part
                // yet. openid and openkey are URL-encoded and appended only when Program.msghander
                // exists.
                STARTURL += "?pf=" + PF;
                if (Program.msghander != null) {

                    STARTURL += "&openid=" + HttpUtility.UrlEncode(Program.msghander.openID);
                    STARTURL += "&openkey=" + HttpUtility.UrlEncode(Program.msghander.openKey);
                }
            }

            //AUTOSTART_URL
            if (!Program.IS_CEF_SUB_PROCESS) {
                string startfile = System.IO.Path.Combine(Program.appPath, "setup.ini");
                // Any failure while reading or deleting the file is swallowed, leaving STARTURL as
                // built above.
                try {
                    if (System.IO.File.Exists(startfile)) {
                        // When STARTURLAUTO is empty the file is not touched. Otherwise it is
                        // deleted after reading unless AUTOALWAYS is "1", so the auto-start
                        // command applies to one launch only.
                        if (string.IsNullOrEmpty(STARTURLAUTO) == false) {
                            string key = "ExtractFileName";
                            // The file is read as GB2312, and only the first line starting with
                            // ExtractFileName is used; key.Length + 1 skips the key and the single
                            // separator character after it.
                            foreach (string line in System.IO.File.ReadAllLines(startfile, Encoding.GetEncoding("gb2312"))) {
                                if (line != null && line.StartsWith(key)) {
                                    string cmd = line.Substring(key.Length + 1);
                                    string SPLITSTR = "@@@";
                                    if (cmd.IndexOf(SPLITSTR) == -1)
                                        break;

                                    // Regex.Split takes "@@@" as a pattern, which matches
                                    // literally. "ExtractFileName=a@@@b@@@c" gives three parts,
                                    // and only "b" is used. If there is no "@@@" or the part count
                                    // is not three, STARTURL stays as built above.
                                    string[] cmds = System.Text.RegularExpressions.Regex.Split(cmd, SPLITSTR);
                                    if (cmds.Length != 3)
                                        break;

                                    // This replaces STARTURL entirely, so the pf/openid/openkey
                                    // query added above is dropped; the command is URL-encoded
                                    // into a single cmd parameter.
                                    STARTURL = STARTURLAUTO + "?cmd=" + HttpUtility.UrlEncode(cmds[1]);
                                    break;
                                }
                            }

                            //not total once
                            if (AUTOALWAYS != "1")
                                System.IO.File.Delete(startfile);
                        }
                    }
                } catch (Exception) {

                }
            }
        }
    }

    public class AutoStartGameTool {
        /// <summary>
        /// Besides implementing InterfaceAutoStartForm, this object is cast to Form for Invoke, so
        /// it must also be a WinForms Form.
        /// </summary>
        private InterfaceAutoStartForm _form;
        private string _game;
        private string _agent;
        private int _port;

        /// <summary>
        /// Used to marshal the received URL from a socket thread onto the form's UI thread.
        /// </summary>
        public delegate void OnGetAutoStartUrlDelegate(String url);
        private System.Net.Sockets.Socket serverSocket;
        private System.Net.Sockets.Socket security843Socket;
        private System.Threading.Thread serverThread;
        private System.Threading.Thread security843Thread;
        /// <summary>
        /// Written by a receive thread just before the listeners are torn down.
        /// </summary>
        private string startUrl;

        /// <summary>
        /// Each listener is set up in its own try, so if one port fails to bind (for example
        /// because it is in use) the error is logged and the other can still start. Setting
        /// WebRequest.DefaultWebProxy to null applies process-wide to later WebRequest calls.
        /// </summary>
        public void StartWait(InterfaceAutoStartForm form, string game, string agent, int port) {
            System.Net.WebRequest.DefaultWebProxy = null;
            _form = form;
            _game = game;
            _agent = agent;
            _port = port;

            // Both sockets bind to loopback only, so only processes on this machine can connect.
            System.Net.IPAddress ip = System.Net.IPAddress.Parse("127.0.0.1");
            try {
                security843Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                security843Socket.Bind(new System.Net.IPEndPoint(ip, (int)NetPortUseEnum.PolicySocket));
                security843Socket.Listen(10);
                security843Thread = new System.Threading.Thread(ListenSecurity843Connect);
                security843Thread.Priority = System.Threading.ThreadPriority.Highest;
                security843Thread.Start();
            } catch (Exception ex) {
                Tool.LogError(ex);
            }

            try {
                serverSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                serverSocket.Bind(new System.Net.IPEndPoint(ip, port));
                serverSocket.Listen(255);
                serverThread = new System.Threading.Thread(ListenClientConnect);
                serverThread.Start();
            } catch (Exception ex) {
                Tool.LogError(ex);
            }
        }

        /// <summary>
        /// Repeated calls are harmless because each member is nulled after use. Closing a socket
        /// makes an Accept blocked on it throw, and Abort then ends the listener loop. Clear is
        /// also called from a receive thread, which is not one of the two threads it aborts.
        /// </summary>
        public void Clear() {
            try {
                if (security843Socket != null) {
                    try {
                        security843Socket.Close();
                        security843Socket = null;
                    } catch (Exception ex) {
                        Tool.LogError(ex);
                    }
                }
                if (security843Thread != null) {
                    try {
                        security843Thread.Abort();
                    } catch (Exception ex) {
                        Tool.LogError(ex);
                    }
                    security843Thread = null;
                }
                if (serverSocket != null) {
                    try {
                        serverSocket.Close();
                        serverSocket = null;
                    } catch (Exception ex) {
                        Tool.LogError(ex);
                    }
                }
                if (serverThread != null) {
                    try {
                        serverThread.Abort();
                    } catch (Exception ex) {
                        Tool.LogError(ex);
                    }
                    serverThread = null;
                }
            } catch (Exception ex) {
                Tool.LogError(ex);
            }
        }

        /// <summary>
        /// Loops until aborted by Clear and starts one ReceiveMessage thread per accepted client. A
        /// failed Accept is logged and the loop tries again.
        /// </summary>
        private void ListenClientConnect() {
            while (true) {
                System.Net.Sockets.Socket clientSocket = null;
                try {
                    clientSocket = serverSocket.Accept();
                } catch (Exception ex) {
                    Tool.LogError(ex);
                }

                if (clientSocket != null) {
                    Thread lReceiveThread = new Thread(ReceiveMessage);
                    lReceiveThread.Start(clientSocket);
                }
            }
        }

        /// <summary>
        /// Reads length-prefixed frames: a 4-byte Int32 length in machine byte order (little-endian
        /// on x86/x64), then that many UTF-8 bytes, at most the 1024-byte buffer. receiveLen is how
        /// many bytes the current phase needs and receiveCurLen how many have arrived, so partial
        /// reads add up at offset receiveCurLen.
        /// </summary>
        private void ReceiveMessage(object clientSocket) {
            byte[] bytes = null;
            System.Net.Sockets.Socket myClientSocket = null;
            // A receiveLen of 4 marks the header phase; the header is read into bytes 0..3.
            int receiveLen = 4;
            int receiveCurLen = 0;
            bool isFirstLen = false;
            try {
                bytes = new byte[1024];
                myClientSocket = (System.Net.Sockets.Socket)clientSocket;
                //receive如果没有读取到任何数据则将一直等待。
            } catch (Exception ex) {
                bytes = null;
                myClientSocket = null;
                Tool.LogError(ex);
            }
            while (myClientSocket != null) {
                try {
                    int k = myClientSocket.Receive(bytes, receiveCurLen, receiveLen - receiveCurLen, System.Net.Sockets.SocketFlags.None);
                    // On the first read only, data starting with "<pol" is taken as a policy-file
                    // request. Up to 20 more bytes of it are read, the policy XML is sent, and the
                    // connection stays open for framed messages.
                    if (bytes[0] == '<' && bytes[1] == 'p' && bytes[2] == 'o' && bytes[3] == 'l' && !isFirstLen) {
                        myClientSocket.Receive(bytes, 20, System.Net.Sockets.SocketFlags.None);
                        SendCrossdomain(myClientSocket);
                        receiveLen = 4;
                        receiveCurLen = 0;
                        isFirstLen = true;
                        continue;
                    }
                    // After the first read, data starting with "<pol" is handled as ordinary frame
                    // bytes.
                    isFirstLen = true;

                    receiveCurLen += k;
                    // A Receive result of 0 means the peer closed its side.
                    if (k == 0) {
                        //close line
                        myClientSocket.Close();
                        break;
                    }
                    //one read
                    if (receiveLen == 4) {
                        if (receiveLen > receiveCurLen) {
                            continue;
                        }
                        //get head
                        receiveLen = BitConverter.ToInt32(bytes, 0);
                        receiveCurLen = 0;
                        if (receiveLen <= 0 || receiveLen > bytes.Length) {
                            try {
                                myClientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                                myClientSocket.Close();
                            } catch (Exception ex) {
                                Tool.LogError(ex);
                            }
                            break;
                        }
                        continue;
                    } else {
                        if (receiveLen > receiveCurLen) {
                            continue;
                        }
                        //get body received
                        String msg = System.Text.Encoding.UTF8.GetString(bytes, 0, receiveLen);
                        receiveLen = 4;
                        receiveCurLen = 0;
                        String[] pchmsg = msg.Split('|');
                        if (pchmsg[0] == _game && pchmsg[1] == _agent && pchmsg[2] == "start") {
                            // After the URL is stored, this client is closed, both listeners are
                            // removed by Clear, and Invoke runs OnGetAutoStartUrl on the UI
                            // thread, blocking this thread until it finishes. So the first
                            // matching message ends the waiting.
                            startUrl = pchmsg[3];

                            try {
                                myClientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                                myClientSocket.Close();
                                myClientSocket = null;
                            } catch (Exception ex) {
                                Tool.LogError(ex);
                            }
                            //CLOSED
                            Clear();

                            ((Form)_form).Invoke(new OnGetAutoStartUrlDelegate(_form.OnGetAutoStartUrl), startUrl);

                            break;
                        }
                    }
                } catch (Exception ex) {
                    // An error ends only this client's connection; the listeners keep running.
                    Tool.LogError(ex);
                    try {
                        myClientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                        myClientSocket.Close();
                    } catch (Exception ex2) {
                        Tool.LogError(ex2);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Serves each connection once: it reads one chunk (whose contents are ignored), sends the
        /// policy XML and closes. Connections are handled one at a time, so the buffer is reused
        /// between them.
        /// </summary>
        private void ListenSecurity843Connect() {
            byte[] bytes = new byte[1024];
            while (true) {
                System.Net.Sockets.Socket myClientSocket = null;
                try {
                    myClientSocket = security843Socket.Accept();
                } catch (Exception ex) {
                    Tool.LogError(ex);
                }

                if (myClientSocket != null) {
                    try {
                        myClientSocket.Receive(bytes);
                        SendCrossdomain(myClientSocket);
                    } catch (Exception ex) {
                        Tool.LogError(ex);
                    }
                    myClientSocket.Close();
                }
            }
        }
        // Only pages of the game's own site (the host of STARTURL) may reach the auto-start port.
        private void SendCrossdomain(System.Net.Sockets.Socket myClientSocket) {
            // new Uri throws UriFormatException if STARTURL is empty or relative; callers catch
            // and log it.
            string strPolicy = "<?xml version=\"1.0\"?><cross-domain-policy><site-control permitted-cross-domain-policies=\"all\"/><allow-access-from domain=\"" + new Uri(AllConfig.STARTURL).Host + "\" to-ports=\"" + _port + "\"/></cross-domain-policy>";
            if (myClientSocket != null) {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strPolicy);
                myClientSocket.Send(bytes);
            }
        }

    }

}

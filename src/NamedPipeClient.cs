/*
 * Client end of a framed message pipe. Connect opens the pipe, writes HANDSHAKE and hooks
 * Application.Idle. The first idle captures a WinForms synchronization context and starts a
 * background reader. The reader decodes frames with ReadMessage and posts each one to
 * OnReceiveMsg. When reading stops, it posts OnConnectionBroken, unless Disconnect was called.
 * SendMsg writes frames with WriteMessage on the caller's thread.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    /// <summary>
    /// Pipe to the QQ game lobby. Messages are read on a background thread and handed to the
    /// callback on the thread that called Connect. That thread's context is taken at the first
    /// Application.Idle, since no window may exist before SetCompatibleTextRenderingDefault.
    /// </summary>
    public class NamedPipeClient
    {
        public static readonly byte[] HANDSHAKE = Encoding.ASCII.GetBytes("HELLO QQGAME");
        private const int CHECK_KEY = 0x12345678;
        private const int MAX_BODY = 64 * 1024;

        private INamedPipeClientCallBack callback;
        private NamedPipeClientStream pipe = null;
        private SynchronizationContext uiContext = null;
        /// <summary>
        /// Volatile because Disconnect sets it on one thread while the reader thread reads it.
        /// </summary>
        private volatile bool closed = false;

        public NamedPipeClient(INamedPipeClientCallBack callback)
        {
            this.callback = callback;
        }

        public bool Connect(string name, int timeoutMs)
        {
            try
            {
                // Asynchronous, so that a write is not held up by the pending read on Windows.
                this.pipe = new NamedPipeClientStream(".", "QQGAME" + name, PipeDirection.InOut, PipeOptions.Asynchronous);
                this.pipe.Connect(timeoutMs);
                this.pipe.Write(HANDSHAKE, 0, HANDSHAKE.Length);
                this.pipe.Flush();
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
                return false;
            }
            // Hooked only after the handshake succeeds. Until the first idle no reader runs, and
            // incoming data waits in the pipe.
            Application.Idle += this.OnIdle;
            return true;
        }

        public void SendMsg(int cmd, byte[] data)
        {
            try
            {
                WriteMessage(this.pipe, cmd, data);
            }
            catch (Exception ex)
            {
                Tool.LogError(ex);
            }
        }

        public void Disconnect()
        {
            this.closed = true;
            // closed is set before the pipe is closed, so the read that fails as a result is
            // neither logged nor reported as a broken connection.
            this.pipe.Close();
        }

        private void OnIdle(object sender, EventArgs e)
        {
            Application.Idle -= this.OnIdle;
            this.uiContext = new WindowsFormsSynchronizationContext();
            Thread reader = new Thread(this.ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        private void ReadLoop()
        {
            try
            {
                int cmd;
                byte[] data;
                while (ReadMessage(this.pipe, out cmd, out data))
                {
                    // cmd and data are shared across iterations, so copies are captured to give
                    // each posted callback its own message.
                    int c = cmd;
                    byte[] d = data;
                    this.uiContext.Post(state => this.callback.OnReceiveMsg(c, d), null);
                }
            }
            catch (Exception ex)
            {
                if (!this.closed)
                {
                    Tool.LogError(ex);
                }
            }
            // closed is checked again when the posted callback runs, since Disconnect may have
            // been called after it was queued.
            this.uiContext.Post(state =>
            {
                if (!this.closed)
                {
                    this.callback.OnConnectionBroken(this);
                }
            }, null);
        }

        /// <summary>
        /// Header: body length, body length ^ 0x12345678, 0. Body: cmd, data length, data, 0.
        /// </summary>
        public static void WriteMessage(Stream s, int cmd, byte[] data)
        {
            // Example: 4 data bytes give a bodyLen of 16 and a 28-byte buffer. The length is at 0,
            // the length XOR CHECK_KEY at 4, zero at 8, cmd at 12, the data length at 16, the data
            // at 20 to 23 and zeros at 24 to 27. Integers are in BitConverter's machine byte
            // order.
            int bodyLen = 12 + data.Length;
            byte[] buf = new byte[12 + bodyLen];
            BitConverter.GetBytes(bodyLen).CopyTo(buf, 0);
            BitConverter.GetBytes(bodyLen ^ CHECK_KEY).CopyTo(buf, 4);
            BitConverter.GetBytes(cmd).CopyTo(buf, 12);
            BitConverter.GetBytes(data.Length).CopyTo(buf, 16);
            data.CopyTo(buf, 20);
            s.Write(buf, 0, buf.Length);
            s.Flush();
        }

        /// <summary>
        /// False at the end of the stream or on a bad frame.
        /// </summary>
        public static bool ReadMessage(Stream s, out int cmd, out byte[] data)
        {
            cmd = 0;
            data = null;
            byte[] head = ReadBytes(s, 12);
            if (head == null)
            {
                return false;
            }
            int bodyLen = BitConverter.ToInt32(head, 0);
            // These frames are rejected before the body is read or allocated: a check field that
            // does not match, a body under its 12 fixed bytes, or a body over 64 KiB.
            if ((BitConverter.ToInt32(head, 4) ^ CHECK_KEY) != bodyLen || bodyLen < 12 || bodyLen > MAX_BODY)
            {
                return false;
            }
            byte[] body = ReadBytes(s, bodyLen);
            // The inner length must cover the body exactly, so the 4 trailing bytes are read but
            // never copied.
            if (body == null || BitConverter.ToInt32(body, 4) != bodyLen - 12)
            {
                return false;
            }
            cmd = BitConverter.ToInt32(body, 0);
            data = new byte[bodyLen - 12];
            Array.Copy(body, 8, data, 0, data.Length);
            return true;
        }

        private static byte[] ReadBytes(Stream s, int count)
        {
            byte[] buf = new byte[count];
            int pos = 0;
            while (pos < count)
            {
                // Read can return fewer bytes than asked, so this loops. A return of 0 means the
                // stream ended, and a partial frame then counts as the end.
                int n = s.Read(buf, pos, count - pos);
                if (n <= 0)
                {
                    return null;
                }
                pos += n;
            }
            return buf;
        }
    }
}

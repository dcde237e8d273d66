// Stand-in for the QQ game lobby: creates the pipe QQGAME<name>, starts the game with
// ID=..,Key=..,PROCPARA=<name>, prints what the game sends and sends the commands typed on stdin.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using WebGameShellCef1;

namespace QQGameLobby
{
    internal static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: QQGameLobby <path-to-game.exe> [pipe-name] [openid] [openkey]");
                return 1;
            }
            string name = args.Length > 1 ? args[1] : "lobby";
            string openid = args.Length > 2 ? args[2] : "openid";
            string openkey = args.Length > 3 ? args[3] : "openkey";
            NamedPipeServerStream pipe = Listen(name);
            Process.Start(args[0], "ID=" + openid + ",Key=" + openkey + ",PROCPARA=" + name);
            pipe.WaitForConnection();
            Thread input = new Thread(() => ReadCommands(pipe));
            input.IsBackground = true;
            input.Start();
            Serve(pipe, name);
            return 0;
        }

        static NamedPipeServerStream Listen(string name)
        {
            return new NamedPipeServerStream("QQGAME" + name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        static void Serve(Stream pipe, string name)
        {
            Console.WriteLine("[" + name + "] " + Encoding.ASCII.GetString(new BinaryReader(pipe).ReadBytes(NamedPipeClient.HANDSHAKE.Length)));
            try
            {
                int cmd;
                byte[] data;
                while (NamedPipeClient.ReadMessage(pipe, out cmd, out data))
                {
                    Console.WriteLine("[" + name + "] " + (NamedPipeMsgMode)cmd + " " + BitConverter.ToString(data));
                }
            }
            catch (IOException)
            {
            }
            Console.WriteLine("[" + name + "] closed");
        }

        static void ReadCommands(Stream pipe)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(' ');
                if (w[0] == "boss" && w.Length == 2)
                {
                    NamedPipeClient.WriteMessage(pipe, (int)NamedPipeMsgMode.SHOW_WINDOW, BitConverter.GetBytes(w[1] == "0" ? 0 : 1));
                }
                else if (w[0] == "top")
                {
                    NamedPipeClient.WriteMessage(pipe, (int)NamedPipeMsgMode.BRING_TO_TOP, new byte[0]);
                }
                else if (w[0] == "new" && w.Length == 2)
                {
                    NamedPipeServerStream newPipe = Listen(w[1]);
                    NamedPipeClient.WriteMessage(pipe, (int)NamedPipeMsgMode.NEW_CONNECTION_ACCEPTED, Encoding.ASCII.GetBytes(w[1] + "\0"));
                    Thread t = new Thread(() =>
                    {
                        newPipe.WaitForConnection();
                        Serve(newPipe, w[1]);
                    });
                    t.IsBackground = true;
                    t.Start();
                }
                else
                {
                    Console.WriteLine("commands: boss 0, boss 1, top, new <name>");
                }
            }
        }
    }
}

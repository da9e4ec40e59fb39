// Stand-in for Microsoft SQL Server, which can't run here: it answers just enough of TDS for
// SqlConnection.Open (PRELOGIN without encryption, then LOGIN7 checked against its own accounts)
// and, given an instance name, the SQL Server Browser's instance query on UDP 127.0.0.1:1434.
// Usage: SqlServer.exe PORT INSTANCE|- DATABASE,...|- USER=PASSWORD...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class Program
    {
        private readonly int _port;
        private readonly string _instance;
        private readonly HashSet<string> _databases;
        private readonly Dictionary<string, string> _accounts;

        public static void Main(string[] args)
        {
            new Program(args).Run();
        }

        public Program(string[] args)
        {
            _port = int.Parse(args[0]);
            _instance = args[1] == "-" ? null : args[1];
            _databases = new HashSet<string>(args[2] == "-" ? new string[0] : args[2].Split(','), StringComparer.OrdinalIgnoreCase);
            _accounts = args.Skip(3).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1], StringComparer.OrdinalIgnoreCase);
        }

        public void Run()
        {
            // Listens on loopback only, whereas SQL Server listens on the addresses it is
            // configured for.
            var listener = new TcpListener(IPAddress.Loopback, _port);
            listener.Start();
            if (_instance != null)
                new Thread(AnswerBrowser) { IsBackground = true }.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void AnswerBrowser()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434)))
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = udp.Receive(ref from);
                    string name = Encoding.ASCII.GetString(query, 1, query.Length - 1).TrimEnd('\0');
                    // Only a unicast instance query (0x04) that names this instance gets an
                    // answer; the SQL Server Browser also answers queries that list every
                    // instance, and this stub drops those.
                    if (query[0] != 0x04 || !name.Equals(_instance, StringComparison.OrdinalIgnoreCase))
                        continue;
                    byte[] text = Encoding.ASCII.GetBytes($"ServerName;{Environment.MachineName};InstanceName;{_instance};IsClustered;No;Version;15.0.2000.5;tcp;{_port};;");
                    byte[] answer = new byte[] { 0x05, (byte)text.Length, (byte)(text.Length >> 8) }.Concat(text).ToArray();
                    udp.Send(answer, answer.Length, from);
                }
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] message = ReadMessage(stream, out type);
                        if (message == null)
                            return;
                        // Only PRELOGIN and LOGIN7 get a reply here; any other request, such as a
                        // SQL batch, is read and left unanswered, whereas SQL Server answers it.
                        if (type == 0x12)
                            Send(stream, PreloginAnswer());
                        else if (type == 0x10)
                            Send(stream, LoginAnswer(message));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Reads the packets of one message, without their headers; null when the client closed.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null)
                    return null;
                type = header[0];
                byte[] data = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
                if (data == null)
                    return null;
                message.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
            }
            return buffer;
        }

        /// <summary>Sends data as one tabular result packet (type 0x04, last packet).</summary>
        private static void Send(Stream stream, byte[] data)
        {
            int length = data.Length + 8;
            stream.Write(new byte[] { 0x04, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 }, 0, 8);
            stream.Write(data, 0, data.Length);
        }

        private static byte[] PreloginAnswer()
        {
            // VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS, then the terminator.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var answer = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int token = 0; token < options.Length; offset += options[token].Length, token++)
                answer.Write(new byte[] { (byte)token, (byte)(offset >> 8), (byte)offset, 0, (byte)options[token].Length }, 0, 5);
            answer.WriteByte(0xFF);
            foreach (byte[] option in options)
                answer.Write(option, 0, option.Length);
            return answer.ToArray();
        }

        private byte[] LoginAnswer(byte[] login)
        {
            string user = LoginString(login, 40);
            byte[] password = new byte[BitConverter.ToUInt16(login, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int b = login[BitConverter.ToUInt16(login, 44) + i] ^ 0xA5;
                password[i] = (byte)((b << 4 | b >> 4) & 0xFF);
            }
            string database = LoginString(login, 68);

            var answer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            string expected;
            if (!_accounts.TryGetValue(user, out expected) || expected != Encoding.Unicode.GetString(password))
                WriteError(answer, 18456, $"Login failed for user '{user}'.");
            else if (database != string.Empty && !_databases.Contains(database))
                WriteError(answer, 4060, $"Cannot open database \"{database}\" requested by the login. The login failed.");
            else
            {
                // A successful login is answered with LOGINACK and DONE alone; SQL Server also
                // sends ENVCHANGE tokens with it, such as the database and the packet size.
                byte[] program = Encoding.Unicode.GetBytes("Microsoft SQL Server");
                answer.Write((byte)0xAD);
                answer.Write((ushort)(1 + 4 + 1 + program.Length + 4));
                answer.Write((byte)1);
                answer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                answer.Write((byte)(program.Length / 2));
                answer.Write(program);
                answer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
                WriteDone(answer, 0);
            }
            return ((MemoryStream)answer.BaseStream).ToArray();
        }

        private static string LoginString(byte[] login, int at)
        {
            return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
        }

        private static void WriteError(BinaryWriter answer, int number, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = Encoding.Unicode.GetBytes(Environment.MachineName);
            answer.Write((byte)0xAA);
            answer.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            answer.Write(number);
            answer.Write((byte)1);
            answer.Write((byte)14);
            answer.Write((ushort)(text.Length / 2));
            answer.Write(text);
            answer.Write((byte)(server.Length / 2));
            answer.Write(server);
            answer.Write((byte)0);
            answer.Write(1);
            WriteDone(answer, 0x0002);
        }

        private static void WriteDone(BinaryWriter answer, ushort status)
        {
            answer.Write((byte)0xFD);
            answer.Write(status);
            answer.Write((ushort)0);
            answer.Write(0L);
        }
    }
}

// Stand-in for the acoustic unit (6G transponder / HPT transceiver) that the terminal talks to
// over a serial or TCP link. It is the other end of the wire: a console program that listens on
// 127.0.0.1 at the TCP port given on its command line, reads CR and/or LF terminated command
// lines and answers each with one line (">CMD:...\r\n") built from its own state (UnitState) and
// the command's arguments (Commands).
//
// Usage:   mono UnitSimulator.exe <port>        e.g. mono UnitSimulator.exe 5000
// Prints "UnitSimulator listening on 127.0.0.1:<port>" once listening; several connections may be
// open at once, one after another or together, all talking to the same unit.
// Bootloader mode (BootloaderMode.cs) takes over a connection on the bootloaders' first bytes.
// A leading '<' flow marker and a trailing "{XXXX}" checksum on a command are accepted and dropped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnitSimulator
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int nPort;
            if (args.Length < 1 || !int.TryParse(args[0], out nPort) || nPort < 0 || nPort > 65535)
            {
                Console.Error.WriteLine("usage: UnitSimulator <tcp port>");
                return 1;
            }
            var listener = new TcpListener(IPAddress.Loopback, nPort);
            listener.Start();
            Console.WriteLine("UnitSimulator listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            var unit = new UnitState();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, unit)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client, UnitState unit)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var line = new StringBuilder();
                var transfers = new BinaryTransfers(stream);
                var buffer = new byte[4096];
                var boot = new BootloaderMode(stream);
                int nRead;
                try
                {
                    while ((nRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < nRead; i++)
                        {
                            // A binary transfer under way keeps its bytes from the bootloader mode, and the other way round.
                            if (!transfers.Active && boot.Take(buffer[i], line)) continue;
                            if (!boot.Active && transfers.Take(buffer[i], line.Length)) continue;
                            char c = (char)buffer[i];
                            if (c != '\r' && c != '\n')
                            {
                                line.Append(c);
                                continue;
                            }
                            if (line.Length == 0)
                            {
                                continue;
                            }
                            string szReply;
                            lock (unit)
                            {
                                szReply = transfers.Command(line.ToString()) ?? Commands.Execute(unit, line.ToString());
                            }
                            line.Clear();
                            if (szReply != null)
                            {
                                byte[] reply = Encoding.ASCII.GetBytes(szReply + "\r\n");
                                if (szReply != "") lock (stream) stream.Write(reply, 0, reply.Length);
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    // The terminal closed or reset the link.
                }
            }
        }
    }
}

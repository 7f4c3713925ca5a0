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
// Each command and its reply are printed ("#<link> <command> -> <reply>", long ones cut short).
// Network discovery (Commands.Network.cs): the unit multicasts its identify message every second on
// the loopback interface, takes configure messages on the discovery group and magic-packet resets
// on UDP at its TCP port number.
using System;
using System.Collections.Generic;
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
            try { StartDiscovery(unit, ((IPEndPoint)listener.LocalEndpoint).Port); } catch (SocketException e) { Console.WriteLine("discovery: " + e.Message); }
            for (int nLink = 1; ; nLink++)
            {
                TcpClient client = listener.AcceptTcpClient();
                int n = nLink;
                new Thread(() => Serve(client, unit, n)) { IsBackground = true }.Start();
            }
        }

        private static readonly List<TcpClient> s_Links = new List<TcpClient>();
        private static readonly IPAddress s_Group = IPAddress.Parse("230.229.228.227");

        private static string Short(string s) => s.Length <= 100 ? s : s.Substring(0, 100) + "... (" + s.Length + " chars)";

        private static void StartDiscovery(UnitState unit, int nPort)
        {
            var announce = new UdpClient();
            announce.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            Loop(() => { bool bOpen; lock (s_Links) bOpen = s_Links.Count > 0; lock (unit) announce.Send(Commands.Identify(unit, nPort, bOpen), 104, new IPEndPoint(s_Group, 30000)); Thread.Sleep(1000); });
            var configure = new UdpClient();
            configure.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            configure.Client.Bind(new IPEndPoint(IPAddress.Any, 3000));
            // The terminal's configure message leaves by its default interface, the identify messages by loopback.
            configure.JoinMulticastGroup(s_Group, IPAddress.Loopback);
            try { configure.JoinMulticastGroup(s_Group); } catch (SocketException) { }
            Loop(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] m = configure.Receive(ref from);
                string szDone;
                lock (unit) szDone = Commands.Configure(unit, m);
                if (szDone != null) Console.WriteLine(szDone);
            });
            var reset = new UdpClient(new IPEndPoint(IPAddress.Loopback, nPort));
            Loop(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] p = reset.Receive(ref from);
                bool bReset;
                lock (unit) bReset = Commands.MagicPacket(unit, p);
                if (!bReset) return;
                Console.WriteLine("magic-packet reset" + (unit.StayInBootloader ? ", stop in bootloader" : "") + ": links dropped");
                lock (s_Links) s_Links.ForEach(c => c.Close());
            });
        }

        private static void Loop(Action a) =>
            new Thread(() => { try { while (true) a(); } catch (SocketException e) { Console.WriteLine("discovery: " + e.Message); } }) { IsBackground = true }.Start();

        private static void Serve(TcpClient client, UnitState unit, int nLink)
        {
            lock (s_Links) s_Links.Add(client);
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
                            Console.WriteLine("#" + nLink + " " + Short(line.ToString()) + " -> " + (szReply == "" ? "(transfer)" : Short(szReply ?? "")));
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
                catch (ObjectDisposedException)
                {
                    // A magic-packet reset dropped the link.
                }
            }
            lock (s_Links) s_Links.Remove(client);
        }
    }
}

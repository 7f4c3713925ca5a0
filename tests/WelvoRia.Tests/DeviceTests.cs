using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ixmebex.Communication;
using Ixmebex.Time;
using LanleNia;
using NanoDockDriver;
using SSH;
using UsbHid;
using Xunit;

namespace WelvoRia.Tests
{
    public class DeviceTests
    {
        static int FreePort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        static byte[] BE(long v, int n) { var b = new byte[n]; for (int i = n - 1; i >= 0; i--, v >>= 8) b[i] = (byte)v; return b; }
        static byte[] Text(string s, int n) { var b = new byte[n]; Encoding.ASCII.GetBytes(s).CopyTo(b, 0); return b; }
        static byte[] Ip(string a, int n) { var b = new byte[n]; IPAddress.Parse(a).GetAddressBytes().CopyTo(b, 0); return b; }

        // An identify message as a device announces itself: 104 fixed bytes and two UDP blocks.
        static byte[] Identify(string maker) => new[] {
            BE(0, 4), Text("1.0", 4), Text(maker, 16), BE(8084, 4), BE(3110, 4), BE(2, 4), BE(0x0102030405060708, 8), BE(77, 4),
            Text("Dock A", 32), Ip("255.255.255.0", 4), Ip("127.0.0.1", 16), BE(4001, 4),
            BE(1, 4), Ip("239.1.2.3", 16), BE(5000, 4), BE(0, 4), Ip("127.0.0.1", 16), BE(5001, 4) }.SelectMany(b => b).ToArray();

        // PnP discovery as CPnPComms wires it (EthernetController UDP port on the PnP port), fed
        // identify messages on loopback; then the configure message a reply would carry.
        [Fact]
        public void PnPDiscoveryDecodesIdentifyAndConfigureEncodes()
        {
            ThreadPool.SetMinThreads(32, 32); // receive callbacks need pool threads that earlier tests' links may hold
            var pnp = new CPnPComms(new TimeProvider());
            var seen = new List<CPnPDeviceDetails>();
            var got = new AutoResetEvent(false);
            // Only this test's device: a stand-in unit running on the machine announces itself too
            pnp.DetectionResponseEvent += (s, e) => { if (e.o_DetectResponse.UniqueID == 0x0102030405060708) { seen.Add(e.o_DetectResponse); got.Set(); } };
            try
            {
                using (var udp = new UdpClient())
                {
                    // As a device announces itself: to the discovery group (every socket on the port gets it;
                    // Mono keeps a closed receive socket bound while its receive is pending, and a unicast
                    // datagram would reach one socket only), on loopback, where the sender's membership delivers it
                    IPAddress group = IPAddress.Parse("230.229.228.227");
                    udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
                    udp.JoinMulticastGroup(group, IPAddress.Loopback);
                    var to = new IPEndPoint(group, 30000);
                    udp.Send(Identify("Other"), 152, to);     // wrong maker: ignored
                    udp.Send(new byte[4], 4, to);             // too short to decode: the throw must not end reception
                    udp.Send(Identify("Ixmebex"), 152, to);
                    Assert.True(got.WaitOne(3000));
                    udp.Send(Identify("Ixmebex").Take(104).ToArray(), 104, to); // repeat without UDP blocks
                    Assert.True(got.WaitOne(3000));
                }
            }
            finally { pnp.CleanUp(); }

            CPnPDeviceDetails d = pnp.GetDeviceDetailsByUID(0x0102030405060708);
            Assert.Same(d, seen[1]);
            Assert.Equal(CPnPDeviceDetails.EDeviceConnectionStatus.Online, d.ConnectionStatus);
            Assert.Equal(2, d.NumberOfIdentifyMessagesReceived);
            Assert.Equal(CPnPDeviceDetails.EDeviceTypes.Lodestar, d.DeviceType);
            Assert.Equal(CPnPDeviceDetails.EDeviceInstances_Lodestar.AHRSSubsea3km5Conn, d.LodestarInstance);
            Assert.Equal(CPnPDeviceDetails.EDeviceStatus.CommandPortConnected, d.DeviceStatus);
            Assert.Equal(77u, d.IxmebexUID);
            Assert.Equal("Dock A", d.DeviceName.TrimEnd('\0'));
            Assert.Equal("127.0.0.1", d.DeviceIPAddress.ToString());
            Assert.Equal(4001u, d.TCPCommandPort);
            Assert.Equal(CPnPDeviceDetails.EUDPDeviceStatus.Multicast, d.UDPTxStatus);
            Assert.Equal("239.1.2.3:5000", d.UDPTxAddress + ":" + d.UDPTxCommandPort);
            Assert.Equal("127.0.0.1:5001", d.UDPRxAddress + ":" + d.UDPRxCommandPort);

            var cfg = new CPnPDeviceConfigure { UniqueID = d.UniqueID, OriginatorUniqueID = 9, DeviceName = "Renamed",
                DeviceIPAddress = IPAddress.Parse("10.0.0.7"), DeviceSubnetMask = IPAddress.Parse("255.0.0.0") };
            byte[] m = cfg.EncodeToBytes();
            Assert.Equal(92, m.Length);
            Assert.Equal(BE(1, 4), m.Take(4));
            Assert.Equal(Text("1.0", 4).Concat(Text("Ixmebex", 16)).Concat(BE(0x0102030405060708, 8)).Concat(BE(9, 8))
                .Concat(Text("Renamed", 32)).Concat(Ip("10.0.0.7", 16)).Concat(Ip("255.0.0.0", 4)), m.Skip(4));
            Assert.Throws<Exception>(() => cfg.DeviceName = new string('x', 32));

            // The multicast helper hands on a datagram's own bytes, not its whole receive buffer.
            var receiver = new Ixmebex.IPMulticastReceiver();
            byte[] datagram = null;
            receiver.ReceivedIPMulticastEvent += b => { datagram = b; got.Set(); };
            int nPort = FreePort();
            receiver.Start(nPort);
            using (var udp = new UdpClient())
                udp.Send(Text("WAKE", 4), 4, new IPEndPoint(IPAddress.Loopback, nPort));
            Assert.True(got.WaitOne(3000));
            receiver.Stop();
            Assert.Equal(Text("WAKE", 4), datagram);
        }

        // The magic-packet reset a network port's break sends, caught on a loopback UDP socket.
        [Fact]
        public void MagicPacketResetSendsHeaderMacAndBootloaderFlag()
        {
            using (var rx = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                rx.Client.ReceiveTimeout = 3000;
                int port = ((IPEndPoint)rx.Client.LocalEndPoint).Port;
                var from = new IPEndPoint(IPAddress.Any, 0);

                WOL.CMagicPacketReset.Reset("0050C2AABB01", true, "127.0.0.1", port);
                byte[] p = rx.Receive(ref from);
                byte[] mac = { 0x00, 0x50, 0xC2, 0xAA, 0xBB, 0x01 };
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(b => b)).Concat(new byte[] { 0xFF }), p);

                WOL.CMagicPacketReset.Reset("0050C2AABB01", false, "127.0.0.1", port);
                Assert.Equal(0, rx.Receive(ref from)[102]);
                Assert.Throws<FormatException>(() => WOL.CMagicPacketReset.Reset("00:50:C2:AA:BB:01", true, "127.0.0.1", port));
            }
        }

        // A dock behind the HID stand-in: answers the dock commands from an EEPROM image, and acts as
        // the instrument on a write to the tag's command block (the reply echoes the payload reversed).
        class FakeDock : UsbHidDevice
        {
            public byte[] Eeprom = new byte[64 * 32 * 4];
            public byte ReplyStatus = 3;
            public bool CorruptReplyCrc;
            public int FailWriteBlock = -1;
            public List<byte[]> Commands = new List<byte[]>();
            bool m_bConnected;
            public FakeDock() : base(0x2775, 0xD0D0) { }
            public override bool IsDeviceConnected => m_bConnected;
            public override void Connect() { m_bConnected = true; RaiseConnected(true); }
            public override bool SendMessage(byte[] m)
            {
                var r = new byte[64];
                r[0] = m[0]; r[1] = m[1];
                int a = (m[2] | m[3] << 8) * 4;
                if (m[1] == 2) new byte[] { 6, 1, 1, 0, 0x34, 0x12, 5 }.CopyTo(r, 2);
                if (m[1] == 5) { r[2] = 4; Array.Copy(Eeprom, a, r, 3, 4); }
                if (m[1] == 6 && a == FailWriteBlock * 4) r[1] = 253; // the tag write fails (RFID error)
                else if (m[1] == 6) { Array.Copy(m, 4, Eeprom, a, 4); if (a == 224 * 4) Instrument(); }
                RaiseDataReceived(r);
                return true;
            }
            void Instrument()
            {
                byte[] c = Eeprom.Skip(224 * 4).Take(4).ToArray();
                Commands.Add(c);
                int len = (c[1] << 3) | (c[2] >> 5);
                Array.Copy(Eeprom.Skip(256 * 4).Take(len).Reverse().ToArray(), 0, Eeprom, 768 * 4, len);
                byte[] h = { c[0], c[1], (byte)((c[2] & 0xE0) | ReplyStatus), 0 };
                NanoRFIDHelpers.UpdateDataChecksumCRC8(ref h, 4);
                if (CorruptReplyCrc) h[3] ^= 1;
                h.CopyTo(Eeprom, 225 * 4);
            }
        }

        static CNanoDockDriver DockedDriver(FakeDock dock)
        {
            // In place of the HID device the driver would open; its reports go to the driver's receive handler.
            var drv = new CNanoDockDriver();
            const BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(CNanoDockDriver).GetField("m_NanoDockingStation", priv).SetValue(drv, dock);
            dock.DataReceived += (DataReceivedHandler)Delegate.CreateDelegate(typeof(DataReceivedHandler), drv, typeof(CNanoDockDriver).GetMethod("DeviceDataReceived", priv));
            Assert.True(drv.ConnectToDock());
            return drv;
        }

        // The Nano port: dock status, then a command to the instrument through the tag and its reply.
        [Fact]
        public void NanoDockStatusAndTagCommandRoundTrip()
        {
            Assert.False(new CNanoDockDriver().ConnectToDock()); // no dock on this PC
            var dock = new FakeDock();
            CNanoDockDriver drv = DockedDriver(dock);
            Assert.Equal(ConnectionStatus.CONNECTED, drv.Connected);

            Assert.Equal(0, drv.GetNanoStatus(out bool present, out bool enabled, out bool charging, out ushort current, out byte type));
            Assert.Equal((true, true, false, (ushort)0x1234, (byte)5), (present, enabled, charging, current, type));

            byte[] reply = null;
            drv.SubscribeForReception((s, e) => reply = ((ReceivedDataEventArgs)e).DataPkt.GetBytes());
            Assert.True(drv.Transmit(Encoding.ASCII.GetBytes("SID\r\n"), 3000));
            Assert.Equal("\n\rDIS", Encoding.ASCII.GetString(reply));
            // Sequence 1, data transfer, 5 bytes; CRC-8 (poly 0x07) of 31 00 A0 is 0xE3.
            Assert.Equal(new byte[] { 0x31, 0x00, 0xA0, 0xE3 }, dock.Commands.Single());
        }

        [Fact]
        public void NanoTagReplyWithBadCrcOrNoSessionFails()
        {
            var dock = new FakeDock { CorruptReplyCrc = true };
            CNanoDockDriver drv = DockedDriver(dock);
            int packets = 0;
            drv.SubscribeForReception((s, e) => packets++);
            Assert.False(drv.Transmit(new byte[] { 1 }, 400));

            dock.CorruptReplyCrc = false;
            dock.ReplyStatus = (byte)eReplyStatus.NOT_IN_SESSION;
            Assert.False(drv.Transmit(new byte[] { 1 }, 400));
            Assert.Equal(0, packets);
            // The driver then asks for a session: command type 0 with the next sequence id.
            Assert.Equal(3, dock.Commands.Last()[0]);
            Assert.Equal(3, dock.Commands.Count);
        }

        [Fact]
        public void NanoTagCommandIsNotSentWhenAPayloadWriteFails()
        {
            // The second payload block (257) cannot be written to the tag: nothing goes to the instrument.
            var dock = new FakeDock { FailWriteBlock = 257 };
            CNanoDockDriver drv = DockedDriver(dock);
            Assert.False(drv.Transmit(Encoding.ASCII.GetBytes("SID\r\n"), 400));
            Assert.Empty(dock.Commands);
        }
        static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        // The SSH port against sshd (Debian openssh-server) on loopback, with its own host key and a
        // throwaway user; a shell command, the local port forward, then a bad password. SSHInterface
        // always dials port 22, so sshd listens on 127.0.0.1:22.
        [Fact]
        public void SshShellRunsCommandsAndForwardsPort()
        {
            Assert.True(File.Exists("/usr/sbin/sshd"), "needs the openssh-server package");
            string dir = Path.Combine(Path.GetTempPath(), "welvo-sshd-" + Guid.NewGuid().ToString("N"));
            string user = "welvossh", pwd = "Pw" + Guid.NewGuid().ToString("N").Substring(0, 10);
            int port = 22;
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory("/run/sshd");
            Run("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + dir + "/host");
            Run("/usr/sbin/useradd", "-m -s /bin/bash " + user);
            Run("/bin/sh", "-c \"echo " + user + ":" + pwd + " | chpasswd\"");
            File.WriteAllText(dir + "/sshd_config", "Port " + port + "\nListenAddress 127.0.0.1\nHostKey " + dir + "/host\nPidFile " + dir +
                "/pid\nUsePAM no\nPasswordAuthentication yes\nAllowUsers " + user + "\n");
            Process sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + dir + "/sshd_config") { UseShellExecute = false });
            var target = new TcpListener(IPAddress.Loopback, 0);
            try
            {
                Assert.True(WaitFor(() => { try { using (new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; } }));
                target.Start();
                int local = FreePort();
                var ssh = new SSHInterface();
                Assert.True(ssh.Connect("127.0.0.1", user, pwd, "127.0.0.1", ((IPEndPoint)target.LocalEndpoint).Port.ToString(), local.ToString()));
                var text = new StringBuilder();
                ssh.SubscribeForReception((s, e) => { lock (text) text.Append(Encoding.ASCII.GetString(((ReceivedDataEventArgs)e).DataPkt.GetBytes())); });
                Assert.True(ssh.Transmit(Encoding.ASCII.GetBytes("echo welvo-$((6*7))")));
                Assert.True(WaitFor(() => { lock (text) return text.ToString().Contains("welvo-42\r\n"); }));

                using (var c = new TcpClient("127.0.0.1", local))
                using (TcpClient far = target.AcceptTcpClient())
                {
                    c.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                    var got = new byte[3];
                    far.GetStream().ReadTimeout = 5000;
                    Assert.Equal(3, far.GetStream().Read(got, 0, 3));
                    Assert.Equal(new byte[] { 1, 2, 3 }, got);
                }
                Assert.True(ssh.Close());
                Assert.False(new SSHInterface().Connect("127.0.0.1", user, "wrong", "", "", ""));
            }
            finally
            {
                target.Stop();
                if (!sshd.HasExited) sshd.Kill();
                sshd.WaitForExit();
                Run("/usr/sbin/userdel", "-r " + user);
                Directory.Delete(dir, true);
            }
        }
    }
}

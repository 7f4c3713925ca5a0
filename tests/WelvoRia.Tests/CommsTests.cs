/*
 * Tests open ports through EthernetController, SerialController and CommunicationFactory, all
 * timed by the shared Clock. The ports talk to a unit process, to a local UdpClient peer, or to
 * endpoints that are absent or malformed on purpose. Listen and ReadUntil turn reception events
 * into a queue of ASCII chunks, so the test thread can wait on replies with a timeout. Tests that
 * start the unit kill it in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixmebex.Communication;
using Ixmebex.Time;
using Ixmebex.UID;
using Xunit;

namespace WelvoRia.Tests
{
    // The comms ports and controllers, wired as the program wires them (controller -> port, time provider).
    public class CommsTests
    {
        /// <summary>
        /// The same provider stamps received packets; the UDP test checks those stamps against it.
        /// </summary>
        private static readonly ITimeProvider Clock = new TimeProvider();

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the listener is stopped so the caller
        /// can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Collects what a port receives, as text.
        private static BlockingCollection<string> Listen(ICommunicationDevice icd)
        {
            // The blocking queue lets the test thread wait for data that arrives through the
            // port's reception events.
            var rx = new BlockingCollection<string>();
            // Each event adds one chunk as received, so a reply may span several entries.
            icd.SubscribeForReception((s, e) => rx.Add(Encoding.ASCII.GetString(((ReceivedDataEventArgs)e).DataPkt.GetBytes())));
            return rx;
        }

        /// <summary>
        /// Joins chunks until the end text appears or no chunk comes within 5 s, then returns
        /// whatever was gathered, so a timeout shows up as a failed assertion on partial text.
        /// </summary>
        private static string ReadUntil(BlockingCollection<string> rx, string end)
        {
            var sb = new StringBuilder();
            string chunk;
            while (!sb.ToString().Contains(end) && rx.TryTake(out chunk, 5000)) sb.Append(chunk);
            return sb.ToString();
        }

        [Fact]
        public void TcpPortTalksToUnit()
        {
            int port;
            Process unit = TestUnit.Start(out port);
            try
            {
                ICommunicationDevice icd = new EthernetController().GetPort("127.0.0.1:" + port, Clock);
                Assert.Equal(ConnectionStatus.CONNECTED, icd.Connected);
                var rx = Listen(icd);
                // The unit's reply begins with ">US", echoing the command name.
                Assert.True(icd.Transmit(Encoding.ASCII.GetBytes("US\r\n")));
                Assert.StartsWith(">US", ReadUntil(rx, "\r\n"));
                Assert.True(icd.Close());
                // After Close the status reads Closed rather than CONNECTED.
                Assert.Equal(ConnectionStatus.Closed, icd.Connected);
            }
            finally { unit.Kill(); }
        }

        [Fact]
        public void UdpUnicastPortFromFormattedSettingsSendsAndReceives()
        {
            using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The peer sits on an OS-chosen port; rxPort is where the device port will listen.
                int peerPort = ((IPEndPoint)peer.Client.LocalEndPoint).Port, rxPort = FreePort();
                // The settings string sets unicast transmit to the peer and unicast receive on
                // rxPort, with an empty final field.
                string s = EthernetHelpers.FormatUDPSettings(UDPTransferMode.Unicast, "127.0.0.1", peerPort, UDPTransferMode.Unicast, "127.0.0.1", rxPort, "");
                ICommunicationDevice icd = new EthernetController().GetPort(s, Clock);
                try
                {
                    // The program's connect path takes only a CONNECTED port.
                    Assert.Equal(ConnectionStatus.CONNECTED, icd.Connected);
                    var rx = new BlockingCollection<ReceivedDataEventArgs>();
                    // This uses its own subscription rather than Listen, because the full event
                    // args are needed for the timestamp check.
                    icd.SubscribeForReception((o, e) => rx.Add((ReceivedDataEventArgs)e));

                    Assert.True(icd.Transmit(Encoding.ASCII.GetBytes("PING")));
                    // Without this timeout, a missing datagram would block Receive forever instead
                    // of failing the test.
                    peer.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = null;
                    Assert.Equal("PING", Encoding.ASCII.GetString(peer.Receive(ref from)));

                    // The reply goes to rxPort, the receive side set up in the settings string.
                    peer.Send(Encoding.ASCII.GetBytes("PONG"), 4, new IPEndPoint(IPAddress.Loopback, rxPort));
                    ReceivedDataEventArgs got;
                    Assert.True(rx.TryTake(out got, 5000));
                    Assert.Equal("PONG", Encoding.ASCII.GetString(got.DataPkt.GetBytes()));
                    // Stamped with the provider's clock, in workstation time.
                    Assert.InRange(Clock.GetQPCTime().Ticks - got.DataPkt.Timestamp.Ticks - Ixmebex.Helpers.PCInstrumentTime.InitialCommonTimeOffsetTicks, 0, TimeSpan.TicksPerSecond * 5);
                }
                finally { ((UDPPort)icd).Close(); }
            }
        }

        [Fact]
        public void FactoryListsSharesAndReleasesPorts()
        {
            int port;
            Process unit = TestUnit.Start(out port);
            try
            {
                // Each controller type is added with a newly generated UID; the factory picks the
                // controller that claims a port string.
                var factory = new CommunicationFactory(Clock);
                factory.AddController(ControllerType.SerialController, new GenericDeviceUID(UIDType.Generate));
                factory.AddController(ControllerType.NetController, new GenericDeviceUID(UIDType.Generate));
                string sPort = "127.0.0.1:" + port;

                ICommunicationDevice first = factory.GetDeviceAddRef(sPort);
                // A second request for the same string returns the same instance.
                Assert.Same(first, factory.GetDeviceAddRef(sPort));
                Assert.Equal(ConnectionStatus.CONNECTED, first.Connected);
                // PC serial ports (none tagged iWand off Windows) and the open TCP port.
                var ports = new List<string>(SerialPort.GetPortNames()) { first.GetName() };
                Assert.Equal(ports, factory.GetAvailablePorts(true));
                // With false, only the open network port is listed.
                Assert.Equal(new[] { first.GetName() }, factory.GetAvailablePorts(false));

                // A TCP port keeps no reference count, so one release closes and forgets it.
                Assert.True(factory.ReleaseDevice(sPort));
                Assert.Equal(ConnectionStatus.Closed, first.Connected);
                // The second release fails because the factory no longer holds that port.
                Assert.False(factory.ReleaseDevice(sPort));
                ICommunicationDevice again = factory.GetDeviceAddRef(sPort);
                // After a release, the same string opens a new port instance.
                Assert.NotSame(first, again);
                // This port is closed directly, outside the factory.
                again.Close();
            }
            finally { unit.Kill(); }
        }

        [Fact]
        public void BadPortsGiveNoLiveDevice()
        {
            // Only a network controller is added, so "COM99" has no controller to claim it.
            var factory = new CommunicationFactory(Clock);
            factory.AddController(ControllerType.NetController, new GenericDeviceUID(UIDType.Generate));
            // Unclaimed or malformed port strings: logged, no device, nothing registered.
            Assert.Null(factory.GetDeviceAddRef("COM99"));
            Assert.Null(factory.GetDeviceAddRef("UDP:not-an-address:5000"));
            // The address has no port number after the colon.
            Assert.Null(factory.GetDeviceAddRef("127.0.0.1:"));
            Assert.Empty(factory.GetAvailablePorts(true));
            // Nobody listening: the port comes back closed and sends nothing.
            ICommunicationDevice tcp = new EthernetController().GetPort("127.0.0.1:" + FreePort(), Clock);
            Assert.Equal(ConnectionStatus.Closed, tcp.Connected);
            Assert.False(tcp.Transmit(new byte[] { 1 }));
            // A serial port that cannot be opened stays closed and sends nothing.
            ICommunicationDevice serial = new SerialController().GetPort("/dev/welvoria-no-such-port (iWand)", Clock);
            Assert.Equal(ConnectionStatus.Closed, serial.Connected);
            Assert.Equal("/dev/welvoria-no-such-port", serial.GetName());
            Assert.False(serial.Transmit(new byte[] { 1 }));
        }
    }
}

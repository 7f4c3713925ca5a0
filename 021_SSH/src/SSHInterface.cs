using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.IO.Ports;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.UID;

using Renci.SshNet;
using Renci.SshNet.Common;

namespace SSH
{
    /// <summary>
    /// Class to communicate with USBL via SSH
    /// </summary>
    public class SSHInterface : ICommunicationDevice
    {
        private SshClient sshClient;
        private ShellStream shell;

        /// <summary>
        /// receive data event object
        /// </summary>
        private ReceiveData m_ReceiveDataEvent;

        /// <summary>
        /// SSH Host
        /// </summary>
        string m_host = "";

        /// <summary>
        /// forwarded port for TCPIP
        /// </summary>
        ForwardedPortLocal m_fwdport;
        #region connections

        /// <summary>
        /// method connects to the SSH host, opens a shell and optionally forwards a local port
        /// </summary>
        /// <returns>SSH connection is established or not</returns>
        public bool Connect(string host, string username, string password, string remoteip, string remoteport, string localport)
        {
            m_host = host;
            sshClient = new SshClient(host, username, password);
            // The 20 second keep-alive stops idle links from being dropped while the device is
            // quiet.
            sshClient.KeepAliveInterval = new TimeSpan(0,0,20);
            try
            {
                sshClient.Connect();
                // The "bash" terminal is 80 columns by 50 rows with 1024-byte buffers, so long
                // device lines may be wrapped by the remote terminal.
                shell = sshClient.CreateShellStream("bash", 80, 50, 1024, 1024, 1024);
                // The port is forwarded only when remoteip is non-empty. In that case localport
                // and remoteport must parse as unsigned integers, otherwise the parse throws and
                // Connect returns false.
                if (remoteip != "")
                {
                    // The forward listens only on loopback, so only processes on this PC can use
                    // the local port.
                    m_fwdport = new ForwardedPortLocal("127.0.0.1", UInt32.Parse(localport), remoteip, UInt32.Parse(remoteport));
                    sshClient.AddForwardedPort(m_fwdport);
                    m_fwdport.Start();
                }
                // The handler is attached only after the shell and any forwarded port are up.
                // Output produced before this point is not delivered to subscribers.
                shell.DataReceived += Shell_DataReceived;
                // The short sleeps give the shell time to start before the first command and give
                // the "ls" output time to arrive. They only delay the method and do not wait for
                // any response.
                Thread.Sleep(10);
                // The listing output is delivered to subscribers like any other received data.
                shell.WriteLine("ls");
                Thread.Sleep(100);
            }
            catch
            {
                // Any failure here returns false but leaves sshClient, and possibly shell,
                // assigned. The client may still be connected, so Close can be called to tear it
                // down.
                return false;
            }
            return true;

        }
        #endregion connections
        #region IComms

        /// <summary>
        /// method decodes a byte array into a DataPacket
        /// </summary>
        /// <param name="bBytes">the received byte array from the socket</param>
        /// <returns>a Ixmebex DataPacket</returns>
        protected virtual DataPacket DecodeData(byte[] bBytes)
        {
            List<DataByte> elem = new List<DataByte>();

            foreach (byte bbyte in bBytes)
            {
                // Every byte in one chunk gets its own call to PCInstrumentTime.Now, so the stamps
                // reflect when the chunk was decoded, not when each byte arrived on the wire.
                elem.Add(new DataByte(bbyte, PCInstrumentTime.Now));
            }
            // Each decoded chunk ends in a CR (13) and an LF (10) that were never received, so a
            // chunk of 3 bytes yields a packet of 5 DataBytes. Consumers that split on line
            // endings see every shell chunk as a complete line, even when the device's own line
            // was cut across two chunks.
            elem.Add(new DataByte(13, PCInstrumentTime.Now));
            elem.Add(new DataByte(10, PCInstrumentTime.Now));

            return new DataPacket(elem);
        }



        /// <summary>
        /// method to handle a received RX data event
        /// </summary>
        private void Shell_DataReceived(object sender, ShellDataEventArgs e)
        {
            // Any exception from decoding or from a subscriber is swallowed here, so one failing
            // handler stops the remaining subscribers for that chunk without any trace.
            try
            {
                DataPacket packet = null;

                // This runs on the SSH.NET receive thread. Subscribers are called on that thread
                // too, so they must not block or assume they are on the UI thread.
                packet = DecodeData(e.Data);
                // The handler list is read at call time, so a subscriber removed during the check
                // can still be called once. The packet carries a null DeviceUID because this
                // device has none.
                if (m_ReceiveDataEvent != null && packet != null)
                    m_ReceiveDataEvent(this, new ReceivedDataEventArgs(packet, null));
            }
            catch
            {
            }
        }



        /// <summary>
        /// method to flush the buffers
        /// <remarks>
        /// purges any unread characters from the input and output buffers
        /// </remarks>
        /// </summary>
        public void Flush()
        {

        }


        /// <summary>
        /// method to get the interface name
        /// </summary>
        /// <returns>instrument name</returns>
        public string GetName()
        {
            // The name and the port type are the same fixed string.
            return "SSH";
        }


        /// <summary>
        /// method to get the port type
        /// </summary>
        /// <returns></returns>
        public string GetPortType()
        {
            return "SSH";
        }


        /// <summary>
        /// method to transmit byte data 
        /// </summary>
        /// <remarks>
        /// used for red ethernet communications, for which the message id and validity information are not required (defaulted to 0)
        /// </remarks>
        /// <param name="bData">byte data</param>
        /// <param name="TransmitTime">Ixmebex time to transmit data</param>
        /// <param name="nMessageID">message ID</param>
        /// <param name="ValidityTime">time from which data should be transmitted</param>
        /// <returns>success of the transmit request </returns>
        public bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID, InstrumentTime ValidityTime)
        {
            // The bytes are written raw with no line ending. The timing, message id and validity
            // arguments are ignored, and the call always reports success.
            shell.Write(bData, 0, bData.Length);
            return true;
        }


        /// <summary>
        /// method to transmit byte data
        /// </summary>
        /// <param name="bData">byte data</param>
        /// <param name="TransmitTime">Ixmebex time to transmit data</param>
        /// <returns>success of the transmit request </returns>
        public bool Transmit(byte[] bData, InstrumentTime TransmitTime)
        {
            shell.Write(bData, 0, bData.Length);
            return true;
        }


        /// <summary>
        /// method to transmit byte data
        /// </summary>
        /// <param name="bData">byte data</param>
        /// <param name="nTimeoutms">timeout value before data is buffered</param>
        /// <returns>success of the transmit request </returns>
        public bool Transmit(byte[] bData, int nTimeoutms)
        {
            // The timeout is ignored. This throws if Connect has not created the shell.
            shell.Write(bData, 0, bData.Length);
            return true;
        }


        /// <summary>
        /// method to transmit byte data
        /// </summary>
        /// <param name="bData">byte data</param>
        /// <returns>success of the transmit request </returns>
        public bool Transmit(byte[] bData)
        {
            // Unlike the other Transmit overloads, this one decodes the bytes as ASCII and sends
            // them with a line ending, so a command does not need its own terminator. Bytes above
            // 127 are replaced during decoding.
            shell.WriteLine(ASCIIEncoding.ASCII.GetString(bData));
            return true;
        }


        /// <summary>
        /// method to close the SSH connection and any forwarded port
        /// </summary>
        /// <returns>success of the close request</returns>
        public bool Close()
        {
            // The forwarded port is stopped before the client disconnects, so the local listener
            // is shut down while the session that carries it still exists.
            if(m_fwdport != null)
            {
                if(m_fwdport.IsStarted)
                    m_fwdport.Stop();
            }
            // Disconnect is skipped when the client never connected, so Close can be called after
            // a failed Connect or called twice. It always returns true.
            if (sshClient != null && sshClient.IsConnected)
                sshClient.Disconnect();
            return true;
        }


        /// <summary>
        /// method to subscribe to connection events
        /// </summary>
        /// <remarks>
        /// Add to connection events when device is connection or disconnected
        /// </remarks>
        /// <param name="ConnectedHandler">connection callback</param>
        public void SubscribeForIsConnected(Connected ConnectedHandler)
        {

        }


        /// <summary>
        /// method to unsubscribe to connection events
        /// </summary>
        /// <param name="ConnectedHandler">connection callback</param>
        public void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {

        }


        /// <summary>
        /// method to subscribe to RXdata events
        /// </summary>
        /// <param name="RXDataHandler">byte data from transmitter</param>
        /// <returns>success of the subscribe request</returns>
        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            // Adding the same handler twice makes it fire twice per packet, and each removal takes
            // away only one copy.
            m_ReceiveDataEvent += RXDataHandler;
            return true;
        }


        /// <summary>
        /// method to unsubscribe to RXdata events
        /// </summary>
        /// <param name="RXDataHandler">byte data from transmitter</param>
        /// <returns>success of the subscribe request</returns>
        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent -= RXDataHandler;
            return true;
        }


        /// <summary>
        /// method to send a break
        /// </summary>
        /// <param name="nBreakLengthMs">break length in ms</param>
        /// <returns>success of the send break request</returns>
        public bool SendBreak(int nBreakLengthMs)
        {
            // Breaks have no meaning over SSH, so this reports success without doing anything.
            return true;
        }


        /// <summary>
        /// method to set the break state
        /// </summary>
        /// <param name="bOn">true if set, false if release</param>
        public void SetBreakState(bool bOn)
        {

        }


        /// <summary>
        /// method to get the connection status
        /// </summary>
        /// <returns>connection status </returns>
        public ConnectionStatus Connected { get; }


        /// <summary>
        /// method to get if this instrument can be scheduled by iTools
        /// </summary>
        /// <returns></returns>
        public bool CanSchedule()
        {
            // This device always reports that it cannot be scheduled.
            return false;
        }


        /// <summary>
        /// method to set the port function
        /// </summary>
        /// <param name="ePortFunction">port function enum</param>
        public void SetPortFunction(PortFunction ePortFunction)
        {

        }


        /// <summary>
        /// methd to set the port hand shake
        /// </summary>
        /// <param name="eHandShake">hand shake enum</param>
        public void SetHandshaking(Handshake eHandShake)
        {

        }


        /// <summary>
        ///method to set the port trigger type
        /// </summary>
        /// <param name="bPositive">trigger positive or not</param>
        /// <returns>success of the request</returns>
        public bool SetTriggerType(bool bPositive)
        {
            // Trigger settings are accepted and ignored, and success is always reported so that
            // callers configuring serial-style ports do not fail.
            return true;
        }


        /// <summary>
        ///  method to set the port trigger length at the start of a message in microseconds,
        ///  use a value of 0 to prevent the port being used as a trigger
        /// </summary>
        /// <param name="nLengthMicroseconds">length in microseconds</param>
        /// <returns>success of the request</returns>
        public bool SetTriggerLength(int nLengthMicroseconds)
        {
            return true;
        }


        /// <summary>
        /// method to set the power voltage of the serial port ( a voltage different from 0V only if the port supports powering voltage)
        /// if a parameter is not supported, it returns false
        /// </summary>
        /// <param name="eVoltage">port voltage enum</param>
        /// <param name="bOverridePermanentPower">select if the permanet power of the RJ45 serial ports should be overriden or not</param>
        /// <returns></returns>
        public bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false)
        {
            // Port voltage is accepted and ignored, and the call always reports success.
            return true;
        }


        /// <summary>
        /// method to set the modulator name or number of the trigger port to attach to for transmitting messages.
        /// use a name of "" to detach from any previous trigger port.
        /// </summary>
        /// <param name="sName">serial port name</param>
        /// <returns>success of the request</returns>
        public bool SetTriggerPortAssociation(string sName)
        {
            // The trigger port association is accepted and ignored, and the call always reports
            // success.
            return true;
        }


        /// <summary>
        /// method to reconnect the ethernet port
        /// </summary>
        public void Reconnect()
        {

        }


        /// <summary>
        /// variable to track how many clients use this device
        /// </summary>
        public int ReferenceCount { get; set; }


        /// <summary>
        /// property for the baudrate
        /// </summary>
        public int BaudRate { get; set; }


        /// <summary>
        /// property for the nr of databits
        /// </summary>
        public int Databits { get; set; }


        /// <summary>
        /// property for the parity
        /// </summary>
        public Parity Parity { get { return Parity.None; } set { } }


        /// <summary>
        /// property for the stopbits
        /// </summary>
        public StopBits Stopbits { get { return StopBits.None; } set { } }


        /// <summary>
        /// property for the port flow control
        /// </summary>
        public Handshake FlowControl { get { return Handshake.None; } set { } }


        /// <summary>
        /// method to enable ready to send on Rn232
        /// </summary>
        /// <param name="bOn">Enable RTS high/low</param>
        public void RtsEnable(bool bOn)
        {

        }


        /// <summary>
        /// property for the dataparity stop bits
        /// </summary>
        public DataParityStop DataParityStop { get; set; }


        /// <summary>
        /// property for the input port IP address
        /// </summary>
        public IPAddress IpAddress { get; set; }


        /// <summary>
        /// property for the input port MAC address
        /// </summary>
        public long MacAddress { get; set; }


        /// <summary>
        /// variable to GPS and PTP timestamp the originator UID of a packet 
        /// </summary>
        public long TimestampOriginatorUID { get; }


        /// <summary>
        /// variable that can be associated with a decoded transceiver model ITimeSync object
        /// </summary>
        public ITimeSync TimeSync { get; }


        /// <summary>
        /// method to synchronise to a time message now
        /// </summary>
        public void SyncToTimeMessageNow()
        {
            //no implementation
        }

        #endregion IComms
    }
}

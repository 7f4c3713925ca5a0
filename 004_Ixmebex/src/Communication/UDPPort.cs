/*
 * Wraps two UdpClient sockets behind ICommunicationDevice. One unbound client sends each datagram
 * to a fixed destination endpoint, and the other binds a local port and receives asynchronously.
 * The constructors store the mode, addresses and ports, then call Open, which creates the sending
 * client only for a non-zero transmit port and starts listening only for a non-zero receive port.
 * Each received datagram becomes one DataPacket whose bytes all carry a single time from the
 * injected time provider, and it goes to the handlers added through SubscribeForReception. Most
 * serial-style interface members do nothing, return false or report fixed values.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Net.NetworkInformation;
using Ixmebex.Helpers;
using Ixmebex.Time;


namespace Ixmebex.Communication
{
    public enum UDPTransferMode
    {
        Broadcast = 0,
        Multicast,
        Unicast,
        TIMESTAMPLESS,
        // The direction names callers give a link's two sides (discovered devices, PnP).
        bidirectional,
        /// <summary>
        /// UDP_TX and UDP_RX reuse the values of bidirectional and receiveonly (4 and 5), so
        /// ToString in GetName may print either name of such a pair.
        /// </summary>
        UDP_TX = bidirectional,
        receiveonly,
        UDP_RX = receiveonly,
    }

    public class UDPPort : MarshalByRefObject, ICommunicationDevice
    {
        /// <summary>
        /// Holds the handlers added by SubscribeForReception; DataReceived invokes them from the
        /// asynchronous receive callback, not from the caller's thread.
        /// </summary>
        private ReceiveData m_DataReceivedEvent;
        private UdpClient m_UDPTransmitObj;
        private UdpClient m_UDPReceiveObj;
        private IPAddress m_IPAddressTx;
        private IPAddress m_IPAddressRx;
        private int m_nTxPort;
        private int m_nRxPort;
        /// <summary>
        /// The destination for every Transmit. It stays null when the six-argument constructor gets
        /// transmit port 0; Open then creates no sending client, so Transmit never reads it.
        /// </summary>
        private IPEndPoint m_epDestinationAddressInfo;
        private UDPTransferMode m_eUDPTransferMode;
        private ITimeProvider m_iTimeProvider;

        /// <summary>
        /// The setter changes the existing destination endpoint in place, so the next Transmit uses
        /// the new address without reopening; the receive side is unaffected.
        /// </summary>
        public IPAddress Address
        {
            get { return m_IPAddressTx; }
            set
            {
                m_IPAddressTx = value;
                m_epDestinationAddressInfo.Address = m_IPAddressTx;
            }
        }

        /// <summary>
        /// Like Address, this takes effect on the next Transmit without reopening; the bound
        /// receive port is a separate value.
        /// </summary>
        public int Port
        {
            get { return m_nTxPort; }
            set
            {
                m_nTxPort = value;
                m_epDestinationAddressInfo.Port = m_nTxPort;
            }
        }

        /// <summary>
        /// Changing the mode after construction re-resolves no address; it only changes GetName and
        /// whether Close drops a multicast group.
        /// </summary>
        public UDPTransferMode Mode
        {
            get
            {
                return(m_eUDPTransferMode);
            }
            set
            {
                m_eUDPTransferMode = value;
            }
        }
        #region Constructors
        public UDPPort(UDPTransferMode eUDPTransferMode, string sTxIPAdress, int nTxPort, int nRxPort, ITimeProvider itp)
        {
            m_iTimeProvider = itp;
            m_eUDPTransferMode = eUDPTransferMode;
            if (m_eUDPTransferMode == UDPTransferMode.Broadcast)
            {
                m_IPAddressTx = IPAddress.Broadcast;
            }
            else
            {
                m_IPAddressTx = IPAddress.Parse(sTxIPAdress);
            }
			
			m_nTxPort = nTxPort;
            m_nRxPort = nRxPort;
            m_epDestinationAddressInfo = new IPEndPoint(m_IPAddressTx, m_nTxPort);
            
            Open();
        }

        /// <summary>
        /// In Broadcast mode neither address string is parsed and the receive address stays null.
        /// The destination endpoint is built only for a non-zero transmit port, which gives a
        /// receive-only port when nTxPort is 0.
        /// </summary>
        public UDPPort(UDPTransferMode eUDPTransferMode, string sTxIPAdress, int nTxPort, string sRxIPAdress, int nRxPort, ITimeProvider itp)
        {
            m_iTimeProvider = itp;

            m_eUDPTransferMode = eUDPTransferMode;
            if (m_eUDPTransferMode == UDPTransferMode.Broadcast)
            {
                m_IPAddressTx = IPAddress.Broadcast;
            }
            else
            {
                m_IPAddressTx = IPAddress.Parse(sTxIPAdress);
                m_IPAddressRx = IPAddress.Parse(sRxIPAdress);
            }
 
            m_nTxPort = nTxPort;
 
            m_nRxPort = nRxPort;
            
            if (m_nTxPort != 0)
            {
                m_epDestinationAddressInfo = new IPEndPoint(m_IPAddressTx, m_nTxPort);
            }
 
            Open();
        }
		#endregion

		#region METHODS

        /// <summary>
        /// Can be called again to reopen: it closes any earlier sending client, and StartListening
        /// closes any earlier receiving client. Socket errors are logged, not thrown, so
        /// construction completes even when a port cannot be bound.
        /// </summary>
        public void Open()
        {
            try
            {
                if (m_UDPTransmitObj != null)
                {
                    m_UDPTransmitObj.Close();
                }

                if (m_nTxPort != 0)
                {
                    m_UDPTransmitObj = new UdpClient();
                }

                if (m_nRxPort != 0)
                {
                    StartListening();
                }

            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex, "Failed to open UDP port");
            }
        }

        /// <summary>
        /// Each client is closed in its own try, so a failure on the sending side still lets the
        /// receiving side close. The fields keep their references afterwards, so Connected still
        /// reports CONNECTED. Closing the receiving client ends the pending receive, and the
        /// callback's general catch logs it.
        /// </summary>
        public void Close()
        {
            if (m_UDPTransmitObj != null)
            {
                try
                {
                    if (m_eUDPTransferMode == UDPTransferMode.Multicast)
                    {
                        m_UDPTransmitObj.DropMulticastGroup(m_IPAddressTx);
                    }
                    m_UDPTransmitObj.Close();
                }
                catch (Exception ex)
                {
                    WindowsEvent.Log(ex, "Failed to shut down UDP transmit port");
                }
            }

            if (m_UDPReceiveObj != null)
            {
                try
                {
                    m_UDPReceiveObj.Close();
                }
                catch (Exception ex)
                {
                    WindowsEvent.Log(ex, "Failed to shut down UDP port");
                }
            }
        }

        public void Flush()
        {
            //no buffering or flush
        }

        public string GetName()
        {
            return "UDP-" + m_eUDPTransferMode.ToString() + "-"  + m_IPAddressTx.ToString() + ":" + m_nTxPort + "," + m_nRxPort;
        }

        public string GetPortType()
        {
            return "PC Network";
        }

		public ConnectionStatus Connected
		{
			get
			{
				// UDP has no connection: a port whose sockets are open counts as connected, so the
				// program's connect path accepts it.
				return (m_UDPTransmitObj != null || m_UDPReceiveObj != null) ? ConnectionStatus.CONNECTED : ConnectionStatus.UnknownStatus;
			}
		}

        public bool SendBreak(int nBreakLengthMs)
        {
            return false;
        }
		/// <summary>
		/// The timeout is ignored; UdpClient.Send returns once the datagram is handed to the
		/// socket.
		/// </summary>
		public bool Transmit(byte[] bData, int nTimeoutms)
		{
            return Transmit(bData);
		}

        /// <summary>
        /// The message ID is dropped and only the transmit time is passed on.
        /// </summary>
        public bool Transmit(byte[] bData, PTPDateTime TransmitTime, int nMessageID)
        {
            return Transmit(bData, TransmitTime);
        }

        /// <summary>
        /// The validity time is ignored, like the message ID.
        /// </summary>
        public bool Transmit(byte[] bData, PTPDateTime TransmitTime, int nMessageID, QPCDateTime ValidityTime)
        {
            return Transmit(bData, TransmitTime);
        }

        /// <summary>
        /// Both branches send at once; a transmit time other than MinValue only adds a log entry on
        /// every such call.
        /// </summary>
        public bool Transmit(byte[] bData, PTPDateTime TransmitTime)
        {
            bool bSent = false;
            if (TransmitTime != PTPDateTime.MinValue)
            {
                bSent = Transmit(bData);
                WindowsEvent.Log("UDP Port does not support scheduled comms");
            }
            else
            {
                bSent = Transmit(bData);
            }
            return bSent;
        }

        public void RtsEnable(bool bOn)
        {
        }

        public void SetBreakState(bool bOn)
        {
        }

        /// <summary>
        /// Returns true as soon as Send completes without throwing, since UDP gives no delivery
        /// confirmation. It returns false for null or empty data, for a missing sending client, or
        /// after a logged socket error.
        /// </summary>
        public bool Transmit(byte[] bData)
        {
            bool bReturn = false;

            try
            {
                if (m_UDPTransmitObj != null && bData != null && bData.Length != 0)
                {
                    m_UDPTransmitObj.Send(bData, bData.Length, m_epDestinationAddressInfo);
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex, "Failed to send data via UDP");
            }

            return bReturn;
        }

        /// <summary>
        /// ReuseAddress and non-exclusive use are set before Bind because they have no effect once
        /// the socket is bound; they let other sockets bind the same receive port. Binding to
        /// IPAddress.Any receives on every local interface.
        /// </summary>
        private void StartListening()
        {
            if (m_UDPReceiveObj != null)
            {
                m_UDPReceiveObj.Close();
            }

            m_UDPReceiveObj = new UdpClient();

            try
            {
                if (m_UDPReceiveObj != null)
                {
                    IPEndPoint ipLocalEndPoint = new IPEndPoint(IPAddress.Any, m_nRxPort);
 
                    m_UDPReceiveObj.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    m_UDPReceiveObj.ExclusiveAddressUse = false;

                    m_UDPReceiveObj.Client.Bind(ipLocalEndPoint);

                    // The receive address is only set by the six-argument constructor in a
                    // non-broadcast mode, so only that path joins a group, and only when the
                    // address is a multicast one (224-239.x.x.x); a unicast address just receives.
                    if (m_IPAddressRx != null && (m_IPAddressRx.GetAddressBytes()[0] & 0xF0) == 0xE0)
                    {
                        JoinMulticastGroup(m_UDPReceiveObj, m_IPAddressRx);
                    }

                    // The state object passed here is handed on unchanged to every later
                    // BeginReceive through ar.AsyncState.
                    m_UDPReceiveObj.BeginReceive(new AsyncCallback(DataReceived), new object());
                }
            }
            catch(Exception ex)
            {
                WindowsEvent.Log(ex.Message);
            }
        }

        /// <summary>
        /// Joins the group once for each IPv4 address of each interface that is Ethernet or
        /// loopback, is up, supports multicast and already lists multicast addresses. Other
        /// interface types, such as wireless, are skipped. A failed join on one address is logged,
        /// and the remaining addresses are still tried. With no matching interface nothing is
        /// joined and nothing is reported.
        /// </summary>
        private void JoinMulticastGroup(UdpClient udpClient, IPAddress ipMulticastAddress)
        {

            foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if ((iface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    iface.NetworkInterfaceType == NetworkInterfaceType.Loopback) &&
                    iface.GetIPProperties().MulticastAddresses.Any() &&
                    iface.SupportsMulticast &&
                    iface.OperationalStatus == OperationalStatus.Up)
                {
                    IPv4InterfaceProperties interfaceProperties = iface.GetIPProperties().GetIPv4Properties();
                    if (interfaceProperties != null)
                    {
                        IPInterfaceProperties properties = iface.GetIPProperties();

                        foreach (UnicastIPAddressInformation unicastAddress in properties.UnicastAddresses)
                        {
                            if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                try
                                {
                                    udpClient.JoinMulticastGroup(ipMulticastAddress, unicastAddress.Address);
                                }
                                catch (SocketException ex)
                                {
                                    WindowsEvent.Log(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EndReceive writes the sender's endpoint into ipLocalEndPoint, which is not used
        /// afterwards.
        /// </summary>
        private void DataReceived(IAsyncResult ar)
        {
            try
            {
                IPEndPoint ipLocalEndPoint = null;

                byte[] aByteData = m_UDPReceiveObj.EndReceive(ar, ref ipLocalEndPoint);

                List<DataByte> DataBytes = new List<DataByte>();
                // One time is read after EndReceive returns and is shared by every byte. A 3-byte
                // datagram gives three DataBytes with equal times in one DataPacket, and the time
                // reflects when the callback ran.
                QPCDateTime timeReceived = m_iTimeProvider.GetQPCTime();

                for (int i = 0; i < aByteData.Length; i++)
                {
                    DataByte db = new DataByte(aByteData[i], timeReceived);
                    DataBytes.Add(db);
                }

                // With no subscriber the bytes are discarded, but the receive is still re-armed.
                // An empty datagram still produces an empty packet for the handlers.
                if (m_DataReceivedEvent != null)
                {
                    DataPacket dp = new DataPacket(DataBytes);
                    try
                    {
                    	m_DataReceivedEvent(this, new ReceivedDataEventArgs(dp));
                    }
                    catch (Exception ex)
                    {
                        WindowsEvent.Log(ex.Message);
                    }
                }

                // The next receive is armed only after handlers return, so a slow handler delays
                // reception; handler exceptions are logged and a failed receive is re-armed, but
                // any other exception skips this call and reception stops until Open is called again.
                m_UDPReceiveObj.BeginReceive(new AsyncCallback(DataReceived), ar.AsyncState);
            }
            catch (SocketException ex)
            {
                WindowsEvent.Log(ex.Message);
                try
                {
                    m_UDPReceiveObj.BeginReceive(new AsyncCallback(DataReceived), ar.AsyncState);
                }
                catch (Exception exRearm)
                {
                    WindowsEvent.Log(exRearm.Message);
                }
            }
            catch(Exception ex)
            {
                WindowsEvent.Log(ex.Message);
            }
        }

        /// <summary>
        /// The handler is added only when a receiving client exists, that is, for a non-zero
        /// receive port. Both paths return false, so the result does not show whether the handler
        /// was added.
        /// </summary>
        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            bool bReturn = false;
 
            if (m_UDPReceiveObj != null)
            {
                m_DataReceivedEvent += RXDataHandler;
            }

            return bReturn;
        }

        /// <summary>
        /// Mirrors SubscribeForReception, including the constant false result.
        /// </summary>
        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            bool bReturn = false;

            if (m_UDPReceiveObj != null)
            {
                m_DataReceivedEvent -= RXDataHandler;
            }

            return bReturn;
        }

        /// <summary>
        /// Calls made through an ICommunicationDevice reference land here and leave both sockets
        /// open. Only the public void Close, called on a UDPPort reference, releases them.
        /// </summary>
        bool ICommunicationDevice.Close()
        {
            return false;
        }

        /// <summary>
        /// Matches Transmit, which sends at once and does not honour transmit times.
        /// </summary>
        public bool CanSchedule()
        {
            return false;
        }

        public void SetHandshaking(Handshake eHandShake)
        {
        }

        public void SetPortFunction(PortFunction ePortFunction)
        {
        }

        public bool SetTriggerType(bool bPositive)
        {
            return false;
        }

        public bool SetTriggerLength(int nLengthMicroseconds)
        {
            return false;
        }

        public bool SetDetectionPostion(bool bPreTrigger)
        {
            return false;
        }		

		public void SubscribeForIsConnected(Connected ConnectedHandler)
		{
		}

		public void UnSubscribeForIsConnected(Connected ConnectedHandler)
		{
		}

		#endregion

        /// <summary>
        /// Voltage, trigger-association and reconnect requests have no UDP meaning here and are
        /// refused or ignored.
        /// </summary>
        public bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false)
        {
            return false;
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            return false;
        }

        public void Reconnect()
        {
        }

        /// <summary>
        /// Always reads 0; the setter discards the value, so no count is kept.
        /// </summary>
        public int ReferenceCount
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// These serial-line settings report fixed values, and their setters discard whatever is
        /// assigned.
        /// </summary>
        public int BaudRate
        {
            get { return 0; }
            set { }
        }

        public int Databits
        {
            get { return 0; }
            set { }
        }

        public Parity Parity
        {
            get { return Parity.None; }
            set { }
        }

        public StopBits Stopbits
        {
            get { return StopBits.None; }
            set { }
        }

        public Handshake FlowControl
        {
            get { return Handshake.None; }
            set { }
        }
    }
}

/*
 * Implements a TCP communication device on TcpClient and NetworkStream. It either connects out to
 * a server or, when no server address is set, listens on the host's first address and takes one
 * incoming client. OpenConnection starts the asynchronous connect or accept; the completion
 * callback obtains the stream and starts a BeginRead chain, in which OnCompleteRead decodes each
 * chunk, raises the reception event on the I/O thread and re-arms the read. Writes are synchronous
 * under a lock on the stream. Timed writes are queued and released by a periodic multimedia timer
 * once the time provider's PTP clock reaches them. The m_Connected status, set by the callbacks,
 * gates reading and the early return in OpenConnection.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

using Multimedia;

using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.Time;


namespace Ixmebex.EthernetPorts
{
    public class NetworkClient : MarshalByRefObject, Ixmebex.Communication.ICommunicationDevice
    {
        #region Events
        /// <summary>
        /// Shared by every read in the chain; OnCompleteRead copies data out and clears the buffer
        /// before re-arming the read.
        /// </summary>
        private byte[] m_ReceiveBuffer = new byte[8192];

        private TcpClient m_TCPClient;
        private TcpListener m_TCPListener;
        private NetworkStream m_TCPStream;

        /// <summary>
        /// These callbacks are created in OpenConnection before any asynchronous call uses them.
        /// </summary>
        private AsyncCallback m_AsyncReadCallback;
        private AsyncCallback m_AsyncWriteCallback;
        private AsyncCallback m_AsyncConnectCallback;
        private AsyncCallback m_AsyncAcceptCallback;
        #endregion Events

        #region Member Variables
        /// <summary>
        /// A null server address selects listener mode in OpenConnection.
        /// </summary>
        private IPAddress m_ServerAddress;
        protected int m_ServerPortNumber = Int32.MinValue;
        private Ixmebex.Communication.ConnectionStatus m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;

        private Ixmebex.Communication.ReceiveData m_ReceiveDataEvent;
        private Ixmebex.Communication.Connected m_ConnectedEvent;
        /// <summary>
        /// Set only on the outgoing-connect path, so it stays empty in listener mode.
        /// </summary>
        private string m_sInterfaceAddress = string.Empty;
        /// <summary>
        /// Guards the scheduled-transmission list shared by Transmit and the timer tick.
        /// </summary>
        private object m_Lock = new object();

        protected ITimeProvider m_TimeProvider;
        
        #endregion Member Variables

        
        /// <summary>
        /// Collects the due items of one tick so they are removed after enumeration has finished.
        /// </summary>
        private List<ScheduledData> RemoveList = new List<ScheduledData>();

        private Multimedia.Timer m_TXScheduler = new Multimedia.Timer();
        private List<ScheduledData> m_ScheduledData = new List<ScheduledData>();

        /// <summary>
        /// Starts connecting at once. The constructor returns before the connection completes, and
        /// the Connected status reports progress.
        /// </summary>
        public NetworkClient(IPAddress ipAddress, int nPort, ITimeProvider itp)
        {
            m_ServerAddress = ipAddress;
            m_ServerPortNumber = nPort;
            m_TimeProvider = itp;

            m_TXScheduler.Mode = TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;
            m_TXScheduler.Tick += new EventHandler(m_TXScheduler_Elapsed);

            OpenConnection();
        }

        /// <summary>
        /// Opens nothing; Connect starts the connection.
        /// </summary>
        public NetworkClient()
        {
            m_TXScheduler.Mode = TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;

            m_TXScheduler.Tick += new EventHandler(m_TXScheduler_Elapsed);
        }

        /// <summary>
        /// On each timer tick, under m_Lock, executes every queued item whose PTP time has been
        /// reached, then removes them in a second pass. With items at 500 and 900 ticks and a clock
        /// at 700, only the first is sent. Without a time provider, nothing is sent and items stay
        /// queued. Exceptions are swallowed.
        /// </summary>
        private void m_TXScheduler_Elapsed(Object sender, EventArgs e)
        {
            lock (m_Lock)
            {
                PTPDateTime currentTime;

                if (m_TimeProvider != null)
                {
                    currentTime = m_TimeProvider.GetPTPTime();
                    try
                    {
                        foreach (ScheduledData sd in m_ScheduledData)
                        {
                            if (currentTime.Ticks >= sd.TransmissionTime.Ticks)
                            {
                                sd.Execute();
                                RemoveList.Add(sd);
                            }
                        }

                        foreach (ScheduledData sdrem in RemoveList)
                        {
                            m_ScheduledData.Remove(sdrem);
                        }

                        RemoveList.Clear();
                    }
                    catch(Exception)
                    { }
                }
            }
        }
        #region IcommunicationDevice

        public void RtsEnable(bool bOn)
        {
            
        }

        /// <summary>
        /// Does nothing until a stream exists.
        /// </summary>
        public void Flush()
        {
            if (m_TCPStream != null)
            {
                m_TCPStream.Flush();
            }
        }

        /// <summary>
        /// Local IPv4 address recorded by OnCompleteConnect; empty before a connection and in
        /// listener mode.
        /// </summary>
        public string GetInterfaceName()
        {
            return m_sInterfaceAddress;
        }

        /// <summary>
        /// Stores the target and calls OpenConnection, which returns at once while the status is
        /// connected. A new address therefore takes effect only once the current connection is no
        /// longer marked connected.
        /// </summary>
        public void Connect(IPAddress ipAddress, int nPort)
        {
            m_ServerAddress = ipAddress;
            m_ServerPortNumber = nPort;

            OpenConnection();
        }

        /// <summary>
        /// Indicates whether the TCP connection is open or not
        /// </summary>
        /// <returns>true if the connection is open, false if it is closed</returns>
        public bool IsOpen()
        {
            // Reads TcpClient.Connected, which reflects the last socket operation, so it can
            // differ from the Connected status property. Any exception yields false.
            bool bRetVal = false;

            try
            {
                if (m_TCPClient != null)
                {
                    if (m_TCPClient.Client != null)
                    {
                        bRetVal = m_TCPClient.Connected;

                    }
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// In progress until OnCompleteConnect or OnCompleteAccept runs; set to error after some
        /// callback failures and to not connected when reading ends.
        /// </summary>
        public Ixmebex.Communication.ConnectionStatus Connected
        {
            get { return m_Connected; }
        }

        /// <summary>
        /// Clearing the status first stops OpenConnection from returning early, so a new connect or
        /// listen attempt is always made.
        /// </summary>
        public void ReConnect()
        {
            m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
            OpenConnection();
        }

        public virtual bool Transmit(Byte[] DataToWrite, int nTimeoutms)
        {
            return Transmit(DataToWrite);
        }

        /// <summary>
        /// Synchronous write that blocks until the stream accepts all the bytes. Returns false with
        /// no stream, null data, a disconnected client or a failed write. Write errors are
        /// swallowed and leave the status unchanged.
        /// </summary>
        public virtual bool Transmit(Byte[] DataToWrite)
        {
            bool bRetVal = false;

            if (m_TCPStream != null)
            {
                if (DataToWrite != null && m_TCPClient.Connected && m_TCPStream.CanWrite)
                {
                    try
                    {


                        // The lock serializes writes from callers and from the scheduler's timer
                        // thread, so two Write calls never run on the stream at once.
                        lock (m_TCPStream)
                        {
                            m_TCPStream.Write(DataToWrite, 0, DataToWrite.Length);
                        }

                        bRetVal = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// A null lease keeps the remoted object alive for as long as the process runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void UnSubscribeForIsConnected(Ixmebex.Communication.Connected ConnectedHandler)
        {
            m_ConnectedEvent -= ConnectedHandler;
        }

        public bool Close()
        {
            return true;
        }

        #endregion IcommunicationDevice

        /// <summary>
        /// Returns at once only when the status is connected; from not connected, in progress or
        /// error, it begins a new attempt. The status is set to in progress before the asynchronous
        /// call and is moved on only by the callbacks, except that an exception outside the inner
        /// try blocks resets it to not connected. In listener mode, the first address returned for
        /// the local host name is used, and exactly one BeginAcceptTcpClient call is made.
        /// </summary>
        private void OpenConnection()
        {
            if (m_Connected == Ixmebex.Communication.ConnectionStatus.eCONNECTED)
            {
                return;
            }

            try
            {
                Close();

                m_AsyncReadCallback = new AsyncCallback(OnCompleteRead);
                m_AsyncWriteCallback = new AsyncCallback(OnCompleteWrite);
                m_AsyncConnectCallback = new AsyncCallback(OnCompleteConnect);
                m_AsyncAcceptCallback = new AsyncCallback(OnCompleteAccept);

                m_Connected = Ixmebex.Communication.ConnectionStatus.eCONNECTION_IN_PROGRESS;

                if (m_ServerAddress == null)
                {
                    // Index 0 throws if the host name resolves to no address; the outer catch then
                    // marks the client not connected.
                    IPAddress ipAddress = Dns.GetHostAddresses(Dns.GetHostName())[0];

                    m_TCPListener = new TcpListener(ipAddress, m_ServerPortNumber);

                    m_TCPListener.Start();

                    if (m_TCPListener != null)
                    {
                        try
                        {
                            m_TCPListener.BeginAcceptTcpClient(m_AsyncAcceptCallback, m_TCPListener);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    m_TCPClient = new TcpClient();

                    if (m_TCPClient != null)
                    {
                        m_TCPClient.NoDelay = true;

                        try
                        {
                             // An exception from BeginConnect is ignored here and leaves the
                             // status at in progress.
                             m_TCPClient.BeginConnect(m_ServerAddress, m_ServerPortNumber, m_AsyncConnectCallback, m_TCPClient);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs on an I/O thread when the connect attempt ends. Under lock(this), it completes the
        /// connect, takes the stream, records the local address as the text before the colon of
        /// address:port, arms the first read and only then marks the client connected. Because
        /// OnCompleteRead takes the same lock, a read completing on another thread waits until the
        /// status is set. The connected event is raised after the lock is released.
        /// </summary>
        private void OnCompleteConnect(IAsyncResult asyncResult)
        {
            bool bIsConnected;
            TcpClient tcpClient;
            try
            {
                bIsConnected = false;
                lock (this)
                {
                    if (asyncResult != null)
                    {
                        tcpClient = (TcpClient)asyncResult.AsyncState;

                        try
                        {
                            if (tcpClient != null && tcpClient.Client != null)
                            {
                                // EndConnect is called first. A failed attempt throws here and
                                // sets the status to not connected.
                                tcpClient.EndConnect(asyncResult);
                                if (tcpClient.Connected)
                                {

                                    m_TCPStream = tcpClient.GetStream();

                                    if (m_TCPStream != null)
                                    {
                                        // Uses the field rather than the callback's client; they
                                        // are the same object for the connect started by the
                                        // latest OpenConnection.
                                        string sLocalEndPoint = m_TCPClient.Client.LocalEndPoint.ToString();

                                        string[] strOuter;

                                        char[] sSeps = new char[] { ':' };

                                        strOuter = sLocalEndPoint.Split(sSeps);

                                        if (strOuter.Length > 0)
                                        {
                                            m_sInterfaceAddress = strOuter[0];
                                        }

                                        m_TCPStream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, m_AsyncReadCallback, m_TCPStream);

                                        m_Connected = Ixmebex.Communication.ConnectionStatus.eCONNECTED;

                                        bIsConnected = true;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
                        }
                    }
                }

                if (bIsConnected)
                {
                    if (m_ConnectedEvent != null)
                    {
                        m_ConnectedEvent(this, null);
                    }
                }
            }
            catch (Exception)
            {
                m_Connected = Ixmebex.Communication.ConnectionStatus.eERROR;
            }
        }

        /// <summary>
        /// Completes the single pending accept and adopts the accepted client as the connection. No
        /// further accept is issued here. On this path no interface address is recorded and no
        /// connected event is raised, and the status is set before the first read is armed.
        /// </summary>
        private void OnCompleteAccept(IAsyncResult asyncResult)
        {
            TcpListener listener;
            TcpClient tcpClient;
            
            try
            {
                lock (this)
                {
                    if (asyncResult != null)
                    {
                        listener = (TcpListener)asyncResult.AsyncState;
                        tcpClient = listener.EndAcceptTcpClient(asyncResult);
                        m_TCPClient = tcpClient;

                        if (tcpClient.Connected)
                        {
                            m_TCPStream = tcpClient.GetStream();

                            if (m_TCPStream != null)
                            {
                                m_Connected = Ixmebex.Communication.ConnectionStatus.eCONNECTED;

                                m_TCPStream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, m_AsyncReadCallback, m_TCPStream);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_Connected = Ixmebex.Communication.ConnectionStatus.eERROR;
            }
        }

        /// <summary>
        /// Each completed read runs under lock(this) and only while the status is connected; a
        /// callback arriving after disconnect does nothing and ends the chain. Zero bytes, meaning
        /// the peer closed, or an EndRead failure marks the client not connected, and the chain
        /// stops without a new read.
        /// </summary>
        private void OnCompleteRead(IAsyncResult asyncResult)
        {
            try
            {
                lock (this)
                {
                    NetworkStream networkStream = (NetworkStream)asyncResult.AsyncState;

                    if (m_Connected == Ixmebex.Communication.ConnectionStatus.eCONNECTED)
                    {
                        int nBytesread = 0;

                        try
                        {
                            if (m_TCPStream != null)
                            {
                                if (networkStream.CanRead)
                                {
                                    nBytesread = networkStream.EndRead(asyncResult);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
                        }
                        if (nBytesread <= 0)
                        {
                            m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
                        }
                        if (nBytesread > 0)
                        {
                            // For example, 12 bytes read gives a 12-byte copy, and then the whole
                            // 8192-byte buffer is cleared before reuse.
                            byte[] bData = new byte[nBytesread];

                            Array.Copy(m_ReceiveBuffer, bData, nBytesread);
                            Array.Clear(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length);

                            DataPacket dpk = null;

                            try
                            {
                                dpk = DecodeData(bData);
                            }
                            catch (Exception)
                            {
                            }

                            // Handlers run on the I/O thread while lock(this) is held. A slow
                            // handler therefore delays the next read and holds up the connect and
                            // accept callbacks.
                            if (m_ReceiveDataEvent != null && dpk != null)
                            {
                                m_ReceiveDataEvent(this, new ReceivedDataEventArgs(dpk));
                            }

                            if (m_TCPStream != null && m_TCPStream.CanRead)
                            {
                                try
                                {
                                    // Re-arms with the same stream as state to continue the chain;
                                    // if the read cannot be started, the client is marked not
                                    // connected.
                                    m_TCPStream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, m_AsyncReadCallback, asyncResult.AsyncState);
                                }
                                catch (Exception)
                                {
                                    m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;
                                }
                            }
                            else
                            {
                                m_Connected = Ixmebex.Communication.ConnectionStatus.eERROR;
                            }
                            
                            
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_Connected = Ixmebex.Communication.ConnectionStatus.eERROR;
            }
        }

        /// <summary>
        /// Completes a BeginWrite whose state is the stream; a failure marks the status as error.
        /// </summary>
        private void OnCompleteWrite(IAsyncResult asyncResult)
        {
            try
            {
                if (asyncResult != null)
                {
                    NetworkStream networkStream = (NetworkStream)asyncResult.AsyncState;

                    if (networkStream != null)
                    {
                        networkStream.EndWrite(asyncResult);
                    }
                }
            }
            catch (Exception)
            {
                m_Connected = Ixmebex.Communication.ConnectionStatus.eERROR;
            }
        }

        /// <summary>
        /// Reads the time once per byte, so a 4-byte chunk makes four clock reads and its bytes can
        /// carry different times. Without a time provider, the local clock is used. Derived classes
        /// can override this method to build the packet differently.
        /// </summary>
        protected virtual DataPacket DecodeData(byte[] bBytes)
        {
            List<DataByte> bytes = new List<DataByte>();

            foreach (byte b in bBytes)
            {
                if (m_TimeProvider != null)
                {
                    bytes.Add(new DataByte(b, m_TimeProvider.GetQPCTime()));
                }
                else
                {
                    bytes.Add(new DataByte(b, new QPCDateTime(DateTime.Now)));
                }
            }

            return new DataPacket(bytes);
        }

        public IPAddress IPAddress
        {
            get { return m_ServerAddress; }
        }

        public int DataPort
        {
            get { return m_ServerPortNumber; }
        }

        /// <summary>
        /// Formats as address:port; a null address formats as empty text, leaving only the colon
        /// and the port.
        /// </summary>
        public string GetName()
        {
            return string.Format("{0}:{1}", m_ServerAddress, m_ServerPortNumber.ToString());
        }

        public string GetPortType()
        {
            return "Ethernet";
        }

        /// <summary>
        /// Sends a fixed ASCII command ending in CR LF through the immediate Transmit and returns
        /// that write's result; the requested length is not used.
        /// </summary>
        public bool SendBreak(int nBreakLengthMs)
        {
            return Transmit(Encoding.ASCII.GetBytes("UNLK\r\n"));
        }

        public void SetBreakState(bool bOn)
        {

        }

        /// <summary>
        /// A time other than PTPDateTime.MinValue queues the data for the timer tick and starts the
        /// timer if it is idle; MinValue writes at once. Returns true in both cases, even if the
        /// immediate write fails.
        /// </summary>
        public bool Transmit(byte[] DataToWrite, PTPDateTime TransmissionTime)
        {
            bool bRetVal = false;

            if (TransmissionTime != PTPDateTime.MinValue)
            {
                if (!m_TXScheduler.IsRunning)
                {
                    m_TXScheduler.Start();
                }

              
                lock (m_Lock)
                {
                    m_ScheduledData.Add(new ScheduledData(TransmissionTime, DataToWrite, this));
                }
            }
            else
            {
                Transmit(DataToWrite);
            }

            bRetVal = true;

            return bRetVal;
        }

        public bool UnSubscribeForReception(Ixmebex.Communication.ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent -= RXDataHandler;

            return true;
        }

        /// <summary>
        /// Handlers are called on the I/O thread from OnCompleteRead while its lock is held.
        /// </summary>
        public bool SubscribeForReception(Ixmebex.Communication.ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent += RXDataHandler;

            return true;
        }

        public void SubscribeForIsConnected(Ixmebex.Communication.Connected ConnectedHandler)
        {
            m_ConnectedEvent += new Ixmebex.Communication.Connected(ConnectedHandler);
        }

        public bool SetUtcOperation(bool bOn)
        {
            return false;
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

        public bool SetPortVoltage(Voltages eVoltage, bool bPermanent)
        {
            return false;
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            return false;
        }

        #region Member Properties
        /// <summary>
        /// Serial-port properties: the getters return fixed values and the setters ignore the
        /// value.
        /// </summary>
        public int ReferenceCount
        {
            get
            {
                return 0;

            }
            set
            {
            }
        }

        public int BaudRate
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        public int Databits
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        public Parity Parity
        {
            get
            {
                return Parity.None;
            }
            set
            {
            }
        }

        public StopBits Stopbits
        {
            get
            {
                return StopBits.None;
            }
            set
            {
            }
        }


        #endregion Member Properties
        /// <summary>
        /// The message ID is not used.
        /// </summary>
        public bool Transmit(byte[] bData, PTPDateTime TransmitTime, int nMessageID)
        {
            return Transmit(bData, TransmitTime);
        }

        /// <summary>
        /// Same as ReConnect.
        /// </summary>
        public void Reconnect()
        {
            ReConnect();
        }

        public void SetHandshaking(Handshake eHandShake) { }
        public Handshake FlowControl { get { return Handshake.None; } set { } }
    }
}

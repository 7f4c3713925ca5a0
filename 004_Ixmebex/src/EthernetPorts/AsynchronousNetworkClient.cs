/*
 * Implements a TCP client device over a raw IPv4 socket, with receiving and sending split across
 * threads. Connect opens the socket and waits up to five seconds for ConnectCallback to report
 * success. It then starts a self-rearming BeginReceive chain: ReceiveCallback puts each chunk into
 * a BlockingCollection, and a thread-pool loop in ServiceReceiveQueue drains it, timestamps it
 * through DecodeData and raises the reception event. Outgoing data goes out at once through
 * BeginSend, or, when a PTP time is given, is queued and released by a periodic multimedia timer
 * once the time provider's clock reaches it. A failure on the connect, receive or send path calls
 * Close, which resets the status, stops the drain loop and drops the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Multimedia;
using Ixmebex.Communication;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Ixmebex.EthernetPorts
{

    /// <summary>
    /// Carries the socket and its receive buffer through BeginConnect and BeginReceive as the async
    /// state, so the callbacks reach both from one object. The same buffer is reused for every
    /// receive on that socket, so ReceiveCallback must copy data out before it re-arms the receive.
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// Upper bound on the bytes delivered by one receive; every BeginReceive asks for the full
        /// buffer length.
        /// </summary>
        public const int BufferSize = 16348;
        private Socket m_workSocket = null;

        private byte[] m_DataBuffer = new byte[BufferSize];

        public StateObject(Socket workSocket)
        {
            this.m_workSocket = workSocket;
        }
        public Socket WorkSocket
        {
            get { return m_workSocket; }
        }
        public byte[] DataBuffer
        {
            get { return m_DataBuffer; }
            set { m_DataBuffer = value; }
        }
    }


    /// <summary>
    /// Serial-only members such as baud rate, parity, trigger and voltage settings are accepted but
    /// ignored, or they return false or fixed values.
    /// </summary>
    public class AsynchronousNetworkClient : MarshalByRefObject, Ixmebex.Communication.ICommunicationDevice, IDisposable
    {
        /// <summary>
        /// Maximum wait, in milliseconds, for a previous drain loop to exit before a new one is
        /// queued.
        /// </summary>
        private const int _THREAD_TIMEOUT = 1000;
        /// <summary>
        /// Signalled while no drain loop is running. It starts set, ServiceReceiveQueue resets it
        /// on entry and sets it on exit, and StartDataServiceThread waits on it.
        /// </summary>
        private ManualResetEvent m_ThreadFinished = new ManualResetEvent(true);

        /// <summary>
        /// Transmissions waiting for their PTP time, guarded by locking the list itself. RemoveList
        /// holds the due items of one timer tick between the execute pass and the removal pass,
        /// because the list cannot be changed while it is being enumerated.
        /// </summary>
        private List<ScheduledData> m_ScheduledData = new List<ScheduledData>();
        private List<ScheduledData> RemoveList = new List<ScheduledData>();

        #region Events

        private Ixmebex.Communication.ReceiveData m_ReceiveDataEvent;
        private int m_SubscriptionCount = 0;
        
        /// <summary>
        /// Set by ConnectCallback on success; it is auto-reset, so the wait in Connect consumes the
        /// signal.
        /// </summary>
        private AutoResetEvent connectDone = new AutoResetEvent(false);
        private ManualResetEvent receiveDone = new ManualResetEvent(false);
        #endregion Events


        /// <summary>
        /// Drives m_TXScheduler_Elapsed. The first scheduled Transmit starts it, and it is stopped
        /// only in Dispose.
        /// </summary>
        private Multimedia.Timer m_TXScheduler = new Multimedia.Timer();


        #region Member Variables
        private Ixmebex.Communication.ConnectionStatus m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;



        protected ITimeProvider m_TimeProvider;

        private Socket m_Socket = null;



        private Ixmebex.Communication.Connected m_ConnectedEvent;


        /// <summary>
        /// While true, the drain loop keeps running; once cleared, the loop exits within one 100 ms
        /// take timeout. m_ByteStream below is the hand-off between the socket's receive callback
        /// and that loop.
        /// </summary>
        private bool m_bServiceByteStream;
        private BlockingCollection<byte[]> m_ByteStream = new BlockingCollection<byte[]>();
        #endregion Member Variables

        /// <summary>
        /// Placeholder values until a constructor or Connect sets the target.
        /// </summary>
        private IPAddress m_IPAddress = IPAddress.None;
        private int m_nServerPort = Int32.MinValue;

        /// <summary>
        /// Connects immediately, so construction can block for up to five seconds while waiting for
        /// the server.
        /// </summary>
        public AsynchronousNetworkClient(IPAddress ipAddress, int nPort, ITimeProvider itp)
        {
            m_IPAddress = ipAddress;
            m_nServerPort = nPort;
            m_TimeProvider = itp;
            m_TXScheduler.Mode = TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;

            m_TXScheduler.Tick += new EventHandler(m_TXScheduler_Elapsed);

            Open();
        }

        /// <summary>
        /// Leaves the client unconnected; Connect must be called before any data can flow.
        /// </summary>
        public AsynchronousNetworkClient()
        {
            m_TXScheduler.Mode = TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;
            m_TXScheduler.Tick += new EventHandler(m_TXScheduler_Elapsed);
        }

        #region IDisposable Member
        /// <summary>
        /// The drain loop flag is cleared and the transmit timer is stopped before the socket is
        /// closed.
        /// </summary>
        public void Dispose()
        {
            m_bServiceByteStream = false;
            if (m_TXScheduler.IsRunning)
            {
                m_TXScheduler.Stop();
            }
            Close();
        }
        #endregion IDisposable Members

        #region Service Thread
        /// <summary>
        /// Replaces any running drain loop. Clearing the flag makes an existing loop leave within
        /// about 100 ms and set m_ThreadFinished, and only then is a new loop queued. If no loop is
        /// running, the event is already set and the wait returns at once. If the old loop does not
        /// exit within one second, no new loop starts and the timeout is logged.
        /// </summary>
        private void StartDataServiceThread()
        {
            StopDataServiceThread();  // always stop the current thread!

            if (m_ThreadFinished.WaitOne(_THREAD_TIMEOUT))
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ServiceReceiveQueue), m_ByteStream);
            }
            else
            {
                WindowsEvent.Log("Timed out waiting for receive thread to start");
            }
            
        }

        /// <summary>
        /// RTS has no counterpart on a TCP connection; the call does nothing.
        /// </summary>
        public void RtsEnable(bool bOn)
        {
            
        }

        /// <summary>
        /// Only clears the flag; it does not wait for the loop to finish.
        /// </summary>
        private void StopDataServiceThread()
        {
            m_bServiceByteStream = false;
        }
        #endregion Service Thread

        #region Connection functions
        /// <summary>
        /// Serialized by lock(this). A call made while the socket is connected returns without
        /// changing the stored target. The drain loop is started before the socket opens, so
        /// received chunks have a consumer as soon as receiving begins. If ConnectCallback does not
        /// signal within 5000 ms, or any exception occurs, the finally block calls Close, which
        /// also stops the drain loop that was just started.
        /// </summary>
        public void Connect(IPAddress ipAddress, int nPort)
        {
            bool bConnected = false;

            lock (this)
            {
                if (m_Socket != null && m_Socket.Connected)
                {
                    return; // Already connected so ignore request
                }

                try
                {
                    m_IPAddress = ipAddress;
                    m_nServerPort = nPort;

                    StartDataServiceThread();

                    m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    m_Socket.NoDelay = true;
                    
                    StateObject state = new StateObject(m_Socket);


                    if (state.WorkSocket != null)
                    {
                        // Set before BeginConnect, so a fast ConnectCallback's eCONNECTED is not
                        // overwritten.
                        m_Connected = Ixmebex.Communication.ConnectionStatus.eCONNECTION_IN_PROGRESS;
                        state.WorkSocket.BeginConnect(new IPEndPoint(ipAddress, nPort), new AsyncCallback(ConnectCallback), state);

                        // ConnectCallback runs on another thread and does not take this lock, so
                        // waiting here while holding the lock does not block it.
                        if (connectDone.WaitOne(5000))
                        {
                            // The first receive is armed only after the connection is confirmed;
                            // ReceiveCallback re-arms every later one.
                            state.WorkSocket.BeginReceive(state.DataBuffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);

                            if (m_ConnectedEvent != null)
                            {
                                m_ConnectedEvent(this, null);
                            }
                            bConnected = true;
                        }
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    if (!bConnected)
                    {
                        Close();
                    }
                }
            }
        }

        private void Open()
        {
            Connect(m_IPAddress, m_nServerPort);
        }

        /// <summary>
        /// Reports the local IPv4 address of the connected socket. LocalEndPoint prints as
        /// address:port, so the text before the first colon is taken. Returns an empty string when
        /// there is no connected socket.
        /// </summary>
        public string GetInterfaceName()
        {
            string sName = string.Empty;

            if (m_Socket != null && m_Socket.Connected)
            {
                string sLocalEndPoint = m_Socket.LocalEndPoint.ToString();

                string[] strOuter;

                char[] sSeps = new char[] { ':' };

                strOuter = sLocalEndPoint.Split(sSeps);

                if (strOuter.Length > 0)
                {
                    sName = strOuter[0];
                }
            }

            return sName;

        }

        /// <summary>
        /// Reads the status field, not the socket, so it becomes true only after ConnectCallback
        /// has run and becomes false as soon as Close runs.
        /// </summary>
        public bool IsOpen()
        {
            bool bOpen = false;
            if (Connected == Ixmebex.Communication.ConnectionStatus.eCONNECTED)
            {
                bOpen = true;
            }

            return bOpen;
        }

        // Callback method used by BeginConnect method.
        private void ConnectCallback(IAsyncResult ar)
        {
            // Runs on an I/O thread when the connect attempt ends. On a refused or failed attempt,
            // EndConnect throws, so the status change and the signal are skipped. The finally
            // block then closes the client, and the wait in Connect times out.
            bool bConnected = false;

            try
            {
                // Retrieve the work socket	from the state object.
                StateObject state = (StateObject)ar.AsyncState;

                if (state != null && state.WorkSocket != null)
                {
                    // Complete the connection.
                    state.WorkSocket.EndConnect(ar);

                    m_Connected = Ixmebex.Communication.ConnectionStatus.eCONNECTED;

                    // Signal that the connection has been made.
                    connectDone.Set();

                    bConnected = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (!bConnected)
                {
                    Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Stamps every byte of one received chunk with a single time, read once before the loop
        /// from the time provider's QPC clock, or from the local clock when there is no provider.
        /// For a 3-byte chunk, all three DataBytes share one timestamp. Derived classes can
        /// override this method to build the packet differently.
        /// </summary>
        protected virtual DataPacket DecodeData(byte[] bBytes)
        {
            List<DataByte> bytes = new List<DataByte>();

            QPCDateTime TimeStamp;

            if (m_TimeProvider != null)
            {
                TimeStamp = m_TimeProvider.GetQPCTime();
            }
            else
            {
                TimeStamp = new QPCDateTime(DateTime.Now);
            }

            foreach (byte b in bBytes)
            {
                bytes.Add(new DataByte(b, TimeStamp));
            }

            return new DataPacket(bytes);
        }

        /// <summary>
        /// Runs on an I/O thread for each completed receive. A positive count is copied into a new
        /// array of exactly that size; for example, 20 bytes read gives a 20-byte array. The copy
        /// is needed because the shared buffer is overwritten by the next receive, which is
        /// re-armed right after the hand-off. A count of zero means the peer closed its side, so
        /// the client closes; any exception also closes it.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            bool bSucceeded = true;

            try
            {
                StateObject state = (StateObject)ar.AsyncState;

                if (state != null)
                {
                    Socket handler = state.WorkSocket;

                    // If the socket is no longer connected, the callback neither ends nor re-arms
                    // the receive, and the chain stops.
                    if (handler != null && handler.Connected)
                    {
                        int nBytesRead = handler.EndReceive(ar);

                        if (nBytesRead > 0)
                        {
                            byte[] bData = new byte[nBytesRead];
                            Array.Copy(state.DataBuffer, bData, nBytesRead);

                            m_ByteStream.Add(bData);

                            handler.BeginReceive(state.DataBuffer, 0, StateObject.BufferSize, SocketFlags.None,
                            new AsyncCallback(ReceiveCallback), state);
                        }
                        else
                        {
                            Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                bSucceeded = false;
            }
            finally
            {
                if (!bSucceeded)
                {
                    Close();
                }
            }

        }

        /// <summary>
        /// Thread-pool loop that decodes and publishes received chunks in arrival order. The 100 ms
        /// take timeout lets it see the cleared flag even when no data arrives. Event handlers run
        /// on this thread. An exception from decoding or from a handler is logged, and the loop
        /// continues with the next chunk.
        /// </summary>
        private void ServiceReceiveQueue(object o)
        {
            
            // Marks a loop as running before the flag is set, so StartDataServiceThread waits for
            // this loop to finish.
            m_ThreadFinished.Reset();
            m_bServiceByteStream = true;
            while (m_bServiceByteStream)
            {
                try
                {
                    byte[] byData;
                    if (m_ByteStream.TryTake(out byData, 100))
                    {
                        DataPacket dpk = DecodeData(byData);

                        if (m_ReceiveDataEvent != null && dpk != null)
                        {
                            m_ReceiveDataEvent(this, new ReceivedDataEventArgs(dpk));
                        }
                    }
                }
                catch (Exception e)
                {
                    WindowsEvent.Log(e.ToString());
                }
            }
            m_ThreadFinished.Set();

        }

        /// <summary>
        /// Completes a BeginSend whose state is the socket itself; a failed send closes the client.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            bool bSucceeded = true;
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                if (client != null)
                {
                    // Complete sending the data to the remote device.
                    client.EndSend(ar);
                }
            }
            catch (Exception)
            {
                bSucceeded = false;
            }
            finally
            {
                if (!bSucceeded)
                {
                    Close();
                }
            }
        }


        /// <summary>
        /// Does nothing; Transmit hands data straight to BeginSend.
        /// </summary>
        public void Flush()
        {

        }

        /// <summary>
        /// Returns the server address as text, or an empty string if the address is null.
        /// </summary>
        public string GetName()
        {
            string sName = string.Empty;
            if (m_IPAddress != null)
            {
                sName = m_IPAddress.ToString();
            }
            return sName;
        }

        public string GetPortType()
        {
            return string.Format("TCP\\IP");
        }

        /// <summary>
        /// Reports failure; no break is sent on this transport.
        /// </summary>
        public bool SendBreak(int nBreakLengthMs)
        {
            return false;
        }

        public void SetBreakState(bool bOn)
        {
            
        }

        public bool Transmit(byte[] bData, PTPDateTime TransmitTime, int nMessageID)
        {
            return Transmit(bData, TransmitTime);
        }

        /// <summary>
        /// A transmission time other than PTPDateTime.MinValue queues the data for
        /// m_TXScheduler_Elapsed and starts the timer if it is idle; MinValue sends at once.
        /// Returns true in both cases, whether or not the immediate send started.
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

                lock (m_ScheduledData)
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

        /// <summary>
        /// The timeout is not used; the send is asynchronous.
        /// </summary>
        public bool Transmit(byte[] byteData, int nTimeoutms)
        {
            return Transmit(byteData);
        }

        /// <summary>
        /// Returns true once BeginSend has started, not when the bytes have gone out; completion
        /// and its errors are handled in SendCallback. Returns false with no socket, and a socket
        /// that is no longer connected is closed.
        /// </summary>
        public bool Transmit(byte[] byteData)
        {
            bool bSucceeded = true;
            bool bRetVal = false;

            if (m_Socket != null && m_Socket != null)
            {


                try
                {
                    if (m_Socket.Connected)
                    {
                        m_Socket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), m_Socket);
                        bRetVal = true;
                    }
                    else
                    {
                        Close();
                    }
                }
                catch (Exception)
                {
                    bSucceeded = false;
                }
                finally
                {
                    if (!bSucceeded)
                    {
                        Close();
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Reports success even when the handler was not subscribed, because removing an absent
        /// delegate changes nothing.
        /// </summary>
        public bool UnSubscribeForReception(Ixmebex.Communication.ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent -= RXDataHandler;
           
            m_SubscriptionCount--;

            return true;
        }

        /// <summary>
        /// Handlers are called on the drain loop's thread-pool thread, one chunk at a time.
        /// </summary>
        public bool SubscribeForReception(Ixmebex.Communication.ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent += RXDataHandler;

            m_SubscriptionCount++;

            return true;
        }

        /// <summary>
        /// Can be called from any callback thread and more than once. It resets the status first,
        /// tells the drain loop to stop, shuts the socket down in both directions while it is still
        /// connected, and then closes it. Errors during shutdown are ignored. The socket reference
        /// is always cleared, so later Transmit calls return false until Connect succeeds again.
        /// </summary>
        public bool Close()
        {
            bool bSucceeded = true;

            m_Connected = Ixmebex.Communication.ConnectionStatus.eNOT_CONNECTED;

            StopDataServiceThread();

            try
            {
                if (m_Socket != null)
                {
                    if (m_Socket.Connected)
                    {
                        m_Socket.Shutdown(SocketShutdown.Both);
                    }

                    m_Socket.Close();
                }
            }
            catch (Exception)
            {
            }

            m_Socket = null;

            return bSucceeded;
        }

        public void SetHandshaking(Handshake eHandShake)
        {
        }

        public bool SetUtcOperation(bool bOn)
        {
            return false;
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

        public void SubscribeForIsConnected(Ixmebex.Communication.Connected ConnectedHandler)
        {
            m_ConnectedEvent += new Ixmebex.Communication.Connected(ConnectedHandler);
        }

        public void UnSubscribeForIsConnected(Ixmebex.Communication.Connected ConnectedHandler)
        {
            m_ConnectedEvent -= ConnectedHandler;
        }

        public bool SetPortVoltage(Voltages eVoltage, bool bPermanent)
        {
            return false;
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            return false;
        }


        /// <summary>
        /// Closes first, because Connect ignores the request while a connected socket exists.
        /// </summary>
        public void Reconnect()
        {
            Close();
            Connect(m_IPAddress, m_nServerPort);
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
                return Int32.MinValue;

            }
            set
            {
            }
        }

        public int BaudRate
        {
            get
            {
                return Int32.MinValue;
            }
            set
            {
            }
        }

        public int Databits
        {
            get
            {
                return Int32.MinValue;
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
                return StopBits.One;
            }
            set
            {
            }
        }

        public Handshake FlowControl
        {
            get
            {
                return Handshake.None;
            }
            set
            {
            }
        }

        /// <summary>
        /// Written by Connect, ConnectCallback and Close, and read by IsOpen.
        /// </summary>
        public Ixmebex.Communication.ConnectionStatus Connected
        {
            get { return m_Connected; }
        }
        #endregion Member Properties



        /// <summary>
        /// On each timer tick, under the list lock, reads the PTP clock, executes every queued item
        /// whose time has been reached, and removes those items in a second pass. For items at 1000
        /// and 2000 ticks and a clock at 1500, only the first is sent and removed. Without a time
        /// provider, nothing is sent and items stay queued. Exceptions are swallowed.
        /// </summary>
        private void m_TXScheduler_Elapsed(Object sender, EventArgs e)
        {
            lock (m_ScheduledData)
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
                    catch (Exception)
                    { }
                }
            }
        }




        /// <summary>
        /// Does nothing.
        /// </summary>
        public void SetPortFunction(PortFunction ePortFunction)
        {

  
        }
    }
}

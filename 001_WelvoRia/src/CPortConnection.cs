/*
 * Manages one communication port, which may be a comms-factory device, a TCP socket or an SSH-fed
 * device, chosen by the m_szType string. Connect subscribes the receive handler or opens the
 * socket and starts asynchronous reads. CommsDeviceRxHandler and OnCompleteRead turn incoming
 * bytes into text lines, raw binary blocks or DLE/STX/ETX framed telegrams and post them to
 * CEventMediator as CCommsTelegram events, either directly or through m_InputStream, which
 * ServiceReceiveQueue drains on a thread-pool worker. A 500 ms timer counts down
 * m_RefreshDisplayCnt, which each receive resets, to detect a lost connection and flush a partial
 * line. bTimerLock keeps the timer tick out while a receive is being handled.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Drawing;
using Ixmebex.Communication;
using System.Collections.Concurrent;
using Microsoft.Win32.SafeHandles;
using SSH;
using WelvoRia;
using Ixmebex_6G_Terminal_System;

public partial class CPortConnection
{
    public string m_TestArray;
    /// <summary>
    /// Path of the settings file that TimerTick deletes just before terminating the process on a
    /// transmit timeout.
    /// </summary>
    public string m_szSettingsFile;
    /// <summary>
    /// The constructor replaces "//" and "\\" in this prefix with "_".
    /// </summary>
    public string m_szPortPrefix;

    /// <summary>
    /// Receive-side de-stuffing state: DLE seen, previous byte, frame write index. It is created
    /// only for byte-stuffed or GDT ports, and the framed receive path dereferences it.
    /// </summary>
    public CByteStuffing m_cByteStuffing;

    /// <summary>
    /// When true, received timestamps are converted to local time. It is false whenever NSH is
    /// connected at construction.
    /// </summary>
    public bool m_bConvertToLocal;
    /// <summary>
    /// Binary ports post raw byte blocks as EVENT_RECEIVED_BINARY_DATA instead of splitting the
    /// data into lines.
    /// </summary>
    public bool m_bBinaryPort;
    public bool m_bByteStuffedPort;
    public bool m_bGDTConnection;
    /// <summary>
    /// While true, CommsDeviceRxHandler discards all incoming data after resetting the activity
    /// countdown.
    /// </summary>
    public bool m_bBootLoaderCommsEnabled;
    /// <summary>
    /// When true, each completed text line is echoed to m_SerialLoopBack with a CR appended.
    /// </summary>
    public bool m_bLoopBack;
    public System.IO.Ports.SerialPort m_SerialPort;
    public System.IO.Ports.SerialPort m_SerialLoopBack;
    /// <summary>
    /// Set by Connect when the device name contains "iWand" or "iWAND". It changes how SendBreak
    /// resets the device, skips the delay in Close and excludes the port from the timer's
    /// lost-connection check.
    /// </summary>
    public bool m_biWandandUSB;


    /// <summary>
    /// Queue of complete text lines with their receive time. CommsDeviceRxHandler fills it,
    /// ServiceReceiveQueue drains it, and Connect recreates it for SSH and comms-factory ports.
    /// </summary>
    public BlockingCollection<CQueuedInput> m_InputStream;
    /// <summary>
    /// Loop flag of ServiceReceiveQueue. Clearing it ends the worker within one 100 ms take
    /// timeout.
    /// </summary>
    public bool m_bServiceByteStream;
    /// <summary>
    /// StartDataServiceThread waits on this before queuing a worker. Connect creates it already
    /// signalled.
    /// </summary>
    public ManualResetEvent m_ThreadFinished;
    /// <summary>
    /// Last voltage requested through this object, in volts (0, 24 or 48). GetPortVoltage reports
    /// it without querying the device.
    /// </summary>
    private int m_nVoltage;

    /// <summary>
    /// When set, the raw bytes of every packet received here are posted as EVENT_SEND_TELEGRAM
    /// addressed to this port.
    /// </summary>
    private CPortConnection m_poPairedPort;
    
    /// <summary>
    /// Countdown decremented on each timer tick while non-zero. Zero means idle, and reaching zero
    /// from one terminates the application for most ports.
    /// </summary>
    private int m_nTransmitting;
    private CPortConnectionDetails m_cPortStoreDetails;
    /// <summary>
    /// Passed to the magic-packet reset and sent as the trailing flag byte of the UDP packet.
    /// SendBreak(int) clears it when it finishes.
    /// </summary>
    private bool m_bBreakStayInBootLoader;
    /// <summary>
    /// MAC address as a hex string. A non-empty value makes SendBreak use a magic-packet reset
    /// instead of a line break.
    /// </summary>
    private string m_MACAddress;
    

    /// <summary>
    /// Port role. It selects the event each text telegram is posted as and enables trigger
    /// handling.
    /// </summary>
    private CPortConnectionType m_EType;

    /// <summary>
    /// Set while TimerTick or CommsDeviceRxHandler runs. A tick that finds it set skips all of its
    /// work, including both countdowns.
    /// </summary>
    private bool bTimerLock;
    
    private System.Timers.Timer m_SerialTimer;
    /// <summary>
    /// Activity countdown. Each receive sets it to 3 and each tick decrements it. The
    /// lost-connection check and the partial-line flush run only on a tick that finds it at zero or
    /// below, so the first check comes about four ticks (1.5 to 2 s) after the last data, then
    /// every three ticks while the port stays silent.
    /// </summary>
    private int m_RefreshDisplayCnt;
    private IAsyncResult m_SerialAsyncResult;
    private AsyncCallback m_AsyncSerialReadCallback;
    private AsyncCallback m_AsyncSerialWriteCallback;
    private System.Net.Sockets.TcpClient m_tcpClient;
    private NetworkStream m_NetworkStream;
    private string m_Address;
    private int m_Port;
    private string m_szType;
    private string m_DeviceName;
    /// <summary>
    /// Text received after the last line terminator, carried over to the next receive or flushed by
    /// TimerTick.
    /// </summary>
    private string m_szRxBuffer;
    /// <summary>
    /// Boxed DateTime of the chunk that started the current partial line, or null. TimerTick clears
    /// it after a flush.
    /// </summary>
    private System.ValueType m_RxBufferTime;
    private AsyncCallback m_AsyncReadCallback;
    /// <summary>
    /// For socket ports, the 1048575-byte read buffer that each BeginRead reuses. For framed
    /// comms-device ports, it holds the stuffed bytes the de-stuffing loop works through.
    /// </summary>
    private byte[] m_rxSocketdata;
    /// <summary>
    /// De-stuffed frame accumulator of 65535 bytes, written at m_cByteStuffing.nInputBufferWrIndex.
    /// </summary>
    private byte[] m_rxSocketdataByteStuffed;

    /// <summary>
    /// Emptied by EnableBootLoaderComms and DiscardInBuffer.
    /// </summary>
    private byte[] m_RxArray;

    private ICommunicationDevice m_CommsDevice;
    private ReceiveData m_ReceiveData;
    private Connected m_IsConnected;


    private CommsFactoryInterface m_commsFactoryRef;
    private SSHInterface m_ssh = null;

    private int m_testcnt;


    /// <summary>
    /// Stores the configuration and decides local-time conversion from the NSH state. It starts the
    /// 500 ms timer at once, so TimerTick can run before Connect, and it allocates de-stuffing
    /// state only for framed ports.
    /// </summary>
    public CPortConnection(
            ICommunicationDevice device,
            bool bBinary,
            CommsFactoryInterface CommsFactoryInterface,
            string name,
            CPortConnectionType type,
            string macaddress,
            CPortConnectionDetails cPortStoreDetails,
            bool bGDTConnection,
            bool bByteStuffedPacketised,
            string szSettingsFile,
            string szPortPrefix
            )
    {

        m_szSettingsFile = szSettingsFile;
        m_szPortPrefix = szPortPrefix;
        
        m_bBinaryPort = bBinary;
        m_bByteStuffedPort = bByteStuffedPacketised;
        m_bGDTConnection = bGDTConnection;
        m_cPortStoreDetails = cPortStoreDetails;
        m_EType = type;
        m_DeviceName = name;
        m_CommsDevice = device;
        m_commsFactoryRef = CommsFactoryInterface;

        // Both separators become underscores; for example "a//b\\c" ends as "a_b_c".
        string szFixed = m_szPortPrefix.Replace("//", "_");
        m_szPortPrefix = szFixed;
        m_szPortPrefix = szFixed.Replace("\\", "_");


        m_ssh = null;

        m_MACAddress = macaddress;

        m_nTransmitting = 0;
        
        //  ------------------------------------------------------------------------------------
        //  Allow NSH to be connected but project not wish to use on this port.
        if(m_commsFactoryRef.IsNSHConnected() == true)
            m_bConvertToLocal = false;
        else
            m_bConvertToLocal = true;
        
        m_bBootLoaderCommsEnabled = false;
        
        // Comms-factory is the default type. SetSSHInterface can switch it to "SSH", which must
        // happen before Connect because Connect branches on this string.
        m_szType = "COMMSFACTORYDEVICE";
        m_bLoopBack = false;

        m_testcnt = 0;

        bTimerLock = false;
        m_RefreshDisplayCnt = 2; // Initialise timer to show communications
        //  ----------------------------------------------------
        m_SerialTimer = new System.Timers.Timer(500);
        m_SerialTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerTick);
        m_SerialTimer.Enabled = true;

        m_bBreakStayInBootLoader = false;

        m_poPairedPort = null;
        
        // Framed ports need the de-stuffing state and frame buffer. On other ports m_cByteStuffing
        // stays null.
        if (m_bByteStuffedPort || m_bGDTConnection)
        {
            m_cByteStuffing = new CByteStuffing();
            m_rxSocketdataByteStuffed = new Byte[65535];
        }
        m_nVoltage = 0;

        m_biWandandUSB = false;

        return;
    }



    //----------------------------------------------------------------------------
    //  Subscribes to the device (SSH or comms factory) or opens the socket connection.
    //
    public bool Connect()
    {

        // The SSH path subscribes only for reception and starts the queue worker. It does not
        // subscribe for connection changes or set the port voltage.
        if (m_szType == "SSH" )
        {
            m_ReceiveData = new ReceiveData(this.CommsDeviceRxHandler);
            m_CommsDevice.SubscribeForReception(m_ReceiveData);
            m_InputStream = new BlockingCollection<CQueuedInput>();
            m_ThreadFinished = new ManualResetEvent(true);
            this.StartDataServiceThread();

        }
        else if (m_szType == "SOCKET")
        {
            try
            {
                // Any earlier client and stream are closed first, so a repeated Connect replaces
                // the previous socket.
                if (null != m_tcpClient)
                    m_tcpClient.Close();

                if (null != m_NetworkStream)
                    m_NetworkStream.Close();

                
                {
                    // The TcpClient constructor connects synchronously. A failure throws into the
                    // catch below, which reports it and returns false.
                    m_tcpClient = new System.Net.Sockets.TcpClient(m_Address, m_Port);
                    m_tcpClient.NoDelay = false;
                    m_NetworkStream = m_tcpClient.GetStream();
                    m_AsyncReadCallback = this.OnCompleteRead;
                    // Array.Resize on a null array allocates a new one of the requested size.
                    Array.Resize<Byte>(ref m_rxSocketdata, 1048575);
                    NetworkStream stream = m_NetworkStream;
                    byte[] rxArray = m_rxSocketdata;
                    // Passing the stream as the async state lets OnCompleteRead end this read and
                    // start the next one on the same stream.
                    stream.BeginRead(rxArray, 0, rxArray.Length, m_AsyncReadCallback, stream);
                }

            }

            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Question,
                                                                   MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }

        }
        else if (m_szType == "COMMSFACTORYDEVICE")
        {
            {
                 m_ReceiveData = new ReceiveData(this.CommsDeviceRxHandler);

                 m_CommsDevice.SubscribeForReception(m_ReceiveData);

                 m_IsConnected = new Connected(this.CommsDeviceConnectedHandler);
                 m_CommsDevice.SubscribeForIsConnected(m_IsConnected);

                 // Every comms-factory connect powers the port at 48 V and records that in
                 // m_nVoltage.
                 m_CommsDevice.SetPortVoltage(Ixmebex.Communication.Voltages.V48, false);
                 m_nVoltage = 48;


                 // The name test covers exactly the two spellings shown, nothing else.
                 if (this.m_DeviceName.Contains("iWand") || (this.m_DeviceName.Contains("iWAND")))
                 {
                     m_biWandandUSB = true;
                 }
                 
                // A fresh queue is made on each connect; StartDataServiceThread then queues the
                // worker that drains it.
                m_InputStream = new BlockingCollection<CQueuedInput>();
                m_ThreadFinished = new ManualResetEvent(true);
                this.StartDataServiceThread();

            }
        }
        else
        {
            // An unrecognised type returns false without touching any state.
            return false;
        }

        return true;
    }


    //----------------------------------------------------------------------------

    public bool Close()
    {

        // Socket ports close the client and stream, but the timer keeps running.
        if (m_szType == "SOCKET")
        {
            //  ----------------
            //  Close networking
            if (null != m_tcpClient)
                m_tcpClient.Close();

            if (null != m_NetworkStream)
                m_NetworkStream.Close();

        }
        else if (m_szType == "COMMSFACTORYDEVICE")
        {
            if (m_CommsDevice != null)
            {
                // Stopping the timer first means no further lost-connection checks run against a
                // device being torn down.
                m_SerialTimer.Stop();
                m_CommsDevice.UnSubscribeForReception(m_ReceiveData);
                // Port power is switched off before the port is released.
                m_CommsDevice.SetPortVoltage(Ixmebex.Communication.Voltages.Off, false);
                m_nVoltage = 0;

                // The 100 ms pause is skipped for iWand USB devices.
                if(!m_biWandandUSB)
                    Thread.Sleep(100);

                // After the factory disconnects the port, m_CommsDevice is cleared, so any later
                // use needs a fresh device from ConnectToPort, as SendBreak obtains.
                m_commsFactoryRef.DisconnectPort(m_DeviceName);

                m_CommsDevice = null;

                // Clearing the flag makes ServiceReceiveQueue exit after its current 100 ms take
                // attempt. Close returns true on every path.
                m_bServiceByteStream = false;
            }
        }

        return true;
    }





    /// <summary>
    /// Records whether the device should stay in its boot loader, then delegates. The flag is read
    /// by the magic-packet paths and cleared when SendBreak(int) returns.
    /// </summary>
    public void SendBreak(bool bStayInBootLoader, int Length)
    {
        m_bBreakStayInBootLoader = bStayInBootLoader;
        SendBreak(Length);
    }



    public void SendBreak(int Length)
    {


        // Only comms-factory ports act on a break. For other types this call only clears the
        // boot-loader flag.
        if (m_szType == "COMMSFACTORYDEVICE")
        {



            // A non-empty MAC chooses a magic-packet reset. With no MAC, iWand USB devices are
            // power-cycled and all other devices receive a line break.
            if (m_MACAddress != "") // Only using magic packet if a Mac address is set. And activated for certain projects
            {
                // For non-UDP devices the port is closed, a reset packet goes to the host and port
                // parsed from the device name, and after 5 s the port is reopened. The name is
                // expected as "host:port"; for example "host:4001" gives port 4001.
                if (!m_DeviceName.Contains("UDP"))
                {
                    Close();
                    Thread.Sleep(50);

                    WOL.CMagicPacketReset m_Wol = new WOL.CMagicPacketReset();

                    char[] delimiterChars = { ':' };
                    string[] words = m_DeviceName.Split(delimiterChars);

                    int port = 0;
                    // If the part after the colon is not a number, TryParse leaves port at 0.
                    int.TryParse(words[1], out port);

                    WOL.CMagicPacketReset.Reset(m_MACAddress, m_bBreakStayInBootLoader, words[0], port);
                    Thread.Sleep(5000);

                    // A new device reference is taken from the factory, then Connect subscribes to
                    // it again and restarts the queue worker.
                    m_CommsDevice = m_commsFactoryRef.ConnectToPort(m_DeviceName);

                    this.Connect();

                }
                else
                {
                    
                        //  Using UDP broadcast to reset terminal addressing Mac address
                        //  ascii protocol
                        int i = 0;
                        // The UDP path builds a Wake-on-LAN style packet: 6 bytes of 0xFF, the 6
                        // MAC bytes repeated 16 times, then one flag byte. That is 6 + 96 + 1 =
                        // 103 bytes, written into a 1024-byte scratch buffer.
                        Byte[] rxArray = new Byte[1024];

                        do
                        {
                            rxArray[i] = 0xFF;
                            i++;
                        } while (i < 6);


                        // j counts the 16 MAC repetitions. The inner loop emits the 6 bytes of one
                        // copy, restarting at the first hex pair each time.
                        uint j = 16;
                        int nIndex = 0;
                        uint n;
                        do
                        {
                            nIndex = 0;
                            n = 6;
                            do
                            {
                                // Must be byte here, not uint

                                byte b = (byte)int.Parse(m_MACAddress.Substring(nIndex, 2), System.Globalization.NumberStyles.HexNumber);
                                rxArray[i] = b;

                                i++;
                                nIndex = nIndex + 2; ;
                                n--;
                            } while (n > 0);
                            j--;
                        } while (j > 0);

                        // The final byte tells the device whether to stay in its boot loader: 0xFF
                        // for yes, 0x00 for no.
                        if (m_bBreakStayInBootLoader)
                        {
                            rxArray[i] = 0xFF;
                            i++;
                        }
                        else
                        {
                            rxArray[i] = 0x00;
                            i++;
                        }

                        // Trims the scratch buffer to the bytes written (103) before sending
                        // through this port's Write.
                        Array.Resize<Byte>(ref rxArray, i);
                        this.Write(rxArray, null, false, false);

                        if (m_bBreakStayInBootLoader)
                        {
                            // Staying in the boot loader gets an extra 2 s pause before returning.
                            Thread.Sleep(2000);
                        }
                }
            }
            else
            {
                // iWand can only run UDP and CFG magic Packets. We have to cut the USB connection
                // Set the iWand into Break state, wait then CLOSE!
                // Wait for three seconds then RECONNECT!

                if (this.m_biWandandUSB)
                {
                    // iWand USB: the line is held in break for 10 ms, then the port is closed
                    // (powered off and disconnected), and after 3 s it is reopened.
                    this.m_CommsDevice.SetBreakState(true);

                    Thread.Sleep(10);
                    this.Close();

                    // Magic number at 3 seconds. Anything sooner and the Port is not reconnectable
                    Thread.Sleep(3000);

                    // If the factory cannot reopen the port, m_CommsDevice stays null and the user
                    // is told to reconnect by hand.
                    ICommunicationDevice localCommsDevice = m_commsFactoryRef.ConnectToPort(m_DeviceName);
                    m_CommsDevice = localCommsDevice;
                    if (localCommsDevice != null)
                    {
                        this.Connect();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Could not re-establish connection to iWand. Disconnect, then unplug USB and re-connect");
                    }
                }
                else
                {
                    // All other devices get a plain break of the requested length from the comms
                    // device.
                    m_CommsDevice.SendBreak(Length);
                }

            }

        }

        // Clearing the flag here makes any later break that comes straight through this overload
        // default to a normal reset.
        m_bBreakStayInBootLoader = false;
    }



    public bool IsGDT()
    {
        return this.m_bGDTConnection;
    }

    public bool CanAcceptMagicPacketReset()
    {
        // True only when the MAC string is neither empty nor "0".
        if (m_MACAddress != "" && m_MACAddress!="0")
            return true;
        else
            return false;
    }

    

    public bool IsIWANDUSB()
    {
        return m_biWandandUSB;
    }

    /// <summary>
    /// Besides storing the interface, switching m_szType to "SSH" changes Connect's path and
    /// removes the port from the timer's fatal-error and lost-connection checks.
    /// </summary>
    public void SetSSHInterface(SSHInterface ted)
    {
        m_ssh = ted;
        m_szType = "SSH";
    }

    //  ----------------------------------------------------------------------------
    //
    //  GetPortName()
    //
    //  Get the remote device name. Wireshark analysis expects it to be the IP address
    //
    //  poConnectPort.m_DeviceName = "xxx.xxx.xxx.xx";
    //  or 
    //  poConnectPort.m_DeviceName = "COM1"
    //
   
    public string GetPortName()
    {
        // SSH and socket ports report an empty name.
        if (this.m_szType == "COMMSFACTORYDEVICE")
        {
            return m_DeviceName;
        }
        else
            return "";
    }


    
    //  ----------------------------------------------------------------------------
    //
    //  GetPortBaudRate()
    //
    //  Get the baud rate of the comms factory device
    //
   
    public int GetPortBaudRate()
    {
        // Other types report 0. This reads the rate from m_CommsDevice, which must be set; Close
        // clears it.
        if (this.m_szType == "COMMSFACTORYDEVICE")
        {
            return m_CommsDevice.BaudRate;
        }
        else
            return 0;
    }


    /// <summary>
    /// The argument is stored as given: true makes CommsDeviceRxHandler ignore all incoming data.
    /// m_RxArray is emptied only when it already exists.
    /// </summary>
    public void EnableBootLoaderComms(bool bDisable)
    {
        if (m_RxArray != null)
        {
            Array.Resize<Byte>(ref m_RxArray, 0);
        }

        m_bBootLoaderCommsEnabled = bDisable;
    }


    //----------------------------------------------------------------------------

    public bool ChangeBaudRate()
    {
        // Shows a modal dialog seeded with the current rate, then applies the entered text.
        // Convert.ToInt32 throws on non-numeric text.
        if (m_szType == "COMMSFACTORYDEVICE")
        {
            CSerialPortDialog dlg = new CSerialPortDialog(m_DeviceName, m_CommsDevice.BaudRate);
            dlg.ShowDialog();
            m_CommsDevice.BaudRate = Convert.ToInt32(dlg.m_BaudRate.Text);

            // The same text is copied into the port's stored details.
            m_cPortStoreDetails.szBaudRate = dlg.m_BaudRate.Text;

            return true;
        }
        else
            return false;
    }

        /// <summary>
        /// Ignored for non-comms-factory ports or when no device is attached.
        /// </summary>
        public void SetBaudRate(int val)
    {
        if (m_szType == "COMMSFACTORYDEVICE")
        {
            if (m_CommsDevice != null)
            {
                m_CommsDevice.BaudRate = val;
            }
        }
    }




    /// <summary>
    /// Clearing the flag first ends any earlier worker loop; the new worker sets it back to true
    /// when it starts. If m_ThreadFinished stays unsignalled for 1 s, no worker is queued.
    /// </summary>
    public void StartDataServiceThread()
    {
        m_bServiceByteStream = false;

        if (m_ThreadFinished.WaitOne(1000))
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ServiceReceiveQueue), m_InputStream);
        }
    }

    public void StopDataServiceThread()
    {
        m_bServiceByteStream = false;
    }

    /// <summary>
    /// Polls with a 100 ms timeout so that a cleared flag is noticed within that time. The state
    /// argument is not read; the loop uses the m_InputStream field.
    /// </summary>
    public void ServiceReceiveQueue(Object o)
    {
        m_bServiceByteStream = true;

        while (m_bServiceByteStream)
        {
            CQueuedInput item = null;
            try
            {
                if (m_InputStream.TryTake(out item, 100))
                {
                    // Any exception while posting is swallowed, so one bad item does not stop the
                    // loop.
                    PostCommsEvent(item);
                }

            }
            catch (Exception e)
            {

            }
        }
    }


    /// <summary>
    /// May return null after Close or after a failed iWand reconnect.
    /// </summary>
    public ICommunicationDevice GetCommsDevice()
    {
        return m_CommsDevice;
    }


    public void DiscardInBuffer()
    {
        // Array.Resize on a null array yields an empty array, so this works before any data has
        // arrived.
        Array.Resize<Byte>(ref m_RxArray, 0);
        m_testcnt = 0;
    }


    public void SetRtsState(bool bOn)
    {
        // RTS is driven only on comms-factory ports.
        if (m_szType == "COMMSFACTORYDEVICE")
        {
            m_CommsDevice.RtsEnable(bOn);
        }
    }


    public string GetPortType()
    {
        // Maps the port role to a display string. Roles not listed return an empty string.
        switch (this.m_EType)
        {
            case CPortConnectionType.PORT_TYPE_CAL_TX:
                return "CALTX";
                break;
            case CPortConnectionType.PORT_TYPE_CAL_RX:
                return "CALRX";
                break;
            case CPortConnectionType.PORT_TYPE_GPSFEED:
                return "GPSFEED";
                break;
            case CPortConnectionType.PORT_TYPE_ATTITUDE:
                return "ATTITDUE";
                break;
            case CPortConnectionType.PORT_TYPE_TRIGGER:
                return "TRIGGER";
                break;
            default:
                return "";
                break;
        }
    }


    /// <summary>
    /// The argument is ignored. It only gives this overload a different signature from the
    /// string-returning one, because C# cannot overload on return type alone.
    /// </summary>
    public CPortConnectionType GetPortType(bool bDummy)
    {
        return m_EType;
    }



    public void SetPortVoltage(int voltage)
    {
        if (m_szType == "COMMSFACTORYDEVICE")
        {
            // Only 0, 48 and 24 are acted on. Any other value leaves both the hardware and
            // m_nVoltage unchanged.
            if (voltage == 0)
            {
                m_CommsDevice.SetPortVoltage(Ixmebex.Communication.Voltages.Off, false);
                m_nVoltage = 0;
            }
            else if (voltage == 48)
            {
                m_CommsDevice.SetPortVoltage(Ixmebex.Communication.Voltages.V48, false);
                m_nVoltage = 48;
            }
            else if (voltage == 24)
            {
                m_CommsDevice.SetPortVoltage(Ixmebex.Communication.Voltages.V24, false);
                m_nVoltage = 24;
            }
        }
    }


    public int GetPortVoltage()
    {
        return m_nVoltage;
    }

    public CPortConnectionDetails GetPortStoreDetails()
    {
        return m_cPortStoreDetails;
    }

    //****************************************************
    // PAIRING MECHANISM
    //****************************************************
    // This is a symetrical mechanism that allows one port to be paired to another ( or 2  bi-directional ports )
    public bool AddPairing(CPortConnection pPort)
    {
        // Only this port's reference is set, replacing any earlier pairing. A two-way pairing
        // needs AddPairing called on both ports. It always returns true.
        m_poPairedPort = pPort;
        return true;
    }

    public bool RemovePairing()
    {
        // Clears only this side of the pairing.
        m_poPairedPort = null;
        return true;
    }

    //* Is this port paired?
    public bool IsPaired()
    {
        if (m_poPairedPort != null)
            return true;
        else
            return false;
    }

    // Get the paired Port
    public CPortConnection GetPairedPort()
    {
        return m_poPairedPort;
    }


    public string GetName()
    {
        return m_DeviceName;
    }


    //----------------------------------------------------------------------------

    private void TimerTick(object sender, System.Timers.ElapsedEventArgs e)
    {
        // The lock also keeps ticks out while CommsDeviceRxHandler is running. A skipped tick does
        // not decrement either countdown.
        if (bTimerLock == false)
        {
            bTimerLock = true;

            // Add guard window to show text on screen. 

            switch (m_nTransmitting)
            {
                case 0: // SET to zero when a telegram has been sent ( not a transmission of a new telegram)
                    break;
                default:
                    // When the transmit countdown runs out, the application shows an error,
                    // deletes its settings file and exits. Ports named exactly "NANO" or "UDP" and
                    // SSH ports are exempt; the names are compared whole, not searched.
                    m_nTransmitting = m_nTransmitting - 1;
                    if (m_nTransmitting == 0)
                    {
                        if (this.m_DeviceName != "NANO" && this.m_DeviceName != "UDP" && this.m_szType != "SSH")
                        {
                            System.Windows.Forms.MessageBox.Show("Fatal error communicating with Serial port, application is going to terminate, check the serial ports settings with Windows Device Manager ", "6G Terminal Error", MessageBoxButtons.OK, MessageBoxIcon.Question,
                                                                                                                                                                                   MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                            if (File.Exists(m_szSettingsFile))
                            {
                                File.Delete(m_szSettingsFile);
                            }

                            Environment.Exit(0);

                        }
                    }
                    break;

            }





            // The lost-connection check needs a silent countdown and an attached device. It is
            // skipped for "NANO", iWand USB and SSH ports.
            if ((m_RefreshDisplayCnt <= 0) && (m_CommsDevice != null) && (this.m_DeviceName != "NANO") && !m_biWandandUSB && m_szType != "SSH")
            {
                // A closed device raises a message and EVENT_PORT_CLOSED. Because the countdown
                // resets to 3 below, the alert repeats every three ticks while the device stays
                // closed and silent.
                if (ConnectionStatus.Closed ==  m_CommsDevice.Connected)
                {
                    System.Windows.Forms.MessageBox.Show("Lost Connection to device", "Error", MessageBoxButtons.OK, MessageBoxIcon.Question,
                                                                                                                                                                           MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    CCommsTelegram pCommsTelegram = new CCommsTelegram(this);
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_CLOSED, pCommsTelegram);
                }

                m_RefreshDisplayCnt = 3; // Ensures a telegram received every half a second

                // Flush any partial telegram still held in the receive buffer

                if (m_szRxBuffer != null && m_szRxBuffer.Length > 0)
                {
                    PostCommsEvent(m_szRxBuffer, m_RxBufferTime);
                    m_RxBufferTime = null;

                    m_szRxBuffer = m_szRxBuffer.Remove(0, m_szRxBuffer.Length);

                }
            }



            // On ports excluded from the check above, this keeps decreasing below zero.
            m_RefreshDisplayCnt = m_RefreshDisplayCnt - 1;

            bTimerLock = false;
        }
    }






    /// <summary>
    /// Builds a frame of DLE STX 0x00 STX, then the data with each 0x10 doubled, then an XOR
    /// checksum seeded with 0x02 (also doubled if it equals 0x10), then DLE ETX. The base length of
    /// 7 is 4 header bytes, 1 checksum byte and 2 trailer bytes. For data {0x41, 0x10} the checksum
    /// is 0x02^0x41^0x10 = 0x53 and the frame is 10 02 00 02 41 10 10 53 10 03.
    /// </summary>
    private byte[] CreateByteStuffedPacket(byte[] data)
    {
        short nIndex;
        byte[] sdBuffer;
        int nLen, i;
        sbyte cCheckSum = 0x02;

        nLen = 7;

        int n = 0;
        byte ch;
        // Byte stuff the outgoing telegram data
        if (0 < data.Length)
        {
            do
            {
                ch = data[n];

                cCheckSum = (sbyte)(ch ^ cCheckSum);

                if (ch == 0x10)
                    nLen++;


                nLen++;
                n++;
            } while (n != data.Length);

            // A checksum equal to DLE also needs a stuffing byte. Empty data keeps the checksum at
            // 0x02 and a length of 7.
            if (cCheckSum == 0x10)
                nLen++;
        }


        sdBuffer = new byte[nLen];

        sdBuffer[0] = 0x10;
        sdBuffer[1] = 0x02;
        sdBuffer[2] = 0x00;
        sdBuffer[3] = 0x02;

        nIndex = 4;

        i = 0;
        if (0 < data.Length)
        {
            do
            {
                if (data[i] == 0x10)
                {
                    sdBuffer[nIndex] = 0x10;
                    nIndex++;
                }
                sdBuffer[nIndex] = data[i];
                nIndex++;
                i++;
            } while (i < data.Length);
        }
        sdBuffer[nIndex] = (byte)cCheckSum;
        nIndex++;


        if (cCheckSum == 0x10)
        {
            sdBuffer[nIndex] = 0x10;
            nIndex++;
        }

        sdBuffer[nIndex] = 0x10;
        sdBuffer[nIndex + 1] = 0x03;
        return sdBuffer;
    }



    /// <summary>
    /// Builds a GDT frame: DLE STX '&lt;', then the data with each 0x10 doubled, then '&gt;', four
    /// ASCII hex digits of a 16-bit additive checksum seeded with 0x7A, and DLE ETX. The base
    /// length of 10 is 3 header, 1 '&gt;', 4 checksum and 2 trailer bytes. For data {0x41}:
    /// 0x7A+0x41 = 0xBB, giving "00BB" and the frame 10 02 3C 41 3E 30 30 42 42 10 03.
    /// </summary>
    private byte[] CreateGDTByteStuffedPacket(byte[] data)
    {
        short nIndex;
        byte[] sdBuffer;
        int nLen, i;
        ushort cCheckSum = 0x7A;
        // Calculate length first, ignore ETX, we never byte stuff that character anyway
        nLen = 10;

        int n = 0;
        byte ch;

        // Byte stuff the outgoing telegram data
        if (0 < data.Length)
        {
            do
            {
                ch = data[n];

                // The checksum covers the unstuffed data only and wraps modulo 65536 in the
                // ushort, so X4 always yields exactly four digits.
                cCheckSum += ch;

                if (ch == 0x10)
                    nLen++;


                nLen++;
                n++;
            } while (n != data.Length);
        }


        sdBuffer = new byte[nLen];

        sdBuffer[0] = 0x10;
        sdBuffer[1] = 0x02;
        sdBuffer[2] = 0x3C;

        nIndex = 3;

        i = 0;
        if (0 < data.Length)
        {
            do
            {
                if (data[i] == 0x10)
                {
                    sdBuffer[nIndex] = 0x10;
                    nIndex++;
                }
                sdBuffer[nIndex] = data[i];
                nIndex++;
                i++;
            } while (i < data.Length);
        }

        sdBuffer[nIndex] = 0x3E;
        nIndex++;


        StringBuilder sb = new StringBuilder();
        // The format adds a trailing space, but only the first four characters are copied. Hex
        // digits are never 0x10, so the checksum needs no stuffing.
        sb.AppendFormat("{0:X4} ", cCheckSum);

        //  Must be 4 bytes long. Just to appease the GDT console :0
        byte[] checkSum = Encoding.ASCII.GetBytes(sb.ToString());

        sdBuffer[nIndex] = checkSum[0];
        nIndex++;
        sdBuffer[nIndex] = checkSum[1];
        nIndex++;
        sdBuffer[nIndex] = checkSum[2];
        nIndex++;
        sdBuffer[nIndex] = checkSum[3];
        nIndex++;

        sdBuffer[nIndex] = 0x10;
        sdBuffer[nIndex + 1] = 0x03;

        return sdBuffer;
    }




    //*** Socket Stuff ****************************************************************

    private void OnCompleteRead(IAsyncResult asyncResult)
    {
        byte[] temp = null;

        try
        {
            // The state is the NetworkStream passed to BeginRead, so the same stream is ended and
            // re-armed.
            NetworkStream strm = (NetworkStream)asyncResult.AsyncState;
            if (strm != null && strm.CanRead)
            {
                //
                int nBytesRead = strm.EndRead(asyncResult);
                // Any completed read, even one of zero bytes, resets the activity countdown.
                m_RefreshDisplayCnt = 3; // Ensures a telegram received every half a second

                if (nBytesRead > 0)
                {
                    // Socket data is stamped with the factory's clock at arrival, not with a
                    // device timestamp.
                    System.DateTime td = m_commsFactoryRef.GetDateTime(m_bConvertToLocal);

                    CCommsTelegram pCommsTelegram = null;


                    var gdt = td;

                    if (this.m_bBinaryPort == true)
                    {

                        temp = null;
                        // The bytes are copied out because the shared read buffer is overwritten
                        // by the next read. Array.Resize on null allocates the new array.
                        Array.Resize<Byte>(ref temp, nBytesRead);
                        Array.Copy(this.m_rxSocketdata, temp, nBytesRead);


                        pCommsTelegram = new CCommsTelegram(this, td, temp);

                        // Binary ports post the same telegram both as a character event and as
                        // binary data.
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_CHARACTOR, pCommsTelegram);
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_BINARY_DATA, pCommsTelegram);
                    }
                    else
                    {

                        //  Do NOT use Unicode! Chars used in calibration of AIM files will not work!
                        string szConvertedString = Encoding.ASCII.GetString(this.m_rxSocketdata);
                        // The whole 1 MB buffer is decoded, then cut back to the bytes actually
                        // read and stripped of NUL characters at both ends.
                        if (nBytesRead < szConvertedString.Length)
                            szConvertedString = szConvertedString.Remove(nBytesRead);

                        char[] trimChars = { '\0' };
                        szConvertedString = szConvertedString.Trim(trimChars);

                        //  While we are on the network thread add data to string buffer and search for telegrams

                        m_szRxBuffer = m_szRxBuffer + szConvertedString;


                        pCommsTelegram = new CCommsTelegram(this, td);
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_CHARACTOR, pCommsTelegram);
                        // Each CR ends a line: the text before it is posted with the arrival time
                        // and the CR is removed. Empty lines are skipped, and a LF after the CR
                        // starts the next line. For example "AB\r\nCD\r" posts "AB" and "\nCD".
                        // The remainder waits in m_szRxBuffer.
                        while(true)
                        {
                            int indexOfCR = m_szRxBuffer.IndexOf('\r');
                            if (indexOfCR < 0)
                                break;

                           string  szPrefix = null;
                            szPrefix = m_szRxBuffer.Substring(0, indexOfCR);

                            m_szRxBuffer = m_szRxBuffer.Remove(0, indexOfCR + 1);

                            if (indexOfCR != 0)
                            {
                                PostCommsEvent(szPrefix, gdt);
                            }

                        }

                    }
                }

                // The next read is started only after this buffer has been processed, because it
                // reuses the same array. A zero-byte read also re-arms.
                temp = this.m_rxSocketdata;
                strm.BeginRead(temp, 0, temp.Length, m_AsyncReadCallback, asyncResult.AsyncState);
            }
        }
        catch (System.Exception excep)
        {
            // Any exception posts EVENT_PORT_CLOSED and shows the error. No new read is started,
            // so reception on this socket stops.
            CCommsTelegram pCommsTelegram = new CCommsTelegram(this);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_CLOSED, pCommsTelegram);

            System.Windows.Forms.MessageBox.Show(excep.ToString(), "Socket Connection Lost");
        }
    }




    //*** Serial port Stuff ***********************************************************


    //-----------------------------------------------------
    //  New form of comms API gives us a serial port as an object.

    private void CommsDeviceRxHandler(object o, EventArgs e)
    {
        // Holding the lock keeps TimerTick out while this packet is processed. Every exit must
        // clear it again.
        bTimerLock = true;
        ReceivedDataEventArgs rc = (ReceivedDataEventArgs)e;

        // Bytes arriving reset the activity countdown, even in boot-loader mode.
        m_RefreshDisplayCnt = 3;


        // ---------------------------------------------------------
        // Data arrives in bytes/strings. Want to get it line by line


        if (!m_bBootLoaderCommsEnabled)
        {

            Ixmebex.Communication.DataPacket poDataPacket = new DataPacket(rc.DataPkt.RawData);

            byte[] rxBytes = poDataPacket.GetBytes();

            if (poDataPacket.RawData.Count > 0)
            {
                Ixmebex.Helpers.InstrumentTime instrumentTime = poDataPacket.Timestamp;


                // The device's instrument timestamp is converted through the factory to a common
                // time, and to local time if m_bConvertToLocal is set.
                Ixmebex.Helpers.CommonTime ctResult = m_commsFactoryRef.ConvertToCommonTime(instrumentTime);

                System.DateTime td = ctResult.DateTime;
                if (m_bConvertToLocal == true)
                    td = td.ToLocalTime();

                //***********************************************
                // Pair the output between two ports
                // This would be a single bi-directional pairing, or two separate tx/rx device pairings
                CPortConnection recPort = m_poPairedPort;
                // Forwarding to the paired port happens before any local parsing and carries the
                // raw bytes, for binary and text ports alike.
                if (recPort != null)
                {
                    CCommsTelegram pCommsTelegram = new CCommsTelegram(recPort);
                    pCommsTelegram.m_RawData = poDataPacket.GetBytes();
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM, pCommsTelegram);
                }
                // ************************************************

                CCommsTelegram pCommsTelegram_X = new CCommsTelegram(this, td);

                // A character event is posted for every non-empty packet, whatever the port mode.
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_CHARACTOR, pCommsTelegram_X);

                if (m_bBinaryPort == true)
                {

                    CCommsTelegram pCommsTelegram = new CCommsTelegram(this, td, rxBytes);
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_BINARY_DATA, pCommsTelegram);
                }
                else
                {
                    
                    //  Attempt to allow Trigger configuration over USB cable. Show "TRIGGER" Identify
                    if(this.m_EType == CPortConnectionType.PORT_TYPE_TRIGGER)
                    {
                        // On trigger ports the packet contents are discarded and a fixed "Trigger
                        // Received" telegram is posted instead.
                        CCommsTelegram pCommsTelegram = new CCommsTelegram(this, "Trigger Received", td);
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, pCommsTelegram);
                    }
                    // m_bByteStuffedPort usually restricted to TRxposer and SAMS, but LNav uses a type
                    // of byte stuffing ( to hide the fact that ! is a command character )
                    // && m_bGDTConnection == false is a patch to prevent byte stuffed connections coming through here
                    else if(m_bByteStuffedPort == false && m_bGDTConnection == false)
                    {
                        // Crazy extra CR that logs sometimes appear with. Stops some log errors
                        if (rxBytes.Length == 1)
                        {
                            if (rxBytes[0] == 0x40) // '@'
                            {
                                // This early return must clear the lock itself, because the clear
                                // at the end of the method is skipped.
                                bTimerLock = false;
                                return;
                            }
                        }


                        ASCIIEncoding encoder = new ASCIIEncoding();
                        // The line buffer's timestamp is set only while the buffer is null or no
                        // time is recorded, so a partial line keeps its first chunk's time.
                        if (m_szRxBuffer == null || m_RxBufferTime == null)
                        {
                            m_RxBufferTime = td;
                        }
                        string szConvertedString = m_szRxBuffer + encoder.GetString(rxBytes);

                        m_szRxBuffer = szConvertedString;

                        int index;
                        string[] strTRx = null;

                        string szChkStr = szConvertedString;
                        // Everything up to the last CR is complete lines, and the rest stays
                        // buffered. For "A\r\nB\rC" the last CR is at index 4, so "A\r\nB" is
                        // split and "C" is kept.
                        index = szChkStr.LastIndexOf('\r');
                        if (index >= 0)
                        {
                            szChkStr = szChkStr.Remove(index, szChkStr.Length - index);
                            m_szRxBuffer = m_szRxBuffer.Remove(0, index + 1);

                            // Filter redundant \n characters from lnav comms. 
                            char[] charsToTrim = { '\n' };
                            // Only LFs at the ends are trimmed, and splitting on CR drops empty
                            // entries. In the example this yields "A" and "\nB".
                            szChkStr = szChkStr.Trim(charsToTrim);

                            strTRx = szChkStr.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            // With no CR present, LF is used as the terminator instead; "X\nY"
                            // yields "X" and keeps "Y".
                            index = szChkStr.LastIndexOf('\n');
                            if (index >= 0)
                            {
                                szChkStr = szChkStr.Remove(index, szChkStr.Length - index);
                                m_szRxBuffer = m_szRxBuffer.Remove(0, index + 1);

                                strTRx = szChkStr.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                            }
                        }

                        if (strTRx != null)
                        {
                            for (int i = 0; i < strTRx.Length; i++)
                            {
                                string szTelegram = strTRx[i];
                                //******************************
                                //  If we are the transmitting port then Loop the result back
                                if (this.m_bLoopBack == true)
                                {
                                    String szLoop;
                                    szLoop = szTelegram + "\r";
                                    // SerialPort.WriteLine also appends the port's NewLine string
                                    // after the added CR.
                                    this.m_SerialLoopBack.WriteLine(szLoop);
                                }

                                //******************************
                                m_InputStream.Add(new CQueuedInput(szTelegram, td));


                            }
                        }
                    }
                    else
                    {
                        // Framed ports (byte-stuffed or GDT) decode DLE-framed telegrams byte by
                        // byte. m_cByteStuffing keeps the decoder state, so a frame can span
                        // several packets.
                        ASCIIEncoding encoder = new ASCIIEncoding();


                        // Incoming bytes are appended to m_rxSocketdata. The loop below shortens
                        // it only when a frame completes.
                        if (m_rxSocketdata == null)
                            m_rxSocketdata = new Byte[0];

                        //  Add this buffer to the end of the original buffer
                        int nOrigLength = m_rxSocketdata.Length;
                        int nAppendStart = nOrigLength;

                        // Resize buffer to hold the appended bytes
                        Array.Resize<byte>(ref m_rxSocketdata, rxBytes.Length + nOrigLength);

                        // Copy rxBytes data into the end of the buffer array
                        Array.Copy(rxBytes, 0, m_rxSocketdata, nAppendStart, rxBytes.Length);

                        bool bCopyTelegram;
                        bCopyTelegram = false;


                        int nIndex;
                        nIndex = 0;
                        int n = 0;
                        sbyte ch;

                        if (0 < m_rxSocketdata.Length)
                        {
                            // A first 0x10 sets the DLE flag and is stored; a second 0x10 clears
                            // the flag and is not stored, so a doubled DLE becomes one byte. STX
                            // or ETX count as control only when the DLE flag is set and the
                            // previous byte was 0x10. A 0x02 after a stuffed 0x10 pair is
                            // therefore kept as data.
                            do
                            {

                                ch = (sbyte)m_rxSocketdata[nIndex];
                                nIndex = nIndex + 1;


                                switch (ch)
                                {
                                    case 0x02:
                                        // DLE STX opens a frame. Resetting the write index to 0
                                        // overwrites the DLE already stored.
                                        if (m_cByteStuffing.bByteStuffGotDLE == true && m_cByteStuffing.cPrevCh == 0x10)
                                        {
                                            m_cByteStuffing.bByteStuffGotDLE = false;
                                            m_cByteStuffing.bByteStuffSTX_ETXPair = true;
                                            m_cByteStuffing.nInputBufferWrIndex = 0;
                                        }
                                        else
                                        {
                                            //	Add character to display list
                                            m_rxSocketdataByteStuffed[m_cByteStuffing.nInputBufferWrIndex] = (byte)ch;

                                            //	Increment buffer Wr index with wrap round
                                            m_cByteStuffing.nInputBufferWrIndex++;
                                        }
                                        break;
                                    case 0x03:
                                        var bGotDLE = m_cByteStuffing.bByteStuffGotDLE;
                                        // DLE ETX inside an open frame completes it. The stored
                                        // DLE remains as the last byte of the frame buffer.
                                        if (m_cByteStuffing.bByteStuffGotDLE == true && m_cByteStuffing.cPrevCh == 0x10 && m_cByteStuffing.bByteStuffSTX_ETXPair == true)
                                        {
                                            bCopyTelegram = true;

                                            m_cByteStuffing.bByteStuffGotDLE = false;
                                            m_cByteStuffing.bByteStuffSTX_ETXPair = false;

                                        }
                                        else if (bGotDLE == true && m_cByteStuffing.cPrevCh == 0x10)
                                        {
                                            m_cByteStuffing.bByteStuffGotDLE = false;
                                            if (m_cByteStuffing.bByteStuffSTX_ETXPair == true)
                                            {
                                                bCopyTelegram = true;
                                                m_cByteStuffing.bByteStuffSTX_ETXPair = false;

                                            }
                                        }
                                        else
                                        {
                                            //	Add character to display list
                                            m_rxSocketdataByteStuffed[m_cByteStuffing.nInputBufferWrIndex] = (byte)ch;

                                            //	Increment buffer Wr index with wrap round
                                            m_cByteStuffing.nInputBufferWrIndex++;

                                        }
                                        break;
                                    case 0x10:
                                        if (!m_cByteStuffing.bByteStuffGotDLE)
                                        {
                                            m_cByteStuffing.bByteStuffGotDLE = true;
                                            //	Add character to display list
                                            m_rxSocketdataByteStuffed[m_cByteStuffing.nInputBufferWrIndex] = (byte)ch;

                                            //	Increment buffer Wr index with wrap round
                                            m_cByteStuffing.nInputBufferWrIndex++;




                                        }
                                        else
                                        {
                                            m_cByteStuffing.bByteStuffGotDLE = false;
                                            // Do not add character to input buffer
                                        }
                                        break;
                                    default:
                                        //	Add character to display list
                                        m_rxSocketdataByteStuffed[m_cByteStuffing.nInputBufferWrIndex] = (byte)ch;

                                        //	Increment buffer Wr index with wrap round
                                        m_cByteStuffing.nInputBufferWrIndex++;
                                        break;
                                }

                                // The write index wraps at 65535, so an over-long frame overwrites
                                // the start of the buffer instead of writing past its end.
                                m_cByteStuffing.nInputBufferWrIndex = m_cByteStuffing.nInputBufferWrIndex % 65535;

                                m_cByteStuffing.cPrevCh = (byte)ch;
                                n++;


                                // Copy remaining characters from socket array back to socket array
                                if (bCopyTelegram == true)
                                {

                                    byte[] toCopy = m_rxSocketdata;

                                    int length = m_rxSocketdata.Length - nIndex;

                                    byte[] tempBuffer = new byte[length];

                                    // Put remaining meatgrinder characters in this buffer
                                    Array.Copy(toCopy, nIndex, tempBuffer, 0, length);
                                    //
                                    // Resize rxSocketdata to hold length of that remaining data
                                    // Copy remaining characters back to front of array
                                    //
                                    Array.Resize<byte>(ref m_rxSocketdata, length);
                                    Array.Copy(tempBuffer, 0, m_rxSocketdata, 0, length);

                                    nIndex = 0;
                                    n = 0;

                                    // After DLE STX, a standard frame holds 00 02, the data, the
                                    // checksum and the DLE. For data "AB" that is 00 02 41 42 chk
                                    // 10, an end index of 6, and 6-2-2 = 2 bytes copied.
                                    int m_nEndIndex = m_cByteStuffing.nInputBufferWrIndex;
                                    byte nStart = 2;
                                    int nTrailer = 2;
                                    // GDT frames keep '<', the data, '>' and the checksum text.
                                    // Only the trailing DLE is dropped.
                                    if (m_bGDTConnection)
                                    {
                                        nStart = 0;
                                        nTrailer = 1;
                                    }
                                    else
                                    {
                                        // A first header byte with its top bit set marks a 6-byte
                                        // header to skip instead of 2.
                                        nStart = (byte)((m_rxSocketdataByteStuffed[0] & 0x80) == 0 ? 2 : 6);
                                    }

                                    // Drop frames too short to hold their header and trailer
                                    if (m_nEndIndex < nStart + nTrailer)
                                    {
                                        m_cByteStuffing.nInputBufferWrIndex = 0;
                                        bCopyTelegram = false;
                                        continue;
                                    }

                                    //
                                    //  	Allocate space for sending up port event
                                    //
                                    byte[] data;
                                    if (m_bGDTConnection)
                                    {
                                        data = new byte[m_nEndIndex];
                                    }
                                    else
                                    {
                                        data = new byte[m_nEndIndex - 4];
                                    }
                                    if (!m_bGDTConnection)
                                    {
                                        Array.Copy(m_rxSocketdataByteStuffed, nStart, data, 0, m_nEndIndex - nStart - 2);
                                    }
                                    else
                                    {
                                        Array.Copy(m_rxSocketdataByteStuffed, nStart, data, 0, m_nEndIndex - nStart - 1);
                                    }


                                    // Resetting the write index readies the accumulator for the
                                    // next frame.
                                    m_cByteStuffing.nInputBufferWrIndex = 0;

                                    //
                                    //	Convert data and echo up the packet
                                    //

                                    ASCIIEncoding converter = new ASCIIEncoding();
                                    string szConvertedString = converter.GetString(data);

                                    CCommsTelegram pCommsTelegram = new CCommsTelegram(this, szConvertedString, td);

                                    // The second byte of the frame buffer picks a display colour
                                    // for ASCII digits '2' to '8'. Any other value keeps the
                                    // default text colour.
                                    switch ( m_rxSocketdataByteStuffed[1] )
                                    {
                                            
                                        case  (byte)'2': //  RxLocal to NSH
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR1 = Color.LightGreen;

                                            pCommsTelegram.m_TextColor = colR1;

                                            break;
                                        case (byte)'3': // RxRemote to NSH
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR2 = Color.Orange;

                                            pCommsTelegram.m_TextColor = colR2;
                                            break;
                                        case (byte)'4': // RxLocal to Remote
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR3 = Color.LightPink;

                                            pCommsTelegram.m_TextColor = colR3;

                                            break;
                                        case (byte)'5': // Rx Remote to local
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR4 = Color.LightSeaGreen;

                                            pCommsTelegram.m_TextColor = colR4;

                                            break;
                                        case (byte)'6': // RxRemote to Local
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR5 = Color.LightSkyBlue;

                                            pCommsTelegram.m_TextColor = colR5;

                                            break;
                                        case (byte)'7': //  Debug output
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR6 = Color.LightCoral;

                                            pCommsTelegram.m_TextColor = colR6;

                                            break;
                                        case (byte)'8':   
                                            
                                            
                                            // Not yet used
                                            pCommsTelegram.m_bUseSpecificColor = true;
                                            Color colR7 = Color.LimeGreen;

                                            pCommsTelegram.m_TextColor = colR7;

                                            break;
                                        default:  // Transaction data - default text colour

                                            break;
                                    } 


                                    // Framed telegrams are posted directly on this thread with the
                                    // packet's timestamp, bypassing the queue worker.
                                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, pCommsTelegram);


                                    bCopyTelegram = false;
                                }
                            } while (n < m_rxSocketdata.Length);
                        }
                    }
                }
            }



        }


        // Releases the lock so the next timer tick can run its checks.
        bTimerLock = false;
    }


    //-----------------------------------------------------

    private void CommsDeviceConnectedHandler(object o, EventArgs e)
    {
    }


    /// <summary>
    /// Called by the queue worker for each queued line. GPS-feed and attitude ports get their own
    /// events, and every other role gets the generic telegram event.
    /// </summary>
    private void PostCommsEvent(CQueuedInput input)
    {
        CCommsTelegram pCommsTelegram_X = new CCommsTelegram(this, input.m_Text, input.m_RxTxTime);

        // Split at input rather than CCommsTelegram!
        // Would be better to seperate inout classes into CGpsPositionMessage and CAttitudeMessage
        // after the initial factory/postOffice
        // Check this telegram is from the GPS Input Port
        switch(m_EType)
        {
            case CPortConnectionType.PORT_TYPE_GPSFEED:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_GPS_TELEGRAM, pCommsTelegram_X);
                break;
            case CPortConnectionType.PORT_TYPE_ATTITUDE:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_ATTITUDE_TELEGRAM, pCommsTelegram_X);
                break;
            default:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, pCommsTelegram_X);
                break;

        }

    }



    /// <summary>
    /// Uses the same routing as the queued overload. It serves the socket reader and the timer's
    /// partial-line flush, and a null date makes the telegram without a timestamp.
    /// </summary>
    private void PostCommsEvent(string szText, ValueType date)
    {
        CCommsTelegram pCommsTelegram;

        if (date == null)
        {
            pCommsTelegram = new CCommsTelegram(this, szText);
        }
        else
        {
            pCommsTelegram = new CCommsTelegram(this, szText, date);
        }

        // Split at input rather than CCommsTelegram!
        // Would be better to seperate inout classes into CGpsPositionMessage and CAttitudeMessage
        // after the initial factory/postOffice
        // Check this telegram is from the GPS Input Port
        switch (m_EType)
        {
            case CPortConnectionType.PORT_TYPE_GPSFEED:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_GPS_TELEGRAM, pCommsTelegram);
                break;
            case CPortConnectionType.PORT_TYPE_ATTITUDE:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_ATTITUDE_TELEGRAM, pCommsTelegram);
                break;
            default:
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, pCommsTelegram);
                break;

        }

    }

}//  End class CPortConnection

//*****************************************************************************************************

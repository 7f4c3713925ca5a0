/*
 * Wraps one SerialPort: the constructor opens it at 9600 baud, 8 data bits, no parity, 1 stop bit,
 * and starts a background thread that reads in a loop. Each chunk read becomes a DataPacket whose
 * bytes all share one QPC time stamp, and the packet is passed to the ReceiveData handlers on that
 * thread. The volatile m_bReceiving flag is shared between callers and the thread. Close clears
 * it, closes the port and waits for the thread, and Reconnect runs Close and then Open on the same
 * SerialPort.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

using Ixmebex.Helpers;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// A PC serial port (COMx, or a /dev tty under Mono). It opens on construction, reads on its
    /// own thread and raises ReceiveData with each chunk read, every byte stamped with the time
    /// provider's QPC time.
    /// </summary>
    public class StandardSerial : MarshalByRefObject, ICommunicationDevice
    {
        private SerialPort m_Port;
        private ITimeProvider m_TimeProvider;
        private bool m_bIWand;
        private Thread m_RxThread;
        /// <summary>
        /// Volatile so the receive thread sees Close's false at once. The loop tests it on every
        /// pass.
        /// </summary>
        private volatile bool m_bReceiving;
        private ReceiveData m_ReceiveDataEvent;
        private Connected m_ConnectedEvent;
        private PortFunction m_ePortFunction = PortFunction.Serial;

        public StandardSerial(string sPort, ITimeProvider itp, bool bIWand)
        {
            m_TimeProvider = itp;
            m_bIWand = bIWand;
            m_Port = new SerialPort(sPort, 9600, Parity.None, 8, StopBits.One);
            // With a 100 ms timeout, an idle Read throws TimeoutException at least every 100 ms,
            // so the loop rechecks m_bReceiving even when no data arrives.
            m_Port.ReadTimeout = 100;
            // Runs before any caller can subscribe, so the Connected event from construction
            // reaches no handler. Only Reconnect raises it to subscribers.
            Open();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive for the life of the application domain.
            return null;
        }

        /// <summary>A failure to open is logged and leaves the port Closed.</summary>
        private void Open()
        {
            try
            {
                // An iWand's USB virtual COM port sends only while DTR is asserted (assumed).
                m_Port.DtrEnable = m_bIWand;
                m_Port.Open();
                // Set before the thread starts so that the loop does not exit on its first test.
                m_bReceiving = true;
                m_RxThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "StandardSerial " + m_Port.PortName };
                m_RxThread.Start();
                if (m_ConnectedEvent != null)
                {
                    m_ConnectedEvent(this, null);
                }
            }
            catch (Exception ex)
            {
                // If Open throws, no thread is started and Connected reports Closed.
                WindowsEvent.Log(ex, "Failed to open serial port " + m_Port.PortName);
            }
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[4096];
            while (m_bReceiving)
            {
                int nRead;
                try
                {
                    nRead = m_Port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // Port closed or device gone: reception ends.
                    if (m_bReceiving)
                    {
                        // After Close has cleared the flag, the exception thrown by closing the
                        // port is expected and is not logged.
                        WindowsEvent.Log(ex, "Serial receive stopped on " + m_Port.PortName);
                    }
                    break;
                }

                if (nRead > 0)
                {
                    // One time is taken after Read returns and is shared by every byte of the
                    // chunk. The DateTime.Now fallback is Local, and DataByte converts it to UTC.
                    QPCDateTime timeReceived = m_TimeProvider != null ? m_TimeProvider.GetQPCTime() : new QPCDateTime(DateTime.Now);
                    List<DataByte> bytes = new List<DataByte>(nRead);
                    for (int i = 0; i < nRead; i++)
                    {
                        bytes.Add(new DataByte(buffer[i], timeReceived));
                    }

                    // Copying to a local stops an unsubscribe on another thread from leaving the
                    // delegate null between the check and the call.
                    ReceiveData handler = m_ReceiveDataEvent;
                    if (handler != null)
                    {
                        try
                        {
                            // If one handler throws, the remaining handlers in the list miss this
                            // chunk, but the loop goes on.
                            handler(this, new ReceivedDataEventArgs(new DataPacket(bytes)));
                        }
                        catch (Exception ex)
                        {
                            WindowsEvent.Log(ex);
                        }
                    }
                }
            }
        }

        public bool Close()
        {
            // Cleared before closing so the receive loop treats the resulting read exception as a
            // stop, not a fault.
            m_bReceiving = false;
            try
            {
                if (m_Port.IsOpen)
                {
                    m_Port.Close();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
            // Skipping the Join when Close is called from a ReceiveData handler stops the thread
            // waiting on itself. The Join is bounded to 1 s and its result ignored, so Close
            // returns true.
            if (m_RxThread != null && m_RxThread != Thread.CurrentThread)
            {
                m_RxThread.Join(1000);
            }
            return true;
        }

        public void Reconnect()
        {
            Close();
            // Starts a fresh receive thread even if the old one's Join timed out.
            Open();
        }

        public void Flush()
        {
            if (m_Port.IsOpen)
            {
                m_Port.DiscardInBuffer();
                m_Port.DiscardOutBuffer();
            }
        }

        public string GetName()
        {
            return m_Port.PortName;
        }

        public string GetPortType()
        {
            // Reports the function set through SetPortFunction, not anything read from the
            // hardware.
            return m_ePortFunction == PortFunction.Trigger ? "Trigger" : "Serial";
        }

        public ConnectionStatus Connected
        {
            // Based only on IsOpen, so it never reports in-progress or error.
            get { return m_Port.IsOpen ? ConnectionStatus.CONNECTED : ConnectionStatus.Closed; }
        }

        public bool SendBreak(int nBreakLengthMs)
        {
            try
            {
                m_Port.BreakState = true;
                // Blocks the calling thread for the whole break length.
                Thread.Sleep(nBreakLengthMs);
                m_Port.BreakState = false;
                return true;
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex, "Failed to send break");
                return false;
            }
        }

        public void SetBreakState(bool bOn)
        {
            try
            {
                m_Port.BreakState = bOn;
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex, "Failed to set break state");
            }
        }

        public void RtsEnable(bool bOn)
        {
            m_Port.RtsEnable = bOn;
        }

        public bool Transmit(byte[] bData)
        {
            try
            {
                m_Port.Write(bData, 0, bData.Length);
                return true;
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex, "Failed to send data on " + m_Port.PortName);
                return false;
            }
        }

        public bool Transmit(byte[] bData, int nTimeoutms)
        {
            // The write timeout stays set for later calls to Transmit(byte[]) too.
            m_Port.WriteTimeout = nTimeoutms;
            return Transmit(bData);
        }

        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            // Subscribing the same handler twice makes it run twice for each chunk.
            m_ReceiveDataEvent += RXDataHandler;
            return true;
        }

        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent -= RXDataHandler;
            return true;
        }

        public void SubscribeForIsConnected(Connected ConnectedHandler)
        {
            m_ConnectedEvent += ConnectedHandler;
        }

        public void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {
            m_ConnectedEvent -= ConnectedHandler;
        }

        public void SetHandshaking(Handshake eHandShake)
        {
            m_Port.Handshake = eHandShake;
        }

        public void SetPortFunction(PortFunction ePortFunction)
        {
            m_ePortFunction = ePortFunction;
        }

        /// <summary>A PC serial port has no trigger hardware, power switching or trigger pairing.</summary>
        public bool SetTriggerType(bool bPositive) { return false; }
        public bool SetTriggerLength(int nLengthMicroseconds) { return false; }
        public bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false) { return false; }
        public bool SetTriggerPortAssociation(string sName) { return false; }

        /// <summary>
        /// Stored only, and this class never reads it.
        /// </summary>
        public int ReferenceCount { get; set; }

        public int BaudRate
        {
            // Setting this replaces the constructor's 9600 default on the underlying SerialPort.
            get { return m_Port.BaudRate; }
            set { m_Port.BaudRate = value; }
        }

        public int Databits
        {
            get { return m_Port.DataBits; }
            set { m_Port.DataBits = value; }
        }

        public Parity Parity
        {
            get { return m_Port.Parity; }
            set { m_Port.Parity = value; }
        }

        public StopBits Stopbits
        {
            get { return m_Port.StopBits; }
            set { m_Port.StopBits = value; }
        }

        public Handshake FlowControl
        {
            get { return m_Port.Handshake; }
            set { m_Port.Handshake = value; }
        }
    }

    /// <summary>The port-name listing SerialController joins with the iWand registry entries.</summary>
    public static class Serialport
    {
        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }
    }
}

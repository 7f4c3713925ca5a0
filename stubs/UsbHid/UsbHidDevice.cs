// Stands in for the outside UsbHid library (UsbHid.UsbHidDevice) that the Nano dock driver opens the
// dock with. It hands on to HidSharp: Connect opens the first HID device with the vendor and product
// IDs, a reader thread raises DataReceived with each input report, and SendMessage writes one output
// report. With no such device attached it stays not connected. The members are virtual so that a
// test can put a dock of its own behind the driver.
using System;
using System.Linq;
using System.Threading;
using HidSharp;

namespace UsbHid
{
    public delegate void ConnectionHandler();
    public delegate void DataReceivedHandler(byte[] data);

    public class UsbHidDevice
    {
        public event ConnectionHandler OnConnected;
        public event ConnectionHandler OnDisConnected;
        public event DataReceivedHandler DataReceived;

        private readonly int m_nVendorID;
        private readonly int m_nProductID;
        private HidStream m_Stream;

        public UsbHidDevice(int vendorID, int productID)
        {
            m_nVendorID = vendorID;
            m_nProductID = productID;
        }

        public virtual bool IsDeviceConnected
        {
            get { return m_Stream != null; }
        }

        public virtual void Connect()
        {
            if (m_Stream != null)
                return;
            HidDevice device = DeviceList.Local.GetHidDevices(m_nVendorID, m_nProductID).FirstOrDefault();
            HidStream stream;
            if (device == null || !device.TryOpen(out stream))
                return;
            stream.ReadTimeout = Timeout.Infinite;
            m_Stream = stream;
            new Thread(ReadReports) { IsBackground = true }.Start();
            RaiseConnected(true);
        }

        public virtual bool SendMessage(byte[] data)
        {
            if (m_Stream == null)
                return false;
            try
            {
                m_Stream.Write(data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReadReports()
        {
            try
            {
                while (true)
                {
                    RaiseDataReceived(m_Stream.Read());
                }
            }
            catch (Exception)
            {
                // The device went away or was closed.
            }
            m_Stream.Dispose();
            m_Stream = null;
            RaiseConnected(false);
        }

        protected void RaiseConnected(bool bConnected)
        {
            ConnectionHandler handler = bConnected ? OnConnected : OnDisConnected;
            if (handler != null)
                handler();
        }

        protected void RaiseDataReceived(byte[] data)
        {
            DataReceivedHandler handler = DataReceived;
            if (handler != null)
                handler(data);
        }
    }
}

// Stand-in for the 32feet.NET Bluetooth library (InTheHand.Net, not served by NuGet): a stack with
// NO radio. Only the members the suite calls; every discovery or connect fails as it does on a PC
// without Bluetooth hardware.
using System;
using System.Net.Sockets;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        readonly long m_Address;

        public BluetoothAddress(long address) { m_Address = address; }

        public override bool Equals(object obj) { return obj is BluetoothAddress a && a.m_Address == m_Address; }
        public override int GetHashCode() { return m_Address.GetHashCode(); }
        public override string ToString() { return m_Address.ToString("X12"); }

        public static bool operator ==(BluetoothAddress x, BluetoothAddress y) { return Equals(x, y); }
        public static bool operator !=(BluetoothAddress x, BluetoothAddress y) { return !Equals(x, y); }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public class BluetoothRadio
    {
        /// <summary>No radio is fitted, so there is no primary radio.</summary>
        public static BluetoothRadio PrimaryRadio { get { return null; } }

        public BluetoothAddress LocalAddress { get; private set; }

        internal static Exception NoRadio()
        {
            return new PlatformNotSupportedException("No Bluetooth radio found.");
        }
    }

    public class DiscoverDevicesEventArgs : EventArgs
    {
        public DiscoverDevicesEventArgs(BluetoothDeviceInfo[] devices) { Devices = devices; }

        public BluetoothDeviceInfo[] Devices { get; private set; }
    }

    /// <summary>Event-based discovery over a client: the inquiry result is raised as progress, then complete.</summary>
    public class BluetoothComponent
    {
        readonly BluetoothClient m_Client;

        public BluetoothComponent(BluetoothClient client) { m_Client = client; }

        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesProgress;
        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesComplete;

        public void DiscoverDevicesAsync(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, object state)
        {
            m_Client.BeginDiscoverDevices(maxDevices, authenticated, remembered, unknown, discoverableOnly, ar =>
            {
                DiscoverDevicesEventArgs e = new DiscoverDevicesEventArgs(m_Client.EndDiscoverDevices(ar));
                DiscoverDevicesProgress?.Invoke(this, e);
                DiscoverDevicesComplete?.Invoke(this, e);
            }, state);
        }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        string m_Name;

        public BluetoothDeviceInfo(BluetoothAddress address) { DeviceAddress = address; }

        public BluetoothAddress DeviceAddress { get; private set; }
        /// <summary>An unnamed device shows its address.</summary>
        public string DeviceName { get { return m_Name ?? DeviceAddress?.ToString(); } set { m_Name = value; } }
        public uint ClassOfDevice { get; private set; }
    }

    public class BluetoothClient
    {
        public string RemoteMachineName { get { return null; } }

        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            throw InTheHand.Net.Bluetooth.BluetoothRadio.NoRadio();
        }

        public IAsyncResult BeginDiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, AsyncCallback callback, object state)
        {
            throw InTheHand.Net.Bluetooth.BluetoothRadio.NoRadio();
        }

        public BluetoothDeviceInfo[] EndDiscoverDevices(IAsyncResult asyncResult)
        {
            throw InTheHand.Net.Bluetooth.BluetoothRadio.NoRadio();
        }

        public void EndConnect(IAsyncResult asyncResult)
        {
            throw InTheHand.Net.Bluetooth.BluetoothRadio.NoRadio();
        }

        /// <summary>Never connected, so there is no stream.</summary>
        public NetworkStream GetStream()
        {
            throw new InvalidOperationException("The operation is not allowed on non-connected sockets.");
        }

        public void Close() { }
    }
}

namespace InTheHand.Net.Ports
{
    // Only named by a using directive in the suite.
    internal static class BluetoothSerialPort { }
}

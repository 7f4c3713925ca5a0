/*
 * Keeps one shared Bluetooth client for asynchronous discovery and connection handling, and passes
 * outcomes to subscribers through three delegate lists. DiscoverDevicesAsync creates the client
 * and the discovery component on first use and wires their progress and completion handlers. On
 * completion, devices are merged into a name-keyed list and the device-list notification is
 * raised. Lookups search that list, while GetStream and Close act on the same client. cbConnect
 * turns the result of an asynchronous connect into either a connected notification or an exception
 * notification, and failures are recorded as text in LastError.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using System.Diagnostics;

namespace BthWrapper
{
    public class DiscoveryComponent
    {        
        private static DiscoveryComponent instance = new DiscoveryComponent();
        /// <summary>
        /// Stays null until DiscoverDevicesAsync creates it, and whether it is null decides if
        /// later calls reuse it.
        /// </summary>
        private BluetoothComponent Component = null;
        BluetoothClient Client = null;
        string sLastError = "";
        /// <summary>
        /// Set each time a discovery starts; the progress handler reads it to report elapsed
        /// milliseconds.
        /// </summary>
        DateTime startTime;
        bool connecting = false;

        private List<BluetoothDeviceInfo> Devices = new List<BluetoothDeviceInfo>();
        Action actDeviceListUpdated;
        Action<string> actConnected;
        Action<Exception> actException;
        

        // consructor privado
        private DiscoveryComponent(){}

        public static DiscoveryComponent getInstance(){return instance;}

        public BluetoothDeviceInfo[] CollectedDevices 
        {
            get
            {
                return Devices.ToArray();
            }
        }

        public string LastError 
        {
            get
            {
                return sLastError;
            }
        }

        /// <summary>
        /// Returns null until DiscoverDevicesAsync has created the client.
        /// </summary>
        public NetworkStream GetStream()
        {
            NetworkStream stream = null;
            if (Client != null)
            {
                stream = Client.GetStream();
            }

            return stream;
        }
        
        /// <summary>
        /// Returning true means a discovery was started, not that devices were found; results
        /// arrive later through the completion handler. On false, LastError gives the reason.
        /// </summary>
        public bool DiscoverDevicesAsync()
        {
            bool bOk = true;

            
            startTime = DateTime.UtcNow;
            try
            {
                // Later calls reuse the component, so its handlers are wired only once. An
                // exception on this path reaches the outer catch and reports the stack message.
                if (Component != null)
                {
                    Component.DiscoverDevicesAsync(255, true, false, true, true, null);
                }
                else
                {
                    // If either constructor throws, the outer catch reports that no suitable stack
                    // was found and Component stays null, so the next call tries creation again.
                    Client = new InTheHand.Net.Sockets.BluetoothClient();
                    Component = new InTheHand.Net.Bluetooth.BluetoothComponent(Client);
                    Component.DiscoverDevicesProgress += new EventHandler<InTheHand.Net.Bluetooth.DiscoverDevicesEventArgs>(Component_DiscoverDevicesProgress);
                    Component.DiscoverDevicesComplete += new EventHandler<InTheHand.Net.Bluetooth.DiscoverDevicesEventArgs>(Component_DiscoverDevicesComplete);
                    try 
                    {
                        Component.DiscoverDevicesAsync(255, true, false, true, true, null);
                    }
                    catch (Exception ex)
                    {
                        // Here creation succeeded but starting the inquiry failed, so the wired
                        // component is kept and the next call reuses it.
                        sLastError = "Error trying to discover Bluetooth devices";
                        bOk = false;
                    }



                }
            }
            catch (Exception ex)
            {
                sLastError = "No suitable Bluetooth stack found on this PC";
                bOk = false;
            
            }

            return bOk;
        }



        /// <summary>
        /// Replaces the first entry with the same DeviceName and appends the new one, which keeps
        /// names unique; each call notifies subscribers.
        /// </summary>
        private void UpdateDevice(InTheHand.Net.Sockets.BluetoothDeviceInfo info)
        {
            BluetoothDeviceInfo match = null;
            foreach (BluetoothDeviceInfo i in Devices)
            {
                if (i.DeviceName == info.DeviceName)
                {
                    match = i;
                    break;

                }
            }
            if (match != null)
            {
                Devices.Remove(match);
            }
            Devices.Add(info);
            FireDeviceListUpdated();
        }

        /// <summary>
        /// Returns the address of the first device with exactly this name, or null if none matches
        /// or no discovery has completed.
        /// </summary>
        public BluetoothAddress findAddressfromName(string sName)
        {
            BluetoothAddress btAddress = null;
            foreach (BluetoothDeviceInfo info in Devices)
            {
                if (info.DeviceName == sName)
                {
                    btAddress = info.DeviceAddress;
                    break;
                }
            }
            return btAddress;
        }


        public InTheHand.Net.Sockets.BluetoothDeviceInfo findDeviceFromAddress(BluetoothAddress address)
        {
            InTheHand.Net.Sockets.BluetoothDeviceInfo sItem = null;
            foreach (InTheHand.Net.Sockets.BluetoothDeviceInfo de in Devices)
            {
                if (de.DeviceAddress == address)
                {
                    sItem = de;
                    break;
                }
            }
            return sItem;
        }

        /// <summary>
        /// Does nothing before the client exists. A client that is already disposed is ignored; a
        /// socket error is recorded and passed to exception subscribers.
        /// </summary>
        public void Close()
        {
            if (Client != null)
            {         
                try
                {
                    Client.Close();
                    connecting = false;
                }
                catch (ObjectDisposedException oEx)
                {}
                catch (SocketException ex)
                {
                    // SocketErrorCode.ToString() gives the enum name and ToString("D") gives its
                    // decimal value, so the message shows both forms.
                    sLastError = String.Format("Connect Failed: {0} ( {1} ) {2}", ex.SocketErrorCode.ToString(), ex.SocketErrorCode.ToString("D"), ex.Message);
                    FireException(ex);
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous connect whose state is this instance. Null-reference and
        /// disposed-object errors are treated as a cancelled connect and wrapped. Socket errors set
        /// a message in LastError, and other exceptions are forwarded without changing LastError.
        /// </summary>
        private void cbConnect(IAsyncResult ar)
        {
            DiscoveryComponent d = (DiscoveryComponent)ar.AsyncState;
            if (d != null)
            {
                try
                {
                    connecting = false;
                    // EndConnect rethrows a failed connect, so FireConnected runs only on success.
                    d.Client.EndConnect(ar);
                    FireConnected(d.Client.RemoteMachineName);
                }
                catch (NullReferenceException nre)
                {
                    sLastError = "Connection Cancelled";
                    FireException(new Exception("Connect cancelled", nre));
                }
                catch (ObjectDisposedException odEx)
                {
                    sLastError = "Connection Cancelled";
                    FireException(new Exception("Connect Cancelled", odEx));
                }
                catch (SocketException scEx)
                {
                    // Error code 10051 gets a fixed message; any other code is formatted the same
                    // way as in Close.
                    if (scEx.ErrorCode == 10051)
                    {
                        sLastError = "Device unreachable, try resetting the Bluetooth connection.";
                    }
                    else
                    {
                        sLastError = String.Format("Connect Failed: {0} ( {1} ) {2}", scEx.SocketErrorCode.ToString(), scEx.SocketErrorCode.ToString("D"), scEx.Message);
                    }
                    FireException(scEx);
                }
                catch (Exception ex)
                {
                    FireException(ex);
                }
            }
        }


        



        #region ACTION EVENTS HANDLER

        void Component_DiscoverDevicesComplete(object sender, InTheHand.Net.Bluetooth.DiscoverDevicesEventArgs e)
        {
            // With n devices, UpdateDevice raises n notifications and this handler adds one more,
            // so a completion with no devices still notifies once.
            foreach (BluetoothDeviceInfo de in e.Devices)
            {
                UpdateDevice(de);
            }
            FireDeviceListUpdated();

        }

        void Component_DiscoverDevicesProgress(object sender, InTheHand.Net.Bluetooth.DiscoverDevicesEventArgs e)
        {
            foreach (BluetoothDeviceInfo de in e.Devices)
            {
                // Writes trace output only; the device list is not changed until completion.
                Trace.WriteLine(String.Format("{0}ms: {1} {2}/{3}", DateTime.UtcNow.Subtract(startTime).TotalMilliseconds, de.DeviceName, de.DeviceAddress, de.ClassOfDevice));
            }
        }


        public void SubscribeToDeviceList(Action act)
        {
            actDeviceListUpdated += act;
        }
        public void UnsubscribeToDeviceList(Action act)
        {
            if (actDeviceListUpdated != null)
            {
                actDeviceListUpdated -= act;
            }
        }

        /// <summary>
        /// Subscribers run synchronously, in subscription order, on the calling thread; if one
        /// throws, the rest are skipped.
        /// </summary>
        private void FireDeviceListUpdated()
        {
            if (actDeviceListUpdated != null)
            {
                actDeviceListUpdated();
            }
        }
        

        public void SubscribeToConnected(Action<String> act)
        {
            actConnected += act;
        }
        public void UnsubscribeToConnected(Action<String> act)
        {
            if (actConnected != null)
            {
                actConnected -= act;
            }
        }

        private void FireConnected(String sDevice)
        {
            if (actConnected != null)
            {
                actConnected(sDevice);
            }
        }

        public void SubscribeToException(Action<Exception> act)
        {
            actException += act;
        }

        public void UnsubscribeToException(Action<Exception> act)
        {
            if (actException != null)
            {
                actException -= act;
            }
        }

        private void FireException(Exception e)
        {
            if (actException != null)
            {
                actException(e);
            }
        }

        #endregion
    }
}

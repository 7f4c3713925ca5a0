/*
 * Runs Bluetooth device inquiries in the background and keeps a name-keyed list of the results,
 * which callers read as snapshots. BackgroundDiscoverAndFill chooses which device categories to
 * request. DiscoverAndFill then starts the asynchronous inquiry, passing this singleton as the
 * state. cbDiscovery merges each returned device through UpdateDevice, which notifies subscribers
 * after every merge. All callers share the one instance, its client and its list.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace BthWrapper
{
    [Flags]
    public enum DiscoveryFlags 
    {
        authenticated=1,
        remembered=2,
        unknown =4,
        discoverableOnly = 8
    }
    
    
    public class AsyncDiscovery
    {
        private static AsyncDiscovery instance = new AsyncDiscovery();
        Action actDeviceListUpdated;
        /// <summary>
        /// Starts as unknown only, and every BackgroundDiscoverAndFill call rewrites it before an
        /// inquiry begins.
        /// </summary>
        private DiscoveryFlags detectionFlags = DiscoveryFlags.unknown;
        private List<BluetoothDeviceInfo> Devices = new List<BluetoothDeviceInfo>();
        BluetoothClient Client = new BluetoothClient();

        private AsyncDiscovery() { }
        public static AsyncDiscovery getInstance() { return instance; }

        /// <summary>
        /// ToArray copies the list, so later merges do not change an array already handed out.
        /// </summary>
        public BluetoothDeviceInfo[] CollectedDevices => Devices.ToArray();
        
    
        /// <summary>
        /// If newOnly is true the flags are 4 (unknown only); if false they are 1|2|4 = 7. Neither
        /// branch sets discoverableOnly, so that inquiry argument is false here.
        /// </summary>
        public void BackgroundDiscoverAndFill(bool newOnly) 
        {
            if (newOnly)
            {
                detectionFlags = DiscoveryFlags.unknown;
            }
            else 
            { 
                detectionFlags = DiscoveryFlags.authenticated | DiscoveryFlags.remembered | DiscoveryFlags.unknown;
            }        
            DiscoverAndFill();
        }

        private void DiscoverAndFill()
        {
            DateTime startTime = DateTime.UtcNow;            
            // Passes 10 as the device limit and this instance as the async state, so the static
            // callback can find the list to update.
            Client.BeginDiscoverDevices(10, detectionFlags.HasFlag(DiscoveryFlags.authenticated), detectionFlags.HasFlag(DiscoveryFlags.remembered), detectionFlags.HasFlag(DiscoveryFlags.unknown), detectionFlags.HasFlag(DiscoveryFlags.discoverableOnly), cbDiscovery, this);            
        }

        static void cbDiscovery(IAsyncResult ar)
        {
            AsyncDiscovery d = (AsyncDiscovery)ar.AsyncState;
            if (d != null && d.Client != null)
            {
                BluetoothDeviceInfo[] found;
                try
                {
                    // If EndDiscoverDevices throws, the method returns before the list or the
                    // subscribers are touched.
                    found = d.Client.EndDiscoverDevices(ar);
                }
                catch (Exception)
                {
                    // The inquiry failed (e.g. radio turned off); nothing to report.
                    return;
                }
                foreach (BluetoothDeviceInfo info in found)
                {
                    d.UpdateDevice(info);                    
                }
            }
        }
        
        /// <summary>
        /// Replaces the first entry with the same DeviceName, so names stay unique and a re-found
        /// device moves to the end: [A, B] plus a fresh B gives [A, fresh B]. Subscribers are
        /// notified once per merged device.
        /// </summary>
        private void UpdateDevice(BluetoothDeviceInfo info)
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

        private void FireDeviceListUpdated()
        {
            actDeviceListUpdated?.Invoke();
        }

    }
}

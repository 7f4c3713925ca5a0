/*
 * Holds a Bluetooth address setting and builds a blocking device list that starts with the local
 * radio. Discovery.InitLibrary first sets the state labels, then FillDevices clears the list,
 * inserts the local adapter and appends the results of a synchronous inquiry. A missing radio
 * throws before any inquiry runs.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace BthWrapper
{
    public class BluetoothConfig
    {
        private const string s_Name = "Bluetooth";
		private BluetoothAddress btAddress;
        private bool isSet = false;

		public BluetoothConfig() {}
        
        /// <summary>
        /// Returns the fixed label "Bluetooth", so every instance shows the same text.
        /// </summary>
        public override string ToString()
        {
            return s_Name;
        }

        public BluetoothAddress Address 
        {
            get
            {
                return btAddress;
            }
            set
            {
                if (btAddress != value)
                {
                    btAddress = value;
                }
            }
        }
            
	}

    public class Discovery
    {
        private string m_DiscoveringState = "";
        private string m_ClientDiscoveringState = "";
        private List<BluetoothDeviceInfo> Devices = new List<BluetoothDeviceInfo>();

        public Discovery()
        { }

        public string DiscoveringState
        {
            get { return m_DiscoveringState; }
        }
        public string ClientDiscoveringState
        {
            get { return m_ClientDiscoveringState; }
        }

        public void InitLibrary() 
        {
            SetDiscoveringState("");
            FillDevices();
        }

        /// <summary>
        /// Null or empty input sets the state to "Devices:", and any other value leaves the
        /// previous state unchanged. The client label is then copied, so the two labels match after
        /// every call.
        /// </summary>
        void SetDiscoveringState(string state)
        {
            if (String.IsNullOrEmpty(state))
            {
                m_DiscoveringState = "Devices:";
            }
            m_ClientDiscoveringState = m_DiscoveringState;
        }


        void FillDevices()
        {
            InsertLocalDeviceInfo();
            CollectDevices();

        }

        void InsertLocalDeviceInfo() 
        {
            BluetoothRadio rad = BluetoothRadio.PrimaryRadio;
            if (rad == null) 
            {
                // A null primary radio means there is no usable adapter, so this exception stops
                // InitLibrary before the list is touched.
                throw new Exception("There is no Bluetooth Hardware, or it uses unsupported software.");                
            }

            BluetoothDeviceInfo device = new BluetoothDeviceInfo(rad.LocalAddress);
            device.DeviceName = "- local device -";
            // Clearing the list here keeps the local entry at index 0, even when InitLibrary runs
            // again.
            Devices.Clear();
            Devices.Add(device);

        }

        void CollectDevices() 
        {
            BluetoothClient client = new BluetoothClient();
            // DiscoverDevices blocks until the inquiry ends. The results follow the local entry,
            // so a run that finds 3 devices leaves 4 entries.
            Devices.AddRange(client.DiscoverDevices());
            
        }

    }
}

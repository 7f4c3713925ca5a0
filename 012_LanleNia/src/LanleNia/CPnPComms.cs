/*
 * Tracks devices that announce themselves by multicast and sends configuration messages back over
 * the same Ethernet port. The constructor opens the port through EthernetController and subscribes
 * a receive handler. Each received packet is decoded into CPnPDeviceDetails, then either added to
 * the device list or merged into the matching entry, and reported through DetectionResponseEvent.
 * Lookups, removal and SendConfiguration all work on that shared ArrayList by position or
 * UniqueID, and CleanUp ends reception and closes the port.
 */
using System;
using System.Collections;
using Ixmebex.Time;
using Communication = Ixmebex.Communication;

namespace LanleNia
{
    public class CPnPComms
    {
        /// <summary>
        /// Raised from inside the receive handler both for new devices and for repeat
        /// announcements. Handlers can tell the two apart by the entry's ConnectionStatus,
        /// FirstSeen or Online.
        /// </summary>
        public event DetectionResponseEventHandler DetectionResponseEvent;
        public delegate void DetectionResponseEventHandler(object sender, CPnPDetectEventArgs o_Event);

        private enum ECOMMANDS
        {
            Identify = 0,
            SetParameters
        }

        private const UInt16 m_u16_PNPMULTICAST_PORT_NUMBER = 30000;

        private Communication.ReceiveData m_ReceiveData;
        private Communication.EthernetController m_ethController;
        private Communication.ICommunicationDevice m_ethDevice;            
        /// <summary>
        /// Holds CPnPDeviceDetails entries in the order they were first seen. Positions in this
        /// list are the indexes GetDeviceDetailsByIndex uses, and they shift down after a removal.
        /// </summary>
        private ArrayList m_aoDetectedDeviceDetails;

        public int NumberOfDevicesDetected
        {
            get
            {
                return (m_aoDetectedDeviceDetails.Count);
            }
        }

        public CPnPComms(ITimeProvider itp)
        {
            m_aoDetectedDeviceDetails = new ArrayList(); 

            // Builds the port description from two sets of transfer mode, group address and port,
            // the second on m_u16_PNPMULTICAST_PORT_NUMBER. This string is what GetPort takes to
            // open the device.
            string s = Communication.EthernetHelpers.FormatUDPSettings(
                                                                Communication.UDPTransferMode.bidirectional,
                                                                "230.229.228.227",
                                                                3000,
                                                                Communication.UDPTransferMode.receiveonly,
                                                                "230.229.228.227",
                                                                m_u16_PNPMULTICAST_PORT_NUMBER,
                                                                ""
                                                                );                            

            m_ethController = new Communication.EthernetController();

            m_ethDevice = m_ethController.GetPort(s, itp, false);
            

            // Subscribing comes last, so the device list and the port exist before any packet can
            // reach the handler.
            m_ReceiveData = new Communication.ReceiveData(m_oMulticastReceiver_ReceivedIPMulticastEvent);
            m_ethDevice.SubscribeForReception(m_ReceiveData);
        }

        /// <summary>
        /// Unsubscribes before closing, so the handler is detached before the port goes away. The
        /// device list is kept.
        /// </summary>
        public void CleanUp()
        {
            m_ethDevice.UnSubscribeForReception(m_ReceiveData);

            m_ethDevice.Close();
        }

        // Receive Unsolicited response messages from posts
        void m_oMulticastReceiver_ReceivedIPMulticastEvent(object o, EventArgs e)
        {
            // The cast assumes the port always raises ReceivedDataEventArgs; any other EventArgs
            // type throws InvalidCastException here.
            Communication.ReceivedDataEventArgs oEvent = (Communication.ReceivedDataEventArgs)e;
            Communication.DataPacket received = new Communication.DataPacket(oEvent.DataPkt.RawData);

            Byte[] ab_DataFromPost = received.GetBytes();

            // Empty packets are ignored. Otherwise the bytes are decoded from offset 0, and only
            // messages that CPnPDeviceDetails marks valid are kept.
            if (received.RawData.Count > 0)
            {
                CPnPDeviceDetails o_NewDeviceDetails = new CPnPDeviceDetails();
                o_NewDeviceDetails.DecodeFromBytes(ab_DataFromPost, 0); 
                
                if (o_NewDeviceDetails.IsMessageValid)
                {
                    int n32_DeviceFoundIndex;
                    if (!IsDeviceAlreadyKnown(o_NewDeviceDetails, out n32_DeviceFoundIndex))
                    {
                        // A new device is marked FirstSeen and appended, so its list position
                        // equals the count before the add.
                        o_NewDeviceDetails.ConnectionStatus = CPnPDeviceDetails.EDeviceConnectionStatus.FirstSeen;
                        m_aoDetectedDeviceDetails.Add(o_NewDeviceDetails);

                        if (DetectionResponseEvent != null)
                        {
                            DetectionResponseEvent(this, new CPnPDetectEventArgs(o_NewDeviceDetails));
                        }
                    }
                    else 
                    {
                        ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceFoundIndex]).UpdateDetails(o_NewDeviceDetails);
                        ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceFoundIndex]).ConnectionStatus = CPnPDeviceDetails.EDeviceConnectionStatus.Online;
                        ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceFoundIndex]).UtcTimeLastSeen = o_NewDeviceDetails.UtcTimeLastSeen;
                        ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceFoundIndex]).NumberOfIdentifyMessagesReceived++;
                        // For a repeat, handlers receive the stored entry, with its merged details
                        // and running identify count, rather than the freshly decoded object.
                        if (DetectionResponseEvent != null)
                        {
                            DetectionResponseEvent(this, new CPnPDetectEventArgs(((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceFoundIndex])));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transmits only when a listed device has the configuration's UniqueID; unknown IDs are
        /// ignored without error. The first matching entry is marked Reconfigured, whatever its
        /// DeviceInstance, and the frame from EncodeToBytes goes out on the shared port.
        /// </summary>
        public void SendConfiguration(CPnPDeviceConfigure oDeviceConfuration)
        {
            int n32_DeviceIndex = GetDeviceIndexFromUID(oDeviceConfuration.UniqueID);
            if (n32_DeviceIndex >= 0)
            {
                ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceIndex]).ConnectionStatus = CPnPDeviceDetails.EDeviceConnectionStatus.Reconfigured;
                m_ethDevice.Transmit(oDeviceConfuration.EncodeToBytes());
            }
        }

        /// <summary>
        /// Removes only the first entry with that UniqueID, ignoring DeviceInstance, and returns
        /// false when none matches. Returning right after the removal keeps the foreach from
        /// continuing over the changed list, which would throw.
        /// </summary>
        public bool RemoveDeviceByUID(Int64 n64_DeviceUID)
        {
            int n32_DeviceIndex = 0;
            foreach (CPnPDeviceDetails o_NextDevice in m_aoDetectedDeviceDetails)
            {
                if (o_NextDevice.UniqueID == n64_DeviceUID)
                {
                    RemoveDeviceByIndex(n32_DeviceIndex);
                    return true; 
                }
                n32_DeviceIndex++;
            }
            return false;
        }

        /// <summary>
        /// Indexes at or past Count return null. A negative index is not checked, so ArrayList
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public CPnPDeviceDetails GetDeviceDetailsByIndex(int n32_DeviceIndex)
        {
            if (n32_DeviceIndex < m_aoDetectedDeviceDetails.Count)
            {
                return ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceIndex]);
            }
            else
            {
                return (null);
            }
        }

        public CPnPDeviceDetails GetDeviceDetailsByUID(Int64 n64_DeviceUID)
        {
            int n32_DeviceIndex = GetDeviceIndexFromUID(n64_DeviceUID);
            if (n32_DeviceIndex >= 0)
            {
                return ((CPnPDeviceDetails)m_aoDetectedDeviceDetails[n32_DeviceIndex]);
            }
            else
            {
                return (null);
            }
        }

        /// <summary>
        /// Linear search that requires both UniqueID and DeviceInstance to match, so two instances
        /// that share a UniqueID get separate entries. The out parameter gives the position, or -1
        /// when there is no match.
        /// </summary>
        private bool IsDeviceAlreadyKnown(CPnPDeviceDetails o_NewDeviceDetails, out int n32_DeviceFoundIndex)
        {
            int n32_DeviceIndex = 0;
            n32_DeviceFoundIndex = -1;
            foreach (CPnPDeviceDetails o_NextDevice in m_aoDetectedDeviceDetails)
            {
                if ((o_NextDevice.UniqueID == o_NewDeviceDetails.UniqueID) &&
                    (o_NextDevice.DeviceInstance == o_NewDeviceDetails.DeviceInstance))
                {
                    n32_DeviceFoundIndex = n32_DeviceIndex;
                    return true;
                }
                n32_DeviceIndex++;
            }
            return false;
        }

        private bool RemoveDeviceByIndex(int n32_DeviceIndex)
        {
            if (n32_DeviceIndex < m_aoDetectedDeviceDetails.Count)
            {
                m_aoDetectedDeviceDetails.RemoveAt(n32_DeviceIndex);
                return true;
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Linear search on UniqueID alone. Returns the first match's position, or -1, which
        /// callers test with &gt;= 0.
        /// </summary>
        private int GetDeviceIndexFromUID(Int64 n64_DeviceUID)
        {
            int n32_DeviceIndex = 0;
            foreach (CPnPDeviceDetails o_NextDevice in m_aoDetectedDeviceDetails)
            {
                if (o_NextDevice.UniqueID == n64_DeviceUID)
                {
                    return (n32_DeviceIndex);
                }
                n32_DeviceIndex++;
            }
            return (-1);
        }

        /// <summary>
        /// Sorts with CPnPDeviceDetails' own comparison, reverses the result, then renumbers
        /// DeviceIndex as 0, 1, 2… so each entry's index matches its new position.
        /// </summary>
        private void SortDevicesByUID()
        {
            CSortByUID o_ArraySortByUID = new CSortByUID();
            m_aoDetectedDeviceDetails.Sort();
            m_aoDetectedDeviceDetails.Reverse();

            int n32_DeviceIndex = 0;
            foreach (CPnPDeviceDetails o_NextDevice in m_aoDetectedDeviceDetails)
            {
                o_NextDevice.DeviceIndex = n32_DeviceIndex++; ;
            }
        }
    }

    /// <summary>
    /// Compares two CPnPDeviceDetails by UniqueID for ArrayList sorting. Both arguments must be
    /// CPnPDeviceDetails, or the casts throw InvalidCastException.
    /// </summary>
    public class CSortByUID : IComparer
    {
        Int32 IComparer.Compare(Object x, Object y)
        {
            if (((CPnPDeviceDetails)x).UniqueID > ((CPnPDeviceDetails)y).UniqueID)
            {
                // Returns a sign, so the order it produces depends only on which ID is larger.
                return 1;
            }
            return (((CPnPDeviceDetails)x).UniqueID < ((CPnPDeviceDetails)y).UniqueID) ? -1 : 0;
        }
    }


    /// <summary>
    /// Carries a device entry to DetectionResponseEvent handlers. The field refers to the object
    /// held in the device list, so any change a handler makes alters the tracked state.
    /// </summary>
    public class CPnPDetectEventArgs : EventArgs
    {
        public CPnPDeviceDetails o_DetectResponse;

        public CPnPDetectEventArgs(CPnPDeviceDetails o_Response)
        {
            o_DetectResponse = o_Response;
        }
    }

}

/*
 * Holds the settings to send to one device and serialises them into a fixed 92-byte message with
 * big-endian integers. The name setters enforce maximum lengths so each name fits its fixed slot
 * with at least one zero byte after it. The constructor gives every field a default, so
 * EncodeToBytes works even when no setter has been called.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace LanleNia
{
    public class CPnPDeviceConfigure
    {

        /// <summary>
        /// Each limit is one less than its field width in EncodeToBytes, 16 and 32 bytes. That
        /// leaves an encoded name always followed by at least one zero byte.
        /// </summary>
        private int m_n32_MaxManufacturerNameLength = 15;
        private int m_n32_MaxDeviceNameLength = 31;

        private string m_szProtocolVersion;
        public string ProtocolVersion
        {
            get
            {
                return (m_szProtocolVersion);
            }
        }

        private string m_szManufacturer;
        public string Manufacturer
        {
            get
            {
                return (m_szManufacturer);
            }
            set
            {
                // The length is checked in characters, and ASCII encoding writes one byte per
                // character, so 15 characters fill bytes 0–14 of the 16-byte slot. A null value
                // throws NullReferenceException.
                if (value.Length <= m_n32_MaxManufacturerNameLength)
                {
                    m_szManufacturer = value;
                }
                else
                {
                    throw (new System.Exception("Manufacturer name too long"));
                }
            }
        }

        public int MaxManufacturerNameLength
        {
            get
            {
                return (m_n32_MaxManufacturerNameLength);
            }
        }

        private Int64 m_n64_UniqueID;
        public Int64 UniqueID
        {
            get
            {
                return (m_n64_UniqueID);
            }
            set
            {
                m_n64_UniqueID = value;
            }
        }

        private Int64 m_n64_OriginatorUniqueID;
        public Int64 OriginatorUniqueID
        {
            get
            {
                return (m_n64_OriginatorUniqueID);
            }
            set
            {
                m_n64_OriginatorUniqueID = value;
            }
        }

        private string m_szDeviceName;
        public string DeviceName
        {
            get
            {
                return (m_szDeviceName);
            }
            set
            {
                if (value.Length <= m_n32_MaxDeviceNameLength)
                {
                    m_szDeviceName = value;
                }
                else
                {
                    throw (new System.Exception("Device name too long"));
                }
            }
        }

        private IPAddress m_oSubnetMask;
        private IPAddress m_oIPAddress;

        public IPAddress DeviceIPAddress
        {
            get
            {
                return (m_oIPAddress);
            }

            set
            {
                m_oIPAddress = value;
            }
        }

        public IPAddress DeviceSubnetMask
        {
            get
            {
                return (m_oSubnetMask);
            }

            set
            {
                m_oSubnetMask = value;
            }
        }

        public CPnPDeviceConfigure()
        {
            m_szProtocolVersion = "1.0";
            m_szManufacturer = "Ixmebex";
            m_szDeviceName = "Unconfigured";
            m_n64_UniqueID = 0;
            m_n64_OriginatorUniqueID = 0;
            m_oSubnetMask = IPAddress.Parse("0.0.0.0");
            m_oIPAddress = IPAddress.Parse("0.0.0.0");
        }

        /// <summary>
        /// Field offsets are: type 0 (4 bytes), version 4 (4), manufacturer 8 (16), UniqueID 24
        /// (8), OriginatorUniqueID 32 (8), device name 40 (32), IP address 72 (16), subnet mask 88
        /// (4), giving 92 bytes in total. Bytes not written stay zero from allocation, which pads
        /// the text fields. An IPv4 address fills the first 4 bytes of its 16-byte slot. A 16-byte
        /// IPv6 mask does not fit at offset 88, so CopyTo throws ArgumentException.
        /// </summary>
        public Byte[] EncodeToBytes()
        {
            int n32_Pos = 0;

            Byte[] ab_Data = new Byte[92];

            ASCIIEncoding oAscii = new ASCIIEncoding();

            // Copy the message type
            Byte[] ab_Dummy = BitConverter.GetBytes(1);
            // Written big-endian like every other integer field: 00 00 00 01.
            ab_Dummy = ab_Dummy.Reverse().ToArray();
            ab_Dummy.CopyTo(ab_Data, n32_Pos);
            n32_Pos += 4;
            
            // Copy the version
            oAscii.GetBytes(m_szProtocolVersion, 0, m_szProtocolVersion.Length, ab_Data, n32_Pos);
            // The fixed "1.0" uses 3 of the 4 version bytes and leaves one zero.
            n32_Pos += 4;

            // Copy across the manufacturer as a fixed length 
            oAscii.GetBytes(m_szManufacturer, 0, m_szManufacturer.Length, ab_Data, n32_Pos);
            n32_Pos += 16;

            // Reverse byte order for correct endian 
            ab_Dummy = BitConverter.GetBytes(m_n64_UniqueID);
            // Reversing only on little-endian hosts gives big-endian output on any host. For
            // example, a UniqueID of 1 is sent as seven zero bytes followed by 01.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ab_Dummy);
            }
            ab_Dummy.CopyTo(ab_Data, n32_Pos);
            n32_Pos += 8;

            // Reverse byte order for correct endian 
            ab_Dummy = BitConverter.GetBytes(m_n64_OriginatorUniqueID);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ab_Dummy);
            }
            ab_Dummy.CopyTo(ab_Data, n32_Pos);
            n32_Pos += 8;

            // Device name slot is 32 bytes, matched by the 31-character setter limit.
            oAscii.GetBytes(m_szDeviceName, 0, m_szDeviceName.Length, ab_Data, n32_Pos);
            n32_Pos += 32;

            // Copy across the IP address as a fixed length 
            m_oIPAddress.GetAddressBytes().CopyTo(ab_Data, n32_Pos);
            n32_Pos += 16;

            // Copy across the subnet mask as a fixed length 
            m_oSubnetMask.GetAddressBytes().CopyTo(ab_Data, n32_Pos);

            return ab_Data;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using Ixmebex.Helpers;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    /// <summary>One received byte and the workstation time it arrived.</summary>
    [Serializable]
    public class DataByte
    {
        public byte Data;
        public InstrumentTime Time;

        public DataByte(byte data, PCInstrumentTime time)
        {
            Data = data;
            Time = (InstrumentTime)time;
        }

        /// <summary>The QPC date is taken to UTC and held as workstation (PCInstrumentTime) ticks.</summary>
        public DataByte(byte data, QPCDateTime time)
        {
            Data = data;
            Time = time.IsValid
                ? new InstrumentTime(new DateTime(time.Ticks, time.Kind).ToUniversalTime().Ticks - PCInstrumentTime.InitialCommonTimeOffsetTicks, PCInstrumentTime.Originator)
                : InstrumentTime.MinValue;
        }
    }

    /// <summary>A run of received bytes, each with its own time stamp.</summary>
    [Serializable]
    public class DataPacket
    {
        public List<DataByte> RawData;

        public DataPacket()
        {
            RawData = new List<DataByte>();
        }

        public DataPacket(List<DataByte> data)
        {
            RawData = new List<DataByte>(data);
        }

        /// <summary>Time of the first byte, or InstrumentTime.MinValue for an empty packet.</summary>
        public InstrumentTime Timestamp
        {
            get { return RawData.Count > 0 ? RawData[0].Time : InstrumentTime.MinValue; }
        }

        public byte[] GetBytes()
        {
            return RawData.Select(b => b.Data).ToArray();
        }

        public void PushData(List<DataByte> data)
        {
            RawData.AddRange(data);
        }

        public void Clear()
        {
            RawData.Clear();
        }
    }

    /// <summary>What a port hands its ReceiveData handlers.</summary>
    public class ReceivedDataEventArgs : EventArgs
    {
        public DataPacket DataPkt { get; private set; }
        public DeviceUID DeviceUID { get; private set; }

        public ReceivedDataEventArgs(DataPacket dp)
        {
            DataPkt = dp;
        }

        public ReceivedDataEventArgs(DataPacket dp, DeviceUID uid)
        {
            DataPkt = dp;
            DeviceUID = uid;
        }
    }

    /// <summary>A message held by a port until its PTP transmission time, then sent by Execute.</summary>
    public class ScheduledData
    {
        public PTPDateTime TransmissionTime { get; private set; }
        private byte[] m_Data;
        private ICommunicationDevice m_Device;

        public ScheduledData(PTPDateTime transmissionTime, byte[] data, ICommunicationDevice device)
        {
            TransmissionTime = transmissionTime;
            m_Data = data;
            m_Device = device;
        }

        public bool Execute()
        {
            return m_Device.Transmit(m_Data);
        }
    }
}

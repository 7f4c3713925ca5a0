// Stand-in for the maker's navigation hub clients: INavigationController, Ixmebex.NSH.NavigationSensorHub
// and LodestarController, which reach an outside hub server. No hub is ever found: they list no ports,
// hand out no port and never connect. A hub keeps its UID through Save/Load so CommunicationFactory can
// store and find it; a Lodestar controller keeps the pass-through ports it is given.
using System;
using System.Collections.Generic;
using System.Xml;

using Ixmebex.Generic.DataTypes.Primitives;
using Ixmebex.Time;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    public interface INavigationController : ICommunicationsController
    {
        NavControllerDeviceUID UID { get; }
        bool ConfigDataItem { get; set; }
        void Load(XmlElement e);
        void Update(XmlElement e);
        void Save(XmlDocument doc, XmlElement e);
        bool SubscribeTo_DeviceAlarms(BaseDelegate handler, long nMaxNotifyRateMs);
        bool SubscribeTo_DeviceEvents(BaseDelegate handler, long nMaxNotifyRateMs);
        bool SubscribeTo_NavControllerPropertyChanged(BaseDelegate handler, long nMaxNotifyRateMs);
        bool SubscribeTo_NavControllerConnected(BaseDelegate handler, long nMaxNotifyRateMs);
        void UnSubscribeTo_DeviceAlarms(BaseDelegate handler);
        void UnSubscribeTo_DeviceEvents(BaseDelegate handler);
        void UnSubscribeTo_NavControllerPropertyChanged(BaseDelegate handler);
        void UnSubscribeTo_NavControllerConnected(BaseDelegate handler);
    }

    public class LodestarController : ICommunicationsController
    {
        private List<ICommunicationDevice> m_PassThroughComms = new List<ICommunicationDevice>();

        public void AddLodestarComms(ICommunicationDevice icd) { if (!m_PassThroughComms.Contains(icd)) m_PassThroughComms.Add(icd); }
        public void RemoveLodestarComms(ICommunicationDevice icd) { m_PassThroughComms.Remove(icd); }
        public void ClearLodestarController() { m_PassThroughComms.Clear(); }

        public List<string> GetAvailablePorts() { return new List<string>(); }
        public List<string> GetAvailablePorts(string sPortType) { return new List<string>(); }
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp) { return null; }
        public override string ToString() { return "Lodestar Resource Provider"; }
    }
}

namespace Ixmebex.NSH
{
    using Ixmebex.Communication;

    public class NavigationSensorHub : INavigationController
    {
        /// <summary>A null UID is replaced by a newly generated one.</summary>
        public NavigationSensorHub(NavControllerDeviceUID uid, ITimeProvider itp, BaseDelegate connectedHandler, bool bFlag)
        {
            UID = uid ?? new NavControllerDeviceUID(UIDType.Generate);
        }

        public NavControllerDeviceUID UID { get; private set; }
        public bool ConfigDataItem { get; set; }

        public void Load(XmlElement e)
        {
            NavControllerDeviceUID uid = BaseUID.LoadUIDFromXML(e, "UID") as NavControllerDeviceUID;
            if (uid != null) UID = uid;
        }

        public void Update(XmlElement e) { Load(e); }

        public void Save(XmlDocument doc, XmlElement e) { BaseUID.SaveUIDToXML(ref doc, ref e, "UID", UID); }

        public bool SubscribeTo_DeviceAlarms(BaseDelegate handler, long nMaxNotifyRateMs) { return true; }
        public bool SubscribeTo_DeviceEvents(BaseDelegate handler, long nMaxNotifyRateMs) { return true; }
        public bool SubscribeTo_NavControllerPropertyChanged(BaseDelegate handler, long nMaxNotifyRateMs) { return true; }
        public bool SubscribeTo_NavControllerConnected(BaseDelegate handler, long nMaxNotifyRateMs) { return true; }
        public void UnSubscribeTo_DeviceAlarms(BaseDelegate handler) { }
        public void UnSubscribeTo_DeviceEvents(BaseDelegate handler) { }
        public void UnSubscribeTo_NavControllerPropertyChanged(BaseDelegate handler) { }
        public void UnSubscribeTo_NavControllerConnected(BaseDelegate handler) { }

        public List<string> GetAvailablePorts() { return new List<string>(); }
        public List<string> GetAvailablePorts(string sPortType) { return new List<string>(); }
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp) { return null; }
        public override string ToString() { return "Navigation Sensor Hub (no hub)"; }
    }
}

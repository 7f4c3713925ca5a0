using System;
using System.Collections.Generic;

using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Ixmebex.UID;

/// <summary>
/// The terminal's door to the comms library: one CommunicationFactory with a serial and an Ethernet
/// controller, the time provider that stamps received data, and the navigation sensor hub (NSH).
/// </summary>
public class CommsFactoryInterface
{
    private TimeProvider m_TimeProvider;
    private CommunicationFactory m_CommsFactory;
    private NavControllerDeviceUID m_NSHUID;
    private string m_szNSHAddress;
    private bool m_bNSHConnected;
    private ReceiveData m_NSHConnected;

    /// <summary>
    /// NSHConnected (may be null) is called with NSHConnectedEventArgs when the hub link changes.
    /// </summary>
    public CommsFactoryInterface(ReceiveData NSHConnected = null)
    {
        m_NSHConnected = NSHConnected;
        m_TimeProvider = new TimeProvider();
        m_CommsFactory = new CommunicationFactory(m_TimeProvider);
        m_CommsFactory.AddController(ControllerType.SerialController, new DeviceUID(UIDType.Generate));
        m_CommsFactory.AddController(ControllerType.NetController, new DeviceUID(UIDType.Generate));
        m_CommsFactory.SubscribeTo_NavControllerConnected(new Ixmebex.Generic.DataTypes.Primitives.BaseDelegate(NavControllerConnected), 0);
    }

    public ITimeProvider GetTimeProvider()
    {
        return m_TimeProvider;
    }

    public List<string> GetAvailablePorts()
    {
        return m_CommsFactory.GetAvailablePorts(true);
    }

    /// <summary>
    /// "COMx", "ip:port" (TCP) or "UDP:addr:port,UDP:addr:port"; null when the port cannot be had.
    /// </summary>
    public ICommunicationDevice ConnectToPort(string szPort)
    {
        return m_CommsFactory.GetDeviceAddRef(szPort);
    }

    public void DisconnectPort(string szPort)
    {
        m_CommsFactory.ReleaseDevice(szPort);
    }

    public bool IsNSHConnected()
    {
        return m_bNSHConnected;
    }

    public void ConnectToNSH(string szAddress)
    {
        m_szNSHAddress = szAddress;
        if (m_NSHUID == null)
        {
            m_NSHUID = new NavControllerDeviceUID(UIDType.Generate);
            m_CommsFactory.AddController(ControllerType.NavigationController, m_NSHUID);
        }
    }

    public void DisConnectFromNSH()
    {
        if (m_NSHUID != null)
        {
            m_CommsFactory.RemoveController(m_NSHUID);
            m_NSHUID = null;
        }
        m_bNSHConnected = false;
    }

    /// <summary>
    /// PTP time from the hub's address.
    /// </summary>
    public void EnablePTP(bool enable)
    {
        if (enable)
            m_TimeProvider.StartPTP(m_szNSHAddress);
        else
            m_TimeProvider.StopPTP();
    }

    public DateTime GetDateTime(bool bLocal)
    {
        DateTime td = m_TimeProvider.GetApproximateCommonTime().DateTime;
        return bLocal ? td.ToLocalTime() : td;
    }

    public CommonTime ConvertToCommonTime(InstrumentTime instrumentTime)
    {
        return m_TimeProvider.ConvertToCommonTime(instrumentTime);
    }

    private void NavControllerConnected(object sender, EventArgs e)
    {
        m_bNSHConnected = m_NSHUID != null;
        if (m_NSHConnected != null)
            m_NSHConnected(this, new NSHConnectedEventArgs(m_bNSHConnected));
    }
}

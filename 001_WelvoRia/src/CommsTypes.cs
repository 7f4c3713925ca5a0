using System;

/// <summary>
/// Reports that the navigation (NSH) or extended (ESH) sensor hub link came up or went down.
/// </summary>
public class NSHConnectedEventArgs : EventArgs
{
    public bool m_Connected;

    public NSHConnectedEventArgs(bool bConnected)
    {
        m_Connected = bConnected;
    }
}

/// <summary>
/// Device id byte reported by the Nano docking station; the same bytes as the Nano version (41 NANO,
/// 42 SST) that ConnectToPort switches on.
/// </summary>
public enum Device_ID
{
    DEV_TYPE_NANO = 41,
    DEV_TYPE_NANO_SST = 42
}

/// <summary>
/// Product kind of the native product map (Simple.eType); one value per flag of Simple.
/// </summary>
public enum eProductMapType
{
    eGdtSim,
    eRayTrace,
    eCasius,
    eMonTpdrLogger,
    eHptTerminal
}

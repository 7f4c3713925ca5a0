/*
 * Defines plain data carriers for serial-port work: a file-transfer request, a baud-rate change
 * and a general telegram holding text or raw bytes. They have no behaviour and all fields are
 * public. Each constructor fills in only some fields. Any reference field it does not set, such as
 * the port, text, bytes or time, stays null, so readers must check which form they were given.
 */
using System;
using System.Drawing;


/// <summary>
/// Has two forms. One holds only the password flag, with no port or file. The other holds a port
/// and file name, and its m_bPass stays false.
/// </summary>
public class CXModemTelegram
{
    #region Declarations

    public CPortConnection m_PortConnection;		// Serial device
    public string m_szFilename;						// Name of the file to be sent as SOH/XModem Transfer
    public bool m_bPass = false;					// Password Ok

    #endregion

    /// <summary>
    /// m_PortConnection and m_szFilename are left null here.
    /// </summary>
    public CXModemTelegram(bool bPass)
    {
        m_bPass = bPass;
    }

    /// <summary>
    /// m_bPass is not assigned, so it keeps its initializer value of false.
    /// </summary>
    public CXModemTelegram(CPortConnection device, string filename)
    {
        m_PortConnection = device;
        m_szFilename = filename;
    }
}

public class CCommsBaudRateTelegram
{
    #region Declarations

    public CPortConnection m_PortConnection;		// Serial device
    public int m_BaudRate;							// Baud Rate

    #endregion

    /// <summary>
    /// The rate is stored as given, with no check, so zero or negative values pass through
    /// unchanged.
    /// </summary>
    public CCommsBaudRateTelegram(CPortConnection device, int BaudRate)
    {
        m_PortConnection = device;
        m_BaudRate = BaudRate;
    }
}

/// <summary>
/// Depending on the constructor, the payload is either m_Text or m_RawData. The other one stays
/// null.
/// </summary>
public class CCommsTelegram
{
    #region Declarations

    public CPortConnection m_PortConnection;			// Serial device
    public uint m_UID = 0;
    public string m_Text;								// ASCII Data
    /// <summary>
    /// Any struct can be stored here, boxed. It is null when the constructor takes no time.
    /// </summary>
    public ValueType m_RxTxTime;						// Receive/Transmit Time
    public byte[] m_RawData;							// RAW Binary
    public bool m_bUseSpecificColor = false;			// Replaces the types (transmit and receive) colors for the text for each telegrams.
    /// <summary>
    /// No constructor sets this or m_bUseSpecificColor to true, so both must be assigned after
    /// construction for a colour override to take effect.
    /// </summary>
    public Color m_TextColor;							// To add specific color that replaces the types (transmit and receive) colors.
    public bool bForceNoFlowMarker = false;             // Forces the telegram to no show the flow marker. This property is set to true when a command wants no telegrams being shown
    public bool m_bSendOnSecondBoundary = false;

    #endregion

    public CCommsTelegram(string newString, ValueType time)
    {
        m_Text = newString;
        m_RxTxTime = time;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
    }

    /// <summary>
    /// Neither the port nor the time is set, so both remain null.
    /// </summary>
    public CCommsTelegram(string newString, bool bNoFlowMarker)
    {
        m_Text = newString;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = bNoFlowMarker;
	}

    public CCommsTelegram(string newString)
    {
        m_Text = newString;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
    }
    
    /// <summary>
    /// m_Text stays null, so this telegram carries only bytes.
    /// </summary>
    public CCommsTelegram(CPortConnection device, byte[] binarydata)
    {
        m_PortConnection = device;
        m_RawData = binarydata;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
	}

    public CCommsTelegram(CPortConnection device, ValueType time, byte[] binarydata)
    {
        m_PortConnection = device;
        m_RxTxTime = time;
        m_RawData = binarydata;
        m_bUseSpecificColor = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
    }

    public CCommsTelegram(CPortConnection device, ValueType time)
    {
        m_PortConnection = device;
        m_RxTxTime = time;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
	}

    public CCommsTelegram(CPortConnection device)
    {
        m_PortConnection = device;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
    }

    public CCommsTelegram(CPortConnection device, string newString)
    {
        m_PortConnection = device;
        m_Text = newString;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
    }

    public CCommsTelegram(CPortConnection device, string newString, ValueType time)
    {
        m_PortConnection = device;
        m_Text = newString;
        m_RxTxTime = time;
        m_bUseSpecificColor = false;
        m_bSendOnSecondBoundary = false;
        m_UID = 0;
        bForceNoFlowMarker = false;
	}

    /// <summary>
    /// This is the only constructor that sets m_UID to something other than zero. The flags it does
    /// not touch keep their initializer value of false, the same as the explicit resets elsewhere.
    /// </summary>
    public CCommsTelegram(CPortConnection device, string newString, uint uid)
    {
        m_PortConnection = device;
        m_UID = uid;
        m_Text = newString;
        m_bUseSpecificColor = false;
    }
}

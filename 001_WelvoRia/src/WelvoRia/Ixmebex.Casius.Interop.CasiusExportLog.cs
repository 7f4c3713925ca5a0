/*
 * Declares interop shapes: an enum of port connection kinds with fixed numbers, two
 * explicit-layout structs describing a product's flag set, and delegate types for UI callbacks in
 * three namespaces. Several delegates marshal their bool values as single bytes.
 */
using System;
using System.Runtime.InteropServices;

public enum CPortConnectionType
{
	PORT_TYPE_GENERIC = 0,
	PORT_TYPE_CAL_TX = 1,
	PORT_TYPE_CAL_RX = 2,
	PORT_TYPE_GPSFEED = 3,
	PORT_TYPE_ATTITUDE = 4,
	PORT_TYPE_TRIGGER = 5
}

/// <summary>
/// Product reserves 32 bytes with Simple placed at offset zero.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 32)]
internal struct Product
{
	[FieldOffset(0)]
	public Simple SimpleProduct;
}

[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 20)]
internal struct Simple
{
	[FieldOffset(0)]
	public eProductMapType eType;

	/// <summary>
	/// Flags sit four bytes apart because a bool field marshals by default as a four-byte Win32
	/// BOOL; eType fills the first four bytes.
	/// </summary>
	[FieldOffset(4)]
	public bool GdtSim;

	[FieldOffset(8)]
	public bool RayTrace;

	[FieldOffset(12)]
	public bool Casius;

	[FieldOffset(16)]
	public bool MonTpdrLogger;

	[FieldOffset(20)]
	public bool HptTerminal;
}

/// <summary>
/// UnmanagedType.U1 marshals this bool as one byte, unlike the four-byte default used in Simple.
/// </summary>
internal delegate void DecodeCalibrationResultUI(string szLine, [MarshalAs(UnmanagedType.U1)] bool bUpdate);

internal delegate void ESHConnectedCallbackUI(object dataObj, System.EventArgs e);

internal delegate void NSHConnectedCallbackUI(object dataObj, System.EventArgs e);

/// <summary>
/// The return value is also marshalled as a one-byte bool, like the parameter.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal delegate bool RunScriptUI([MarshalAs(UnmanagedType.U1)] bool binitialise);

internal delegate void SaveParamatersToFileUI();

internal delegate void SetDisplayEnabledUI([MarshalAs(UnmanagedType.U1)] bool bTrue);

internal delegate void SetGvaluesUI(double x, double y, double z);

internal delegate void SetRollPitchvaluesUI(double roll, double pitch);

internal delegate void ShowAdmittanceToolUI(object o);

internal delegate void UpdateAdmittanceBoxTestUI(double[] pdData, [MarshalAs(UnmanagedType.U1)] bool bFirst, string szResult, [MarshalAs(UnmanagedType.U1)] bool bAsBuilt, int nElement);

internal delegate void UpdateBuildDataUI(int day, int month, int year, int sn, int batch, string szType);

internal delegate void UpdateProgressBarUI(int progress);

internal delegate void UpdateTypeInfoUI(string szType);

internal delegate void updateLoggingStatusDelegate([MarshalAs(UnmanagedType.U1)] bool bChecked);

namespace WelvoRia
{
	internal delegate void PopulateBootloaderDetailsUI();

	internal delegate void RefreshDeviceDetailsUI(LanleNia.CPnPDeviceDetails p_DeviceDetails);

	/// <summary>
	/// The only delegate in this namespace with marshalling attributes; both bools pass as single
	/// bytes.
	/// </summary>
	internal delegate void SetProgrammingStateUI([MarshalAs(UnmanagedType.U1)] bool bTrue, [MarshalAs(UnmanagedType.U1)] bool bBootLoadUpdate);

	internal delegate void UpdateFailedUI();

	internal delegate void UpdateProgStatusUI(string data);

	internal delegate void UpdateProgressCompleteUI(int nProgress);
}

namespace xmodem
{
	internal delegate void FinishFileSendUI();

	internal delegate void UpdateProgressUI();
}

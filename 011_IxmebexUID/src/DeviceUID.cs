/*
 * Defines the device family of identifier types: DeviceUID and fourteen direct subclasses, one per
 * kind of device, none adding any state. Every class repeats one pattern: three constructors
 * passed straight to the base, a static CategoryName and Name hidden with new, a ToString override
 * with a literal class-name prefix, and a static GetDerivedTypes. DeviceUID.GetDerivedTypes lists
 * the whole family, while each subclass lists only itself. Because the statics are hidden rather
 * than overridden, the label or list a caller gets depends on the type it names in code, not on an
 * object's runtime type.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// A device is itself a reference frame, so a DeviceUID can stand wherever a ReferenceFrameUID
	/// is expected.
	/// </summary>
	[Serializable]
	public class DeviceUID : ReferenceFrameUID
	{
		/// <summary>
		/// Adds nothing of its own. Because it exists, any type from a GetDerivedTypes list can be
		/// built by Activator.CreateInstance with no arguments, and it gets whatever value the base
		/// constructor sets.
		/// </summary>
		public DeviceUID() { }
		/// <summary>
		/// Hands a raw 64-bit value to the base unchanged. Nothing here checks that the value was
		/// made for a device, so the same number can be wrapped as any UID kind.
		/// </summary>
		public DeviceUID(long nValue) : base(nValue) { }
		/// <summary>
		/// Builds from an existing UIDType, which is passed to the base as is; the base decides how
		/// its value is taken over.
		/// </summary>
		public DeviceUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// Hides the base label instead of overriding it. Code that names DeviceUID gets "Device",
		/// while code that names ReferenceFrameUID gets "ReferenceFrame", even when the object it
		/// holds is a DeviceUID.
		/// </summary>
		public new static string CategoryName { get { return "Device"; } }
		/// <summary>
		/// Only forwards to CategoryName, so the two always give the same text; to change a label,
		/// change CategoryName alone.
		/// </summary>
		public new static string Name { get { return CategoryName; } }
		/// <summary>
		/// This one is virtual, unlike the statics, so a DeviceUID held in a ReferenceFrameUID
		/// variable still prints "DeviceUID: " followed by its Base64 value. The prefix is a
		/// literal, not GetType().Name, so a new subclass that does not override this prints its
		/// parent's prefix.
		/// </summary>
		public override string ToString() { return String.Format("DeviceUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Returns fifteen types, this class first and then its fourteen subclasses. Each subclass
		/// returns a one-entry list, so this is the only call that yields every device kind.
		/// </summary>
		public new static List<Type> GetDerivedTypes()
		{
			// A new list is built on every call, so a caller may change the one it gets without
			// affecting later callers. A new device subclass shows up here only when it is added
			// to this initializer by hand.
			return new List<Type>()
			{
				typeof(DeviceUID),
				typeof(AcousticDeviceUID),
				typeof(TransceiverDeviceUID),
				typeof(BeaconDeviceUID),
				typeof(PositionDeviceUID),
				typeof(PitchRollDeviceUID),
				typeof(HeadingDeviceUID),
				typeof(PitchRollHeadingDeviceUID),
				typeof(DepthDeviceUID),
				typeof(GenericDeviceUID),
				typeof(NavControllerDeviceUID),
				typeof(TODDeviceUID),
				typeof(PANDeviceUID),
				typeof(INSDeviceUID),
				typeof(ReportDeviceUID)
			};
		}
	}

	/// <summary>
	/// SerializableAttribute is not inherited, so each subclass carries its own. Without it,
	/// serializing an instance of that kind fails even though DeviceUID is marked.
	/// </summary>
	[Serializable]
	public class AcousticDeviceUID : DeviceUID
	{
		/// <summary>
		/// Like every subclass in this file, it holds no state of its own and only forwards its
		/// three constructors, so the value is kept entirely by the base classes.
		/// </summary>
		public AcousticDeviceUID() { } public AcousticDeviceUID(long nValue) : base(nValue) { } public AcousticDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Acoustic"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("AcousticDeviceUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Lists only itself. TransceiverDeviceUID and BeaconDeviceUID derive from DeviceUID, not
		/// from this class, so a type test for AcousticDeviceUID is false for them.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(AcousticDeviceUID) }; }
	}

	[Serializable]
	public class TransceiverDeviceUID : DeviceUID
	{
		public TransceiverDeviceUID() { } public TransceiverDeviceUID(long nValue) : base(nValue) { } public TransceiverDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Transceiver"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("TransceiverDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(TransceiverDeviceUID) }; }
	}

	[Serializable]
	public class BeaconDeviceUID : DeviceUID
	{
		public BeaconDeviceUID() { } public BeaconDeviceUID(long nValue) : base(nValue) { } public BeaconDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Beacon"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("BeaconDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(BeaconDeviceUID) }; }
	}

	[Serializable]
	public class PositionDeviceUID : DeviceUID
	{
		public PositionDeviceUID() { } public PositionDeviceUID(long nValue) : base(nValue) { } public PositionDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Position"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PositionDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PositionDeviceUID) }; }
	}

	[Serializable]
	public class PitchRollDeviceUID : DeviceUID
	{
		public PitchRollDeviceUID() { } public PitchRollDeviceUID(long nValue) : base(nValue) { } public PitchRollDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "PitchRoll"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PitchRollDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PitchRollDeviceUID) }; }
	}

	[Serializable]
	public class HeadingDeviceUID : DeviceUID
	{
		public HeadingDeviceUID() { } public HeadingDeviceUID(long nValue) : base(nValue) { } public HeadingDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Heading"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("HeadingDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(HeadingDeviceUID) }; }
	}

	[Serializable]
	public class PitchRollHeadingDeviceUID : DeviceUID
	{
		/// <summary>
		/// PitchRollHeadingDeviceUID derives straight from DeviceUID, so it is neither a
		/// PitchRollDeviceUID nor a HeadingDeviceUID. Code that looks for attitude devices by type
		/// has to test for all three.
		/// </summary>
		public PitchRollHeadingDeviceUID() { } public PitchRollHeadingDeviceUID(long nValue) : base(nValue) { } public PitchRollHeadingDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "PitchRollHeading"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PitchRollHeadingDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PitchRollHeadingDeviceUID) }; }
	}

	[Serializable]
	public class DepthDeviceUID : DeviceUID
	{
		public DepthDeviceUID() { } public DepthDeviceUID(long nValue) : base(nValue) { } public DepthDeviceUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// The label "Depth" is also the one DepthObsUID returns, and the same holds for "Heading",
		/// "PitchRoll" and "PitchRollHeading". A label alone therefore does not tell a device UID
		/// from an observation UID.
		/// </summary>
		public new static string CategoryName { get { return "Depth"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("DepthDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(DepthDeviceUID) }; }
	}

	[Serializable]
	public class GenericDeviceUID : DeviceUID
	{
		public GenericDeviceUID() { } public GenericDeviceUID(long nValue) : base(nValue) { } public GenericDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Generic"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("GenericDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(GenericDeviceUID) }; }
	}

	[Serializable]
	public class NavControllerDeviceUID : DeviceUID
	{
		public NavControllerDeviceUID() { } public NavControllerDeviceUID(long nValue) : base(nValue) { } public NavControllerDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "NavController"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("NavControllerDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(NavControllerDeviceUID) }; }
	}

	[Serializable]
	public class TODDeviceUID : DeviceUID
	{
		public TODDeviceUID() { } public TODDeviceUID(long nValue) : base(nValue) { } public TODDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "TOD"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("TODDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(TODDeviceUID) }; }
	}

	[Serializable]
	public class PANDeviceUID : DeviceUID
	{
		public PANDeviceUID() { } public PANDeviceUID(long nValue) : base(nValue) { } public PANDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "PAN"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PANDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PANDeviceUID) }; }
	}

	[Serializable]
	public class INSDeviceUID : DeviceUID
	{
		public INSDeviceUID() { } public INSDeviceUID(long nValue) : base(nValue) { } public INSDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "INS"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("INSDeviceUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(INSDeviceUID) }; }
	}

	[Serializable]
	public class ReportDeviceUID : DeviceUID
	{
		public ReportDeviceUID() { } public ReportDeviceUID(long nValue) : base(nValue) { } public ReportDeviceUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Report"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("ReportDeviceUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// The last entry of DeviceUID's list. Like the others it returns only itself, so code that
		/// lists the family must go through DeviceUID.GetDerivedTypes.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(ReportDeviceUID) }; }
	}
}

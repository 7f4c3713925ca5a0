/*
 * Defines the observation identifier family and a separate association identifier, both derived
 * from DataObjectUID. ObservationUID.GetDerivedTypes lists itself and its twenty direct
 * subclasses, one per kind of measurement. Each subclass adds no state, forwards its three
 * constructors to the base and lists only itself. Every class hides the static CategoryName and
 * Name with new and overrides ToString with a literal class-name prefix before the Base64 value.
 * AssociationUID sits beside ObservationUID rather than under it, so it is absent from the
 * observation list and reports only itself.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Identifier for a measurement; each kind of observation has its own subclass.
	/// </summary>
	[Serializable]
	public class ObservationUID : DataObjectUID
	{
		/// <summary>
		/// Adds nothing itself; it lets a type taken from GetDerivedTypes be created with
		/// Activator.CreateInstance and no arguments.
		/// </summary>
		public ObservationUID() { }
		/// <summary>
		/// Wraps a raw 64-bit value as given; the class does not check that the value was issued
		/// for an observation.
		/// </summary>
		public ObservationUID(long nValue) : base(nValue) { }
		/// <summary>
		/// Takes its value from an existing UIDType through the base constructor.
		/// </summary>
		public ObservationUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// Hidden with new, so ObservationUID.CategoryName is "Observation", while
		/// DataObjectUID.CategoryName stays whatever the base defines, whatever object a caller
		/// holds.
		/// </summary>
		public new static string CategoryName { get { return "Observation"; } }
		public new static string Name { get { return CategoryName; } }
		/// <summary>
		/// This override is virtual, so an ObservationUID printed through a DataObjectUID reference
		/// still shows "ObservationUID: " and its Base64 value.
		/// </summary>
		public override string ToString() { return String.Format("ObservationUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Returns twenty-one types: this class first, then twenty direct subclasses. It is the
		/// only list that names every observation kind, because each subclass returns just itself.
		/// </summary>
		public new static List<Type> GetDerivedTypes()
		{
			// Built anew on each call, so callers may edit the result freely. An observation
			// subclass that is not added here is left out of anything driven by this list.
			return new List<Type>()
			{
				typeof(ObservationUID),
				typeof(RangeObsUID),
				typeof(USBLVectorObsUID),
				typeof(LBLRangeObsUID),
				typeof(USBLRangeObsUID),
				typeof(AccelerationObsUID),
				typeof(DisplacementObsUID),
				typeof(DepthObsUID),
				typeof(HeadingObsUID),
				typeof(PitchRollObsUID),
				typeof(PitchRollHeadingObsUID),
				typeof(LatLongObsUID),
				typeof(GPSLatLongObsUID),
				typeof(GridPositionObsUID),
				typeof(VelocityObsUID),
				typeof(PressureObsUID),
				typeof(SalinityObsUID),
				typeof(SpeedObsUID),
				typeof(TemperatureObsUID),
				typeof(SoundSpeedObsUID),
				typeof(NoiseObsUID)
			};
		}
	}

	/// <summary>
	/// Each class keeps its own [Serializable] because SerializableAttribute does not pass to
	/// derived types. Removing it from a subclass makes instances of that kind fail to serialize.
	/// </summary>
	[Serializable]
	public class RangeObsUID : ObservationUID
	{
		/// <summary>
		/// Every subclass here adds no fields and only forwards its constructors, so UIDs of
		/// different kinds differ in type alone, not in stored data.
		/// </summary>
		public RangeObsUID() { } public RangeObsUID(long nValue) : base(nValue) { } public RangeObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Range"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("RangeObsUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Lists only itself. LBLRangeObsUID and USBLRangeObsUID derive from ObservationUID, not
		/// from this class, so they are missing here and a test such as "uid is RangeObsUID" is
		/// false for them.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(RangeObsUID) }; }
	}

	[Serializable]
	public class USBLVectorObsUID : ObservationUID
	{
		/// <summary>
		/// A USBL vector and a USBL range are separate sibling kinds; neither derives from the
		/// other.
		/// </summary>
		public USBLVectorObsUID() { } public USBLVectorObsUID(long nValue) : base(nValue) { } public USBLVectorObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "USBLVector"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("USBLVectorObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(USBLVectorObsUID) }; }
	}

	[Serializable]
	public class LBLRangeObsUID : ObservationUID
	{
		public LBLRangeObsUID() { } public LBLRangeObsUID(long nValue) : base(nValue) { } public LBLRangeObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "LBLRange"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("LBLRangeObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(LBLRangeObsUID) }; }
	}

	[Serializable]
	public class USBLRangeObsUID : ObservationUID
	{
		public USBLRangeObsUID() { } public USBLRangeObsUID(long nValue) : base(nValue) { } public USBLRangeObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "USBLRange"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("USBLRangeObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(USBLRangeObsUID) }; }
	}

	[Serializable]
	public class AccelerationObsUID : ObservationUID
	{
		public AccelerationObsUID() { } public AccelerationObsUID(long nValue) : base(nValue) { } public AccelerationObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Acceleration"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("AccelerationObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(AccelerationObsUID) }; }
	}

	[Serializable]
	public class DisplacementObsUID : ObservationUID
	{
		public DisplacementObsUID() { } public DisplacementObsUID(long nValue) : base(nValue) { } public DisplacementObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Displacement"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("DisplacementObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(DisplacementObsUID) }; }
	}

	[Serializable]
	public class DepthObsUID : ObservationUID
	{
		public DepthObsUID() { } public DepthObsUID(long nValue) : base(nValue) { } public DepthObsUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// The label "Depth" matches DepthDeviceUID's, just as "Heading", "PitchRoll" and
		/// "PitchRollHeading" match their device counterparts. Labels alone therefore cannot tell
		/// an observation UID from a device UID.
		/// </summary>
		public new static string CategoryName { get { return "Depth"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("DepthObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(DepthObsUID) }; }
	}

	[Serializable]
	public class HeadingObsUID : ObservationUID
	{
		public HeadingObsUID() { } public HeadingObsUID(long nValue) : base(nValue) { } public HeadingObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Heading"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("HeadingObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(HeadingObsUID) }; }
	}

	[Serializable]
	public class PitchRollObsUID : ObservationUID
	{
		public PitchRollObsUID() { } public PitchRollObsUID(long nValue) : base(nValue) { } public PitchRollObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "PitchRoll"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PitchRollObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PitchRollObsUID) }; }
	}

	[Serializable]
	public class PitchRollHeadingObsUID : ObservationUID
	{
		/// <summary>
		/// Derives straight from ObservationUID, so it is not a PitchRollObsUID or a HeadingObsUID.
		/// Code that gathers attitude observations by type must test for all three.
		/// </summary>
		public PitchRollHeadingObsUID() { } public PitchRollHeadingObsUID(long nValue) : base(nValue) { } public PitchRollHeadingObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "PitchRollHeading"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PitchRollHeadingObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PitchRollHeadingObsUID) }; }
	}

	[Serializable]
	public class LatLongObsUID : ObservationUID
	{
		public LatLongObsUID() { } public LatLongObsUID(long nValue) : base(nValue) { } public LatLongObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "LatLong"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("LatLongObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(LatLongObsUID) }; }
	}

	[Serializable]
	public class GPSLatLongObsUID : ObservationUID
	{
		/// <summary>
		/// GPSLatLongObsUID is a sibling of LatLongObsUID, not a subclass. So "is LatLongObsUID" is
		/// false for it, and LatLongObsUID.GetDerivedTypes does not list it.
		/// </summary>
		public GPSLatLongObsUID() { } public GPSLatLongObsUID(long nValue) : base(nValue) { } public GPSLatLongObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "GPSLatLong"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("GPSLatLongObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(GPSLatLongObsUID) }; }
	}

	[Serializable]
	public class GridPositionObsUID : ObservationUID
	{
		/// <summary>
		/// Grid positions get their own kind beside LatLong and GPSLatLong; none of the three
		/// derives from another.
		/// </summary>
		public GridPositionObsUID() { } public GridPositionObsUID(long nValue) : base(nValue) { } public GridPositionObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "GridPosition"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("GridPositionObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(GridPositionObsUID) }; }
	}

	[Serializable]
	public class VelocityObsUID : ObservationUID
	{
		public VelocityObsUID() { } public VelocityObsUID(long nValue) : base(nValue) { } public VelocityObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Velocity"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("VelocityObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(VelocityObsUID) }; }
	}

	[Serializable]
	public class PressureObsUID : ObservationUID
	{
		public PressureObsUID() { } public PressureObsUID(long nValue) : base(nValue) { } public PressureObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Pressure"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("PressureObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PressureObsUID) }; }
	}

	[Serializable]
	public class SalinityObsUID : ObservationUID
	{
		public SalinityObsUID() { } public SalinityObsUID(long nValue) : base(nValue) { } public SalinityObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Salinity"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("SalinityObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(SalinityObsUID) }; }
	}

	[Serializable]
	public class SpeedObsUID : ObservationUID
	{
		/// <summary>
		/// SpeedObsUID and VelocityObsUID are unrelated siblings, so a type test for one never
		/// matches the other's UIDs.
		/// </summary>
		public SpeedObsUID() { } public SpeedObsUID(long nValue) : base(nValue) { } public SpeedObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Speed"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("SpeedObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(SpeedObsUID) }; }
	}

	[Serializable]
	public class TemperatureObsUID : ObservationUID
	{
		public TemperatureObsUID() { } public TemperatureObsUID(long nValue) : base(nValue) { } public TemperatureObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Temperature"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("TemperatureObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(TemperatureObsUID) }; }
	}

	[Serializable]
	public class SoundSpeedObsUID : ObservationUID
	{
		public SoundSpeedObsUID() { } public SoundSpeedObsUID(long nValue) : base(nValue) { } public SoundSpeedObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "SoundSpeed"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("SoundSpeedObsUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(SoundSpeedObsUID) }; }
	}

	[Serializable]
	public class NoiseObsUID : ObservationUID
	{
		public NoiseObsUID() { } public NoiseObsUID(long nValue) : base(nValue) { } public NoiseObsUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Noise"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("NoiseObsUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// The last entry of ObservationUID's list; like every subclass, it lists only itself.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(NoiseObsUID) }; }
	}

	/// <summary>
	/// Identifier for a link between data items, such as a node's transmit or receive association.
	/// </summary>
	[Serializable]
	public class AssociationUID : DataObjectUID
	{
		/// <summary>
		/// AssociationUID derives from DataObjectUID, beside ObservationUID rather than under it.
		/// So "is ObservationUID" is false for it, and it appears in none of the observation lists.
		/// </summary>
		public AssociationUID() { }
		public AssociationUID(long nValue) : base(nValue) { }
		public AssociationUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// Hidden static label "Association"; as with the others, Name returns the same text.
		/// </summary>
		public new static string CategoryName { get { return "Association"; } }
		public new static string Name { get { return CategoryName; } }
		/// <summary>
		/// Prints "AssociationUID: " and the Base64 value, even when reached through a
		/// DataObjectUID reference.
		/// </summary>
		public override string ToString() { return String.Format("AssociationUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Lists only itself, in a list built anew on each call.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(AssociationUID) }; }
	}
}

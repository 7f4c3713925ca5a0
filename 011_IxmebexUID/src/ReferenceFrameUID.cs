/*
 * Defines the reference-frame identifier family: ReferenceFrameUID and eleven direct subclasses,
 * one per kind of frame, all built on PhysicalObjectUID. Each class follows the same pattern as
 * the device and observation identifiers: three forwarding constructors, static CategoryName and
 * Name hidden with new, a ToString override with a literal prefix, and a static GetDerivedTypes.
 * ReferenceFrameUID.GetDerivedTypes gives the twelve frame kinds, and each subclass lists only
 * itself.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// A physical frame that things are positioned in. Its list holds only the frame kinds;
	/// DeviceUID, though derived from it, reports its own kinds through PhysicalObjectUID.
	/// </summary>
	[Serializable]
	public class ReferenceFrameUID : PhysicalObjectUID
	{
		/// <summary>
		/// Adds nothing itself. DeviceUID and the frame kinds below chain to it, and it in turn
		/// leaves the value to PhysicalObjectUID.
		/// </summary>
		public ReferenceFrameUID() { }
		/// <summary>
		/// Passes the raw 64-bit value to PhysicalObjectUID; DeviceUID's long constructor also
		/// comes through here.
		/// </summary>
		public ReferenceFrameUID(long nValue) : base(nValue) { }
		/// <summary>
		/// Takes the same path for an existing UIDType; DeviceUID(UIDType) passes through here as
		/// well.
		/// </summary>
		public ReferenceFrameUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// Hidden with new, so the label follows the type named in code:
		/// ReferenceFrameUID.CategoryName is "ReferenceFrame" and DeviceUID.CategoryName is
		/// "Device", whatever the object.
		/// </summary>
		public new static string CategoryName { get { return "ReferenceFrame"; } }
		public new static string Name { get { return CategoryName; } }
		/// <summary>
		/// Virtual, so every frame or device UID prints its own class prefix however it is
		/// referenced. Only objects created as this exact class print "ReferenceFrameUID: ".
		/// </summary>
		public override string ToString() { return String.Format("ReferenceFrameUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// Returns twelve types: this class first, then eleven subclasses. An object of a device
		/// type still passes an "is ReferenceFrameUID" test, so filtering by that test and
		/// filtering by this list give different results.
		/// </summary>
		public new static List<Type> GetDerivedTypes()
		{
			// A new list is built on each call; a frame subclass left out of this initializer is
			// left out of anything driven by it.
			return new List<Type>()
			{
				typeof(ReferenceFrameUID),
				typeof(RigReferenceFrameUID),
				typeof(ShipReferenceFrameUID),
				typeof(ROVReferenceFrameUID),
				typeof(StructureReferenceFrameUID),
				typeof(DiverReferenceFrameUID),
				typeof(WayPointReferenceFrameUID),
				typeof(DPRefWayPointReferenceFrameUID),
				typeof(WorldReferenceFrameUID),
				typeof(ArrayReferenceFrameUID),
				typeof(BeaconGroupReferenceFrameUID),
				typeof(VehicleReferenceFrameUID)
			};
		}
	}

	/// <summary>
	/// Each subclass repeats [Serializable] because the attribute is not inherited; without it,
	/// instances of that kind fail to serialize.
	/// </summary>
	[Serializable]
	public class RigReferenceFrameUID : ReferenceFrameUID
	{
		/// <summary>
		/// Adds no state and only forwards its constructors, like each frame kind here.
		/// </summary>
		public RigReferenceFrameUID() { } public RigReferenceFrameUID(long nValue) : base(nValue) { } public RigReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Rig"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("RigReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(RigReferenceFrameUID) }; }
	}

	[Serializable]
	public class ShipReferenceFrameUID : ReferenceFrameUID
	{
		public ShipReferenceFrameUID() { } public ShipReferenceFrameUID(long nValue) : base(nValue) { } public ShipReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Ship"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("ShipReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(ShipReferenceFrameUID) }; }
	}

	[Serializable]
	public class ROVReferenceFrameUID : ReferenceFrameUID
	{
		/// <summary>
		/// ROVReferenceFrameUID and VehicleReferenceFrameUID are unrelated siblings, so a type test
		/// for one never matches the other.
		/// </summary>
		public ROVReferenceFrameUID() { } public ROVReferenceFrameUID(long nValue) : base(nValue) { } public ROVReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "ROV"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("ROVReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(ROVReferenceFrameUID) }; }
	}

	[Serializable]
	public class StructureReferenceFrameUID : ReferenceFrameUID
	{
		public StructureReferenceFrameUID() { } public StructureReferenceFrameUID(long nValue) : base(nValue) { } public StructureReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Structure"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("StructureReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(StructureReferenceFrameUID) }; }
	}

	[Serializable]
	public class DiverReferenceFrameUID : ReferenceFrameUID
	{
		public DiverReferenceFrameUID() { } public DiverReferenceFrameUID(long nValue) : base(nValue) { } public DiverReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Diver"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("DiverReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(DiverReferenceFrameUID) }; }
	}

	[Serializable]
	public class WayPointReferenceFrameUID : ReferenceFrameUID
	{
		public WayPointReferenceFrameUID() { } public WayPointReferenceFrameUID(long nValue) : base(nValue) { } public WayPointReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "WayPoint"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("WayPointReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(WayPointReferenceFrameUID) }; }
	}

	[Serializable]
	public class DPRefWayPointReferenceFrameUID : ReferenceFrameUID
	{
		/// <summary>
		/// Derives from ReferenceFrameUID, not from WayPointReferenceFrameUID. So "is
		/// WayPointReferenceFrameUID" is false for it, and
		/// WayPointReferenceFrameUID.GetDerivedTypes lists only itself.
		/// </summary>
		public DPRefWayPointReferenceFrameUID() { } public DPRefWayPointReferenceFrameUID(long nValue) : base(nValue) { } public DPRefWayPointReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "DPRefWayPoint"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("DPRefWayPointReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(DPRefWayPointReferenceFrameUID) }; }
	}

	[Serializable]
	public class WorldReferenceFrameUID : ReferenceFrameUID
	{
		public WorldReferenceFrameUID() { } public WorldReferenceFrameUID(long nValue) : base(nValue) { } public WorldReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "World"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("WorldReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(WorldReferenceFrameUID) }; }
	}

	[Serializable]
	public class ArrayReferenceFrameUID : ReferenceFrameUID
	{
		public ArrayReferenceFrameUID() { } public ArrayReferenceFrameUID(long nValue) : base(nValue) { } public ArrayReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Array"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("ArrayReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(ArrayReferenceFrameUID) }; }
	}

	[Serializable]
	public class BeaconGroupReferenceFrameUID : ReferenceFrameUID
	{
		public BeaconGroupReferenceFrameUID() { } public BeaconGroupReferenceFrameUID(long nValue) : base(nValue) { } public BeaconGroupReferenceFrameUID(UIDType tUID) : base(tUID) { }
		/// <summary>
		/// The label "BeaconGroup" differs from BeaconDeviceUID's "Beacon". Neither type derives
		/// from the other: one is a frame kind, the other a device kind.
		/// </summary>
		public new static string CategoryName { get { return "BeaconGroup"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("BeaconGroupReferenceFrameUID: {0}", ValueAsBase64String()); }
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(BeaconGroupReferenceFrameUID) }; }
	}

	[Serializable]
	public class VehicleReferenceFrameUID : ReferenceFrameUID
	{
		public VehicleReferenceFrameUID() { } public VehicleReferenceFrameUID(long nValue) : base(nValue) { } public VehicleReferenceFrameUID(UIDType tUID) : base(tUID) { }
		public new static string CategoryName { get { return "Vehicle"; } } public new static string Name { get { return CategoryName; } }
		public override string ToString() { return String.Format("VehicleReferenceFrameUID: {0}", ValueAsBase64String()); }
		/// <summary>
		/// The last entry of the frame list; like every frame subclass, it returns only itself.
		/// </summary>
		public new static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(VehicleReferenceFrameUID) }; }
	}
}

/*
 * Defines UID category classes on top of BaseUID. Each class forwards its constructors to the
 * base, adds a static category name, a ToString prefixed with the class name, and a per-type hash.
 * Each category's static GetDerivedTypes starts with its own type and appends the lists returned
 * by its subcategories. A call on a root category therefore recurses down and yields its whole
 * subtree, parent before children.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    [Serializable]
    public class PhysicalObjectUID : BaseUID
    {
        public PhysicalObjectUID() { }
        public PhysicalObjectUID(long nValue) : base(nValue) { }
        public PhysicalObjectUID(UIDType tUID) : base(tUID) { }

        /// <summary>
        /// Name only forwards to CategoryName, so changing this string changes what both properties
        /// return.
        /// </summary>
        public static string CategoryName { get {  return "PhysicalObject"; } }
        public static string Name         { get {  return CategoryName;     } }

        public override string ToString() { return string.Format("PhysicalObjectUID: {0}", ValueAsBase64String()); }

        /// <summary>
        /// The hash depends only on the runtime type name, not on the stored value, so every
        /// instance of the same class returns the same number.
        /// </summary>
        public override int GetStaticHashCode() { return GetType().ToString().GetHashCode(); }

        /// <summary>
        /// Returns PhysicalObjectUID followed by the device subtree and then the reference-frame
        /// subtree. There is no duplicate check, so a type reachable through both branches would
        /// appear twice.
        /// </summary>
        public static List<Type> GetDerivedTypes() 
        {
            var tTypes = new List<Type>() { typeof(PhysicalObjectUID) };

            tTypes.AddRange(DeviceUID         .GetDerivedTypes());
            tTypes.AddRange(ReferenceFrameUID .GetDerivedTypes());

            return tTypes;
        }
    }

    [Serializable]
    public class DataObjectUID : BaseUID
    {
        public DataObjectUID() { }
        public DataObjectUID(long nValue) : base(nValue) { }
        public DataObjectUID(UIDType tUID) : base(tUID) { }

        public static string CategoryName { get {  return "DataObject"; } }
        public static string Name         { get {  return CategoryName; } }

        public override string ToString() { return string.Format("DataObjectUID: {0}", ValueAsBase64String()); }

        public override int GetStaticHashCode() { return GetType().ToString().GetHashCode(); }

        /// <summary>
        /// The result follows the order of the AddRange calls: DataObjectUID first, then
        /// PerProcessUID, TransactionUID and the remaining subtrees. PerProcessUID and
        /// TransactionUID each add exactly one entry, since their lists hold only themselves.
        /// </summary>
        public static List<Type> GetDerivedTypes() 
        {
            var tTypes = new List<Type>() { typeof(DataObjectUID) };

            tTypes.AddRange(PerProcessUID       .GetDerivedTypes());
            tTypes.AddRange(TransactionUID      .GetDerivedTypes());
            tTypes.AddRange(AcousticCycleUID    .GetDerivedTypes());
            tTypes.AddRange(AcousticEventUID    .GetDerivedTypes());
            tTypes.AddRange(AlarmUID            .GetDerivedTypes());
            tTypes.AddRange(AlarmStateChangeUID .GetDerivedTypes());
            tTypes.AddRange(EventUID            .GetDerivedTypes());
            tTypes.AddRange(ObservationUID      .GetDerivedTypes());
            tTypes.AddRange(AssociationUID      .GetDerivedTypes());

            return tTypes;
        }
    }

    [Serializable]
    public class TransactionUID : DataObjectUID
    {
        public TransactionUID() { }
        public TransactionUID(long nValue) : base(nValue) { }
        public TransactionUID(UIDType tUID) : base(tUID) { }

        public static string CategoryName { get {  return "Transaction"; } }
        public static string Name         { get {  return CategoryName; } }

        public override string ToString() { return string.Format("TransactionUID: {0}", ValueAsBase64String()); }

        public override int GetStaticHashCode() { return GetType().ToString().GetHashCode(); }

        /// <summary>
        /// Leaf category: it appends no subcategories, so the returned list always has exactly one
        /// element.
        /// </summary>
        public static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(TransactionUID) }; }
    }

    [Serializable]
    public class PerProcessUID : DataObjectUID
    {
        public PerProcessUID() { }
        public PerProcessUID(long nValue) : base(nValue) { }
        public PerProcessUID(UIDType tUID) : base(tUID) { }

        /// <summary>
        /// Name forwards to this value, so both properties report "UserInterface" for
        /// PerProcessUID.
        /// </summary>
        public static string CategoryName { get {  return "UserInterface"; } }
        public static string Name         { get {  return CategoryName;    } }

        public override string ToString() { return string.Format("PerProcessUID: {0}", ValueAsBase64String()); }

        public override int GetStaticHashCode() { return GetType().ToString().GetHashCode(); }

        /// <summary>
        /// Leaf category like TransactionUID: the list holds only this type, giving DataObjectUID
        /// one entry for it.
        /// </summary>
        public static List<Type> GetDerivedTypes() { return new List<Type>() { typeof(PerProcessUID) }; }
    }
}

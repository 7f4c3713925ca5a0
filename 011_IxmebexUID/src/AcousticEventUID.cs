/*
 * Identifies objects of the "AcousticEvent" category. It is a DataObjectUID subclass that keeps
 * BaseUID's value, equality and Base64 rules and adds only its own name, text prefix and type
 * hash.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	[Serializable]
	public class AcousticEventUID : DataObjectUID
	{
		#region Constructor

		public AcousticEventUID() : base()
		{
		}

		public AcousticEventUID(long nValue) : base(nValue)
		{
		}

		public AcousticEventUID(UIDType tUID) : base(tUID)
		{
		}
		#endregion


		public static string CategoryName { get { return "AcousticEvent"; } }
		public static string Name { get { return CategoryName; } }

		public override string ToString()
		{
			return String.Format("AcousticEventUID: {0}", ValueAsBase64String());
		}

		public override int GetStaticHashCode()
		{
			return this.GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// Hides BaseUID.GetDerivedTypes with new. Static members are not virtual, so the list
		/// returned depends on the class named in the call.
		/// </summary>
		public new static List<Type> GetDerivedTypes()
		{
			return new List<System.Type>()
			{
				typeof(AcousticEventUID)
			};
		}
	}
}

/*
 * Identifies objects of the "Alarm" category. It is a DataObjectUID subclass that adds only its
 * category name, its ToString prefix and a hash code shared by the whole type.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	[Serializable]
	public class AlarmUID : DataObjectUID
	{
		#region Constructor

		public AlarmUID() : base()
		{
		}

		public AlarmUID(long nValue) : base(nValue)
		{
		}

		public AlarmUID(UIDType tUID) : base(tUID)
		{
		}
		#endregion


		public static string CategoryName { get { return "Alarm"; } }
		public static string Name { get { return CategoryName; } }

		public override string ToString()
		{
			return String.Format("AlarmUID: {0}", ValueAsBase64String());
		}

		public override int GetStaticHashCode()
		{
			// Hashes the string "Ixmebex.UID.AlarmUID". GenerateUIDFromHashCode has no branch for
			// that code and returns a ReferenceFrameUID for it.
			return this.GetType().ToString().GetHashCode();
		}
		public new static List<Type> GetDerivedTypes()
		{
			return new List<System.Type>()
			{
				typeof(AlarmUID)
			};
		}
	}
}

/*
 * Holds a 64-bit identifier value and supplies the shared machinery for every UID category: random
 * generation, value-based equality, a Base64 text form, and factories that build a concrete UID
 * subclass from a Type, a type-name string or a type-name hash code. Saving to XML writes an
 * element whose Type attribute holds the full type name and whose Value attribute holds
 * ValueAsBase64String. Loading reads those two attributes back through GenerateUIDFromXML and
 * GenerateUIDFromNameValuePair, which tries Base64 first and decimal second. A null UID is written
 * as Type "Unknown" with Value -1, and that -1 is what makes the loader return null again.
 * Equality and hashing use only Value, so the subclass plays no part in identity.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ixmebex.UID
{
	/// <summary>
	/// Abstract root of the UID hierarchy. Subclasses add category names and type-wide hash codes,
	/// while the single Value field defines identity.
	/// </summary>
	[Serializable]
	public abstract class BaseUID
	{
		/// <summary>
		/// Written for null UIDs by both XML savers. GenerateUIDFromNameValuePair turns it back
		/// into null.
		/// </summary>
		public const long InvalidValue = -1;	// this is the invalid ID

		/// <summary>
		/// Subclasses return a code that is the same for all instances of their type; the ones in
		/// this namespace hash their full type name. GenerateUIDFromHashCode maps such codes back
		/// to a type.
		/// </summary>
		public abstract int GetStaticHashCode();

		/// <summary>
		/// Public and mutable. GetHashCode, Equals and both operators read it, so changing it,
		/// directly or through MakeNew, while the UID is a key in a hash-based collection makes
		/// that entry unreachable.
		/// </summary>
		public long Value;		// the actual ID value

		#region Constructors
		/// <summary>
		/// Generate a new value by default
		/// </summary>
		public BaseUID()
		{
			// Parameterless construction always draws a fresh value from RandomNumberSingleton, so
			// callers need not supply a number.
			Value = RandomNumberSingleton.NewInt64;
		}
		/// <summary>
		/// Create with a specific value
		/// </summary>
		/// <param name="nValue"></param>
		public BaseUID(long nValue)
		{
			// Stored as given, InvalidValue included; no range check is made.
			Value = nValue;
		}

		public BaseUID(UIDType tUID)
		{
			// Only UIDType.Generate assigns a random value. Any other UIDType leaves Value at its
			// default of 0.
			if (tUID == UIDType.Generate)
			{
				Value = RandomNumberSingleton.NewInt64;
			}
		}

		#endregion

		#region public Methods

		public void MakeNew()
		{
			// Replaces the identity in place, so any other UID that held the old value no longer
			// equals this one.
			Value = RandomNumberSingleton.NewInt64;
		}
		#endregion

		#region Core type Method overloads

		public override int GetHashCode()
		{
			// Consistent with Equals: equal Values give equal hash codes whatever the subclass.
			return Value.GetHashCode();
		}

		public override bool Equals(System.Object obj)
		{
			// If parameter is null return false.
			BaseUID uid = obj as BaseUID;
			if ((System.Object)uid == null)  // note this means the obj was NOT a BaseUID type
			{
				return false;
			}
			// Only Value is compared. An AlarmUID and an EventUID that both hold 42 are therefore
			// equal.
			if (this.Value == uid.Value)
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			// Subclasses such as AlarmUID override this and use their own class name as the
			// prefix.
			return String.Format("BaseUID: {0}", ValueAsBase64String());
		}

		public string ToStringUnformatted()
		{
			// Gives the plain decimal text, for example "-1" for InvalidValue.
			// GenerateUIDFromNameValuePair reads this form through its decimal fallback, unless
			// the text also passes the Base64 parse, as "1234" does with its four valid Base64
			// characters.
			return System.String.Format("{0}", Value);
		}

		#endregion


		#region Overload Operators

		/// <summary>
		/// Two nulls are equal, exactly one null is unequal, and otherwise the Values are compared.
		/// The null tests use object.Equals(x, null) because writing x == null inside this operator
		/// would call the operator again and recurse.
		/// </summary>
		public static bool operator ==(BaseUID lhs, BaseUID rhs)
		{
			bool bEquals = false;
			if (object.Equals(lhs, null))
			{
				if (object.Equals(rhs, null))
				{
					bEquals = true;
				}
				else
				{
					bEquals = false;
				}
			}
			else
			{
				if (object.Equals(rhs, null))
				{
					bEquals = false;
				}
				else
				{
					Int64 lUID = lhs.Value;
					Int64 rUID = rhs.Value;
					// The same value-only rule as Equals, so UIDs of different subclasses that
					// share a number compare equal here too.
					bEquals = (lUID == rUID);
				}
			}
			return bEquals;
		}


		/// <summary>
		/// The exact negation of ==, with the same four null cases written out so that it never
		/// calls the overloaded operators.
		/// </summary>
		public static bool operator !=(BaseUID lhs, BaseUID rhs)
		{
			bool bNotEquals = false;

			if (object.Equals(lhs, null))
			{
				if (object.Equals(rhs, null))
				{
					bNotEquals = false;
				}
				else
				{
					bNotEquals = true;
				}
			}
			else
			{
				if (object.Equals(rhs, null))
				{
					bNotEquals = true;
				}
				else
				{
					bNotEquals = (lhs.Value != rhs.Value);
				}
			}
			return bNotEquals;
		}

		#endregion


		// use this function to group common tasks such as Serialize/Deserialize et al
		#region Common Algorithms

		public string ValueAsBase64String()
		{
			// Stays null if encoding throws, because the catch below swallows the exception and
			// returns null to the caller.
			string sResult = null;
			try
			{
				// GetBytes yields 8 bytes in the machine's byte order. Base64 turns those into 12
				// characters ending in one '=', so Value 0 gives "AAAAAAAAAAA=".
				// TryParse_Base64StringToInt64 reverses this with the same byte order.
				byte[] bytes = System.BitConverter.GetBytes(Value);
				sResult = Convert.ToBase64String(bytes);
			}
			catch (Exception)
			{
			}
			return sResult;
		}

		/// <summary>
		/// Parse a Base64 string into a long. This function simply chops off the added 
		/// characters and the trailing null ('='). If we wanted we could use the converter 
		/// to check for type -- 'Q'; if we wanted to chop off more than 8 characters we 
		/// would have to remove the length bytes from the decoded buffer. An example is 
		/// NavSolnObsID is 16 bytes: 3 bytes for size (11) + 1 byte for 'V' (type of ID) + 8 bytes for int64 +padding = 16 bytes
		///		
		/// </summary>
		/// <param name="sBase64"></param>
		/// <param name="n64"></param>
		/// <returns></returns>
		public static bool TryParse_Base64StringToInt64(string sBase64, out Int64 n64)
		{
			bool bResult = false;
			// On every failure path the caller sees false and Int64.MinValue.
			n64 = Int64.MinValue;
			try
			{
				// A length that is not a multiple of 4 is rejected without decoding. For example,
				// "-1" has 2 characters, fails here, and is left to the caller's decimal fallback.
				if (sBase64.Length % 4 == 0) //ignore invaid length
				{
					// Characters outside the Base64 alphabet throw here, and a null string has
					// already thrown on Length. Both cases land in the catch and give false.
					byte[] buffer = System.Convert.FromBase64String(sBase64);
					byte[] buffer2 = new byte[8];
					// A decoded buffer shorter than 8 bytes fills only the first positions and the
					// rest stay 0: "AAAA" decodes to 3 zero bytes and yields 0. A longer buffer
					// contributes only its first 8 bytes.
					int nMaxLength = buffer.Length < 8 ? buffer.Length : 8; // use this code just in case the buffer is not 8 bytes
					Buffer.BlockCopy(buffer, 0, buffer2, 0, nMaxLength);
					// Reads in the machine byte order, which matches BitConverter.GetBytes in
					// ValueAsBase64String.
					n64 = BitConverter.ToInt64(buffer2, 0);
					bResult = true;
				}
			}
			catch (Exception)
			{
				bResult = false;
			}
			return bResult;
		}
		#endregion


		#region Derived UID Categories
		/// <summary>
		/// Static, so not overridden. Each subclass declares its own CategoryName and Name, and the
		/// value seen depends on the class named at the call site: BaseUID.Name is "Base" and
		/// AlarmUID.Name is "Alarm".
		/// </summary>
		public static string CategoryName { get { return "Base"; } }
		public static string Name { get { return CategoryName; } }
		// these are the two methods that determine how to get 
		public static Type GetDeviceUIDTypeFromReferenceFrameUIDType(Type refType)
		{
			// An identity mapping: the argument comes back unchanged, and the reverse mapping
			// below does the same.
			return refType;
		}

		public static Type GetReferenceFrameUIDTypeFromDeviceUIDType(Type DeviceType)
		{
			return DeviceType;
		}
		/// <summary>
		/// The various Reference Frames have a particular way of naming(see Documentation) 
		/// them A ship can have multiple devices devices ; eg GPS:Moonlight pro GPS:Mariner 
		/// GPS:aux Valeport Midas Sound Speed Instrument DGPS:Terrasat CG200: Applanix TSS 
		/// pitch/roll sensor TSS Bathy HPR stream Some of the devices may also have sub 
		/// devices.
		/// </summary>
		/// <param name="referenceFrameType"></param>
		/// <returns></returns>
		public static string GenerateUserFriendlyReferenceFrameName(Type referenceFrameType)
		{
			string sResult = string.Empty;

			// Types are matched by exact equality, so only the listed classes resolve. A subclass
			// of one of them, or ReferenceFrameUID itself, falls through to the exception.
			if (referenceFrameType == typeof(RigReferenceFrameUID))
			{
				sResult = RigReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(ShipReferenceFrameUID))
			{
				sResult = ShipReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(ROVReferenceFrameUID))
			{
				sResult = ROVReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(StructureReferenceFrameUID))
			{
				sResult = StructureReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(DiverReferenceFrameUID))
			{
				sResult = DiverReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(WayPointReferenceFrameUID))
			{
				sResult = WayPointReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(DPRefWayPointReferenceFrameUID))
			{
				sResult = DPRefWayPointReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(WorldReferenceFrameUID))
			{
				sResult = WorldReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(ArrayReferenceFrameUID))
			{
				sResult = ArrayReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(BeaconGroupReferenceFrameUID))
			{
				sResult = BeaconGroupReferenceFrameUID.Name;
			}
			else if (referenceFrameType == typeof(TransceiverDeviceUID))
			{
				sResult = TransceiverDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(AcousticDeviceUID))
			{
				sResult = AcousticDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(TransceiverDeviceUID))
			{
				sResult = TransceiverDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(BeaconDeviceUID))
			{
				sResult = BeaconDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(PositionDeviceUID))
			{
				sResult = PositionDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(PitchRollDeviceUID))
			{
				sResult = PitchRollDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(HeadingDeviceUID))
			{
				sResult = HeadingDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(PitchRollHeadingDeviceUID))
			{
				sResult = PitchRollHeadingDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(DepthDeviceUID))
			{
				sResult = DepthDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(GenericDeviceUID))
			{
				sResult = GenericDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(NavControllerDeviceUID))
			{
				sResult = NavControllerDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(TODDeviceUID))
			{
				sResult = TODDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(PANDeviceUID))
			{
				sResult = PANDeviceUID.Name;
			}
			else if (referenceFrameType == typeof(INSDeviceUID))
			{
				sResult = INSDeviceUID.Name;
			}
			else
			{
				// Any type not matched throws, so the initial string.Empty is never what the
				// method returns.
				throw new Exception("ReferenceFrameManager.GenerateName() doesnt recognize the TYPE");
			}


			return sResult;
		}

		public static ReferenceFrameUID GenerateReferenceFrameUID(Type referenceFrameType)
		{
			ReferenceFrameUID Id = null;
			// Each branch calls the parameterless constructor of the matched class, so the result
			// has its own new identifier. The device UID types are assigned to a ReferenceFrameUID
			// variable, so they derive from it.
			if (referenceFrameType == typeof(ReferenceFrameUID))
			{
				Id = new ReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(RigReferenceFrameUID))
			{
				Id = new RigReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(ShipReferenceFrameUID))
			{
				Id = new ShipReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(ROVReferenceFrameUID))
			{
				Id = new ROVReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(StructureReferenceFrameUID))
			{
				Id = new StructureReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(DiverReferenceFrameUID))
			{
				Id = new DiverReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(WayPointReferenceFrameUID))
			{
				Id = new WayPointReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(DPRefWayPointReferenceFrameUID))
			{
				Id = new DPRefWayPointReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(WorldReferenceFrameUID))
			{
				Id = new WorldReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(ArrayReferenceFrameUID))
			{
				Id = new ArrayReferenceFrameUID();
			}
			else if (referenceFrameType == typeof(BeaconGroupReferenceFrameUID))
			{
				Id = new BeaconGroupReferenceFrameUID();	// generate a new one
			}
			else if (referenceFrameType == typeof(AcousticDeviceUID))
			{
				Id = new AcousticDeviceUID();
			}
			else if (referenceFrameType == typeof(TransceiverDeviceUID))
			{
				Id = new TransceiverDeviceUID();
			}
			else if (referenceFrameType == typeof(BeaconDeviceUID))
			{
				Id = new BeaconDeviceUID();
			}
			else if (referenceFrameType == typeof(PositionDeviceUID))
			{
				Id = new PositionDeviceUID();
			}
			else if (referenceFrameType == typeof(PitchRollDeviceUID))
			{
				Id = new PitchRollDeviceUID();
			}
			else if (referenceFrameType == typeof(HeadingDeviceUID))
			{
				Id = new HeadingDeviceUID();
			}
			else if (referenceFrameType == typeof(PitchRollHeadingDeviceUID))
			{
				Id = new PitchRollHeadingDeviceUID();
			}
			else if (referenceFrameType == typeof(DepthDeviceUID))
			{
				Id = new DepthDeviceUID();
			}
			else if (referenceFrameType == typeof(GenericDeviceUID))
			{
				Id = new GenericDeviceUID();
			}
			else if (referenceFrameType == typeof(NavControllerDeviceUID))
			{
				Id = new NavControllerDeviceUID();
			}
			else if (referenceFrameType == typeof(TODDeviceUID))
			{
				Id = new TODDeviceUID();
			}
			else if (referenceFrameType == typeof(PANDeviceUID))
			{
				Id = new PANDeviceUID();
			}
			else if (referenceFrameType == typeof(INSDeviceUID))
			{
				Id = new INSDeviceUID();
			}
			// Unlike the name lookup, an unmatched type is not an error here: Id is still null and
			// null is returned.
			return Id;
		}
		#endregion

		#region XML templates


		/// <summary>
		///		Save the UID to an xml doc
		///</UID Type="Unknown" Value="-1" />
		///</UID Type="TransceiverDeviceUID" Value="3213LFDHF" />
		///</UID Type="ReferenceFrameUID" Value="3213LFDHF" />
		///</UID Type="RigReferenceFrameUID" Value="3213LFDHF" />
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="parent"></param>
		/// <param name="sName"></param>
		/// <param name="uid"></param>
		public static void SaveUIDToXML(ref XmlDocument doc, ref XmlElement parent, string sName, BaseUID uid)
		{
			XmlAttribute xmlTypeAttribute;

			XmlElement ptr = doc.CreateElement(sName);
			// A new element named sName is appended on every call, even when parent already has
			// one. UpdateUIDToXML is the variant that replaces an existing child.
			parent.AppendChild(ptr);

			// if it is null, store so by UID_INVALID
			if (uid == null)
			{
				// A null uid becomes Type "Unknown" with Value "-1", which is InvalidValue in
				// decimal. GenerateUIDFromNameValuePair reads that pair back as null.
				xmlTypeAttribute = doc.CreateAttribute("Type");
				xmlTypeAttribute.Value = "Unknown";
				ptr.Attributes.Append(xmlTypeAttribute);

				xmlTypeAttribute = doc.CreateAttribute("Value");
				xmlTypeAttribute.Value = BaseUID.InvalidValue.ToString();
				ptr.Attributes.Append(xmlTypeAttribute);
				return;
			}

			xmlTypeAttribute = doc.CreateAttribute("Type");
			// Type.ToString gives the namespace-qualified name, for example
			// "Ixmebex.UID.AlarmUID". GenerateUIDFromNameValuePair compares against the same
			// expression, so renaming or moving a UID class changes what saved XML must contain.
			xmlTypeAttribute.Value = uid.GetType().ToString();
			ptr.Attributes.Append(xmlTypeAttribute);

			xmlTypeAttribute = doc.CreateAttribute("Value");
			// Written as Base64, which the loader tries first; decimal text is only its fallback.
			xmlTypeAttribute.Value = uid.ValueAsBase64String();
			ptr.Attributes.Append(xmlTypeAttribute);

		}
		/// <summary>
		/// Update the UID (eg: this is used when the ReferenceFrameUID is edited in the Object List (hub as of 6.1) 
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="parent"></param>
		/// <param name="sName"></param>
		/// <param name="uid"></param>
		public static void UpdateUIDToXML(ref XmlDocument doc, ref XmlElement parent, string sName, BaseUID uid)
		{
			XmlAttribute xmlTypeAttribute;
			// The replacement element is fully built before parent is touched, so parent changes
			// in a single ReplaceChild or AppendChild step.
			XmlElement ptr = doc.CreateElement(sName);

			if (uid == null)
			{
				xmlTypeAttribute = doc.CreateAttribute("Type");
				xmlTypeAttribute.Value = "Unknown";
				ptr.Attributes.Append(xmlTypeAttribute);

				xmlTypeAttribute = doc.CreateAttribute("Value");
				xmlTypeAttribute.Value = BaseUID.InvalidValue.ToString();
				ptr.Attributes.Append(xmlTypeAttribute);
			}
			else
			{
				xmlTypeAttribute = doc.CreateAttribute("Type");
				xmlTypeAttribute.Value = uid.GetType().ToString();
				ptr.Attributes.Append(xmlTypeAttribute);

				xmlTypeAttribute = doc.CreateAttribute("Value");
				xmlTypeAttribute.Value = uid.ValueAsBase64String();
				ptr.Attributes.Append(xmlTypeAttribute);
			}

			// sName is evaluated as an XPath expression relative to parent. Only the first
			// matching child is replaced, and any further children with that name stay.
			XmlElement ptrElement = parent.SelectSingleNode(sName) as XmlElement;
			if (ptrElement != null)
			{
				parent.ReplaceChild(ptr, ptrElement);
			}
			else
			{
				// With no existing child, the result is the same as SaveUIDToXML.
				parent.AppendChild(ptr);
			}
		}

		/// <summary>
		/// Load the UID from an XML element
		///</UID Type="Unknown" Value="-1" />
		///</UID Type="TransceiverDeviceUID" Value="3213LFDHF" />
		///</UID Type="ReferenceFrameUID" Value="3213LFDHF" />
		///</UID Type="RigReferenceFrameUID" Value="3213LFDHF" />
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static BaseUID LoadUIDFromXML(XmlElement parent, string sName)
		{
			BaseUID uid = null;                     //default retuned -- stand alone instanite from base class
			// Returns null when no child matches sName. Otherwise exceptions from
			// GenerateUIDFromNameValuePair, such as a bad value or an unknown type, pass through
			// to the caller.
			XmlElement ptr = parent.SelectSingleNode(sName) as XmlElement;
			if (ptr != null)
			{
				uid = GenerateUIDFromXML(ptr);
			}
			return uid;
		}


		/// <summary>
		/// Generate a UID from an xml element; the root node is the XML element
		///</UID Type="Unknown" Value="-1" />
		///</UID Type="TransceiverDeviceUID" Value="3213LFDHF" />
		///</UID Type="ReferenceFrameUID" Value="3213LFDHF" />
		///</UID Type="RigReferenceFrameUID" Value="3213LFDHF" />
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public static BaseUID GenerateUIDFromXML(XmlElement e)
		{
			BaseUID uid = null;
			// Both attributes are required. An element missing either one yields null rather than
			// an exception.
			if (e.Attributes["Type"] != null && e.Attributes["Value"] != null)
			{
				uid = GenerateUIDFromNameValuePair(e.Attributes["Type"].Value, e.Attributes["Value"].Value);
			}
			return uid;
		}

		/// <summary>
		/// Generate the BaseUID from the Type string and the value string 
		///</UID Type="Unknown" Value="-1" />
		///</UID Type="TransceiverDeviceUID" Value="3213LFDHF" />
		///</UID Type="ReferenceFrameUID" Value="3213LFDHF" />
		///</UID Type="RigReferenceFrameUID" Value="3213LFDHF" />
		/// </summary>
		/// <param name="typeAsString"></param>
		/// <param name="referenceFrameValue"></param>
		/// <returns></returns>
		public static BaseUID GenerateUIDFromNameValuePair(string typeAsString, string referenceFrameValue)
		{
			long n64 = 0;
			// Base64 is tried first and decimal text is parsed only if that fails. For example,
			// "-1" fails the length check, parses as decimal -1, and the Int64 overload then
			// returns null.
			bool bResult = TryParse_Base64StringToInt64(referenceFrameValue, out n64);

			if (!bResult)
			{
				bool bResult2 = long.TryParse(referenceFrameValue, out n64);

				if (!bResult2)
				{
					// Neither form parsed, and the message carries both inputs. A null value
					// string also ends here, because both parsers reject it.
					throw new ApplicationException("GenerateUIDFromNameValuePair() failed because " + typeAsString + " : " + referenceFrameValue + " is not a valid Base10 or Base64 number");
				}
			}
			return GenerateUIDFromNameValuePair(typeAsString, n64);
		}

		/// <summary>
		/// Create a BaseUID from the string which represents the object and its value 
		/// represented as an int64 We need this insane switch case to properly create the 
		/// ID
		/// </summary>
		/// <param name="typeAsString"></param>
		/// <param name="nValue"></param>
		/// <returns></returns>
		public static BaseUID GenerateUIDFromNameValuePair(string typeAsString, Int64 nValue)
		{
            // typeAsString can be null when TransceiverNode is 0! 
            if (string.IsNullOrEmpty(typeAsString) || string.Compare(typeAsString, "null", true) == 0 || nValue == BaseUID.InvalidValue)
			{
				// Null comes back for an empty or null type name, the text "null" in any letter
				// case, or InvalidValue, so the "Unknown"/-1 pair written for null UIDs
				// round-trips to null. "Unknown" with any other value reaches the final else and
				// throws.
				return null;
			}

			BaseUID uid = null;
			// Names are compared case-sensitively with each type's full name from Type.ToString,
			// and the first matching branch wins.
			if (typeAsString == typeof(ReferenceFrameUID).ToString())
			{
				uid = new ReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(RigReferenceFrameUID).ToString())
			{
				uid = new RigReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(ShipReferenceFrameUID).ToString())
			{
				uid = new ShipReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(ROVReferenceFrameUID).ToString())
			{
				uid = new ROVReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(StructureReferenceFrameUID).ToString())
			{
				uid = new StructureReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(DiverReferenceFrameUID).ToString())
			{
				uid = new DiverReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(BeaconGroupReferenceFrameUID).ToString())
			{
				uid = new BeaconGroupReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(ArrayReferenceFrameUID).ToString())
			{
				uid = new ArrayReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(WayPointReferenceFrameUID).ToString())
			{
				uid = new WayPointReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(DPRefWayPointReferenceFrameUID).ToString())
			{
				// nValue is not used for this type or for WorldReferenceFrameUID below, so a
				// loaded UID of these types does not in general equal the one that was saved.
				uid = new DPRefWayPointReferenceFrameUID();	// generate a new one
			}
			else if (typeAsString == typeof(WorldReferenceFrameUID).ToString())
			{
				uid = new WorldReferenceFrameUID();	// generate a new one
			}
			else if (typeAsString == typeof(TransceiverDeviceUID).ToString())
			{
				uid = new TransceiverDeviceUID(nValue);
			}
			else if (typeAsString == typeof(BeaconDeviceUID).ToString())
			{
				uid = new BeaconDeviceUID(nValue);
			}
			else if (typeAsString == typeof(AcousticDeviceUID).ToString())
			{
				uid = new AcousticDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PositionDeviceUID).ToString())
			{
				uid = new PositionDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PitchRollDeviceUID).ToString())
			{
				uid = new PitchRollDeviceUID(nValue);
			}
			else if (typeAsString == typeof(HeadingDeviceUID).ToString())
			{
				uid = new HeadingDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PitchRollHeadingDeviceUID).ToString())
			{
				uid = new PitchRollHeadingDeviceUID(nValue);
			}
			else if (typeAsString == typeof(DepthDeviceUID).ToString())
			{
				uid = new DepthDeviceUID(nValue);
			}
			else if (typeAsString == typeof(GenericDeviceUID).ToString())
			{
				uid = new GenericDeviceUID(nValue);
			}
			else if (typeAsString == typeof(VehicleReferenceFrameUID).ToString())
			{
				uid = new VehicleReferenceFrameUID(nValue);
			}
			else if (typeAsString == typeof(DeviceUID).ToString())
			{
				uid = new DeviceUID(nValue);
			}
			else if (typeAsString == typeof(NavControllerDeviceUID).ToString())
			{
				uid = new NavControllerDeviceUID(nValue);
			}
			else if (typeAsString == typeof(TODDeviceUID).ToString())
			{
				uid = new TODDeviceUID(nValue);
			}
			else if (typeAsString == typeof(DeviceUID).ToString())
			{
				uid = new DeviceUID(nValue);
			}
			else if (typeAsString == typeof(TransceiverDeviceUID).ToString())
			{
				uid = new TransceiverDeviceUID(nValue);
			}
			else if (typeAsString == typeof(BeaconDeviceUID).ToString())
			{
				uid = new BeaconDeviceUID(nValue);
			}
			else if (typeAsString == typeof(AcousticDeviceUID).ToString())
			{
				uid = new AcousticDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PositionDeviceUID).ToString())
			{
				uid = new PositionDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PitchRollDeviceUID).ToString())
			{
				uid = new PitchRollDeviceUID(nValue);
			}
			else if (typeAsString == typeof(HeadingDeviceUID).ToString())
			{
				uid = new HeadingDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PitchRollHeadingDeviceUID).ToString())
			{
				uid = new PitchRollHeadingDeviceUID(nValue);
			}
			else if (typeAsString == typeof(DepthDeviceUID).ToString())
			{
				uid = new DepthDeviceUID(nValue);
			}
			else if (typeAsString == typeof(ReportDeviceUID).ToString())
			{
				uid = new ReportDeviceUID(nValue);
			}
			else if (typeAsString == typeof(NavControllerDeviceUID).ToString())
			{
				uid = new NavControllerDeviceUID(nValue);
			}
			else if (typeAsString == typeof(NavControllerDeviceUID).ToString())
			{
				uid = new NavControllerDeviceUID(nValue);
			}
			else if (typeAsString == typeof(PANDeviceUID).ToString())
			{
				uid = new PANDeviceUID(nValue);
			}
			else if (typeAsString == typeof(DataObjectUID).ToString())
			{
				uid = new DataObjectUID(nValue);
			}
			else if (typeAsString == typeof(INSDeviceUID).ToString())
			{
				uid = new INSDeviceUID(nValue);
			}
			else
			{
				// Any other name throws, including types such as ObservationUID that
				// GenerateUIDFromHashCode does handle.
				throw new ApplicationException("GenerateUIDFromNameValuePair() failed because " + typeAsString + " has not been defined");
			}
			return uid;
		}

		public static BaseUID GenerateUIDFromHashCode(int typeAsHashCode, Int64 nValue)
		{
			BaseUID uid = null;
			// Only the pair -1/-1 gives null. Any other combination, including an unmatched code,
			// still builds a UID.
			if (typeAsHashCode == -1 && nValue == -1)
			{
				return uid;
			}
			// Each code is compared with the string hash of a full type name, the same expression
			// that classes such as AlarmUID use in GetStaticHashCode. string.GetHashCode is not
			// guaranteed stable across processes or runtime versions, so only codes produced by
			// the same runtime match reliably.
			if (typeAsHashCode == typeof(DataObjectUID).ToString().GetHashCode())
			{
				uid = new DataObjectUID(nValue);
			}
			else if (typeAsHashCode == typeof(ReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new ReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(RigReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new RigReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(ShipReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new ShipReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(ROVReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new ROVReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(StructureReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new StructureReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(DiverReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new DiverReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(BeaconGroupReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new BeaconGroupReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(ArrayReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new ArrayReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(DPRefWayPointReferenceFrameUID).ToString().GetHashCode())
			{
				// As in the string overload, this type gets a fresh value and nValue is not used.
				uid = new DPRefWayPointReferenceFrameUID();	// generate a new one
			}
			else if (typeAsHashCode == typeof(WayPointReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new WayPointReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(WorldReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new WorldReferenceFrameUID();	// generate a new one
			}
			else if (typeAsHashCode == typeof(TransceiverDeviceUID).ToString().GetHashCode())
			{
				uid = new TransceiverDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(BeaconDeviceUID).ToString().GetHashCode())
			{
				uid = new BeaconDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(AcousticDeviceUID).ToString().GetHashCode())
			{
				uid = new AcousticDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PositionDeviceUID).ToString().GetHashCode())
			{
				uid = new PositionDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollDeviceUID).ToString().GetHashCode())
			{
				uid = new PitchRollDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(HeadingDeviceUID).ToString().GetHashCode())
			{
				uid = new HeadingDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollHeadingDeviceUID).ToString().GetHashCode())
			{
				uid = new PitchRollHeadingDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(DepthDeviceUID).ToString().GetHashCode())
			{
				uid = new DepthDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(GenericDeviceUID).ToString().GetHashCode())
			{
				uid = new GenericDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(VehicleReferenceFrameUID).ToString().GetHashCode())
			{
				uid = new VehicleReferenceFrameUID(nValue);
			}
			else if (typeAsHashCode == typeof(DeviceUID).ToString().GetHashCode())
			{
				uid = new DeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(NavControllerDeviceUID).ToString().GetHashCode())
			{
				uid = new NavControllerDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PhysicalObjectUID).ToString().GetHashCode())
			{
				uid = new PhysicalObjectUID(nValue);
			}
			else if (typeAsHashCode == typeof(DeviceUID).ToString().GetHashCode())
			{
				uid = new DeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(TransceiverDeviceUID).ToString().GetHashCode())
			{
				uid = new TransceiverDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(BeaconDeviceUID).ToString().GetHashCode())
			{
				uid = new BeaconDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(AcousticDeviceUID).ToString().GetHashCode())
			{
				uid = new AcousticDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PositionDeviceUID).ToString().GetHashCode())
			{
				uid = new PositionDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(INSDeviceUID).ToString().GetHashCode())
			{
				uid = new INSDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollDeviceUID).ToString().GetHashCode())
			{
				uid = new PitchRollDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(HeadingDeviceUID).ToString().GetHashCode())
			{
				uid = new HeadingDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollHeadingDeviceUID).ToString().GetHashCode())
			{
				uid = new PitchRollHeadingDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(DepthDeviceUID).ToString().GetHashCode())
			{
				uid = new DepthDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(NavControllerDeviceUID).ToString().GetHashCode())
			{
				uid = new NavControllerDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(ReportDeviceUID).ToString().GetHashCode())
			{
				uid = new ReportDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(GenericDeviceUID).ToString().GetHashCode())
			{
				uid = new GenericDeviceUID(nValue);
			}
			else if (typeAsHashCode == typeof(ObservationUID).ToString().GetHashCode())
			{
				uid = new ObservationUID(nValue);
			}
			else if (typeAsHashCode == typeof(AssociationUID).ToString().GetHashCode())
			{
				uid = new AssociationUID(nValue);
			}
			else if (typeAsHashCode == typeof(RangeObsUID).ToString().GetHashCode())
			{
				uid = new RangeObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(USBLVectorObsUID).ToString().GetHashCode())
			{
				uid = new USBLVectorObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(LBLRangeObsUID).ToString().GetHashCode())
			{
				uid = new LBLRangeObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(USBLRangeObsUID).ToString().GetHashCode())
			{
				uid = new USBLRangeObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(AccelerationObsUID).ToString().GetHashCode())
			{
				uid = new AccelerationObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(DisplacementObsUID).ToString().GetHashCode())
			{
				uid = new DisplacementObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(DepthObsUID).ToString().GetHashCode())
			{
				uid = new DepthObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(HeadingObsUID).ToString().GetHashCode())
			{
				uid = new HeadingObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollObsUID).ToString().GetHashCode())
			{
				uid = new PitchRollObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(PitchRollHeadingObsUID).ToString().GetHashCode())
			{
				uid = new PitchRollHeadingObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(LatLongObsUID).ToString().GetHashCode())
			{
				uid = new LatLongObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(GPSLatLongObsUID).ToString().GetHashCode())
			{
				uid = new GPSLatLongObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(GridPositionObsUID).ToString().GetHashCode())
			{
				uid = new GridPositionObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(VelocityObsUID).ToString().GetHashCode())
			{
				uid = new VelocityObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(PressureObsUID).ToString().GetHashCode())
			{
				uid = new PressureObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(SalinityObsUID).ToString().GetHashCode())
			{
				uid = new SalinityObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(SpeedObsUID).ToString().GetHashCode())
			{
				uid = new SpeedObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(TemperatureObsUID).ToString().GetHashCode())
			{
				uid = new TemperatureObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(SoundSpeedObsUID).ToString().GetHashCode())
			{
				uid = new SoundSpeedObsUID(nValue);
			}
			else if (typeAsHashCode == typeof(NoiseObsUID).ToString().GetHashCode())
			{
				uid = new NoiseObsUID(nValue);
			}
			else
			{
				// Unmatched codes do not throw; they become a ReferenceFrameUID carrying nValue.
				// For example, an AlarmUID's type code comes back as a ReferenceFrameUID.
				uid = new ReferenceFrameUID(nValue);
			}
			return uid;
		}

		#endregion


		public static List<Type> GetDerivedTypes()
		{
			// BaseUID comes first, then the PhysicalObjectUID list, then the DataObjectUID list.
			// Subclasses hide this method with their own static version, so which list is returned
			// depends on the class named in the call.
			List<Type> lst = new List<System.Type>()
			{
                typeof (BaseUID)
			};
			lst.AddRange(PhysicalObjectUID.GetDerivedTypes());
			lst.AddRange(DataObjectUID.GetDerivedTypes());

			return lst;
		}

		/// <summary>
		/// One PerProcessUID is created when BaseUID's static fields initialize. Every caller
		/// shares it through this public static field.
		/// </summary>
		public static PerProcessUID PerProcessUID = new PerProcessUID();
	}
}

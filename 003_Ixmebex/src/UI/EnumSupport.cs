using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace Ixmebex.UI
{
    /// <summary>
    /// Class to support enumerations and attributes
    /// </summary>
    public class EnumSupport
    {
        /// <summary>
        /// Gets the description member of an enum value
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static String GetDescriptionAttributeFromEnumValue(Enum enumValue)
        {
            // Returned unchanged when no named part carries a DescriptionAttribute.
            String description = "";

            // Split each state into its component elements

            var elementStates = enumValue.ToString().Split(new string[] { "," }, StringSplitOptions.None);

            foreach (var state in elementStates)
            {
                // Get variable attributes

                var itemState = state.Trim();
                // Trim is needed because a combined flags value formats as "A, B", leaving a
                // leading space on every part after the first.
                FieldInfo fi = enumValue.GetType().GetField(itemState.ToString());
                if (fi == null) continue;
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    // Get the first description member

                    String descriptionPart = attributes[0].Description.ToString();

                    // Add this description to the list (possibly with a comma)

                    if (description.Length > 0)
                    {
                        // Descriptions are joined in the order the names appear. For example,
                        // parts described "Left" and "Top" give "Left, Top".
                        description = description + ", " + descriptionPart;
                    }
                    else
                    {
                        description = descriptionPart;
                    }
                }
            }

            return description;
        }

        /// <summary>
        /// Gets the description members for all possible enum values for an enum type
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static String[] GetDescriptionAttributesFromEnumType(Type enumType)
        {
            var retVal = new List<String>();

            // An enum also exposes its instance value field here. That field has no
            // DescriptionAttribute, so the length check drops it.
            FieldInfo[] fieldInfo = enumType.GetFields();

            foreach (FieldInfo v in fieldInfo)
            {
                // Get the first description member

                var attributes = (DescriptionAttribute[])v.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    retVal.Add(attributes[0].Description.ToString());
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Gets the description members for all possible enum values for an enum type removing unwated items
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="sUnwatedItems"></param>
        /// <returns></returns>
        public static String[] GetDescriptionAttributesFromEnumTypeAndRemoveUnwanted(Type enumType, List<String> sUnwatedItems)
        {
            var retVal = new List<String>();
            FieldInfo[] fieldInfo = enumType.GetFields();

            foreach (FieldInfo v in fieldInfo)
            {
                // Get the first description member

                var attributes = (DescriptionAttribute[])v.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    String member = attributes[0].Description.ToString();

                    // List.Contains compares whole strings, case-sensitively, against the
                    // description text.
                    if (!sUnwatedItems.Contains(member))
                    {
                        retVal.Add(attributes[0].Description.ToString());
                    }
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Gets the description members for all possible enum values for an enum type removing unwated item
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="sUnwanted"></param>
        /// <returns></returns>
        public static String[] GetDescriptionAttributesFromEnumTypeAndRemoveUnwanted(Type enumType, String sUnwanted)
        {
            var retVal = new List<String>();
            FieldInfo[] fieldInfo = enumType.GetFields();

            foreach (FieldInfo v in fieldInfo)
            {
                // Get the first description member

                var attributes = (DescriptionAttribute[])v.GetCustomAttributes(typeof(DescriptionAttribute), false);

                // Only an exact, case-sensitive match with sUnwanted is excluded.
                if (attributes.Length > 0 && attributes[0].Description.ToString() != sUnwanted)
                {
                    retVal.Add(attributes[0].Description.ToString());
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Fetches an enum from a description attribute
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="sDescription"></param>
        /// <returns></returns>
        public static Enum GetEnumFromDescriptionAttribute(Type enumType, String sDescription)
        {
            Enum retVal = null;

            try
            {
                // A null or empty description is looked up as the member described "Unknown". If
                // no such member exists, null is returned.
                if (String.IsNullOrEmpty(sDescription))
                {
                    sDescription = "Unknown";
                }

                FieldInfo[] fieldInfo = enumType.GetFields();

                foreach (var v in fieldInfo)
                {
                    // Try getting the description attribue for this member

                    var attributes = (DescriptionAttribute[])v.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attributes.Length > 0)
                    {
                        // The literal check limits matches to declared members and excludes the
                        // instance value field.
                        var bIsLiteral = (v.Attributes & FieldAttributes.Literal) == FieldAttributes.Literal;

                        if (bIsLiteral && attributes[0].Description.ToString().Equals(sDescription))
                        {
                            // If we find the description attribute make that our return value...

                            retVal = (Enum)Enum.Parse(enumType, v.Name);
                            // When several members share a description, the first field found
                            // wins.
                            break;
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as enumType not being an enum, yields null instead of an
                // exception.
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// General method to get a value from a string passed into a try parse method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParse<T>(string value, out T result)
            where T : struct
        {
            // result stays default(T) whenever false is returned.
            result = default(T);

            // IsDefined matches exact, case-sensitive member names only. Numeric strings and
            // comma-combined flag names return false. Parse is called without ignoring case, so
            // the two calls agree.
            if (Enum.IsDefined(typeof(T), value))
            {
                result = (T)Enum.Parse(typeof(T), value, false);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Xml;
using System.Globalization; // For NumberStyles.Any
using Ixmebex.Helpers;
using System.Drawing;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using SizeF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF;

namespace Ixmebex.UI
{
    public class XMLHelper
    {


        #region Load/Save double value in XML file helpers

        /// <summary>
        /// Load a double value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="dDefault">value to return if load fails</param>
        /// <param name="logEventIfNotPresent">log a warning if the value could not be parsed</param>
        /// <returns>double loaded</returns>
        public static double LoadAttribute(XmlElement e, string sName, double dDefault, bool logEventIfNotPresent)
        {
            // Start from the default so that any path that skips the parse, including the catch
            // block, returns dDefault.
            double dValue = dDefault;
            try
            {
                // First check if we can set the attribute as a double
                if ((e.Attributes[sName] != null) && (!Double.TryParse(e.Attributes[sName].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue)))
                {
                    // Double.TryParse sets the out value to 0 when it fails, so without this reset
                    // an unreadable attribute would load as 0 instead of dDefault.
                    dValue = dDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                // Any exception, for example a null element, is logged whatever
                // logEventIfNotPresent says, and the method still returns the value held at that
                // point.
                WindowsEvent.Log(exp);
            }

            return dValue;
        }
        public static double LoadAttribute(XmlElement e, string sName, double dDefault)
        {
            return LoadAttribute(e, sName, dDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a double value to XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">double to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, double value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // "R" writes the shortest text that parses back to the same double, so a save
                // followed by a load loses no precision. The invariant culture keeps '.' as the
                // decimal separator whatever the machine's regional settings.
                attribute.Value = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                // Appending an attribute whose name already exists on e replaces the old one, so
                // saving the same name twice keeps only the last value. The attribute must come
                // from the document that owns e; otherwise Append throws and the exception is only
                // logged.
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save boolean value in XML file helpers
        /// <summary>
        /// Load a boolean value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="bDefault">value to return if load fails</param>
        /// <returns>boolean loaded</returns>        
        public static bool LoadAttribute(XmlElement e, string sName, bool bDefault, bool logEventIfNotPresent)
        {
            bool bValue = bDefault;
            try
            {
                // First check if we can set the attribute as a boolean
                if ((e.Attributes[sName] != null) && (!Boolean.TryParse(e.Attributes[sName].Value, out bValue)))
                {
                    // Boolean.TryParse leaves false in bValue on failure, so the default must be
                    // put back.
                    bValue = bDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }

            return bValue;
        }
        public static bool LoadAttribute(XmlElement e, string sName, bool bDefault)
        {
            return LoadAttribute(e, sName, bDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a boolean value to XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">boolean to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, bool value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // The lower-case form "true" or "false" is what is written; the reader accepts it
                // because the parse ignores case.
                attribute.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant();
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save string value in XML file helpers
        /// <summary>
        /// Load a string value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="sDefault">value to return if load fails</param>
        /// <returns></returns>
        public static string LoadAttribute(XmlElement e, string sName, string sDefault, bool logEventIfNotPresent)
        {
            string strTmp = sDefault;
            try
            {
                // First check if the attribute is present
                if ((e.Attributes[sName] != null))
                {
                    strTmp = e.Attributes[sName].Value;
                }
                else if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return strTmp;
        }
        public static string LoadAttribute(XmlElement e, string sName, string sDefault)
        {
            return LoadAttribute(e, sName, sDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a string value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">string to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, string value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // A null value adds an attribute with empty content, which the string reader then
                // loads as "" rather than the default.
                attribute.Value = value;
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save ushort value in XML file helpers
        /// <summary>
        /// Load a ushort value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static ushort LoadAttribute(XmlElement e, string sName, ushort nDefault, bool logEventIfNotPresent)
        {
            ushort nTmp = nDefault;
            try
            {
                // First check if we can set the attribute as a ushort
                if ((e.Attributes[sName] != null) && (!UInt16.TryParse(e.Attributes[sName].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out nTmp)))
                {
                    // UInt16.TryParse leaves 0 in nTmp on failure, so the default is restored
                    // here.
                    nTmp = nDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return nTmp;
        }
        public static ushort LoadAttribute(XmlElement e, string sName, ushort nDefault)
        {
            return LoadAttribute(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Same rules as the ushort reader, with the range 0 to 4294967295.
        /// </summary>
        public static uint LoadAttribute(XmlElement e, string sName, uint nDefault, bool logEventIfNotPresent)
        {
            uint nTmp = nDefault;
            try
            {
                // First check if we can set the attribute as a uint
                if ((e.Attributes[sName] != null) && (!UInt32.TryParse(e.Attributes[sName].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out nTmp)))
                {
                    // A failed parse leaves 0 in nTmp, so it must be reset to the default.
                    nTmp = nDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return nTmp;
        }
        public static uint LoadAttribute(XmlElement e, string sName, uint nDefault)
        {
            return LoadAttribute(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a ushort value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">ushort to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, ushort value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // "D" writes plain digits with no group separators, which the reader parses back
                // exactly.
                attribute.Value = value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }

        /// <summary>
        /// Save a uint value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">uint to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, uint value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                attribute.Value = value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save int value in XML file helpers
        /// <summary>
        /// Load a int value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static int LoadAttribute(XmlElement e, string sName, int nDefault, bool logEventIfNotPresent)
        {
            int nTmp = nDefault;
            try
            {
                // First check if we can set the attribute as an int
                if ((e.Attributes[sName] != null) && (!Int32.TryParse(e.Attributes[sName].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out nTmp)))
                {
                    // Int32.TryParse writes 0 on failure, so the default has to be put back.
                    nTmp = nDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return nTmp;
        }
        public static int LoadAttribute(XmlElement e, string sName, int nDefault)
        {
            return LoadAttribute(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a int value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">int to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, int value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                attribute.Value = value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save long value in XML file helpers
        /// <summary>
        /// Load a long value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static long LoadAttribute(XmlElement e, string sName, long nDefault, bool logEventIfNotPresent)
        {
            long nTmp = nDefault;
            try
            {
                // First check if we can set the attribute as a long
                if ((e.Attributes[sName] != null) && (!Int64.TryParse(e.Attributes[sName].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out nTmp)))
                {
                    // A failed Int64.TryParse leaves 0 in nTmp, so the default is reassigned here.
                    nTmp = nDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return nTmp;
        }
        public static long LoadAttribute(XmlElement e, string sName, long nDefault)
        {
            return LoadAttribute(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a long value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">long to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, long value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                attribute.Value = value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save DateTime value in XML file helpers
        /// <summary>
        /// Load a DateTime value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static DateTime LoadAttribute(XmlElement e, string sName, DateTime nDefault, bool logEventIfNotPresent)
        {
            DateTime nTmp = nDefault;
            try
            {
                // First check if we can set the attribute as a DateTime
                if ((e.Attributes[sName] != null) && (!DateTime.TryParse(e.Attributes[sName].Value, null, System.Globalization.DateTimeStyles.RoundtripKind, out nTmp)))
                {
                    // DateTime.TryParse leaves DateTime.MinValue on failure, so the default is
                    // restored.
                    nTmp = nDefault;
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return nTmp;
        }
        public static DateTime LoadAttribute(XmlElement e, string sName, DateTime nDefault)
        {
            return LoadAttribute(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a DateTime value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">DateTime to save in attribute</param>
        public static void SaveAttribute(ref XmlDocument doc, ref XmlElement e, string sName, DateTime value)
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // "o" is the round-trip pattern: it keeps ticks to seven decimal places, plus the
                // Kind or offset, and is the same under every culture.
                attribute.Value = value.ToString("o");
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        #endregion
        #region Load/Save enum value in XML file helpers

        /// <summary>
        /// Load an enum value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="Default">value to return if load fails</param>
        /// <returns></returns>
        public static T LoadEnumAttribute<T>(XmlElement e, string sName, T Default, bool logEventIfNotPresent) where T : struct
        {
            T enumValue = Default;
            // Enum readers and writers use the text form the enum itself produces, so a value
            // written by SaveEnumAttribute reads back through EnumSupport.TryParse; renaming an
            // enum member makes settings saved under the old name fall back to Default.
            try
            {
                // First check if we can set the attribute as a enum value
                if ((e.Attributes[sName] != null) && (!EnumSupport.TryParse<T>(e.Attributes[sName].Value, out enumValue)))
                {
                    // TryParse overwrites enumValue even when it fails, so the default has to be
                    // restored here.
                    enumValue = Default;
                    // Unlike the other readers, this warning includes the stored text, so an
                    // unknown enum name shows up in the event log.
                    if (logEventIfNotPresent) { WindowsEvent.Log("XMLHelper.LoadAttribute " + sName + " : " + e.Attributes[sName].Value + " -> Failed", EventLogEntryType.Warning); }
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return enumValue;
        }
        public static T LoadEnumAttribute<T>(XmlElement e, string sName, T Default) where T : struct
        {
            return LoadEnumAttribute(e, sName, Default, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save an enum value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">attribute name</param>
        /// <param name="value">enum value to save in attribute</param>
        public static void SaveEnumAttribute<T>(ref XmlDocument doc, ref XmlElement e, string sName, T value) where T : struct
        {
            try
            {
                XmlAttribute attribute = doc.CreateAttribute(sName);
                // Writes the member name. A combined flags value is written as a comma-separated
                // list of names, and a value with no named member as its number.
                attribute.Value = value.ToString();
                e.Attributes.Append(attribute);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }

        #endregion
        #region Load/Save Point in XML file helpers

        /// <summary>
        /// Save a SizeF value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="size">SizeF to save in element</param>
        public static void SaveSizeF(ref XmlDocument doc, ref XmlElement e, string sName, SizeF size)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                // Each call adds a new child, so saving the same name twice leaves two elements.
                // The loaders use SelectSingleNode, which reads only the first one.
                e.AppendChild(PointElement);

                XmlAttribute attributeX = doc.CreateAttribute("Width");
                // "R" keeps the exact float value through a save and load.
                attributeX.Value = size.Width.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeX);

                XmlAttribute attributeY = doc.CreateAttribute("Height");
                attributeY.Value = size.Height.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeY);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        /// <summary>
        /// Load a SizeF value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static SizeF LoadSizeF(XmlElement e, string sName, SizeF nDefault, bool logEventIfNotPresent)
        {
            SizeF fTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                // A missing child element returns nDefault silently, even when
                // logEventIfNotPresent is true.
                if (selectedElement != null)
                {
                    float PointValueX, PointValueY;
                    // If the child exists but has no Width or Height attribute, the indexer gives
                    // null and .Value throws. The catch then logs the exception whatever the flag,
                    // and nDefault is returned.
                    bool foundX = float.TryParse(selectedElement.Attributes["Width"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueX);
                    bool foundY = float.TryParse(selectedElement.Attributes["Height"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueY);
                    // Both fields must parse, or the default is kept whole. A partly readable size
                    // never mixes one loaded field with one default field.
                    if (foundX & (foundY != false))
                    {
                        fTmp = new SizeF(PointValueX, PointValueY);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadSizeF " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return fTmp;
        }
        public static SizeF LoadSizeF(XmlElement e, string sName, SizeF nDefault)
        {
            return LoadSizeF(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }


        /// <summary>
        /// Save a Size value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="size">Size to save in element</param>
        public static void SaveSize(ref XmlDocument doc, ref XmlElement e, string sName, Size size)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                XmlAttribute attributeX = doc.CreateAttribute("Width");
                attributeX.Value = size.Width.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeX);

                XmlAttribute attributeY = doc.CreateAttribute("Height");
                attributeY.Value = size.Height.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeY);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        /// <summary>
        /// Load a Size value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static Size LoadSize(XmlElement e, string sName, Size nDefault, bool logEventIfNotPresent)
        {
            Size iTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    int PointValueX, PointValueY;
                    // Width and Height are read as int with NumberStyles.Any, so a value written
                    // in float form such as "10.5" fails and the default is kept.
                    bool foundX = int.TryParse(selectedElement.Attributes["Width"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueX);
                    bool foundY = int.TryParse(selectedElement.Attributes["Height"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueY);
                    // Both dimensions must parse before the result replaces nDefault.
                    if (foundX & (foundY != false))
                    {
                        iTmp = new Size(PointValueX, PointValueY);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadSize " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return iTmp;
        }
        public static Size LoadSize(XmlElement e, string sName, Size nDefault)
        {
            return LoadSize(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a Point value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="point">Point to save in element</param>
        public static void SavePoint(ref XmlDocument doc, ref XmlElement e, string sName, Point point)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                XmlAttribute attributeX = doc.CreateAttribute("X");
                attributeX.Value = point.X.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeX);

                XmlAttribute attributeY = doc.CreateAttribute("Y");
                attributeY.Value = point.Y.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeY);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        /// <summary>
        /// Load a Point value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static Point LoadPoint(XmlElement e, string sName, Point nDefault, bool logEventIfNotPresent)
        {
            Point iTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    int PointValueX, PointValueY;
                    // A child element without an X or Y attribute throws on .Value and is handled
                    // by the catch block, which logs regardless of logEventIfNotPresent.
                    bool foundX = int.TryParse(selectedElement.Attributes["X"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueX);
                    bool foundY = int.TryParse(selectedElement.Attributes["Y"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueY);
                    // X and Y are accepted only together. Otherwise nDefault is returned
                    // unchanged.
                    if (foundX & (foundY != false))
                    {
                        iTmp = new Point(PointValueX, PointValueY);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadPoint " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return iTmp;
        }
        public static Point LoadPoint(XmlElement e, string sName, Point nDefault)
        {
            return LoadPoint(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a PointF value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="point">PointF to save in element</param>
        public static void SavePointF(ref XmlDocument doc, ref XmlElement e, string sName, PointF point)
        {
            // This writer has no try block, so a failure here, for example an invalid element name
            // or a foreign document, propagates to the caller instead of being logged.
            XmlElement PointElement = doc.CreateElement(sName);
            e.AppendChild(PointElement);

            XmlAttribute attributeX = doc.CreateAttribute("X");
            attributeX.Value = point.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            PointElement.Attributes.Append(attributeX);

            XmlAttribute attributeY = doc.CreateAttribute("Y");
            attributeY.Value = point.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            PointElement.Attributes.Append(attributeY);
        }
        /// <summary>
        /// Load a PointF value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static PointF LoadPointF(XmlElement e, string sName, PointF nDefault, bool logEventIfNotPresent)
        {
            PointF fTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    float PointValueX, PointValueY;
                    // An X or Y value that is out of float range, such as "1e40", fails to parse,
                    // so the whole point keeps its default.
                    bool foundX = float.TryParse(selectedElement.Attributes["X"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueX);
                    bool foundY = float.TryParse(selectedElement.Attributes["Y"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueY);
                    // When either coordinate fails to parse, the default is returned and nothing
                    // is logged, whatever logEventIfNotPresent says.
                    if (foundX & (foundY != false))
                    {
                        fTmp = new PointF(PointValueX, PointValueY);
                    }
                    else
                    {
                        // The point could not be read, but this is not logged
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return fTmp;
        }
        public static PointF LoadPointF(XmlElement e, string sName, PointF nDefault)
        {
            return LoadPointF(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a Point2F value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="point">Point2F to save in element</param>
        public static void SavePoint2F(ref XmlDocument doc, ref XmlElement e, string sName, Point2F point)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                XmlAttribute attributeX = doc.CreateAttribute("X");
                attributeX.Value = point.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeX);

                XmlAttribute attributeY = doc.CreateAttribute("Y");
                attributeY.Value = point.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeY);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }
        /// <summary>
        /// Load a Point2F value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static Point2F LoadPoint2F(XmlElement e, string sName, Point2F nDefault, bool logEventIfNotPresent)
        {
            Point2F fTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    float PointValueX, PointValueY;
                    bool foundX = float.TryParse(selectedElement.Attributes["X"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueX);
                    bool foundY = float.TryParse(selectedElement.Attributes["Y"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PointValueY);
                    // As with PointF, an unparsable coordinate returns nDefault without a warning.
                    if (foundX & (foundY != false))
                    {
                        fTmp = new Point2F(PointValueX, PointValueY);
                    }
                    else
                    {
                        // The point could not be read, but this is not logged
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return fTmp;
        }
        /// <summary>
        /// This overload shares the name LoadPointF with the PointF reader; the parameter type
        /// picks it, and it forwards to LoadPoint2F with logging requested.
        /// </summary>
        public static Point2F LoadPointF(XmlElement e, string sName, Point2F nDefault)
        {
            return LoadPoint2F(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// Save a Point2D value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="point">Point2D to save in element</param>
        public static void SavePoint2D(ref XmlDocument doc, ref XmlElement e, string sName, Point2D point)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                XmlAttribute attributeX = doc.CreateAttribute("X");
                attributeX.Value = point.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeX);

                XmlAttribute attributeY = doc.CreateAttribute("Y");
                attributeY.Value = point.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeY);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }

        /// <summary>
        /// Load a Point2D value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static Point2D LoadPoint2D(XmlElement e, string sName, Point2D nDefault, bool logEventIfNotPresent)
        {
            Point2D point2D = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    float pointValueX, pointValueY;
                    // Point2D coordinates are read as float, so values saved with more precision
                    // than float holds come back rounded to float.
                    bool foundX = float.TryParse(selectedElement.Attributes["X"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out pointValueX);
                    bool foundY = float.TryParse(selectedElement.Attributes["Y"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out pointValueY);
                    // Both coordinates must parse before the loaded point replaces the default.
                    if (foundX & (foundY != false))
                    {
                        point2D = new Point2D(pointValueX, pointValueY);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadPointF " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return point2D;
        }
        /// <summary>
        /// Overload resolution on the Point2D type selects this LoadPointF, which forwards to
        /// LoadPoint2D.
        /// </summary>
        public static Point2D LoadPointF(XmlElement e, string sName, Point2D nDefault)
        {
            return LoadPoint2D(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        /// <summary>
        /// True only when the child element exists and carries at least one attribute. An empty
        /// element counts as absent, and the attribute values are not checked for readability.
        /// </summary>
        public static bool IsPresent(XmlElement e, string sName)
        {
            // sName is evaluated as XPath relative to e, as in the loaders.
            XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;
            return selectedElement != null && selectedElement.Attributes.Count > 0;
        }

        #endregion
        #region Load/Save RectF in XML file helpers

        /// <summary>
        /// Save a RectF value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="rect">RectF to save in element</param>
        public static void SaveRectF(ref XmlDocument doc, ref XmlElement e, string sName, RectF rect)
        {
            try
            {
                // The rectangle is stored as edges, Left, Top, Right and Bottom, not as a position
                // and size. Left 10 with Right 30 is written as those two numbers, not as a width
                // of 20.
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                XmlAttribute attributeLeft = doc.CreateAttribute("Left");
                attributeLeft.Value = rect.Left.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeLeft);

                XmlAttribute attributeTop = doc.CreateAttribute("Top");
                attributeTop.Value = rect.Top.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeTop);

                XmlAttribute attributeRight = doc.CreateAttribute("Right");
                attributeRight.Value = rect.Right.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeRight);

                XmlAttribute attributeBottom = doc.CreateAttribute("Bottom");
                attributeBottom.Value = rect.Bottom.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeBottom);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }

        /// <summary>
        /// Load a RectF value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static RectF LoadRectF(XmlElement e, string sName, RectF nDefault, bool logEventIfNotPresent)
        {
            RectF fTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    float RectValueL, RectValueT, RectValueR, RectValueB;
                    // Each of the four attributes must be present; a missing one throws on .Value
                    // and goes to the catch block.
                    bool foundL = float.TryParse(selectedElement.Attributes["Left"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out RectValueL);
                    bool foundT = float.TryParse(selectedElement.Attributes["Top"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out RectValueT);
                    bool foundR = float.TryParse(selectedElement.Attributes["Right"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out RectValueR);
                    bool foundB = float.TryParse(selectedElement.Attributes["Bottom"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out RectValueB);
                    // All four edges must parse, or the stored rectangle is ignored and nDefault
                    // returned.
                    if (foundL & foundT & foundR & (foundB != false))
                    {
                        // The constructor receives edges in the order left, top, right, bottom,
                        // matching the attributes written by SaveRectF.
                        fTmp = new RectF(RectValueL, RectValueT, RectValueR, RectValueB);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadPointF " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return fTmp;
        }
        public static RectF LoadRectF(XmlElement e, string sName, RectF nDefault)
        {
            return LoadRectF(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }
        #endregion
        #region Load/Save Color in XML file helpers

        /// <summary>
        /// Save a Color value to the XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="color">Color to save in element</param>
        public static void SaveColor(ref XmlDocument doc, ref XmlElement e, string sName, Color color)
        {
            try
            {
                XmlElement PointElement = doc.CreateElement(sName);
                e.AppendChild(PointElement);

                // Channels are written as decimal bytes 0 to 255 in the order A, R, G, B. A named
                // colour is saved only as its ARGB numbers, so its name is not kept.
                XmlAttribute attributeA = doc.CreateAttribute("A");
                attributeA.Value = color.A.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeA);

                XmlAttribute attributeR = doc.CreateAttribute("R");
                attributeR.Value = color.R.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeR);

                XmlAttribute attributeG = doc.CreateAttribute("G");
                attributeG.Value = color.G.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeG);

                XmlAttribute attributeB = doc.CreateAttribute("B");
                attributeB.Value = color.B.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
                PointElement.Attributes.Append(attributeB);
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
        }

        /// <summary>
        /// Load a Color value from XML file
        /// </summary>
        /// <param name="e">node</param>
        /// <param name="sName">element name</param>
        /// <param name="nDefault">value to return if load fails</param>
        /// <returns></returns>
        public static Color LoadColor(XmlElement e, string sName, Color nDefault, bool logEventIfNotPresent)
        {
            Color cTmp = nDefault;
            try
            {
                // Selects a child element
                XmlElement selectedElement = e.SelectSingleNode(sName) as XmlElement;

                if (selectedElement != null)
                {
                    int ColorValueA, ColorValueR, ColorValueG, ColorValueB;
                    // The channels are parsed as int, so text such as "300" parses successfully
                    // here.
                    bool foundA = int.TryParse(selectedElement.Attributes["A"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out ColorValueA);
                    bool foundR = int.TryParse(selectedElement.Attributes["R"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out ColorValueR);
                    bool foundG = int.TryParse(selectedElement.Attributes["G"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out ColorValueG);
                    bool foundB = int.TryParse(selectedElement.Attributes["B"].Value, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out ColorValueB);
                    // All four channels must parse before the colour is built.
                    if (foundA & foundR & foundG & (foundB != false))
                    {
                        // Color.FromArgb throws for any channel outside 0 to 255, so "300" ends in
                        // the catch block, which logs the exception and returns nDefault.
                        cTmp = Color.FromArgb(ColorValueA, ColorValueR, ColorValueG, ColorValueB);
                    }
                    else if (logEventIfNotPresent)
                    {
                        WindowsEvent.Log("XMLHelper.LoadColor " + sName + " Failed", EventLogEntryType.Warning);
                    }
                }

            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return cTmp;
        }
        public static Color LoadColor(XmlElement e, string sName, Color nDefault)
        {
            return LoadColor(e, sName, nDefault, /*logEventIfNotPresent =*/ true);
        }

        #endregion

        #region Generic functions called by the layer manager
        /// <summary>
        /// These readers report through bPresent instead of taking a default. bPresent is true only
        /// when the attribute exists and parses. Otherwise the returned value is the fixed fallback
        /// of each method.
        /// </summary>
        public static T LoadEnumAttribute<T>(XmlElement e, string sName, out bool bPresent) where T : struct
        {
            bPresent = false;
            // When the attribute is absent or unreadable, the result is default(T), the zero value
            // of the enum, whether or not a member has that value.
            T enumValue = default(T);
            // First check if we can set the attribute as a enum value
            if ((e.Attributes[sName] != null))
            {
                bPresent = EnumSupport.TryParse<T>(e.Attributes[sName].Value, out enumValue);
            }
            return enumValue;
        }
        /// <summary>
        /// Returns -1 when the value is absent or unreadable. Callers must check bPresent, because
        /// -1 is also a valid stored value.
        /// </summary>
        public static int LoadInt32Attribute(XmlElement e, string sName, out bool bPresent)
        {
            int nTmp = -1;
            bPresent = false;
            // First check if we can set the attribute as an int
            if ((e.Attributes[sName] != null))
            {
                // This parse uses the current culture and integer-only styles, unlike
                // LoadAttribute. Text such as "1,000" that the other reader accepts fails here.
                bPresent = Int32.TryParse(e.Attributes[sName].Value, out nTmp);
            }
            // A failed Int32.TryParse sets nTmp to 0, so an unreadable value returns 0 rather than
            // -1, while an absent one returns -1.
            return nTmp;
        }
        /// <summary>
        /// Returns NaN when the attribute is absent. A failed parse sets dValue to 0, so an
        /// unreadable value returns 0 with bPresent false.
        /// </summary>
        public static double LoadDoubleAttribute(XmlElement e, string sName, out bool bPresent)
        {
            double dValue = double.NaN;
            bPresent = false;
            // First check if we can set the attribute as a double
            if ((e.Attributes[sName] != null))
            {
                // Parsing uses the invariant culture, so the text "1.5", as written by
                // SaveAttribute, parses as 1.5 whatever the machine's decimal separator.
                bPresent = Double.TryParse(e.Attributes[sName].Value, NumberStyles.Float | NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out dValue);
            }
            return dValue;
        }
        /// <summary>
        /// The return value alone cannot tell false from absent; only bPresent can.
        /// </summary>
        public static bool LoadBoolAttribute(XmlElement e, string sName, out bool bPresent)
        {
            bool bValue = false;
            bPresent = false;
            // First check if we can set the attribute as a boolean
            if ((e.Attributes[sName] != null))
            {
                bPresent = Boolean.TryParse(e.Attributes[sName].Value, out bValue);
            }
            return bValue;
        }
        /// <summary>
        /// No exception from the other generic readers is caught, but this one catches and logs,
        /// and then returns what it holds at that point.
        /// </summary>
        public static string LoadStringAttribute(XmlElement e, string sName, out bool bPresent)
        {
            string strTmp = string.Empty;
            bPresent = false;
            try
            {
                // First check if the attribute is present
                if ((e.Attributes[sName] != null))
                {
                    strTmp = e.Attributes[sName].Value;
                    // An empty attribute returns "" with bPresent false, the same as an absent
                    // one, so callers cannot tell the two apart.
                    bPresent = !(string.IsNullOrEmpty(strTmp));
                }
            }
            catch (Exception exp)
            {
                WindowsEvent.Log(exp);
            }
            return strTmp;
        }
        #endregion
    }
}

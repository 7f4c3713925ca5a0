/*
 * Records a measurement line between a source and a destination chart object, each identified by a
 * UID and an object type, together with the horizontal range and bearing between them. An unset
 * end uses UID -1 and ObjectType.None. SaveXML and LoadXML persist the identities, range and
 * bearing. The dragged destination position, slant range and hit flag are not written, and they
 * keep their current values on load.
 */
namespace Ixmebex.UI
{
    using Ixmebex.Helpers;
    using System;
    using System.Xml;

    internal class RangeBearingLine
    {
        public RangeBearingLine()
        {
            // -1 and ObjectType.None mark an end attached to no object; LoadXML passes the same
            // values as its defaults.
            this.SourceUID = -1;
            this.SourceType = ObjectType.None;
            this.DestinationUID = -1;
            this.DestinationType = ObjectType.None;
            this.DraggedDestinationPositionMetres = new Point2D(0.0, 0.0);
            this.IsHit = false;
            this.HorizontalRange = 0.0;
            this.Bearing = 0.0;
        }

        public RangeBearingLine(
            long srcUID,
            ObjectType srcType,
            Point2D srcPosMetres,
            long destUID,
            ObjectType destType,
            Point2D destPosMetres)
        {
            this.SourceUID = srcUID;
            this.SourceType = srcType;
            this.DestinationUID = destUID;
            this.DestinationType = destType;
            this.DraggedDestinationPositionMetres = destPosMetres;
            this.IsHit = false;
            // Range and bearing start at zero rather than being derived from the positions given.
            this.HorizontalRange = 0.0;
            this.Bearing = 0.0;
        }

        public long SourceUID { get; set; }
        public ObjectType SourceType { get; set; }
        public long DestinationUID { get; set; }
        public ObjectType DestinationType { get; set; }
        public Point2D DraggedDestinationPositionMetres { get; set; }
        public double HorizontalRange { get; set; }
        public double SlantRange { get; set; }
        public double Bearing { get; set; }
        public bool IsHit { get; set; }

        public void SaveXML(ref XmlDocument doc, ref XmlElement e, String sName)
        {
            // The parent element is appended to e only after every attribute is written; a failure
            // is logged and e is left unchanged.
            XmlElement parentElement = doc.CreateElement(sName);
            try
            {
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "SourceUID", this.SourceUID);
                XMLHelper.SaveEnumAttribute<ObjectType>(ref doc, ref parentElement, "SourceType", this.SourceType);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "DestinationUID", this.DestinationUID);
                XMLHelper.SaveEnumAttribute<ObjectType>(ref doc, ref parentElement, "DestinationType", this.DestinationType);
                // HorizontalRange goes out under the attribute name Range, and LoadXML reads that
                // same name back into HorizontalRange.
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "Range", this.HorizontalRange);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "Bearing", this.Bearing);
                e.AppendChild(parentElement);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void LoadXML(XmlElement child, bool logEventIfNotPresent)
        {
            try
            {
                if (child != null)
                {
                    // The fallback values passed here match the parameterless constructor's. A
                    // null child leaves every property untouched.
                    this.SourceUID = XMLHelper.LoadAttribute(child, "SourceUID", -1L, logEventIfNotPresent);
                    this.SourceType = XMLHelper.LoadEnumAttribute<ObjectType>(child, "SourceType", ObjectType.None, logEventIfNotPresent);
                    this.DestinationUID = XMLHelper.LoadAttribute(child, "DestinationUID", -1L, logEventIfNotPresent);
                    this.DestinationType = XMLHelper.LoadEnumAttribute<ObjectType>(child, "DestinationType", ObjectType.None, logEventIfNotPresent);
                    this.HorizontalRange = XMLHelper.LoadAttribute(child, "Range", 0.0, logEventIfNotPresent);
                    this.Bearing = XMLHelper.LoadAttribute(child, "Bearing", 0.0, logEventIfNotPresent);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
    }
}

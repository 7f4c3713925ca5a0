namespace Ixmebex.UI
{
    using Ixmebex.Helpers;
    using System;
    using System.Xml;

    /// <summary>
    /// A transmit or reply drawn from one object to another as a pulse that the house-keeper timer
    /// advances by AnimationPercentStepSize each tick, and removes after a hold past 100 percent.
    /// </summary>
    internal class PulsedAcousticPath
    {
        /// <summary>Steps and timer intervals for animated (short) and plain (long) paths.</summary>
        public const int ShortStepSize = 10;
        public const int LongStepSize = 100;
        public const int ShortIntervalMillisecs = 100;
        public const int LongIntervalMillisecs = 1000;

        public static int AnimationPercentStepSize = ShortStepSize;

        public PulsedAcousticPath(long srcUID, ObjectType srcType, long destUID, ObjectType destType, AcousticPathState state, float lineWidth, bool bShowArrow)
        {
            this.SourceUID = srcUID;
            this.SourceType = srcType;
            this.DestinationUID = destUID;
            this.DestinationType = destType;
            this.DisplayState = state;
            this.LineWidth = lineWidth;
            this.ShowArrow = bShowArrow;
            this.PercentAnimated = 0;
        }

        public long SourceUID { get; set; }
        public ObjectType SourceType { get; set; }
        public long DestinationUID { get; set; }
        public ObjectType DestinationType { get; set; }
        public AcousticPathState DisplayState { get; set; }
        public float LineWidth { get; set; }
        public bool ShowArrow { get; set; }
        public int PercentAnimated { get; set; }
    }

    /// <summary>
    /// A path drawn from one object to another until it is removed by its UID; saved with the job.
    /// </summary>
    internal class StaticPath
    {
        public StaticPath()
        {
            this.UID = -1;
            this.SourceUID = -1;
            this.SourceType = ObjectType.None;
            this.DestinationUID = -1;
            this.DestinationType = ObjectType.None;
            this.DisplayState = AcousticPathState.Information;
            this.LineWidth = 3.0f;
            this.ShowArrow = true;
        }

        public StaticPath(long uid, long srcUID, ObjectType srcType, long destUID, ObjectType destType, AcousticPathState state, float lineWidth, bool bShowArrow)
        {
            this.UID = uid;
            this.SourceUID = srcUID;
            this.SourceType = srcType;
            this.DestinationUID = destUID;
            this.DestinationType = destType;
            this.DisplayState = state;
            this.LineWidth = lineWidth;
            this.ShowArrow = bShowArrow;
        }

        public long UID { get; set; }
        public long SourceUID { get; set; }
        public ObjectType SourceType { get; set; }
        public long DestinationUID { get; set; }
        public ObjectType DestinationType { get; set; }
        public AcousticPathState DisplayState { get; set; }
        public float LineWidth { get; set; }
        public bool ShowArrow { get; set; }

        public void SaveXML(ref XmlDocument doc, ref XmlElement e, String sName)
        {
            XmlElement parentElement = doc.CreateElement(sName);
            try
            {
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "UID", this.UID);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "SourceUID", this.SourceUID);
                XMLHelper.SaveEnumAttribute<ObjectType>(ref doc, ref parentElement, "SourceType", this.SourceType);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "DestinationUID", this.DestinationUID);
                XMLHelper.SaveEnumAttribute<ObjectType>(ref doc, ref parentElement, "DestinationType", this.DestinationType);
                XMLHelper.SaveEnumAttribute<AcousticPathState>(ref doc, ref parentElement, "DisplayState", this.DisplayState);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "LineWidth", (double)this.LineWidth);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "ShowArrow", this.ShowArrow);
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
                    this.UID = XMLHelper.LoadAttribute(child, "UID", -1L, logEventIfNotPresent);
                    this.SourceUID = XMLHelper.LoadAttribute(child, "SourceUID", -1L, logEventIfNotPresent);
                    this.SourceType = XMLHelper.LoadEnumAttribute<ObjectType>(child, "SourceType", ObjectType.None, logEventIfNotPresent);
                    this.DestinationUID = XMLHelper.LoadAttribute(child, "DestinationUID", -1L, logEventIfNotPresent);
                    this.DestinationType = XMLHelper.LoadEnumAttribute<ObjectType>(child, "DestinationType", ObjectType.None, logEventIfNotPresent);
                    this.DisplayState = XMLHelper.LoadEnumAttribute<AcousticPathState>(child, "DisplayState", AcousticPathState.Information, logEventIfNotPresent);
                    this.LineWidth = (float)XMLHelper.LoadAttribute(child, "LineWidth", 3.0, logEventIfNotPresent);
                    this.ShowArrow = XMLHelper.LoadAttribute(child, "ShowArrow", true, logEventIfNotPresent);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
    }
}

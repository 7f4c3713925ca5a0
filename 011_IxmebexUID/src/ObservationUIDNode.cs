/*
 * Defines the observation types and subtypes, each labelled with a Description attribute, and a
 * tree node that records an observation's source reference frame, type and subtype. The node adds
 * these three values to the base equality check and to deep copies, in the same way as the group
 * node.
 */
using System;
using System.ComponentModel;

namespace Ixmebex.UID
{
    /// <summary>
    /// Members are numbered 0, 1, 2 and so on in the order written, so Unknown is 0 and is also the
    /// default value, and inserting a member renumbers every member after it. LatLong and
    /// GPSLatLong share the text "Lat/Long", so a description does not pick out a single member.
    /// </summary>
    public enum EObservationType
    {
        [Description("Unknown")]
        Unknown,
        [Description("Raw Grid Position")]
        RawGridPosition,
        [Description("INS Grid Position")]
        INSGridPosition,
        [Description("Filtered Grid Position")]
        FilteredGridPosition,
        [Description("Heading")]
        Heading,
        [Description("Attitude")]
        PitchRoll,
        [Description("Attitude/Heading")]
        PitchRollHeading,
        [Description("Lat/Long")]
        LatLong,
        [Description("Lat/Long")]
        GPSLatLong,
        [Description("Noise Measurement")]
        NoiseMeasurment,
        [Description("Heave")]
        Heave,
        [Description("Displacement")]
        SurgeSway
    }

    /// <summary>
    /// As above, Unknown is 0 and the default; Z and Depth both carry the description "Depth".
    /// </summary>
    public enum EObservationSubType
    {
        [Description("Unknown")]
        Unknown,
        [Description("Eastings")]
        X,
        [Description("Northings")]
        Y,
        [Description("Depth")]
        Z,
        [Description("Pitch")]
        Pitch,
        [Description("Roll")]
        Roll,
        [Description("Heading")]
        Heading,
        [Description("Latitude")]
        Latitude,
        [Description("Longitude")]
        Longitude,
        [Description("Depth")]
        Depth,
        [Description("Altitude")]
        Altitude,
        [Description("HDOP")]
        HDOP,
        [Description("Heading SD")]
        HeadingSD,
        [Description("Horizontal SD")]
        HorizontalPositionSD,
        [Description("Vertical SD")]
        VerticalPositionSD,
        [Description("Wideband Noise dB")]
        WidebandNoisedB,
        [Description("Wideband Level dB")]
        WidebandLeveldB,
        [Description("Wideband Gain dB")]
        WidebandGaindB,
        [Description("Heave")]
        Heave,
        [Description("Surge")]
        Surge,
        [Description("Sway")]
        Sway
    }

    [Serializable]
    public class ObservationUIDNode : BaseUIDNode
    {
        /// <summary>
        /// Null until set; CompletelyEquals compares it with ReferenceFrameUID's == operator.
        /// </summary>
        public ReferenceFrameUID SourceUID { get; set; }
        public EObservationType ObservationType { get; set; }
        public EObservationSubType ObservationSubType { get; set; }

        public ObservationUIDNode()
        {
            SourceUID = null;
            ObservationType = EObservationType.Unknown;
            ObservationSubType = EObservationSubType.Unknown;
        }

        /// <summary>
        /// After the base check passes, the source, type and subtype must all match; the cast node
        /// is read only on that path.
        /// </summary>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            bool bEquals = base.CompletelyEquals(node);

            ObservationUIDNode observationNode = node as ObservationUIDNode;

            if (bEquals)
            {
                if (this.SourceUID == observationNode.SourceUID && this.ObservationType == observationNode.ObservationType && this.ObservationSubType == observationNode.ObservationSubType)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the three fields before base.DeepCopy, and only when the target is an
        /// ObservationUIDNode; SourceUID is assigned as it is, with no copy call.
        /// </summary>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            if (newNode == null)
            {
                newNode = new ObservationUIDNode();
            }

            if (newNode is ObservationUIDNode)
            {
                ObservationUIDNode obs = newNode as ObservationUIDNode;
                obs.SourceUID = SourceUID;
                obs.ObservationType = ObservationType;
                obs.ObservationSubType = ObservationSubType;
            }

            base.DeepCopy(ref newNode);
        }
    }
}

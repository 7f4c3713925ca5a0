/// <summary>
/// The kind of a monitored wideband channel. The main window's MON: parser and each discovery grid
/// spell the same four kinds in their own way, so each kind carries every spelling: discovery
/// initiator (II cells), discovery responder (IR cells), channel initiator (CI/CIS cells) and
/// channel responder (CR/CRS cells). Sub-channels are drawn by their own grid only.
/// </summary>
public enum EChannelType
{
    CM_DISCOVERY_INITIATOR = 0,
    Interrogation = CM_DISCOVERY_INITIATOR,
    INTERROGATION_CHANNEL = CM_DISCOVERY_INITIATOR,
    eChannelType_Interrogation = CM_DISCOVERY_INITIATOR,
    EChannelTypeInterrogation = CM_DISCOVERY_INITIATOR,
    INTERROGATION_REPLY = CM_DISCOVERY_INITIATOR,
    CHANNEL_II = CM_DISCOVERY_INITIATOR,

    CM_DISCOVERY_RESPONDER = 1,
    InterrogationReply = CM_DISCOVERY_RESPONDER,
    REPLY_CHANNEL = CM_DISCOVERY_RESPONDER,
    eChannelType_Reply = CM_DISCOVERY_RESPONDER,
    EChannelTypeDataReply = CM_DISCOVERY_RESPONDER,
    REPLY_INTERROGATION = CM_DISCOVERY_RESPONDER,
    CHANNEL_IR = CM_DISCOVERY_RESPONDER,

    CM_CHANNEL_INITIATOR = 2,
    InterrogationReplyReply = CM_CHANNEL_INITIATOR,
    CHARTONE_INCIDENT_SENDER = CM_CHANNEL_INITIATOR,
    eChannelType_CISChannel = CM_CHANNEL_INITIATOR,
    EChannelTypeCIS = CM_CHANNEL_INITIATOR,
    INTERROGATION_CIS = CM_CHANNEL_INITIATOR,
    CHANNEL_CIS = CM_CHANNEL_INITIATOR,

    CM_CHANNEL_RESPONDER = 3,
    InterrogationInterrogation = CM_CHANNEL_RESPONDER,
    CHARTONE_REQUEST_SENDER = CM_CHANNEL_RESPONDER,
    eChannelType_CRSChannel = CM_CHANNEL_RESPONDER,
    EChannelTypeCRS = CM_CHANNEL_RESPONDER,
    REPLY_CRS = CM_CHANNEL_RESPONDER,
    CHANNEL_CRS = CM_CHANNEL_RESPONDER,

    CM_DISCOVERY_SUB_CHANNELS = 4,
}

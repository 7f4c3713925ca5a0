namespace Ixmebex.Observations
{
    /// <summary>
    /// Remote control data interface.
    /// </summary>
    public interface IRemoteControlData : IDataItem
    {
        /// <summary>
        /// Free text received over the link.
        /// </summary>
        string Text { get; set; }


        /// <summary>
        /// True when the received message failed its CRC check.
        /// </summary>
        bool CrcError { get; set; }
    }
}

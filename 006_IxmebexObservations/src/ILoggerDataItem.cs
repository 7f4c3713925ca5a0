using Ixmebex.Helpers;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Logger data item.
    /// </summary>
    public interface ILoggerDataItem
    {
        /// <summary>
        /// Get data item.
        /// </summary>
        IDataItem DataItem { get; }

        /// <summary>
        /// Get data item time.
        /// </summary>
        CommonTime CommonTime { get; }
        
    }


}

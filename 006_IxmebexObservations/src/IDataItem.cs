using Ixmebex.Helpers;
using Ixmebex.UID;
using System;

namespace Ixmebex.Observations
{
    /// <summary>
    /// The data item interface class.
    /// </summary>
    public interface IDataItem
	{
        /// <summary>
        /// The data observation.
        /// </summary>
        DataObjectUID ObsUID { get; set; }

        /// <summary>
        /// The unique base source id from which the data item originated from.
        /// </summary>
        BaseUID SourceUID { get; set; }

        /// <summary>
        /// The source human readable name.
        /// </summary>
        string SourceName { get; set; }

        /// <summary>
        /// The frame this item is expressed relative to.
        /// </summary>
        ReferenceFrameUID ParentUID { get; set; }

        string ParentName { get; set; }

        /// <summary>
        /// Identifies the association that produced the item.
        /// </summary>
        AssociationUID AssocUID { get; set; }
        
        BaseUID FilterUID { get; set; }
        

        /// <summary>
        /// Groups items that belong to the same fix.
        /// </summary>
        uint FixNumber { get; set; }

        /// <summary>
        /// Returns a new IDataItem, so callers can change the copy without touching the source
        /// item.
        /// </summary>
        IDataItem Clone();


        /// <summary>
        /// Marked obsolete with error set to true, so any compile-time call through this interface
        /// fails. Use an overload that takes a CommonTime.
        /// </summary>
        [Obsolete("...", true)]
        string ToString();


        string ToString(string type, CommonTime commonTime); 


        string ToString(CommonTime commonTime);
    }
}

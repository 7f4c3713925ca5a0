/*
 * Declares one entry in a range observation's Nodes list: a device ID, its turnaround time, and
 * transmit and receive association IDs.
 */
using Ixmebex.UID;
using System;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Node interface.
    /// </summary>
    public interface INode
    {
        TimeSpan TurnAroundTime { get; set; }

        DeviceUID NodeID { get; set; }

        AssociationUID TxAssocID { get; set; }

        AssociationUID RxAssocID { get;set; }
    }
}

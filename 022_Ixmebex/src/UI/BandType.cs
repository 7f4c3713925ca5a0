using System;

namespace Ixmebex.UI
{
    /// <summary>
    /// Acoustic frequency bands, one address grid each; flags so ShowTab can take several at once.
    /// </summary>
    [Flags]
    public enum BandType
    {
        None = 0,
        WB1 = 1,
        WB2 = 2,
        WB2_Plus = 4,
        HPR300_400 = 8,
        QuickSetWB1 = 16,
        QuickSetWB2 = 32,
        AODC = 64,
        SST = 128,
        OBC = 256
    }

    /// <summary>
    /// State of one address cell.
    /// </summary>
    public enum Status
    {
        Unused,
        Selected,
        Invalid
    }
}

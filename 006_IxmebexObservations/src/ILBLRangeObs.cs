/*
 * A range observation that adds depth and temperature and also holds a separate nested IRangeObs.
 */
namespace Ixmebex.Observations
{
    /// <summary>
    /// LBL observation.
    /// </summary>
    public interface ILBLRangeObs : IRangeObs, IDataItem
    {
        IRangeObs Range { get; set; }
       
        double Depth { get; set; }

        double Temperature { get; set; }
    }
}

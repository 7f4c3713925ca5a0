namespace Ixmebex.Observations
{
    /// <summary>
    /// Position observation: the common base of the lat-long, GPS, INS and grid positions.
    /// </summary>
    public interface IPositionObs : IDataItem
    {
    }
}

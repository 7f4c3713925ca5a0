namespace Ixmebex.Observations
{
    /// <summary>
    /// Attitude observation: pitch and roll together with heading (an INS attitude, or an external
    /// attitude tied to a USBL range).
    /// </summary>
    public interface IPitchRollHeadingObs : IPitchRollObs, IHeadingObs, IDataItem
    {
    }
}

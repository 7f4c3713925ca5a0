/*
 * Declares a data item holding riser and stack angles on X and Y axes, each with its own validity
 * flag, plus an ERAType tag.
 */
namespace Ixmebex.Observations
{
    public interface IERAObs : IDataItem
    {
        double RiserAngleX { get; set; }

        double RiserAngleY { get; set; }

        double StackAngleX { get; set; }

        double StackAngleY { get; set; }

        bool RiserAngleXValid { get; set; }

        bool RiserAngleYValid { get; set; }

        bool StackAngleXValid { get; set; }

        bool StackAngleYValid { get; set; }

        ERAType Type { get; set; }
    }
}

/*
 * A pitch, roll and heading observation that adds an INS time held as a double and the UID of the
 * attitude source.
 */
using Ixmebex.UID;

namespace Ixmebex.Observations
{
	public interface IUSBLRangeObsExternalAttitude: IPitchRollHeadingObs, 
                                                    IPitchRollObs,
                                                    IDataItem,
                                                    IHeadingObs
	{
        double INSTime { get;set; }

        BaseUID AttitudeSrcUID { get;set; }
	}
}

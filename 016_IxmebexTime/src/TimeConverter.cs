/*
 * Converts time stamps between common time and per-instrument time using one offset per originator
 * UID, where common ticks equal instrument ticks plus that offset. Every conversion reads the
 * offset table under a read lock, and the whole table is swapped in one write through TimeOffsets.
 * Originator 0 is common time itself, so it needs no offset. A missing offset, or one equal to
 * long.MinValue, makes a conversion return the MinValue of the target type.
 */
using Ixmebex.Helpers;
using System.Collections.Generic;

namespace Ixmebex.Time
{
	/// <summary>
	/// Provides the functions to convert to and from common time and instrument time.
	/// </summary>
	public class TimeConverter : ITimeConverter
	{
		public Dictionary<long, long> TimeOffsets
		{
			// Hands back a copy made under the read lock, so callers can enumerate it while the
			// table is being replaced.
			get
			{
				Dictionary<long, long> result = new Dictionary<long, long>();
				using (m_TimeOffsetsLock.EnterRead())
				{
					foreach (KeyValuePair<long,long> i in m_TimeOffsets)
					{
						result.Add(i.Key, i.Value);
					}
				}
				return result;
			}
			set
			{
				// The copy is built before taking the write lock, so the lock is held only for the
				// reference swap and readers never see a half-filled table.
				Dictionary<long, long> entry = new Dictionary<long, long>();
				foreach (KeyValuePair<long, long> i in value)
				{
					entry.Add(i.Key, i.Value);
				}
				using (m_TimeOffsetsLock.EnterWrite(33000))
				{
					m_TimeOffsets = entry;
				}
			}
		}

		Dictionary<long, long> m_TimeOffsets = new Dictionary<long, long>();

		LevelledReaderWriterLockSlim m_TimeOffsetsLock = new LevelledReaderWriterLockSlim(-1.0, "TimeOffsetsLock");

		public PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn)
		{
			return (PCInstrumentTime)ConvertToInstrumentTime(timeIn, PCInstrumentTime.Originator);
		}

		public InstrumentTime ConvertToInstrumentTime(InstrumentTime timeIn, long timeOriginUID)
		{
			InstrumentTime result = InstrumentTime.MinValue;

			// An originator of -1 is passed through unconverted, whatever the target.
			if (timeIn.Originator == -1)
			{
				return timeIn;
			}

			if (timeIn.Originator == timeOriginUID)
			{
				return timeIn;
			}

			// From common time: for 1000 ticks and a target offset of 300, the result is 700.
			if (timeIn.Originator == 0)
			{
				long offset = long.MinValue;
				using (m_TimeOffsetsLock.EnterRead())
				{
					if (m_TimeOffsets.TryGetValue(timeOriginUID, out offset) && offset != long.MinValue)
					{
						result = new InstrumentTime((timeIn.Ticks - offset), timeOriginUID);
					}
				}
			}
			else if (timeOriginUID == 0)
			{
				long offset = long.MinValue;
				using (m_TimeOffsetsLock.EnterRead())
				{
					if (m_TimeOffsets.TryGetValue(timeIn.Originator, out offset) && offset != long.MinValue)
					{
						result = new InstrumentTime(timeIn.Ticks + offset, timeOriginUID);
					}
				}
			}
			else
			{
				// Between two instruments the value goes through common time. For 1000 ticks, a
				// source offset of 500 and a target offset of 200, the result is 1000 + 500 - 200
				// = 1300. Both offsets must be present and usable.
				long targetOffset = long.MinValue;
				long sourceOffset = long.MinValue;
				using (m_TimeOffsetsLock.EnterRead())
				{
					if (m_TimeOffsets.TryGetValue(timeOriginUID, out targetOffset) && m_TimeOffsets.TryGetValue(timeIn.Originator, out sourceOffset) && targetOffset != long.MinValue && sourceOffset != long.MinValue)
					{
						result = new InstrumentTime(timeIn.Ticks + sourceOffset - targetOffset, timeOriginUID);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Convert a PCInstrumentTime to a Instrument Time.
		/// </summary>
		/// <param name="timeIn">The PCInstrumentTime to be converted to Instrument Time.</param>
		/// <param name="timeOriginUID">The destination instrument UID.</param>
		/// <returns>An instance of Ixmebex.Helpers.InstrumentTime containing the new Instrument Time.  
		/// A value of Ixmebex.Helpers.InstrumentTime.MinValue is returned if the time cannot be converted.</returns>
		/// <remarks>Only times that have been synchonrised with another device can be converted.</remarks>
		public InstrumentTime ConvertToInstrumentTime(PCInstrumentTime timeIn, long timeOriginUID)
		{
			return ConvertToInstrumentTime((InstrumentTime)timeIn, timeOriginUID);
		}

		public PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn)
		{
			return (PCInstrumentTime)ConvertToInstrumentTime(timeIn, PCInstrumentTime.Originator);
		}

		public InstrumentTime ConvertToInstrumentTime(CommonTime timeIn, long timeOriginUID)
		{
			// The MinValue and MaxValue sentinels map across unchanged instead of being shifted by
			// an offset.
			if (timeIn == CommonTime.MinValue)
			{
				return InstrumentTime.MinValue;
			}

			if (timeIn == CommonTime.MaxValue)
			{
				return InstrumentTime.MaxValue;
			}

			InstrumentTime result = InstrumentTime.MinValue;

			// A target of 0 keeps the ticks unchanged. Otherwise the target offset is subtracted,
			// so 5000 ticks with an offset of 1200 give 3800.
			if (timeOriginUID == 0)
			{
				result = new InstrumentTime(timeIn.Ticks, timeOriginUID);
			}
			else
			{
				long offset = long.MinValue;
				using (m_TimeOffsetsLock.EnterRead())
				{
					if (m_TimeOffsets.TryGetValue(timeOriginUID, out offset) && offset != long.MinValue)
					{
						result = new InstrumentTime(timeIn.Ticks - offset, timeOriginUID);
					}
				}
			}
			return result;
		}

		//------------------------------------------------------------------------------------------
		//					>>>>>>>>>  ConvertToCommonTime  <<<<<<<<<<<<
		//------------------------------------------------------------------------------------------ 
		public CommonTime ConvertToCommonTime(InstrumentTime instTime)
		{
			if (instTime == InstrumentTime.MinValue)
			{
				return CommonTime.MinValue;
			}

			if (instTime == InstrumentTime.MaxValue)
			{
				return CommonTime.MaxValue;
			}

			CommonTime result = CommonTime.MinValue;

			if (instTime.Originator == 0)
			{
				result = new CommonTime(instTime.Ticks);
			}
			else
			{
				long coffset = long.MinValue;
				using (m_TimeOffsetsLock.EnterRead())
				{
					if (m_TimeOffsets.TryGetValue(instTime.Originator, out coffset) && coffset != long.MinValue)
					{
						// The sum is clamped to the DateTime tick range, so a large offset cannot
						// produce an illegal CommonTime.
						result = new CommonTime(TimeReference.FixTickRange(instTime.Ticks + coffset));
					}
				}
			}
			return result;
		}

		public CommonTime ConvertToCommonTime(PCInstrumentTime instTime)
		{
			return ConvertToCommonTime((InstrumentTime)instTime);
		}

		//------------------------------------------------------------------------------------------
		//					>>>>>>>>>  GetApproximateCommonTime  <<<<<<<<<<<<
		//------------------------------------------------------------------------------------------ 
		/// <summary>
		/// Get the approximate time as a CommonTime based upon the current time as a PCInstrumentTime.
		/// </summary>
		public CommonTime GetApproximateCommonTime()
		{
			// Uses the current PC instrument time and that originator's offset from the table.
			PCInstrumentTime ptReference = PCInstrumentTime.Now;
			CommonTime result = ConvertToCommonTime(ptReference);
			// The result is marked valid even when no PC offset was found and the MinValue result
			// is returned.
			result.IsValid = true;
			return result;
		}
	}
}

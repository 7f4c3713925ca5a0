using System;
using Ixmebex.Helpers;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ixmebex.Time
{
	/// <summary>
	/// This static singleton class provides the functions to set and get time sync using PTP and to register (certain) instruments as providing time sync.
	/// </summary>
	/// <remarks>Access to this class is NOT thread safe.</remarks>
	public static class TimeReference
	{
		static ETimeSource m_eTimeSource = ETimeSource.eTimeSourceLocal;
		/// <summary>
		/// Marks when UTC last applied. A non-UTC source is accepted only after more than 3 seconds
		/// have passed since then.
		/// </summary>
		static DateTime s_lastUtcSynchronisedDateTime = DateTime.Now;

		static bool m_bIsUTCSynchronised = false;
		static long m_CommonTimeOffsetTicks = 0;
		/// <summary>
		/// PTP offsets are counted from the Unix epoch, and this epoch converts them into DateTime
		/// ticks.
		/// </summary>
		static long m_PTPTimeZero = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).Ticks;

		static int m_OffsetsWaitCount = 0;
		const int m_UTCMaxDelayInSeconds = 3; // UTC delay to be kept below this value

		/// <summary>
		/// Interval between windows system time updates in minutes
		/// </summary>
		static int m_nPCSystemTimeUpdateInterval = 60;

        /// <summary>
        /// The test system would prefer to have this set to a much smaller value.
        /// Default is 2 ms.
        /// </summary>
        static double m_dMaximumTimeOffsetAcceptanceThresholdMs = 2;

		static LevelledReaderWriterLockSlim m_TimeOffsetsTempLock = new LevelledReaderWriterLockSlim(1.0, "TimeOffsetsTempLock");

		static AutoResetEvent m_AllTimeOffsetsReceived = new AutoResetEvent(false);

		static TimeConverter m_CurrentTimeConverter = new TimeConverter();

		static PCInstrumentTime m_LastPCSystemTimeUpdate;

		static PCInstrumentTime m_FirstPtpUpdateTime = PCInstrumentTime.MaxValue;

		#region timeorinatorSection
		class TimeOriginatorData
		{
			public TimeOriginatorData(RequestTimeOffsetFromTimeOriginatorDelegate del)
			{ 
				this.RequestTimeOffsetFromTimeOriginatorDelegate=del;
				TimeOfLastAcceptedOffset = PCInstrumentTime.MinValue;
			}
			public RequestTimeOffsetFromTimeOriginatorDelegate RequestTimeOffsetFromTimeOriginatorDelegate { get; set; }
			public PCInstrumentTime TimeOfLastAcceptedOffset { get; set; }
		}

		static ConcurrentDictionary<long, TimeOriginatorData> m_timeOriginators = new ConcurrentDictionary<long, TimeOriginatorData>();

		class TimeOffsetResult
		{
			public TimeOffsetResult(InstrumentTime instrumentTime, Ixmebex.Helpers.CommonTime commonTime)
			{
				InstrumentTime = instrumentTime;
				CommonTime = commonTime;
			}
			public InstrumentTime InstrumentTime { get; set; }
			public CommonTime CommonTime { get; set; }
		}

		/// <summary>
		/// Set to null after each cycle, so late replies are ignored until the next PTP update
		/// makes a new map.
		/// </summary>
		static Dictionary<long, TimeOffsetResult> m_TimeOffsetResultsTemp = new Dictionary<long, TimeOffsetResult>();
		static Dictionary<long, TimeOffsetResult> m_TimeOffsetResultsPrevious = new Dictionary<long, TimeOffsetResult>();
		/// <summary>
		/// Holds each instrument's offset relative to PTP from the previous cycle. It is the
		/// baseline for the jump check, so a new instrument's first offset is never accepted.
		/// </summary>
		static Dictionary<long, long> m_TimeOffsetResultsPreviousOffsets = new Dictionary<long,long>();
		#endregion

		/// <summary>
		/// Initialise the PTP client, seed the PC device time offset and subscribe for PTP updates.
		/// </summary>
		static TimeReference()
		{
			PTPClient.Initialise();

			m_CommonTimeOffsetTicks = PCInstrumentTime.InitialCommonTimeOffsetTicks;
			Dictionary<long, long> initialOffsets = new Dictionary<long,long> ();
			// UID 1 is the workstation. It starts with the initial offset so conversions work
			// before any PTP update arrives.
			initialOffsets [PCInstrumentTime.Originator] = m_CommonTimeOffsetTicks;
			m_CurrentTimeConverter.TimeOffsets = initialOffsets;
			PTPClient.SubscribeForPTPUpdates(PTPUpdateHandler);
			m_LastPCSystemTimeUpdate = PCInstrumentTime.Now;
		}

		/// <summary>
		/// Is a PTP time established?
		/// </summary>
		/// <returns>Returns true if the time is a PTP time after a line connection has been established.</returns>
		public static bool IsPTPEstablished()
		{
			return PTPClient.IsThePTPEstablished();
		}
		
		/// <summary>
		/// Start the PTP client
		/// </summary>
		/// <param name="sIPaddress">IP address of the initialising host.</param>
		public static void StartPTP(string sIPaddress)
		{
			PTPClient.StartPTP(sIPaddress);
		}

		/// <summary>
		/// Stop the PTP client
		/// </summary>
		public static void StopPTP()
		{
			PTPClient.StopPTP();
		}

		/// <summary>
		/// Is the PTP async clock time stable?
		/// </summary>
		/// <returns>Returns true if the time is a stable PTP time.</returns>
		public static bool IsTimeStable()
		{
			bool bResult = false;
			try
			{
				if (PTPClient.IsThePTPEstablished())
				{
					bResult = PTPClient.IsPTPStable;
				}
				else if(!PTPClient.IsPTPStarted())
				{
					bResult = true;
				}
			}
			catch (Exception exc)
			{
				WindowsEvent.Log(exc.Message);
			}
			return bResult;
		}

		/// <summary>
		/// Is the PTP time stable?
		/// </summary>
		/// <returns>Returns true if the time is a stable PTP time.</returns>
		public static bool IsPTPTimeStable()
		{
			return PTPClient.IsThePTPEstablished() && PTPClient.IsPTPStable;
		}

		/// <summary>
		/// Retrieve the stratum for PTP and update the time source according to which time is preferred.
		/// </summary>
		/// <returns>Returns the time source.</returns>
		public static ETimeSource GetStratum()
		{
			int eStratum = 0;
			PTPClient.ClockStratum(ref eStratum);
			SetTimeSource((ETimeSource)eStratum);
			return m_eTimeSource;
		}

		/// <summary>
		/// Set the time source.
		/// </summary>
		/// <param name="eTimeSource">Time source with which to update the time source.</param>
		public static void SetTimeSource(ETimeSource eTimeSource)
		{
			// UTC is taken only while PTP is stable. None cannot override UTC directly and falls
			// through to the delay check instead.
			if (eTimeSource == ETimeSource.eTimeSourceUTC && PTPClient.IsPTPStable)
			{
				m_eTimeSource = eTimeSource;
				s_lastUtcSynchronisedDateTime = DateTime.Now;
			}
			else if (eTimeSource == ETimeSource.eTimeSourceNone && m_eTimeSource != ETimeSource.eTimeSourceUTC)
			{
				m_eTimeSource = eTimeSource;
				s_lastUtcSynchronisedDateTime = DateTime.Now;
			}
			else
			{
				if ((DateTime.Now - s_lastUtcSynchronisedDateTime).TotalSeconds > m_UTCMaxDelayInSeconds)
				{
					m_eTimeSource = eTimeSource;
				}
			}
		}

		/// <summary>
		/// Set the UTC Synchronised flag.
		/// </summary>
		/// <param name="bUTCSynchronised">State to which the IsUTCSynchronised flag is to be changed.</param>
		public static void SetUTCSynchronisedFlag(bool bUTCSynchronised)
		{
			m_bIsUTCSynchronised = bUTCSynchronised;
		}

		/// <summary>
		/// Is the UTC Synchronised flag set?
		/// </summary>
		/// <returns>Returns the state of the IsUTCSynchronised flag is to be changed.</returns>
		public static bool IsUTCSynchronised()
		{
			return m_bIsUTCSynchronised;
		}

		/// <summary>
		/// Register a device with this subsystem.
		/// </summary>
		/// <param name="deviceUID">UID of device to register</param>
		/// <param name="requestTimeOffsetDelegate">Delegate used to request the time offset to common time from the device.</param>
		public static void RegisterTimeOriginator(long deviceUID, RequestTimeOffsetFromTimeOriginatorDelegate requestTimeOffsetDelegate)
		{
			m_timeOriginators.Add(deviceUID, new TimeOriginatorData(requestTimeOffsetDelegate));
		}

		/// <summary>
		/// Deregister a device.
		/// </summary>
		/// <param name="deviceUID">UID of device to deregister.</param>
		public static void DeregisterTimeOriginator(long deviceUID)
		{
			m_timeOriginators.Remove(deviceUID);
		}

		/// <summary>
		/// This method should be called by a time master to inform of a received time offset or when a link is established to a time master.
		/// </summary>
		public static void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime)
		{
			using (IDisposable wLock = m_TimeOffsetsTempLock.EnterWrite(33000))
			{
				if (m_TimeOffsetResultsTemp != null)
				{
					m_TimeOffsetResultsTemp[timeOriginatorUID] = new TimeOffsetResult(instrumentTime, commonTime);

					// Signals PTPUpdateHandler to stop waiting early once every registered
					// originator has replied.
					if (m_TimeOffsetResultsTemp.Count == m_OffsetsWaitCount)
					{
						m_AllTimeOffsetsReceived.Set();
					}
				}
			}
		}

		/// <summary>
		/// This is the main logic for maintaining the time offsets
		/// </summary>
		/// <param name="nPTPOffsetTicksRaw">The most recent PTP offset value received</param>
		static void PTPUpdateHandler(long nPTPOffsetTicksRaw)
		{
			// Turns the raw PTP value into a workstation-to-common offset. A raw value that makes
			// this exactly long.MinValue is treated as no PTP data.
			long nPTPOffsetTicks = m_PTPTimeZero - nPTPOffsetTicksRaw + PCInstrumentTime.RefTicks;

			using (IDisposable wLock = m_TimeOffsetsTempLock.EnterWrite(33000))
			{
				m_TimeOffsetResultsTemp = new Dictionary<long, TimeOffsetResult>();
				// The count is sampled before requests go out. Registrations made during the cycle
				// can keep the count from ever matching.
				m_OffsetsWaitCount = m_timeOriginators.Count;
			}

			if (m_timeOriginators.Count > 0)
			{
				foreach (KeyValuePair<long,TimeOriginatorData> originator in m_timeOriginators)
				{
					originator.Value.RequestTimeOffsetFromTimeOriginatorDelegate();
				}

				// Waits at most 500 ms. Missing replies leave those instruments out of this
				// cycle's results.
				m_AllTimeOffsetsReceived.WaitOne(500);
			}

			//-----------------------------------------
			using (IDisposable wLock = m_TimeOffsetsTempLock.EnterWrite(33000))
			{
				Dictionary<long, long> newOffsets = new Dictionary<long, long>();

				if (nPTPOffsetTicks == long.MinValue)
				{
					KeepPreviousOffsets(newOffsets);
				}
				else
				{
					//-----------------------------------------
					Dictionary <long, long> offsetsToPTP = new Dictionary<long, long>();

					foreach (KeyValuePair <long, TimeOffsetResult> kvp in m_TimeOffsetResultsTemp)
					{
						var instrumentUID = kvp.Key;

						// Calculate most recent offset of time that we think we can send out
						var nOffset = kvp.Value.CommonTime.Ticks - kvp.Value.InstrumentTime.Ticks;
						// This is the offset relative to PTP. It is compared with the previous
						// one, so a drift of the workstation offset itself does not count as a
						// jump. For example, previous 10000 ticks and now 35000 is a 2.5 ms
						// difference, which is rejected at the 2 ms default.
						var nOffsetToPTP = nOffset - nPTPOffsetTicks;

						long nPreviousOffsetToPTP = long.MinValue;

						if (m_TimeOffsetResultsPreviousOffsets.TryGetValue(instrumentUID, out nPreviousOffsetToPTP))
						{
							if (Math.Abs(nPreviousOffsetToPTP - nOffsetToPTP) < TimeSpan.FromMilliseconds(m_dMaximumTimeOffsetAcceptanceThresholdMs).Ticks)
							{
								// This check is to stop time jumping back about 3 or 4 minutes in every 6 or 7 hours
								newOffsets[instrumentUID] = nOffset;
							}
							else
							{
								WindowsEvent.Log("PTP offset rejected " + (nPreviousOffsetToPTP - nOffsetToPTP).ToString() + " " + instrumentUID.ToString());
							}
						}

						// The baseline is recorded even when the offset is rejected, so a lasting
						// step is accepted on the following cycle.
						offsetsToPTP[instrumentUID] = nOffsetToPTP;
					}

					m_TimeOffsetResultsPreviousOffsets = offsetsToPTP;

					//-----------------------------

					if (newOffsets.Count > 0 || m_timeOriginators.Count == 0)
					{
						newOffsets[PCInstrumentTime.Originator] = nPTPOffsetTicks;

						m_CommonTimeOffsetTicks = nPTPOffsetTicks;

						PTPClient.IsPTPStable = true;
					}
					else
					{
						KeepPreviousOffsets(newOffsets);
					}
				}

				m_CurrentTimeConverter.TimeOffsets = newOffsets;
				m_TimeOffsetResultsPrevious = m_TimeOffsetResultsTemp;
				m_TimeOffsetResultsTemp = null;


				// Do not set windows system time on LMU or BPD
				if (File.Exists(@"C:\_GhostImageVersion.txt") && m_nPCSystemTimeUpdateInterval != 0)
				{
					CommonTime computedTime = m_CurrentTimeConverter.GetApproximateCommonTime();

					var dtUtcNow = DateTime.UtcNow;
					var offset = TimeSpan.FromTicks(Math.Abs(computedTime.Ticks - dtUtcNow.Ticks));

					PCInstrumentTime now = PCInstrumentTime.Now;

					if (now > m_FirstPtpUpdateTime + TimeSpan.FromSeconds(60))
					{
						// Update once per interval, or sooner when the computed time and the
						// system clock differ by more than 60 seconds.
						if (now - m_LastPCSystemTimeUpdate > TimeSpan.FromMinutes(m_nPCSystemTimeUpdateInterval) || offset > TimeSpan.FromSeconds(60))
						{
							PCSystemTime.SetUTCTime(computedTime);
							m_LastPCSystemTimeUpdate = now;
						}
					}
				}
			}
		}

		/// <summary>
		/// Initialise the NSH PC time.
		/// </summary>
		public static void NSHTimeSetFromPC()
		{
			if (m_FirstPtpUpdateTime == PCInstrumentTime.MaxValue)
			{
				m_FirstPtpUpdateTime = PCInstrumentTime.Now;
			}
		}

		/// <summary>
		/// Set the PC system time update interval in minutes.
		/// </summary>
		public static int PCSystemTimeUpdateIntervalMinutes 
		{
			set
			{
				m_nPCSystemTimeUpdateInterval = value;
			}
		}

		/// <summary>
		/// Set the maximum time offset acceptance threshold in Ms.
        /// The default value is 2 ms.
		/// </summary>
		public static double MaximumTimeOffsetAcceptanceThresholdMs
		{
			set
			{
				m_dMaximumTimeOffsetAcceptanceThresholdMs = value;
			}
		}

		/// <summary>
		/// Carries over an offset only if the originator is still registered and replied without
		/// its clock going backwards, or if its last accepted offset was within the past 10
		/// seconds. Must run while m_TimeOffsetResultsTemp is non-null.
		/// </summary>
		static void KeepPreviousOffsets(Dictionary<long, long> newOffsets)
		{
			var now = PCInstrumentTime.Now;

			foreach (KeyValuePair<long, long> kvp in m_CurrentTimeConverter.TimeOffsets)
			{
				TimeOriginatorData origData = null;

				if (m_timeOriginators.TryGetValue(kvp.Key, out origData))
				{
					TimeOffsetResult currResult = null;
					if (m_TimeOffsetResultsTemp.TryGetValue(kvp.Key, out currResult))
					{
						TimeOffsetResult prevResult = null;

						// ccheck for stepping time value
						if (m_TimeOffsetResultsPrevious.TryGetValue(kvp.Key, out prevResult) && currResult.InstrumentTime < prevResult.InstrumentTime)
						{
							// Resetting the acceptance time lets the offset expire, so conversions
							// for this instrument return MinValue until it is accepted again.
							origData.TimeOfLastAcceptedOffset = PCInstrumentTime.MinValue;
							WindowsEvent.Log("Instrument Time has stepped backwards for Instrument with UID " + kvp.Key.ToString());
						}
						else
						{
							newOffsets[kvp.Key] = kvp.Value;
							origData.TimeOfLastAcceptedOffset = now;
						}
					}
					else if (origData.TimeOfLastAcceptedOffset >= now - TimeSpan.FromSeconds(10))
					{
						newOffsets[kvp.Key] = kvp.Value;
					}
				}
			}

			// Re-add in default value for PC Device
			newOffsets[PCInstrumentTime.Originator] = m_CommonTimeOffsetTicks;
		}

		public static ITimeConverter GetTimeConverterSnapshot()
		{
			// A separate converter with copied offsets, so later PTP updates do not change it.
			var snapshot = new TimeConverter();
			snapshot.TimeOffsets = m_CurrentTimeConverter.TimeOffsets;

			return snapshot;
		}

		static public ITimeConverter CurrentTimeConverter { get { return m_CurrentTimeConverter; } }

		/// <summary>
		/// Ensure ticks returned to user are within the legal 'DateTime' tick range.
		/// </summary>
		/// <param name="nTicks">Ticks to check.</param>
		/// <returns>Ticks within the legal 'DateTime' range.</returns>
		internal static long FixTickRange(long nTicks)
		{
			if (nTicks < DateTime.MinValue.Ticks)
				nTicks = DateTime.MinValue.Ticks;
			else if (nTicks > DateTime.MaxValue.Ticks)
				nTicks = DateTime.MaxValue.Ticks;
			return nTicks;
		}
	}
}

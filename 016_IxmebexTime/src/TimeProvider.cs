using System;
using Ixmebex;
using Ixmebex.Helpers;
using Ixmebex.Time;

namespace Ixmebex.Time
{
	/// <summary>
	/// This class provides the clock time reference interface.
	/// </summary>
	/// <remarks>All methods are passed through to the static class Ixmebex.Time.TimeReference.</remarks>
	public class TimeProvider : ITimeProvider, Ixmebex.Time.ITimeConverter
	{
		/// <summary>
		/// Every call reads TimeReference.CurrentTimeConverter at call time, so results follow the
		/// latest offsets. Use GetTimeConverterSnapshot for a consistent set across several
		/// conversions.
		/// </summary>
		public PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn)
		{
			return TimeReference.CurrentTimeConverter.ConvertToPCInstrumentTime(timeIn);
		}

		public PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn)
		{
			return TimeReference.CurrentTimeConverter.ConvertToPCInstrumentTime(timeIn);
		}

		public InstrumentTime ConvertToInstrumentTime(CommonTime commonTime, long timeOriginUID)
		{
			return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(commonTime, timeOriginUID);
		}

		public InstrumentTime ConvertToInstrumentTime(InstrumentTime instrumentTime, long timeOriginUID)
		{
			return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(instrumentTime, timeOriginUID);
		}

		public InstrumentTime ConvertToInstrumentTime(PCInstrumentTime instrumentTime, long timeOriginUID)
		{
			return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(instrumentTime, timeOriginUID);
		}

		public CommonTime ConvertToCommonTime(InstrumentTime instrTime)
		{
			return TimeReference.CurrentTimeConverter.ConvertToCommonTime(instrTime);
		}

		public CommonTime ConvertToCommonTime(PCInstrumentTime instrTime)
		{
			return TimeReference.CurrentTimeConverter.ConvertToCommonTime(instrTime);
		}

		public CommonTime GetApproximateCommonTime()
		{
			return TimeReference.CurrentTimeConverter.GetApproximateCommonTime();
		}

		/// <summary>
		/// The workstation clock as UTC, counted from the performance counter without PTP correction.
		/// </summary>
		public QPCDateTime GetQPCTime()
		{
			return new QPCDateTime(PCInstrumentTime.Now.Ticks + PCInstrumentTime.InitialCommonTimeOffsetTicks, DateTimeKind.Utc);
		}

		/// <summary>
		/// The common (PTP-disciplined) time of now.
		/// </summary>
		public PTPDateTime GetPTPTime()
		{
			CommonTime ct = ConvertToCommonTime(PCInstrumentTime.Now);
			return new PTPDateTime(ct.Ticks, DateTimeKind.Utc) { IsValid = ct.IsValid };
		}

		/// <summary>
		/// Is the time stable?
		/// </summary>
		/// <returns>Returns true if the time is stable.</returns>
		public bool IsTimeStable()
		{
			// True while PTP is established and stable, or when PTP has never been started. False
			// if PTP is started but not yet established, or if the query throws.
			return TimeReference.IsTimeStable();
		}

		/// <summary>
		/// Is the PTP time stable?
		/// </summary>
		/// <returns>Returns true if the time is a stable PTP time.</returns>
		public bool IsPTPTimeStable()
		{
			// Unlike IsTimeStable, this is false when PTP is not running.
			return TimeReference.IsPTPTimeStable();
		}

		/// <summary>
		/// Is a PTP time established?
		/// </summary>
		/// <returns>Returns true if the time is a PTP time after a line connection has been established.</returns>
		public bool IsPTPEstablished()
		{
			return TimeReference.IsPTPEstablished();
		}

		/// <summary>
		/// Start PTP.
		/// </summary>
		/// <param name="sIPaddress">IP address of the initialising host.</param>
		public void StartPTP(string sIPaddress)
		{
			TimeReference.StartPTP(sIPaddress);
		}

		/// <summary>
		/// Stop PTP.
		/// </summary>
		public void StopPTP()
		{
			TimeReference.StopPTP();
		}

		/// <summary>
		/// Retrieve the stratum for PTP and update the time source according to which time is preferred.
		/// </summary>
		/// <returns>Returns the time source.</returns>
		public ETimeSource GetStratum()
		{
			// Also calls SetTimeSource with the stratum cast to ETimeSource, so the stored source
			// may change as a side effect.
			return TimeReference.GetStratum();
		}

		/// <summary>
		/// Set the UTC Synchronised flag.
		/// </summary>
		/// <param name="bUTCSynchronised">State to which the IsUTCSynchronised flag is to be changed.</param>
		public void SetUTCSynchronisedFlag(bool bUTCSynchronised)
		{
			TimeReference.SetUTCSynchronisedFlag(bUTCSynchronised);
		}

		/// <summary>
		/// Is the UTC Synchronised flag set?
		/// </summary>
		/// <returns>Returns the state of the IsUTCSynchronised flag is to be changed.</returns>
		public bool IsUTCSynchronised()
		{
			return TimeReference.IsUTCSynchronised();
		}

		/// <summary>
		/// Set the time source.
		/// </summary>
		/// <param name="eTimeSource">Time source with which to update the time source.</param>
		public void SetTimeSource(ETimeSource eTimeSource)
		{
			// The requested source may be ignored. Leaving UTC is delayed until about 3 seconds
			// after the last UTC confirmation.
			TimeReference.SetTimeSource(eTimeSource);
		}

		/// <summary>
		/// This method should be called when a new instrument time to common time offset has been received from a Time Master instrument.
		/// </summary>
		public void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime)
		{
			// Only counted while a PTP update cycle is collecting replies. Calls between cycles
			// are dropped.
			TimeReference.NewTimeOffsetHandler(timeOriginatorUID, instrumentTime, commonTime);
		}

		/// <summary>
		/// Register a device with this subsystem.
		/// </summary>
		/// <param name="deviceUID">UID of device to register</param>
		/// <param name="requestTimeOffsetDelegate">Delegate used to request the time offset to common time from the device.</param>
		public void RegisterTimeOriginator(long deviceUID, RequestTimeOffsetFromTimeOriginatorDelegate requestTimeOffsetDelegate)
		{
			// Throws if the UID is already registered. The delegate is called on every PTP update
			// to ask the device for its offset.
			TimeReference.RegisterTimeOriginator(deviceUID, requestTimeOffsetDelegate);
		}

		/// <summary>
		/// Deregister a device.
		/// </summary>
		public void DeregisterTimeOriginator(long deviceUID)
		{
			TimeReference.DeregisterTimeOriginator(deviceUID);
		}

		/// <summary>
		/// Initialise NSH PC time.
		/// </summary>
		public void NSHTimeSetFromPC()
		{
			// Only the first call records the time. Workstation clock correction waits 60 seconds
			// after that.
			TimeReference.NSHTimeSetFromPC();
		}

		/// <summary>
		/// This method takes a snapshot of the current TimeConverter
		/// </summary>
		public ITimeConverter GetTimeConverterSnapshot()
		{
			return Ixmebex.Time.TimeReference.GetTimeConverterSnapshot();
		}

		/// <summary>
		/// Set the PC system time update interval in minutes.
		/// </summary>
		public int PCSystemTimeUpdateIntervalMinutes { set { TimeReference.PCSystemTimeUpdateIntervalMinutes = value; } }

        /// <summary>
        /// Set the maximum time offset acceptance threshold in Ms.
        /// The default value is 2 ms.
        /// </summary>
        public double MaximumTimeOffsetAcceptanceThresholdMs { set { TimeReference.MaximumTimeOffsetAcceptanceThresholdMs = value; } }
	}
}

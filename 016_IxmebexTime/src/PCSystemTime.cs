/*
 * Sets the Windows clock from a CommonTime through the kernel32 SetSystemTime call, which reads
 * the SYSTEMTIME fields as UTC. Any exception is logged and reported as a false result instead of
 * being thrown.
 */
using System;
using System.Runtime.InteropServices;
using Ixmebex.Helpers;

namespace Ixmebex.Time
{
	internal class PCSystemTime
	{
		/// <summary>
		/// Sequential layout keeps the eight shorts in the order the native SYSTEMTIME structure
		/// expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			private struct SYSTEMTIME 
		{
			public short wYear;
			public short wMonth;
			public short wDayOfWeek;
			public short wDay;
			public short wHour;
			public short wMinute;
			public short wSecond;
			public short wMilliseconds;
		}

		/// <summary>
		/// Set the Windows system time from a DateTime object.
		/// http://stackoverflow.com/questions/1056629/how-can-you-change-windows-system-time-with-net-library
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetSystemTime([In] ref SYSTEMTIME st);

		/// <summary>
		/// Set UTC DateTime.
		/// </summary>
		internal static bool SetUTCTime(CommonTime time)
		{
			bool bResult = true;
			try
			{
				// Day of week and milliseconds stay zero, so the clock is set to a whole second.
				SYSTEMTIME st = new SYSTEMTIME();
				st.wYear = (short)time.Year;
				st.wMonth = (short)time.Month;
				st.wDay = (short)time.Day;
				st.wHour = (short)time.Hour;
				st.wMinute = (short)time.Minute;
				st.wSecond = (short)time.Second;
				// The result is the native call's own success flag.
				bResult = SetSystemTime(ref st);
			}
			catch (Exception e)
			{
				WindowsEvent.Log(e);
				bResult = false;
			}
			return bResult;
		}
	}
}

/*
 * Holds a slider position limited to 0 to 1 and a mouse wheel delta, with a flag telling which of
 * the two was set last. Setting the position clamps it and clears the flag, while setting the
 * delta raises it.
 */
namespace Ixmebex.UIControls
{
	public class SliderPositionEventArgs : System.IDisposable
	{
		private double m_dSliderPos;

		private int m_nWheelDelta;

		private bool m_bWheelDataValid;

		public double SliderPosition
		{
			get
			{
				return m_dSliderPos;
			}
			set
			{
				// Out-of-range input is clamped, so 1.7 is stored as 1.0 and -0.2 as 0.0.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 1.0)
				{
					value = 1.0;
				}
				m_dSliderPos = value;
				m_bWheelDataValid = false;
			}
		}

		public int WheelDelta
		{
			get
			{
				return m_nWheelDelta;
			}
			set
			{
				m_nWheelDelta = value;
				// The flag reflects whichever setter ran last, so setting SliderPosition
				// afterwards clears it again.
				m_bWheelDataValid = true;
			}
		}

		public bool WheelDeltaValid
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_bWheelDataValid;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				m_bWheelDataValid = value;
			}
		}

		public SliderPositionEventArgs()
		{
			// -1.0 is outside the range the setter allows, so it marks a position that was never
			// set.
			m_dSliderPos = -1.0;
			m_nWheelDelta = 0;
			m_bWheelDataValid = false;
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDisposing)
		{
			if (bDisposing)
			{
				ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			Dispose(bDisposing: true);
			System.GC.SuppressFinalize(this);
		}
	}
}

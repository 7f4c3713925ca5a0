namespace WelvoRia
{
	/// <summary>
	/// One KML point. Constructors take longitude before latitude, which matches KML's
	/// longitude,latitude,altitude coordinate order. Altitude defaults to 0.
	/// </summary>
	public class KMLCoordinates
	{
		public double m_dLatitude;

		public double m_dLongitude;

		public double m_dAltitude;

		public KMLCoordinates(double Longitude, double Latitude, double Altitude)
		{
			m_dLongitude = Longitude;
			m_dLatitude = Latitude;
			m_dAltitude = Altitude;
		}

		public KMLCoordinates(double Longitude, double Latitude)
		{
			m_dLongitude = Longitude;
			m_dLatitude = Latitude;
			m_dAltitude = 0.0;
		}

		public KMLCoordinates()
		{
			m_dLatitude = 0.0;
			m_dLongitude = 0.0;
			m_dAltitude = 0.0;
		}

		/// <summary>
		/// Each name is a setter/getter overload pair for the matching field.
		/// </summary>
		public void Latitude(double value)
		{
			m_dLatitude = value;
		}

		public double Latitude()
		{
			return m_dLatitude;
		}

		public void Longitude(double value)
		{
			m_dLongitude = value;
		}

		public double Longitude()
		{
			return m_dLongitude;
		}

		public void Altitude(double value)
		{
			m_dAltitude = value;
		}

		public double Altitude()
		{
			return m_dAltitude;
		}
	}
}

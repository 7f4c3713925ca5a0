using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WelvoRia
{
	/// <summary>
	/// A track as a KML LineString placemark: Save writes "&lt;path&gt;&lt;file&gt;" (default "c:\"
	/// and "&lt;name&gt;.kml") with each point as longitude,latitude,altitude.
	/// </summary>
	public class KMLLine
	{
		private readonly List<KMLCoordinates> m_Coordinates;
		private readonly string m_szName;
		private readonly string m_szDescription;
		private readonly string m_szPath;
		private readonly string m_szFileName;

		public KMLLine(List<KMLCoordinates> coordinates, string szName, string szDescription)
			: this(coordinates, szName, szDescription, "c:\\", szName + ".kml")
		{
		}

		public KMLLine(List<KMLCoordinates> coordinates, string szName, string szDescription, string szPath, string szFileName)
		{
			m_Coordinates = coordinates;
			m_szName = szName;
			m_szDescription = szDescription;
			m_szPath = szPath;
			m_szFileName = szFileName;
		}

		public void Save()
		{
			XNamespace ns = "http://www.opengis.net/kml/2.2";
			// InvariantCulture keeps '.' as the decimal point; a comma would run into the commas
			// between values. Points are space-separated as longitude,latitude,altitude. An empty
			// list gives an empty coordinates element.
			string szPoints = string.Join(" ", m_Coordinates.Select(c => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", c.m_dLongitude, c.m_dLatitude, c.m_dAltitude)));
			// With the defaults, path "c:\" and name "track" give c:\track.kml. Save replaces any
			// file already there.
			new XDocument(new XDeclaration("1.0", "UTF-8", null),
				new XElement(ns + "kml", new XElement(ns + "Document",
					new XElement(ns + "name", m_szName),
					new XElement(ns + "description", m_szDescription),
					new XElement(ns + "Placemark",
						new XElement(ns + "name", m_szName),
						new XElement(ns + "LineString",
							new XElement(ns + "tessellate", 1),
							new XElement(ns + "altitudeMode", "clampToGround"),
							new XElement(ns + "coordinates", szPoints))))))
				.Save(Path.Combine(m_szPath, m_szFileName));
		}
	}
}

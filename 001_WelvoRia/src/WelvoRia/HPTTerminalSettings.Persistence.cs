using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ixmebex_6G_Terminal_System;

namespace WelvoRia
{
	/// <summary>
	/// The settings file 6GTerminalSettingsLite.xml: one element per setting field of this class
	/// (named as the field), the storage directory and user button file, and the saved ports.
	/// </summary>
	public partial class HPTTerminalSettings
	{
		public string GetUserSettingsDirectory()
		{
			string szDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "6GTerminalLite");
			Directory.CreateDirectory(szDirectory);
			return szDirectory;
		}

		// Every bool, int, double and string field declared here (the controls are not settings).
		private static FieldInfo[] SettingFields()
		{
			return typeof(HPTTerminalSettings).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(f => f.FieldType == typeof(bool) || f.FieldType == typeof(int) || f.FieldType == typeof(double) || f.FieldType == typeof(string)).ToArray();
		}

		/// <summary>Reads the settings file; a missing file keeps the defaults.</summary>
		public new void Load()
		{
			string szFile = GetSettingsFileName();
			if (!File.Exists(szFile))
			{
				return;
			}
			XElement root = XDocument.Load(szFile).Root;
			foreach (FieldInfo f in SettingFields())
			{
				XElement e = root.Element(f.Name);
				if (e != null)
				{
					f.SetValue(this, Convert.ChangeType(e.Value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			m_StorageDirectory.Text = (string)root.Element("StorageDirectory") ?? m_StorageDirectory.Text;
			m_UserButtonFile.Text = (string)root.Element("UserButtonFile") ?? m_UserButtonFile.Text;
			XElement ports = root.Element("ArrayOfCPortConnectionDetails");
			if (ports != null)
			{
				ma_PortDetails = (CPortConnectionDetails[])new XmlSerializer(typeof(CPortConnectionDetails[])).Deserialize(ports.CreateReader());
			}
			ShowSettings();
		}

		/// <summary>Stores the main window position, the flow marker option and the open ports with every setting.</summary>
		public void Save(CPortConnectionDetails[] ports, int nTop, int nLeft, bool bFlowMarker)
		{
			m_MainPanTop = nTop;
			m_MainPanLeft = nLeft;
			b_FlowCharactorChecked = bFlowMarker;
			ma_PortDetails = ports;
			var root = new XElement("HPTTerminalSettings",
				SettingFields().Select(f => new XElement(f.Name, Convert.ToString(f.GetValue(this), System.Globalization.CultureInfo.InvariantCulture) ?? "")),
				new XElement("StorageDirectory", m_StorageDirectory.Text),
				new XElement("UserButtonFile", m_UserButtonFile.Text));
			if (ports != null)
			{
				var doc = new XDocument();
				using (var w = doc.CreateWriter())
				{
					new XmlSerializer(typeof(CPortConnectionDetails[])).Serialize(w, ports);
				}
				root.Add(doc.Root);
			}
			new XDocument(root).Save(GetSettingsFileName());
		}

		// Shown: the controls take the settings; hidden: the checkboxes' states go back to the settings.
		private void VisibleChangedEvent(object sender, EventArgs e)
		{
			if (Visible)
			{
				ShowSettings();
			}
			else
			{
				SettingsChangedClick(sender, e);
			}
		}

		private void ShowSettings()
		{
			m_bAutoPortConnection.Checked = bDisplayAutoPortConnection;
			m_bAutoBaudRateChange.Checked = bDisplayAutoBaudRateChange;
			m_bManualCmds.Checked = bDisplayManualCmds;
			m_bGPS.Checked = bDisplayGPS;
			m_bHPTCmds.Checked = bDisplayHPTCmds;
			m_bMonitor.Checked = bDisplayMonitor;
			m_bITIRBR.Checked = bDisplayITIR;
			m_bUnitSettings.Checked = bDisplayUnitSettings;
			m_bFFT.Checked = bDisplayFFT;
			m_bCalibration.Checked = bDisplayCalibration;
			m_bDataAcq.Checked = bDisplayDataAcq;
			m_bRelease.Checked = bDisplayReleaseTab;
			m_bScripting.Checked = bDisplayScripting;
			m_bNSHTime.Checked = b_DisplayNSHTime;
			m_bCROption.Checked = b_DisplayCR;
			m_bLFOption.Checked = b_DisplayLF;
			m_bAutoPositionOption.Checked = b_AutoPosition;
			string szNSH = szNSHAddress, szESH = szESHAddress, szIP = szDefaultIPAddress, szPort = szDefaultIPPort;
			int nBreak = nSerialBreakTime, nSOS = nSpeedOfSound, nAT = m_nATValue;
			m_NSHAddressDisplay.Text = szNSH;
			m_ESHAddressDisplay.Text = szESH;
			m_DefaultIP.Text = szIP;
			m_DefaultPort.Text = szPort;
			m_BreakTime.Value = Math.Max(m_BreakTime.Minimum, Math.Min(m_BreakTime.Maximum, nBreak));
			m_SpeedOfSound.Value = Math.Max(m_SpeedOfSound.Minimum, Math.Min(m_SpeedOfSound.Maximum, nSOS));
			m_6GSetupAT.Value = Math.Max(m_6GSetupAT.Minimum, Math.Min(m_6GSetupAT.Maximum, nAT));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LanleNia;

namespace WelvoRia
{
    /// <summary>
    /// Connect dialog: port (COM ports, Nano dock, TCP, UDP, network discovery, SSH, playbacks), device
    /// role, data type, baud rate, IP/UDP/SSH settings. m_CommsSelectValid is true only when closed
    /// with Connect. The (port, baud) form only changes the baud rate of an open port.
    /// </summary>
    public class CSerialPortDialog : Form
    {
        public ComboBox m_CommPortSelection;
        public ComboBox m_DeviceType;
        public ComboBox m_DataType;
        public ComboBox m_BaudRate;
        public TextBox m_IPAddress;
        public NumericUpDown m_Port;
        public TextBox m_AddressUDPRx, m_AddressUDPTx, m_PortUDPRx, m_PortUDPTx;
        public ComboBox m_TypeUDPRx, m_TypeUDPTx;
        public CheckBox m_EnableUDPRx, m_EnableUDPTx;
        public TextBox m_SSHUser, m_SSHPassword, m_SSHPortFwdIP, m_SSHPortFwdPort, m_SSHPortFwdLocalPort;
        /// <summary>
        /// Set only by the OK/Connect button. Cancel and the close box leave it false.
        /// </summary>
        public bool m_CommsSelectValid;
        public CPnPDisplay m_cPnpDisplay;
        private CommsFactoryInterface m_CommsFactoryInterface;
        private int m_nRow;

        /// <summary>
        /// Elsewhere these entries are matched by text, for example the "NETWORK DISCOVER" prefix
        /// check, so renaming one changes behaviour.
        /// </summary>
        public static readonly string[] PORT_TYPES = { "SOCKET", "SOCKET-UDP", "NETWORK DISCOVER - TCP", "NETWORK DISCOVER - UDP", "PLAYBACK", "ACOUSTIC PLAYBACK", "SSH" };
        public static readonly string[] DEVICE_TYPES = { "GENERIC", "CALTX", "CALRX", "GPSFEED", "ATTITUDE", "TRIGGER" };
        public static readonly string[] DATA_TYPES = { "ASCII", "BINARY", "ACOUSTIC CAPTURE", "ACOUSTIC REPLAY", "GDT", "PACKETISED BYTE STUFFED" };
        private static readonly string[] BAUD_RATES = { "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };
        private static readonly string[] UDP_TYPES = { "Unicast", "Multicast", "Broadcast" };

        public CSerialPortDialog(List<string> PortList, string szIPAddress, string szIPPort, CommsFactoryInterface commsFactoryInterface,
                                 string szUser, string szPassword, string szSSHRemoteIP, string szSSHRemotePort, string szSSHLocalPort)
        {
            m_CommsFactoryInterface = commsFactoryInterface;
            Text = "Connect";

            // The combo is editable, so any port name can be typed. Real ports are listed first
            // and PORT_TYPES after them, so index 0 is "SOCKET" when PortList is empty.
            m_CommPortSelection = AddCombo("Port", PortList.ToArray(), true);
            m_CommPortSelection.Items.AddRange(PORT_TYPES);
            m_CommPortSelection.SelectedIndex = 0;
            // Attached after the initial selection, so setting index 0 does not start discovery.
            m_CommPortSelection.SelectedIndexChanged += new EventHandler(m_CommPortSelectionChanged);
            m_DeviceType = AddCombo("Device type", DEVICE_TYPES, false);
            m_DataType = AddCombo("Data type", DATA_TYPES, false);
            m_BaudRate = AddCombo("Baud rate", BAUD_RATES, false);
            // The list is not editable, so the text selects a matching BAUD_RATES entry.
            m_BaudRate.Text = "115200";
            m_IPAddress = AddText("IP address", szIPAddress);
            m_Port = new NumericUpDown() { Maximum = 65535, Location = new Point(120, Row()), Width = 200 };
            int nPort;
            // An empty or unparsable port shows as 0.
            m_Port.Value = int.TryParse(szIPPort, out nPort) ? nPort : 0;
            Controls.Add(new Label() { Text = "IP port", Location = new Point(5, m_Port.Top), Width = 110 });
            Controls.Add(m_Port);

            m_EnableUDPRx = AddCheck("UDP receive");
            m_AddressUDPRx = AddText("UDP Rx address", "");
            m_PortUDPRx = AddText("UDP Rx port", "");
            m_TypeUDPRx = AddCombo("UDP Rx type", UDP_TYPES, false);
            m_EnableUDPTx = AddCheck("UDP transmit");
            m_AddressUDPTx = AddText("UDP Tx address", "");
            m_PortUDPTx = AddText("UDP Tx port", "");
            m_TypeUDPTx = AddCombo("UDP Tx type", UDP_TYPES, false);

            m_SSHUser = AddText("SSH user", szUser);
            m_SSHPassword = AddText("SSH password", szPassword);
            m_SSHPassword.UseSystemPasswordChar = true;
            m_SSHPortFwdIP = AddText("Forward remote IP", szSSHRemoteIP);
            m_SSHPortFwdPort = AddText("Forward remote port", szSSHRemotePort);
            m_SSHPortFwdLocalPort = AddText("Forward local port", szSSHLocalPort);

            AddButtons("Connect");
        }

        /// <summary>
        /// This form creates only m_BaudRate. Every other control field stays null.
        /// </summary>
        public CSerialPortDialog(string szPort, int nBaudRate)
        {
            Text = "Change baud rate " + szPort;
            m_BaudRate = AddCombo("Baud rate", BAUD_RATES, false);
            m_BaudRate.Text = nBaudRate.ToString();
            AddButtons("OK");
        }

        public string GetIPAddress()
        {
            return m_IPAddress.Text;
        }

        public bool IsUDPTxEnabled()
        {
            return m_EnableUDPTx.Checked;
        }

        public bool IsUDPRxEnabled()
        {
            return m_EnableUDPRx.Checked;
        }

        /// <summary>
        /// Stops the network discovery, if it was started.
        /// </summary>
        public void CleanUp()
        {
            if (m_cPnpDisplay != null)
                m_cPnpDisplay.CleanUp();
        }

        private void m_CommPortSelectionChanged(object sender, EventArgs e)
        {
            // The discovery view is created once, on the first choice of either NETWORK DISCOVER
            // entry. It stays when another port is chosen.
            if (m_CommPortSelection.Text.StartsWith("NETWORK DISCOVER") && m_cPnpDisplay == null)
            {
                m_cPnpDisplay = new CPnPDisplay(m_CommsFactoryInterface);
                m_cPnpDisplay.Location = new Point(330, 5);
                // The view sits right of the 330-pixel-wide fields, so the form grows by its width
                // plus a 10-pixel gap.
                Width += m_cPnpDisplay.Width + 10;
                Controls.Add(m_cPnpDisplay);
            }
        }

        private int Row()
        {
            // Rows are 26 pixels apart and each control sits 5 pixels below its row start: 5, 31,
            // 57 and so on. m_nRow ends at the bottom of the last row.
            m_nRow += 26;
            return m_nRow - 21;
        }

        private ComboBox AddCombo(string szLabel, string[] items, bool bEditable)
        {
            ComboBox combo = new ComboBox() { Location = new Point(120, Row()), Width = 200 };
            combo.DropDownStyle = bEditable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            combo.Items.AddRange(items);
            // Setting SelectedIndex 0 on an empty list would throw, so an empty list is left with
            // no selection.
            if (items.Length > 0)
                combo.SelectedIndex = 0;
            Controls.Add(new Label() { Text = szLabel, Location = new Point(5, combo.Top), Width = 110 });
            Controls.Add(combo);
            return combo;
        }

        private TextBox AddText(string szLabel, string szText)
        {
            TextBox text = new TextBox() { Location = new Point(120, Row()), Width = 200, Text = szText ?? "" };
            Controls.Add(new Label() { Text = szLabel, Location = new Point(5, text.Top), Width = 110 });
            Controls.Add(text);
            return text;
        }

        private CheckBox AddCheck(string szLabel)
        {
            CheckBox check = new CheckBox() { Text = szLabel, Location = new Point(120, Row()), Width = 200 };
            Controls.Add(check);
            return check;
        }

        private void AddButtons(string szOK)
        {
            Button ok = new Button() { Text = szOK, Location = new Point(120, Row()) };
            Button cancel = new Button() { Text = "Cancel", Location = new Point(205, ok.Top), DialogResult = DialogResult.Cancel };
            // The flag is set before Close, so it is already true when ShowDialog returns.
            ok.Click += delegate { m_CommsSelectValid = true; DialogResult = DialogResult.OK; Close(); };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // The client height is taken from m_nRow, so AddButtons must be the last row added.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, m_nRow + 10);
        }
    }

    /// <summary>
    /// Network discovery view: lists the units that announce themselves on the plug-and-play multicast
    /// group (LanleNia.CPnPComms). The selected unit's addresses are handed to the connect path; with
    /// nothing selected every getter gives "".
    /// </summary>
    public class CPnPDisplay : ListView
    {
        private CPnPComms m_PnPComms;

        public CPnPDisplay(CommsFactoryInterface commsFactoryInterface)
        {
            View = View.Details;
            FullRowSelect = true;
            MultiSelect = false;
            Size = new Size(420, 300);
            Columns.Add("Name", 120);
            Columns.Add("IP address", 110);
            Columns.Add("TCP port", 60);
            Columns.Add("UID", 120);
            m_PnPComms = new CPnPComms(commsFactoryInterface.GetTimeProvider());
            m_PnPComms.DetectionResponseEvent += new CPnPComms.DetectionResponseEventHandler(DetectionResponse);
        }

        public void CleanUp()
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in the constructor.
            m_PnPComms.DetectionResponseEvent -= new CPnPComms.DetectionResponseEventHandler(DetectionResponse);
            m_PnPComms.CleanUp();
        }

        private void DetectionResponse(object sender, CPnPDetectEventArgs e)
        {
            // Responses can arrive on a non-UI thread, so they are re-posted to the list's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new CPnPComms.DetectionResponseEventHandler(DetectionResponse), sender, e);
                return;
            }
            CPnPDeviceDetails details = e.o_DetectResponse;
            // Keyed by UID and instance, so a unit that reports several instances gets one row
            // each, and a repeated response updates its row.
            string szKey = details.UniqueID + ":" + details.DeviceInstance;
            ListViewItem item = Items.ContainsKey(szKey) ? Items[szKey] : Items.Add(szKey, details.DeviceName, 0);
            item.Tag = details;
            // Clear also removes the item text, which is subitem 0, so the text must be set again
            // before the columns are added.
            item.SubItems.Clear();
            item.Text = details.DeviceName;
            item.SubItems.Add(Convert.ToString(details.DeviceIPAddress));
            item.SubItems.Add(details.TCPCommandPort.ToString());
            item.SubItems.Add(GetMac(details));
        }

        private CPnPDeviceDetails Selected()
        {
            return SelectedItems.Count > 0 ? SelectedItems[0].Tag as CPnPDeviceDetails : null;
        }

        /// <summary>
        /// The unit's 48-bit unique id, as the 12 hex digits of its MAC address.
        /// </summary>
        private static string GetMac(CPnPDeviceDetails details)
        {
            // Keeps the low 48 bits as 12 zero-padded lower-case hex digits; for example 0x1A2B3C
            // gives "0000001a2b3c".
            return (details.UniqueID & 0xFFFFFFFFFFFFL).ToString("x12");
        }

        public string GetMacAddress() { CPnPDeviceDetails d = Selected(); return d == null ? "" : GetMac(d); }
        public string GetIPAddress() { CPnPDeviceDetails d = Selected(); return d == null || d.DeviceIPAddress == null ? "" : d.DeviceIPAddress.ToString(); }
        public string GetIPPort() { CPnPDeviceDetails d = Selected(); return d == null ? "" : d.TCPCommandPort.ToString(); }
        public string GetUDPRxAddress() { CPnPDeviceDetails d = Selected(); return d == null || d.UDPRxAddress == null ? "" : d.UDPRxAddress.ToString(); }
        public string GetUDPTxAddress() { CPnPDeviceDetails d = Selected(); return d == null || d.UDPTxAddress == null ? "" : d.UDPTxAddress.ToString(); }
        public string GetUDPRxPort() { CPnPDeviceDetails d = Selected(); return d == null ? "" : d.UDPRxCommandPort.ToString(); }
        public string GetUDPTxPort() { CPnPDeviceDetails d = Selected(); return d == null ? "" : d.UDPTxCommandPort.ToString(); }
    }
}

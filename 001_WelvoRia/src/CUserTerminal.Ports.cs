/*
 * Opens, tracks, writes to and closes device connections for the terminal form. It keeps parallel
 * slot arrays that all share one slot number: in-use flags, connections, display windows,
 * list-view items and port names. ConnectToPort picks a free slot and, when no details are passed,
 * gathers settings from a dialog. It then builds a CPortConnection for the chosen transport and
 * marks the slot in use once the connection succeeds. The mediator handlers send text or binary
 * telegrams, pulse RTS on calibration transmit ports and change baud rates. ClosePortDelegate
 * clears a slot so a later connect can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using NanoDockDriver;
using InTheHand.Net.Sockets;
using WelvoRia;
using TCX;
using Ixmebex_6G_Terminal_System;
using SSH;
using Renci.SshNet;


using Ixmebex.Time                  ;
using Ixmebex.Communication         ;



    //*****************************************************************
    //*****************************************************************
    //*****************************************************************
    public partial class CUserTerminal : Form
    {
        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private bool ConnectToPort(CPortConnectionDetails cPortParamaters, bool bAutoSettingsRequest)
        {
            // The method returns bConnectedOK. It starts true and is set false only in the
            // transport branches that report a failure. So an aborted dialog, a duplicate port
            // name or the PLAYBACK branch all return true. The early exits for all slots busy and
            // for an empty baud rate return false. bRet is never reassigned, so every check of the
            // form bRet == Connect() means Connect() returned true. When cPortParamaters is null,
            // the dialog supplies every setting; otherwise the caller's details are used as given.
            bool bRet = true;
            Int32 iIndex = 0;
            CSerialPortDialog cPortDialog = null;
            CPortConnectionType ePortType;
            ICommunicationDevice Test;
            Boolean bConnectedOK = true;
            // These data-type flags are set from szCommPortDataType and passed into
            // CPortConnection. bBinary and bGDT also block the automatic settings fetch near the
            // end of the method.
            Boolean bBinary = false, bGDT = false, bPackets16Bit = false;
            // This flag is set only for the ACOUSTIC CAPTURE data type. In the TCP and acoustic
            // playback branches it selects CBinarySocketCommsDisplay instead of
            // CSerialCommsDisplay.
            Boolean bCatchPlayback = false;
            // The attitude, GPS and trigger flags are set from the sub type. Any of them being
            // true stops the automatic settings request after connecting.
            Boolean bAttitudeFeed = false;
            Boolean bGPSFeed = false;
            Boolean bTriggerFeed = false;
            // Set only when a NANO connection or a plain serial connection fully succeeds. It is
            // the main gate for the automatic settings request.
            Boolean bNanoOK = false;
            // Set when the dialog reports an invalid selection, or when the chosen port name is
            // already open. While it is true, every connection branch is skipped.
            Boolean bAbort = false;

            HPTTerminalSettings cHPTTerminalSettings;

            StringBuilder stringBuilder = new StringBuilder();

            // The list starts from the factory's available ports. Nano entries are appended below,
            // so the dialog offers them next to the ordinary ports.
            List<String> PortList = m_CommsFactoryInterface.GetAvailablePorts();

            // When NanoRefresh returns true, the docking station tab is shown and the Nano status
            // decides which extra entry is added to the port list.
            if (NanoRefresh())
            {
                ShowDockingStationTab();

                Boolean BoolIsAConnectionValid;
                Boolean BoolIsDockedForBluetooth;
                Boolean BoolIsNanoInAMode;

                UInt16 uNanoTypeAndBandwidthLicence;
                Byte uNanoVersion;

                m_NanoDock.GetNanoStatus(out BoolIsAConnectionValid, out BoolIsDockedForBluetooth, out BoolIsNanoInAMode, out uNanoTypeAndBandwidthLicence, out uNanoVersion);

                if (BoolIsAConnectionValid == true)
                {
                    // Version 42 adds an SST entry. Version 41 and every other version add NANO.
                    switch (uNanoVersion)
                    {
                        case 41: { PortList.Add("NANO"); } break;
                        case 42: { PortList.Add("SST"); } break;
                        default: { PortList.Add("NANO"); } break;
                    }
                }
                else
                {
                    // The docking station answered but reported no valid connection, so the entry
                    // text tells the user that no Nano was found.
                    PortList.Add("NANO DOCKING - NO NANO FOUND");
                }
            }

            // Check availablility of a port on our application
            foreach (Boolean bAvailablePort in m_bPortInUse)
            {
                // Finds the first free slot. iIndex stops at the first false flag, or reaches
                // m_bPortInUse.Length when every flag is true. For example, with flags {true,
                // true, false} iIndex ends at 2; with {true, true} it ends at 2, which equals the
                // length.
                if (m_bPortInUse[iIndex] == true)
                {
                    ++iIndex;
                    if (iIndex >= m_bPortInUse.Length) break;
                }
                else
                    break;
            }
            // An iIndex equal to the array length means no slot is free. Nothing is opened, and
            // the user is told to close a device first.
            if (iIndex == m_bPortInUse.Length)
            {
                MessageBox.Show("All Ports in use, close a device first", "Error", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            if (cPortParamaters == null)
            {
                // Show Dialog for Connect
                cHPTTerminalSettings = m_TerminalSettings;
                // The dialog is seeded with the stored defaults from m_TerminalSettings, including
                // the SSH user, password and forwarding settings. This lets the fields saved by
                // earlier connects reappear.
                cPortDialog = new CSerialPortDialog(PortList, cHPTTerminalSettings.szDefaultIPAddress, cHPTTerminalSettings.szDefaultIPPort, m_CommsFactoryInterface, cHPTTerminalSettings.szDefaultUser, cHPTTerminalSettings.szDefaultPassword, cHPTTerminalSettings.szDefaultSSHRemoteIP, cHPTTerminalSettings.szDefaultSSHRemotePort, cHPTTerminalSettings.szDefaultSSHLocalPort);

                // Wait for the user to fill the options
                cPortDialog.ShowDialog(this);

                // Fill in options for doing the connection
                cPortParamaters = new CPortConnectionDetails();
                // szCommPortType is the port name. It is later compared against open connections
                // and chooses which connection branch runs.
                cPortParamaters.szCommPortType = cPortDialog.m_CommPortSelection.Text;
                cPortParamaters.szCommPortSUBType = cPortDialog.m_DeviceType.Text;
                cPortParamaters.szCommPortDataType = cPortDialog.m_DataType.Text;
                cPortParamaters.szCommPortIPAddress = cPortDialog.GetIPAddress();
                cPortParamaters.szCommPortIPPort = cPortDialog.m_Port.Value.ToString();

                // UDP:
                cPortParamaters.szCommPortUDPRxAddress  = cPortDialog.m_AddressUDPRx.Text;
                cPortParamaters.szCommPortUDPTxAddress  = cPortDialog.m_AddressUDPTx.Text;
                cPortParamaters.szCommPortUDPRxPort     = cPortDialog.m_PortUDPRx.Text;
                cPortParamaters.szCommPortUDPTxPort     = cPortDialog.m_PortUDPTx.Text;
                // ReturnUDPType turns the dialog's mode text for each direction into a
                // UDPTransferMode value.
                cPortParamaters.eCommPortUDPRxType      = cPortParamaters.ReturnUDPType(cPortDialog.m_TypeUDPRx.Text);
                cPortParamaters.eCommPortUDPTxType      = cPortParamaters.ReturnUDPType(cPortDialog.m_TypeUDPTx.Text);

                //SSH:
                cPortParamaters.szUser                      = cPortDialog.m_SSHUser.Text;
                cPortParamaters.szPassword                  = cPortDialog.m_SSHPassword.Text;
                cPortParamaters.szPortForwardRemoteIP       = cPortDialog.m_SSHPortFwdIP.Text;
                cPortParamaters.szPortForwardRemotePort     = cPortDialog.m_SSHPortFwdPort.Text;
                cPortParamaters.szPortForwardLocalPort      = cPortDialog.m_SSHPortFwdLocalPort.Text;

                // A non-null PnP display means a discovered device was picked. Each non-empty
                // value it reports overrides the matching field read from the dialog, and an empty
                // value keeps the dialog's value. The UDP modes are then fixed to UDP_RX and
                // UDP_TX, whatever the dialog showed.
                if (cPortDialog.m_cPnpDisplay != null)
                {
                    if (cPortDialog.m_cPnpDisplay.GetMacAddress() != "")
                    {
                        cPortParamaters.szCommPortMACAddress = cPortDialog.m_cPnpDisplay.GetMacAddress();
                    }

                    if (cPortDialog.m_cPnpDisplay.GetIPAddress() != "")
                    {
                        cPortParamaters.szCommPortIPAddress = cPortDialog.m_cPnpDisplay.GetIPAddress();
                    }

                    if (cPortDialog.m_cPnpDisplay.GetIPPort() != "")
                    {
                        cPortParamaters.szCommPortIPPort = cPortDialog.m_cPnpDisplay.GetIPPort();
                    }

                    // UDP:
                    if (cPortDialog.m_cPnpDisplay.GetUDPRxAddress() != "")
                    {
                        cPortParamaters.szCommPortUDPRxAddress = cPortDialog.m_cPnpDisplay.GetUDPRxAddress();
                    }
                    if (cPortDialog.m_cPnpDisplay.GetUDPTxAddress() != "")
                    {
                        cPortParamaters.szCommPortUDPTxAddress = cPortDialog.m_cPnpDisplay.GetUDPTxAddress();
                    }
                    if (cPortDialog.m_cPnpDisplay.GetUDPRxPort() != "")
                    {
                        cPortParamaters.szCommPortUDPRxPort = cPortDialog.m_cPnpDisplay.GetUDPRxPort();
                    }
                    if (cPortDialog.m_cPnpDisplay.GetUDPTxPort() != "")
                    {
                        cPortParamaters.szCommPortUDPTxPort = cPortDialog.m_cPnpDisplay.GetUDPTxPort();
                    }
                    cPortParamaters.eCommPortUDPRxType = UDPTransferMode.UDP_RX;
                    cPortParamaters.eCommPortUDPTxType = UDPTransferMode.UDP_TX;

                }
                else if (cPortDialog.m_CommPortSelection.Text == "SOCKET" || cPortDialog.m_CommPortSelection.Text == "SOCKET-UDP")
                {
                    // Only for manual socket selections, with no discovered device, the address
                    // and port become the defaults offered by the next dialog.
                    m_TerminalSettings.szDefaultIPAddress = cPortParamaters.szCommPortIPAddress;
                    m_TerminalSettings.szDefaultIPPort = cPortDialog.m_Port.Value.ToString();
                }
                // The baud rate text is copied for every port type. The generic serial branch
                // below checks it for empty text and applies it.
                cPortParamaters.szBaudRate = cPortDialog.m_BaudRate.Text;


                // SSH selections store the address, port, credentials and forwarding settings as
                // defaults for the next dialog.
                if (cPortDialog.m_CommPortSelection.Text == "SSH")
                {
                    m_TerminalSettings.szDefaultIPAddress = cPortParamaters.szCommPortIPAddress;
                    m_TerminalSettings.szDefaultIPPort = cPortDialog.m_Port.Value.ToString();
                    m_TerminalSettings.szDefaultUser = cPortParamaters.szUser;
                    m_TerminalSettings.szDefaultPassword = cPortParamaters.szPassword;
                    m_TerminalSettings.szDefaultSSHLocalPort = cPortParamaters.szPortForwardLocalPort;
                    m_TerminalSettings.szDefaultSSHRemotePort = cPortParamaters.szPortForwardRemotePort;
                    m_TerminalSettings.szDefaultSSHRemoteIP = cPortParamaters.szPortForwardRemoteIP;
                }

                // An invalid selection only sets bAbort. The method still reaches the dialog
                // clean-up at the end and returns bConnectedOK, which is still true.
                if (cPortDialog.m_CommsSelectValid == false)
                {
                    bAbort = true;
                }

            }

            // Do not open a port that is already connected
            if (bAbort == false)
            {
                // Comparing GetName() with szCommPortType stops the same port being opened twice.
                // A match sets bAbort, and null slots are skipped. This check also applies when
                // the caller passed its own details.
                foreach (CPortConnection comConnection in m_PortConnections)
                {
                    if (comConnection != null)
                    {
                        if (comConnection.GetName() == cPortParamaters.szCommPortType)
                        {
                            bAbort = true;
                            break;
                        }
                    }
                }
            }

            if (bAbort == false)
            {
                // Prepare Value for carrying synchronised data
                if (cPortParamaters.szCommPortDataType == "BINARY")
                {
                    bBinary = true;
                }
                else if (cPortParamaters.szCommPortDataType == "ACOUSTIC CAPTURE")
                {
                    bBinary = true;
                    bCatchPlayback = true;
                }
                else if (cPortParamaters.szCommPortDataType == "ACOUSTIC REPLAY")
                {
                    bBinary = true;
                }
                else if (cPortParamaters.szCommPortDataType == "GDT")
                {
                    bGDT = true;
                }
                else if (cPortParamaters.szCommPortDataType == "PACKETISED BYTE STUFFED")
                {
                    bPackets16Bit = true;
                }

                // The sub type selects the CPortConnectionType. Any text not listed, including
                // empty text, becomes PORT_TYPE_GENERIC. The three feed types also set the flags
                // that block the automatic settings fetch.
                if (cPortParamaters.szCommPortSUBType == "CALTX")
                {
                    ePortType = CPortConnectionType.PORT_TYPE_CAL_TX;
                }
                else if (cPortParamaters.szCommPortSUBType == "CALRX")
                {
                    ePortType = CPortConnectionType.PORT_TYPE_CAL_RX;
                }
                else if (cPortParamaters.szCommPortSUBType == "GPSFEED")
                {
                    ePortType = CPortConnectionType.PORT_TYPE_GPSFEED;
                    bGPSFeed = true;
                }
                else if (cPortParamaters.szCommPortSUBType == "ATTITUDE")
                {
                    ePortType = CPortConnectionType.PORT_TYPE_ATTITUDE;
                    bAttitudeFeed = true;
                }
                else if (cPortParamaters.szCommPortSUBType == "TRIGGER")
                {
                    ePortType = CPortConnectionType.PORT_TYPE_TRIGGER;
                    bTriggerFeed = true;
                }
                else
                {
                    ePortType = CPortConnectionType.PORT_TYPE_GENERIC;
                }

                // Create and Open Port to be used for Data
                stringBuilder.Append("HPT on ");
                stringBuilder.Append(cPortParamaters.szCommPortType);


                // PLAYBACK creates one shared CSerialPlayback, and only if none exists yet. No
                // CPortConnection or display window is made, but the slot is still listed and
                // marked in use. If a playback object already exists, nothing is changed.
                if (cPortParamaters.szCommPortType == "PLAYBACK")
                {
                    if (m_PlayBack == null)
                    {
                        m_PlayBack = new CSerialPlayback();

                        // Set the buttons
                        SetButtonsEnabled(true);

                        // Add the connected to the List
                        m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");
                        m_DeviceListViewItem[iIndex].ToolTipText = "Replay Connection";
                        m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                        m_bPortInUse[iIndex] = true;
                    }
                }
                else
                {
                    if (cPortParamaters.szCommPortType == "SOCKET" ||
                        cPortParamaters.szCommPortType == "NETWORK DISCOVER - TCP")
                    {
                        // The TCP target is the address and port joined by a colon, for example a
                        // host with port 4001 gives host:4001. The same string is the key passed
                        // to DisconnectPort and to CPortConnection.
                        string szFullIPAddress = cPortParamaters.szCommPortIPAddress + ":" + cPortParamaters.szCommPortIPPort;
                        String szMAC;

                        // A discovered TCP device with no MAC address asks the user for a UID and
                        // puts a fixed prefix in front of the entry to form szMAC. Unlike the UDP
                        // branch, this entry is not padded.
                        if (cPortParamaters.szCommPortType == "NETWORK DISCOVER - TCP" && cPortParamaters.szCommPortMACAddress == "")
                        {
                            CGenericEntry cUIDEntry = new CGenericEntry("Enter UID (6 bytes zero padded)", this);
                            szMAC = "8ce7b3" + cUIDEntry.m_TextEntry.Text;
                        }
                        else
                        {
                            szMAC = cPortParamaters.szCommPortMACAddress;
                        }

                        // we have to do this, because when the aysncchronous connection succeeds, the handler will still get called
                        // even though we consider it a failure. We need to wait on the outcome of the socket connection attempt
                        m_ewh = new EventWaitHandle(false, EventResetMode.AutoReset);
                        m_bSocketConnected = false;
                        Connected con = new Connected(SocketConnectedCallback);

                        Test = m_CommsFactoryInterface.ConnectToPort(szFullIPAddress);

                        // The factory result must be non-null and report CONNECTED before a
                        // CPortConnection wraps it. Otherwise the user is told, bConnectedOK
                        // becomes false, and any device that was returned is released by its
                        // address string.
                        if (Test != null && ConnectionStatus.CONNECTED == Test.Connected)
                        {
                            // The last argument is the IP port text; the UDP branch passes its
                            // receive port in this position instead.
                            m_PortConnections[iIndex] = new CPortConnection(Test, bBinary, m_CommsFactoryInterface, szFullIPAddress, ePortType, szMAC, cPortParamaters, bGDT, bPackets16Bit, m_TerminalSettings.GetSettingsFileName(), cPortParamaters.szCommPortIPPort);

                            // Connect
                            if (bRet == m_PortConnections[iIndex].Connect())
                            {

                                // Set the buttons
                                SetButtonsEnabled(true);

                                m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                                // Only ACOUSTIC CAPTURE data gets the binary socket display. Every
                                // other data type on this branch uses the serial text display.
                                if (bCatchPlayback == true)
                                {
                                    m_pcCommsDisplay[iIndex] = new CBinarySocketCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                }
                                else
                                {
                                    m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                }
                                m_bPortInUse[iIndex] = true;

                                // Add the connected to the List
                                m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");
                                // The tooltip combines sub type, port type, address and port so
                                // the list entry shows where the device was reached.
                                m_DeviceListViewItem[iIndex].ToolTipText = cPortParamaters.szCommPortSUBType + " Connected on " + cPortParamaters.szCommPortType + " Address " + cPortParamaters.szCommPortIPAddress + " Port " + cPortParamaters.szCommPortIPPort;
                            }

                        }
                        else
                        {
                            MessageBox.Show("Could not connect");
                            bConnectedOK = false;
                            if (Test != null)
                            {
                                m_CommsFactoryInterface.DisconnectPort(szFullIPAddress);
                            }
                        }
                    }
                    else if (cPortParamaters.szCommPortType == "SOCKET-UDP" ||
                             cPortParamaters.szCommPortType == "NETWORK DISCOVER - UDP")
                    {
                        String szMAC;

                        if (cPortParamaters.szCommPortType == "NETWORK DISCOVER - UDP" && cPortParamaters.szCommPortMACAddress == "")
                        {
                            String szUID = new CGenericEntry("Enter UID now as 6 bytes zero padded", this).m_TextEntry.Text;

                            // The UID is padded with trailing zeros up to six characters before
                            // the fixed prefix is added. For example, an entry of 12 becomes
                            // 120000, while an entry of six or more characters is left as typed.
                            while (szUID.Length < 6)
                            {
                                szUID += "0";
                            }
                            szMAC = "8ce7b3" + szUID;
                        }
                        else
                        {
                            szMAC = cPortParamaters.szCommPortMACAddress;
                        }

                        String szTxAddress = "0.0.0.0";
                        Int32 iTxPort = 0;
                        String szRxAddress = "0.0.0.0";
                        Int32 iRxPort = 0;

                        if (cPortDialog == null || cPortDialog.IsUDPTxEnabled() || cPortParamaters.szCommPortType == "NETWORK DISCOVER - UDP")
                        {
                            szTxAddress = cPortParamaters.szCommPortUDPTxAddress;
                            iTxPort = Int32.Parse(cPortParamaters.szCommPortUDPTxPort);
                        }

                        if (cPortDialog == null || cPortDialog.IsUDPRxEnabled() || cPortParamaters.szCommPortType == "NETWORK DISCOVER - UDP")
                        {
                            szRxAddress = cPortParamaters.szCommPortUDPRxAddress;
                            iRxPort = Int32.Parse(cPortParamaters.szCommPortUDPRxPort);
                        }

                        // EthernetHelpers packs both directions, their modes, addresses and ports
                        // into one settings string. That string is the connection key for
                        // ConnectToPort and DisconnectPort, and it appears in the tooltip.
                        String szUDPSettings = EthernetHelpers.FormatUDPSettings(cPortParamaters.eCommPortUDPTxType, szTxAddress, iTxPort, cPortParamaters.eCommPortUDPRxType, szRxAddress, iRxPort, "");

                        m_ewh = new EventWaitHandle(false, EventResetMode.AutoReset);
                        m_bSocketConnected = false;
                        Connected con = new Connected(SocketConnectedCallback);

                        Test = m_CommsFactoryInterface.ConnectToPort(szUDPSettings);

                        if (Test != null && ConnectionStatus.CONNECTED == Test.Connected)
                        {
                            // Here the receive port text takes the last argument, where the TCP
                            // branch passes its IP port.
                            m_PortConnections[iIndex] = new CPortConnection(Test, bBinary, m_CommsFactoryInterface, szUDPSettings, ePortType, szMAC, cPortParamaters, bGDT, bPackets16Bit, m_TerminalSettings.GetSettingsFileName(), cPortParamaters.szCommPortUDPRxPort);

                            // Connect
                            if (bRet == m_PortConnections[iIndex].Connect())
                            {
                                // Set the buttons
                                SetButtonsEnabled(true);

                                m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                                m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                m_bPortInUse[iIndex] = true;

                                // Add the connected to the List
                                m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");
                                m_DeviceListViewItem[iIndex].ToolTipText = cPortParamaters.szCommPortSUBType + " Connected on " + szUDPSettings;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Could not connect");
                            bConnectedOK = false;
                            if (Test != null)
                            {
                                m_CommsFactoryInterface.DisconnectPort(szUDPSettings);
                            }
                        }
                    }
                    else if (cPortParamaters.szCommPortType == "ACOUSTIC PLAYBACK")
                    {
                        String szDefaultPort = "";
                        // Acoustic playback ignores the address in cPortParamaters. It connects to
                        // the stored default IP address on the fixed port 4003.
                        String szFullIPAddress = m_TerminalSettings.szDefaultIPAddress + ":4003";

                        // we have to do this, because when the aysncchronous connection succeeds, the handler will still get called
                        // even though we consider it a failure. We need to wait on the outcome of the socket connection attempt

                        m_ewh = new EventWaitHandle(false, EventResetMode.AutoReset);
                        m_bSocketConnected = false;

                        Connected con = new Connected(SocketConnectedCallback);

                        Test = m_CommsFactoryInterface.ConnectToPort(szFullIPAddress);

                        if (Test != null && ConnectionStatus.CONNECTED == Test.Connected)
                        {
                            // The connection is forced to binary with GDT and 16-bit packets off.
                            // An empty string takes the MAC position.
                            m_PortConnections[iIndex] = new CPortConnection(Test, true, m_CommsFactoryInterface, szFullIPAddress, ePortType, szDefaultPort, cPortParamaters, false, false, m_TerminalSettings.GetSettingsFileName(), cPortParamaters.szCommPortIPPort);

                            // Connect
                            if (bRet == m_PortConnections[iIndex].Connect())
                            {
                                // Set the buttons
                                SetButtonsEnabled(true);

                                m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                                // bCatchPlayback is true only when the data type is ACOUSTIC
                                // CAPTURE, so replay data on this branch uses the serial display.
                                if (bCatchPlayback == true)
                                {
                                    m_pcCommsDisplay[iIndex] = new CBinarySocketCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                }
                                else
                                {
                                    m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                }
                                m_bPortInUse[iIndex] = true;

                                // Add the connected to the List
                                m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");
                                m_DeviceListViewItem[iIndex].ToolTipText = cPortParamaters.szCommPortSUBType + " Connected on " + cPortParamaters.szCommPortType + " Address " + cPortParamaters.szCommPortIPAddress + " Port " + cPortParamaters.szCommPortIPPort;

                                // Opens the acoustic replay tool through its click handler,
                                // passing no sender or event arguments.
                                m_ShowAcousticReplayToolClick(null, null);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Could not connect");
                            bConnectedOK = false;
                            if (Test != null)
                            {
                                m_CommsFactoryInterface.DisconnectPort(szFullIPAddress);
                            }
                        }
                    }
                    else if (cPortParamaters.szCommPortType == "NANO")
                    {
                        // Only the exact text NANO reaches this branch; other list entries such as
                        // SST fall through to the generic serial branch. Here the docking station
                        // object itself is the device instead of a factory result. Success needs
                        // both Connect and CreateSession, and either failure clears the slot's
                        // connection and sets bConnectedOK false without a message box.
                        m_PortConnections[iIndex] = new CPortConnection(m_NanoDock, bBinary, m_CommsFactoryInterface, cPortParamaters.szCommPortType, ePortType, "", cPortParamaters, bGDT, bPackets16Bit, m_TerminalSettings.GetSettingsFileName(), "NANO");

                        // Connect
                        if (bRet == m_PortConnections[iIndex].Connect())
                        {
                            if (m_NanoDock.CreateSession() == true)
                            {
                                // Set the buttons
                                SetButtonsEnabled(true);

                                m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                                m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                m_bPortInUse[iIndex] = true;

                                // Add the connected to the List
                                m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");

                                m_DeviceListViewItem[iIndex].ToolTipText = m_PortConnections[iIndex].GetPortType();

                                // m_biWandandUSB adds a USB note straight after the port type
                                // text, with no separating space.
                                if (m_PortConnections[iIndex].m_biWandandUSB == true) m_DeviceListViewItem[iIndex].ToolTipText += "Nano USB";

                                m_DeviceListViewItem[iIndex].ToolTipText += (" Device Connected on " + m_PortConnections[iIndex].GetPortName() + " at " + m_PortConnections[iIndex].GetPortBaudRate());

                                bNanoOK = true;
                            }
                            else
                            {
                                bConnectedOK = false;
                                m_PortConnections[iIndex] = null;
                            }
                        }
                        else
                        {
                            bConnectedOK = false;
                            m_PortConnections[iIndex] = null;
                        }
                    }
                    else if (cPortParamaters.szCommPortType == "SSH")
                    {
                        // A new SSHInterface is created on every SSH connect and kept in
                        // m_sshInterface. It serves as the connection's device and is also handed
                        // over through SetSSHInterface.
                        m_sshInterface = new SSHInterface();

                        string sshAddress = cPortParamaters.szCommPortIPAddress;

                        m_PortConnections[iIndex] = new CPortConnection(m_sshInterface, false, m_CommsFactoryInterface, sshAddress, CPortConnectionType.PORT_TYPE_GENERIC, "", cPortParamaters, false, false, m_TerminalSettings.GetSettingsFileName(), "SSH");
                        m_PortConnections[iIndex].SetSSHInterface(m_sshInterface);
                        
                        // Connect the card
                        bool SSH_OK = m_sshInterface.Connect(   cPortParamaters.szCommPortIPAddress,cPortParamaters.szUser, cPortParamaters.szPassword,
                                                                cPortParamaters.szPortForwardRemoteIP, cPortParamaters.szPortForwardRemotePort, cPortParamaters.szPortForwardLocalPort);
                        // Because && short-circuits, CPortConnection.Connect runs only when the
                        // SSH session and port forwarding came up.
                        bool conConnected = SSH_OK && (bRet == m_PortConnections[iIndex].Connect());

                        if (SSH_OK && conConnected)
                        {
                            // Set the buttons
                            SetButtonsEnabled(true);

                            m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                            m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                            m_bPortInUse[iIndex] = true;

                            // Add the connected to the List
                            m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");

                            m_DeviceListViewItem[iIndex].ToolTipText = m_PortConnections[iIndex].GetPortType();

                            if (m_PortConnections[iIndex].m_biWandandUSB == true) m_DeviceListViewItem[iIndex].ToolTipText += "SSH Connection";

                            m_DeviceListViewItem[iIndex].ToolTipText += (" Device Connected on " + sshAddress);
                        }
                        else
                        {
                            MessageBox.Show("Could not connect");
                            bConnectedOK = false;
                            // On failure the SSH session is closed and the slot's connection is
                            // cleared. The slot stays free for the next attempt.
                            m_sshInterface.Close();
                            m_PortConnections[iIndex] = null;
                        }
                    }
                    else
                    {
                        // Any other port type, including SST, is treated as a serial port name
                        // opened through the factory. Once connected, it is set to the dialog's
                        // baud rate with 8 data bits, no parity and one stop bit.
                        Test = m_CommsFactoryInterface.ConnectToPort(cPortParamaters.szCommPortType);


                        if (Test != null && ConnectionStatus.CONNECTED == Test.Connected)
                        {
                            // Empty baud rate text returns false at once. This skips the dialog
                            // clean-up and the remaining steps at the end of the method.
                            if (cPortParamaters.szBaudRate == "")
                            {
                                return false;
                            }

                            // Convert.ToInt32 turns text such as 115200 into 115200. It throws
                            // FormatException for non-numeric text.
                            Test.BaudRate = System.Convert.ToInt32(cPortParamaters.szBaudRate);
                            Test.Databits = 8;
                            Test.Parity = Parity.None;
                            Test.ReferenceCount = 0;
                            Test.Stopbits = StopBits.One;

                            m_PortConnections[iIndex] = new CPortConnection(Test, bBinary, m_CommsFactoryInterface, cPortParamaters.szCommPortType, ePortType, "", cPortParamaters, bGDT, bPackets16Bit, m_TerminalSettings.GetSettingsFileName(), cPortParamaters.szCommPortType);

                            // Connect
                            if (bRet == m_PortConnections[iIndex].Connect())
                            {
                                // Set the buttons
                                SetButtonsEnabled(true);

                                m_pszComPortText[iIndex] = cPortParamaters.szCommPortType;
                                m_pcCommsDisplay[iIndex] = new CSerialCommsDisplay(cPortParamaters.szCommPortType, m_PortConnections[iIndex], m_CommsFactoryInterface, cPortParamaters.Top, cPortParamaters.Left, m_TerminalSettings.GetStorageDirectory());
                                m_bPortInUse[iIndex] = true;

                                // Add the connected to the List
                                m_DeviceListViewItem[iIndex] = m_ConnectionView.Items.Add(cPortParamaters.szCommPortType, "ConnectionView");

                                m_DeviceListViewItem[iIndex].ToolTipText = m_PortConnections[iIndex].GetPortType();

                                if (m_PortConnections[iIndex].m_biWandandUSB == true) m_DeviceListViewItem[iIndex].ToolTipText += "iWand USB";

                                m_DeviceListViewItem[iIndex].ToolTipText += (" Device Connected on " + m_PortConnections[iIndex].GetPortName() + " at " + m_PortConnections[iIndex].GetPortBaudRate());

                                // Setting bNanoOK here lets a successful plain serial connection
                                // trigger the automatic settings fetch just like a Nano.
                                bNanoOK = true;
                            }
                        }
                        else
                        {
                            if (Test != null)
                            {
                                m_CommsFactoryInterface.DisconnectPort(cPortParamaters.szCommPortType);
                            }
                            MessageBox.Show("Could not connect");
                            bConnectedOK = false;
                        }
                    }
                }

                // Select the latest connection
                if (bConnectedOK == true && m_ConnectionView.Items.Count > 0)
                    m_ConnectionView.Items[m_ConnectionView.Items.Count - 1].Selected = true;
            }

            // if its a serial or nano connection try and fetch the settings automatically
            if (bAutoSettingsRequest == true && bNanoOK == true && bBinary == false && bAttitudeFeed == false && bGPSFeed == false && bTriggerFeed == false && bGDT == false)
            {
                // Reached only when the caller asked for it and a NANO or serial connection
                // succeeded with neither binary nor GDT data and no feed sub type. The beacon
                // settings view must also exist.
                if (m_CBeaconSettingsView != null)
                {
                    m_CBeaconSettingsView.GetSettings();
                }
            }

            // Tidy up
            if (cPortDialog != null)
            {
                // Errors from the dialog's CleanUp are swallowed so they cannot stop the
                // connection result from being returned.
                try
                {
                    cPortDialog.CleanUp();
                }
                catch (Exception)
                {
                }
            }

            // Refresh the settings.
            if (bConnectedOK == true && m_CTransponderSetup != null && m_tabControl.SelectedTab != null && m_tabControl.SelectedTab == m_TabUnitSettings)
            {
                // ensure we reset transponder details on connect
                m_CTransponderSetup.ResetTransponderDetails();
            }

            // Before returning, transponder details are reset when bConnectedOK is true and the
            // unit settings tab is the selected tab.
            return (bConnectedOK);
        }

        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        // static method is required when showing external message windows
        static void ProgressThreadProc(Object szStatusMessage)
        {
            // The object parameter fits a ParameterizedThreadStart. The argument must be a string,
            // or the cast throws. ShowDialog blocks the running thread until the status window is
            // closed.
            CStatusMessage Progress = new CStatusMessage("Status", (string)szStatusMessage, false);

            Progress.ShowDialog();

        }

        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private void StopMonitor()
        {
            // bReturn is always true, so the timer comparison below means the timer is enabled.
            Boolean bReturn = true;

            StringBuilder stringBuilder = new StringBuilder();

            // The monitor repeat timer is switched off if it is running. After that, MON:STOP is
            // sent through WriteToCurrentCommPort.
            if (m_MonitorRepeatTimer.Enabled == bReturn) { m_MonitorRepeatTimer.Enabled = false; }

            stringBuilder.Append("MON:");
            stringBuilder.Append("STOP");

            WriteToCurrentCommPort(stringBuilder.ToString());
        }

        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private void WriteToCommPortDelegate(System.Enum eventId, Object dataObj)
        {
            // Acts only on EVENT_SEND_TELEGRAM and ignores other event ids. A telegram with a null
            // m_Text is sent as raw bytes and echoed to the display as ASCII. Otherwise the text
            // is decorated according to the form's check boxes, sent, and echoed with a trailing
            // carriage return.
            CCommsTelegram cCommsTelegram;

            StringBuilder stringBuilder = new StringBuilder();
            String szTelegramSend;

            szTelegramSend = "";

            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SEND_TELEGRAM))
            {
                cCommsTelegram = (CCommsTelegram)dataObj;

                if (cCommsTelegram.m_Text == null)  //Binary Data Send
                {
                    // Send the data
                    cCommsTelegram.m_PortConnection.Write(cCommsTelegram.m_RawData, cCommsTelegram.m_RxTxTime, m_TerminalSettings.GetCRSendingState(), m_TerminalSettings.GetLFSendingState());
                    
                    ASCIIEncoding asciiEncoding = new ASCIIEncoding();

                    // Display the send on port display
                    GetCurrentCommsDisplay(cCommsTelegram.m_PortConnection).DisplayCommsOutput( asciiEncoding.GetString(cCommsTelegram.m_RawData), null );

                }
                else  // Standard Text Message
                {
                    // The flow marker puts '<' in front of the text. Because it is added before
                    // the checksum loop, it is covered by the checksum.
                    if (m_FlowMarker.Checked == true)
                    {
                        szTelegramSend += '<';
                    }

                    // Capitalising upper-cases only the telegram text; the '<' marker is
                    // unaffected by ToUpper.
                    if (m_capitaliseEnable.Checked)
                    {
                        szTelegramSend += cCommsTelegram.m_Text.ToUpper();
                    }
                    else
                    {
                        szTelegramSend += cCommsTelegram.m_Text;
                    }
                            

                    stringBuilder.Append(szTelegramSend);
                    if (m_checksumEnable.Checked == true)
                    {
                        UInt16 ushortChecksum;
                        int iIndex;
                        ushortChecksum = 0x0000;
                        // The CRC16 starts at 0 and is built one character at a time over
                        // szTelegramSend. It stops at the first character below 0x20, so anything
                        // after an embedded control character is sent but not covered. The result
                        // is appended as four upper-case hex digits in braces; for a CRC of 0x1A2B
                        // the text ends with {1A2B}.
                        for (iIndex = 0; iIndex < szTelegramSend.Length && szTelegramSend[iIndex] >= 0x20; iIndex++)
                        {
                            ushortChecksum = Module1.CRC16_SingleByte(ushortChecksum, szTelegramSend[iIndex]);
                        }
                        // {{ is the format escape for a single opening brace.
                        stringBuilder.AppendFormat("{{");
                        stringBuilder.AppendFormat("{0:X4}", ushortChecksum);
                        stringBuilder.Append("}");
                    }
                    
                    // The text is written only when the telegram carries a connection. The display
                    // echo below is still attempted when it does not.
                    if (cCommsTelegram.m_PortConnection != null)
                    { 
                        // Send the data
                        cCommsTelegram.m_PortConnection.Write(stringBuilder.ToString(), cCommsTelegram.m_RxTxTime, m_TerminalSettings.GetCRSendingState(), m_TerminalSettings.GetLFSendingState());
                    }

                    // Display the send on port display
                    stringBuilder.Append("\r");
                    // The carriage return was appended after the write, so only the display copy
                    // ends with it.
                    GetCurrentCommsDisplay(cCommsTelegram.m_PortConnection).DisplayCommsOutput(stringBuilder.ToString(), cCommsTelegram.m_RxTxTime);

                }
            }


            // GC.KeepAlive keeps the form reachable until the handler has finished using it.
            GC.KeepAlive(this);


        }


        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private void ClosePortDelegate(System.Enum eventId, Object dataObj)
        {
            // On EVENT_PORT_CLOSED, finds the slot whose connection is the telegram's connection,
            // comparing by reference. If that slot is in use, its display and connection are
            // closed and set to null and its list item is removed. When no slot remains in use,
            // the buttons are disabled.
            int l = 0;
            int n = 0;
            int iSize = 0;
            int iIndex = 0;
            Boolean bReturn = true;

            CPortConnection[] Test = m_PortConnections;

            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_PORT_CLOSED))
            {
                CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;


                // iIndex ends at the matching slot, or at the array length when nothing matches.
                // For example, a match in slot 1 of 4 stops at 1, and no match gives 4.
                iIndex = 0;
                Test = m_PortConnections;
                iSize = Test.Length;
                foreach (CPortConnection comPortConnection in Test)
                {
                    if (comPortConnection == cCommsTelegram.m_PortConnection)
                    {
                        break;
                    }
                    ++iIndex;
                }

                // Check the cTest not passed the end of the ports connected
                if (iSize != iIndex)
                {
                    // There is a port to check on
                    bool[] Array;
                    // Array refers to m_bPortInUse itself, so clearing Array[iIndex] frees the
                    // slot for the next free-slot search in ConnectToPort.
                    Array = m_bPortInUse;
                    if (bReturn == Array[iIndex])
                    {
                        // Switch off the port in use so that another port could be opened
                        Array[iIndex] = false;

                        // Delete the monitor
                        m_pcCommsDisplay[iIndex].Close();
                        // Clearing the display and connection references keeps the slot's array
                        // entries consistent with its in-use flag being false.
                        m_pcCommsDisplay[iIndex] = null;

                        // Delete the connection object
                        m_PortConnections[iIndex].Close();
                        m_PortConnections[iIndex] = null;

                        // Update the connection view
                        m_ConnectionView.Items.Remove(m_DeviceListViewItem[iIndex]);

                        // Counts the slots still in use. Zero means the last device has gone.
                        n = 0;
                        for (l = 0; l < Array.Length; l++)
                        {
                            if (Array[l] == bReturn)
                            {
                                ++n;
                            }
                        }

                        if (0 == n)
                        {
                            SetButtonsEnabled(false);
                        }
                    }
                }
            }
        }
        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private void WriteToBinaryPortDelegate(System.Enum eventId, Object dataObj)
        {

            // Writes the telegram's raw bytes to GetBinaryPort and records that port on the
            // telegram. It then posts EVENT_SENT_BINARYDATA with the same telegram object. Other
            // event ids are ignored.
            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SEND_BINARYDATA))
            {
                CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;

                GetBinaryPort().Write(cCommsTelegram.m_RawData, cCommsTelegram.m_RxTxTime, m_TerminalSettings.GetCRSendingState(), m_TerminalSettings.GetLFSendingState());
                cCommsTelegram.m_PortConnection = GetBinaryPort();
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SENT_BINARYDATA, cCommsTelegram);
            }
        }

        //*****************************************************************
        //*****************************************************************
        //*****************************************************************
        private void OutputSyncOnCalTxPorts(System.Enum eventId, Object dataObj)
        {
            // Pulses RTS on every open PORT_TYPE_CAL_TX connection: raise, sleep 10 ms, lower.
            // Ports are handled one after another, so the pulses are staggered and the calling
            // thread is blocked for about 10 ms per port. GetPortType(true) returns the enum type,
            // unlike the parameterless overload used for tooltips.
            int iIndex;

            for (iIndex = 0; iIndex < m_PortConnections.Length; ++iIndex)
            {
                CPortConnection Connection = m_PortConnections[iIndex];
                if (Connection != null && Connection.GetPortType(true) == CPortConnectionType.PORT_TYPE_CAL_TX)
                {
                    m_PortConnections[iIndex].SetRtsState(true);
                    System.Threading.Thread.Sleep(10);
                    m_PortConnections[iIndex].SetRtsState(false);
                }
            }

        }

        private void ChangeBaudRate(Enum eventId, object dataObj)
        {
            // When the telegram names no connection, the current port is used. The new rate is
            // applied first, so the tooltip rebuilt below shows it.
            CCommsBaudRateTelegram baudRateTelegram = (CCommsBaudRateTelegram)dataObj;
            CPortConnection port = baudRateTelegram.m_PortConnection;
            if (port == null)
            {
                port = GetCurrentPort();
            }


            port.SetBaudRate(baudRateTelegram.m_BaudRate);

            // The index from GetCommsDisplayIndex is used for both m_PortConnections and
            // m_DeviceListViewItem. This relies on all the slot arrays sharing the same index for
            // one device.
            int DisplayIndex = GetCommsDisplayIndex(port);

            string PortTypeDisplayString=m_PortConnections[DisplayIndex].GetPortType();

            PortTypeDisplayString += (" Device Connected on " + m_PortConnections[DisplayIndex].GetPortName() + " at " + m_PortConnections[DisplayIndex].GetPortBaudRate());

            m_DeviceListViewItem[DisplayIndex].ToolTipText = PortTypeDisplayString;

        }
    }

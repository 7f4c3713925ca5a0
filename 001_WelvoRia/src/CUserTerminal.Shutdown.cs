/*
 * Saves the terminal's state and then releases its resources when it shuts down. The method copies
 * the noise plot mode and the four scripting name and value pairs from the form's controls into
 * the settings object. It then builds one details entry for each open port connection, with that
 * port's display position, and saves these with the form's own position. After the save, it closes
 * the writers, the bench test, the connections and the displays, and disposes the form's
 * components.
 */
using System;
using System.Windows.Forms;
using WelvoRia;
using Ixmebex_6G_Terminal_System;

public partial class CUserTerminal : Form 
{
    private void SaveSettingsAndShutdown()
    {
        // Stays null when no connection slot is filled, and Save then receives null.
        CPortConnectionDetails[] portDetails = null;
        this.m_TerminalSettings.SetNoisePlotMode(this.m_FFTAutoGainOptions.Text);
        this.m_TerminalSettings.m_szScriptingVariableNameA = this.m_ScriptNameA.Text;
        this.m_TerminalSettings.m_szScriptingVariableValueA = this.m_ScriptVarA.Text;
        this.m_TerminalSettings.m_szScriptingVariableNameB = this.m_ScriptNameB.Text;
        this.m_TerminalSettings.m_szScriptingVariableValueB = this.m_ScriptVarB.Text;
        this.m_TerminalSettings.m_szScriptingVariableNameC = this.m_ScriptNameC.Text;
        this.m_TerminalSettings.m_szScriptingVariableValueC = this.m_ScriptVarC.Text;
        this.m_TerminalSettings.m_szScriptingVariableNameD = this.m_ScriptNameD.Text;
        this.m_TerminalSettings.m_szScriptingVariableValueD = this.m_ScriptVarD.Text;
        portDetails = null;

        if(this.m_StreamWriterFFT != null) {
            this.m_StreamWriterFFT.Close();
        }

        // Each filled slot grows the array by one, in slot order with no gaps; slots 0 and 2
        // filled give two entries.
        for(int portIndex = 0; portIndex < this.m_PortConnections.Length; portIndex++) {
            if (this.m_PortConnections[portIndex] != null) {
                if (portDetails == null) {
                    portDetails = new CPortConnectionDetails[1];
                } else {
                    System.Array.Resize(ref portDetails, (portDetails.Length + 1));
                }
                portDetails[portDetails.Length - 1] = this.m_PortConnections[portIndex].GetPortStoreDetails();
                WelvoRia.CSerialCommsDisplay cSerialCommsDisplay = this.GetCurrentCommsDisplay(this.m_PortConnections[portIndex]);
                // Copies the position of the port's display window into its details so that it is
                // saved with the port.
                portDetails[portDetails.Length - 1].Top = cSerialCommsDisplay.Top;
                portDetails[portDetails.Length - 1].Left = cSerialCommsDisplay.Left;
            }
        }

        // Runs while the connections and displays are still open, because they are closed only
        // below.
        this.m_TerminalSettings.Save(portDetails, this.Top, this.Left, m_FlowMarker.Checked);

        if(m_HPTBenchTest != null) {
            this.m_HPTBenchTest.Close();
        }

        if(this.m_RadarPositionStreamWriter != null) {
            this.m_RadarPositionStreamWriter.Close();
        }

        // An exception from any Close skips the remaining connections and is discarded, so the
        // displays and components are still closed.
        try { 
            for (int connectionIndex = 0; connectionIndex < this.m_bPortInUse.Length; connectionIndex++) {
                CPortConnection connection = this.m_PortConnections[connectionIndex];
                if (connection != null) {
                    connection.Close();
                }
            }
        } catch (System.Exception) { }

        for (int displayIndex = 0; displayIndex < this.m_bPortInUse.Length; displayIndex++) {
            WelvoRia.CSerialCommsDisplay commsDisplay = this.m_pcCommsDisplay[displayIndex];
            if (commsDisplay != null) {
                commsDisplay.Close();
            }
        }

        if (this.components != null) {
            this.components.Dispose();
        }
    }
}

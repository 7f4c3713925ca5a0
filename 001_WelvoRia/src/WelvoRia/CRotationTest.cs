using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Rotation test window (Tools menu), given the ports, the storage directory and the unit TAT table.
    /// It shows the storage directory, the names of the ports and the unit TAT table, one unit a
    /// line. It shows itself, as the menu does not.
    /// </summary>
    public class CRotationTest : Form
    {
        public CRotationTest(CPortConnection[] ports, string szStorageDirectory, CUnitSettings unitSettings)
        {
            Text = "Rotation Test";
            ClientSize = new Size(420, 160);
            string szPorts = "";
            foreach (CPortConnection port in ports)
            {
                if (port != null)
                    szPorts += " " + port.GetName();
            }
            string szUnits = "";
            for (int i = 0; i < unitSettings.m_NumberUnitSettings; i++)
                szUnits += "\nUnit " + unitSettings.m_UnitNumbers[i] + ": TAT " + unitSettings.m_UnitTATs[i];
            Controls.Add(new Label() { Text = "Storage directory: " + szStorageDirectory + "\nPorts:" + szPorts + szUnits, Location = new Point(10, 10), AutoSize = true });
            AutoScroll = true;
            Show();
        }
    }
}

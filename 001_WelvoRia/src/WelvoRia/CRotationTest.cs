using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Rotation test window (Tools menu), given the ports, the storage directory and the unit TAT table.
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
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
            Controls.Add(new Label() { Text = "Storage directory: " + szStorageDirectory + "\nPorts:" + szPorts, Location = new Point(10, 10), Size = new Size(400, 60) });
            Show();
        }
    }
}

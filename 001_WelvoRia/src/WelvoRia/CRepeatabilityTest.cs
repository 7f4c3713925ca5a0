using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Repeatability test window (Tools menu), given the unit TAT table and the speed of sound.
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
    /// </summary>
    public class CRepeatabilityTest : Form
    {
        public CRepeatabilityTest(CUnitSettings unitSettings, int nSpeedOfSound)
        {
            Text = "Repeatability Test";
            ClientSize = new Size(420, 160);
            Controls.Add(new Label() { Text = "Speed of sound: " + nSpeedOfSound + " m/s", Location = new Point(10, 10), Size = new Size(400, 20) });
            Show();
        }
    }
}

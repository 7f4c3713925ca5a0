using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Passive tracker window (Tools menu).
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
    /// </summary>
    public class CPassiveTracker : Form
    {
        public CPassiveTracker()
        {
            Text = "Passive Tracker";
            ClientSize = new Size(420, 160);
            Show();
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Passive tracker window (Tools menu).
    /// The menu hands it nothing: it shows its title alone. It shows itself, as the menu does not.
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

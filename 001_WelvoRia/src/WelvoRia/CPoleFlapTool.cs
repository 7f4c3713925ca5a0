using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Pole flap tool window (Tools menu).
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
    /// </summary>
    public class CPoleFlapTool : Form
    {
        public CPoleFlapTool()
        {
            Text = "Pole Flap Tool";
            ClientSize = new Size(420, 160);
            Show();
        }
    }
}

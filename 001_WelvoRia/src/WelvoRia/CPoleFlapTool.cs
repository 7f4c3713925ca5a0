using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Pole flap tool window (Tools menu).
    /// The menu hands it nothing: it shows its title alone. It shows itself, as the menu does not.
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

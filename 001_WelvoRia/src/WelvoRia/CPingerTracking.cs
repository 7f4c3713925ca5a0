using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Pinger tracking window (Tools menu; the menu refuses serial links under 38400 baud).
    /// The menu hands it nothing: it shows its title alone. It shows itself, as the menu does not.
    /// </summary>
    public class CPingerTracking : Form
    {
        public CPingerTracking()
        {
            Text = "Pinger Tracking";
            ClientSize = new Size(420, 160);
            Show();
        }
    }
}

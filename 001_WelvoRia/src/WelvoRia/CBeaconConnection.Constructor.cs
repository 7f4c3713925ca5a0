using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
    {
    public partial class CBeaconConnection
        {
        /// <summary>
        /// A discovered beacon: its tick box ("Beacon &lt;address&gt;") sits in row index of the
        /// connection window's beacon list; a ticked beacon gets a link established.
        /// </summary>
        public CBeaconConnection(int address, int xc, int index) : base(address, xc)
            {
            m_index = index;
            bLinkEstablished = false;
            m_BeaconBox = new CheckBox();
            m_BeaconBox.Text = "Beacon " + address.ToString();
            m_BeaconBox.ForeColor = Color.SteelBlue;
            m_BeaconBox.Location = new Point(3, 3 + index * 20);
            m_BeaconBox.Size = new Size(150, 18);
            }
        };
    }

/*
 * Extends CBeacon with a check box, an index and a link-established flag.
 */
using System.Windows.Forms;
using System.Timers;

namespace WelvoRia
    {
    public partial class CBeaconConnection : CBeacon
        {
        public CheckBox         m_BeaconBox;
        public int              m_index;
        public bool bLinkEstablished;

        };
    }

// TEMPORARY compile check only - not committed
using System.Windows.Forms;
namespace WelvoRia {
public class CAdmittanceTool : Form { public CAdmittanceTool(bool a, Mpdb.Client.MpdbClient m, bool c){ ShowDialog(); } }
public class CGenericTest : Form { public CGenericTest(CPortConnection[] p, string s){} }
}

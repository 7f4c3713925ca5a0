using System;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        // The main window (CUserTerminal) is started here once it is in the build.
    }
}

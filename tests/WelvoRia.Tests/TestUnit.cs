using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

// What the tests that talk to the stand-in unit share: starting it, and waiting for a condition while the
// windows' messages go on being handled.
static class TestUnit
{
    // Starts stubs/UnitSimulator (copied beside the tests) on a port the system picks: the one it prints.
    public static Process Start(out int nPort)
    {
        string exe = Path.Combine(Path.GetDirectoryName(typeof(TestUnit).Assembly.Location), "UnitSimulator.exe");
        Process unit = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
        nPort = int.Parse(unit.StandardOutput.ReadLine().Split(':').Last());
        return unit;
    }

    public static bool WaitFor(Func<bool> done, int ms = 20000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
        return done();
    }
}

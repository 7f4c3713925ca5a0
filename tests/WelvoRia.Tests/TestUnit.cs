using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// What the tests that talk to the stand-in unit or open windows share: starting the unit, waiting for a
// condition while the windows' messages go on being handled, and answering the modal boxes a job opens.
static class TestUnit
{
    // Starts stubs/UnitSimulator (copied beside the tests) on a port the system picks: the one it prints
    // first; what it prints after (each command and reply) is read and dropped, so the unit never waits on it.
    public static Process Start(out int nPort)
    {
        string exe = Path.Combine(Path.GetDirectoryName(typeof(TestUnit).Assembly.Location), "UnitSimulator.exe");
        Process unit = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
        nPort = int.Parse(unit.StandardOutput.ReadLine().Split(':').Last());
        new Thread(() => unit.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        return unit;
    }

    public static bool WaitFor(Func<bool> done, int ms = 20000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
        return done();
    }

    // Answers the modal boxes a job opens, every 300 ms until it is disposed: a file dialog gets the path
    // next() gives (and is closed when that is null), a folder dialog the same as its folder, a message box OK.
    public static System.Windows.Forms.Timer AnswerModals(Func<string> next)
    {
        var t = new System.Windows.Forms.Timer { Interval = 300 };
        t.Tick += delegate
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(o => o.Modal).ToArray())
            {
                object owner = Field(f, "owner");
                string szPath = owner is CommonDialog ? next() : null;
                if (owner is FileDialog && szPath != null)
                {
                    ((ComboBox)Field(owner, "fileNameComboBox")).Text = szPath;
                    ((Button)Field(owner, "openSaveButton")).PerformClick();
                }
                else if (owner is FolderBrowserDialog && szPath != null)
                {
                    ((FolderBrowserDialog)owner).SelectedPath = szPath;
                    f.DialogResult = DialogResult.OK;
                }
                else
                {
                    Button ok = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "OK");
                    if (ok != null) ok.PerformClick(); else f.Close();
                }
            }
        };
        t.Start();
        return t;
    }

    // Whether the event mediator still calls back into the object, as it must not once a window is closed.
    public static bool HeldByMediator(object o) =>
        ((System.Collections.IEnumerable)Field(CEventMediator.GetInstance(), "m_subscribers")).Cast<object>()
            .Any(s => ((Delegate)s.GetType().GetField("eventHandler").GetValue(s))?.GetInvocationList().Any(d => d.Target == o) == true);

    // A private field of Mono's dialog classes, declared on the type or one of its bases.
    private static object Field(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (fi != null) return fi.GetValue(o);
        }
        return null;
    }
}

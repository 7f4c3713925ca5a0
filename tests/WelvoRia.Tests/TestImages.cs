using System.IO;
using System.Windows.Forms;

// The windows load images/ beside the program (Application.StartupPath), which under the test host is the
// host's own folder: the program's images are put there once; nothing is removed.
static class TestImages
{
    public static void EnsureProgramImages()
    {
        string from = Path.Combine(Path.GetDirectoryName(typeof(CPortConnection).Assembly.Location), "images");
        string to = Path.Combine(Application.StartupPath, "images");
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from))
            if (!File.Exists(Path.Combine(to, Path.GetFileName(f))))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
    }
}

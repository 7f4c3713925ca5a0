using System.IO;
using System.Windows.Forms;

// The windows load images/ beside the program (Application.StartupPath, or relative to the working directory,
// the program's folder when it is started from there); under the test host that is the host's own folder: the
// program's images are put there once (nothing is removed) and it is made the working directory.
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
        Directory.SetCurrentDirectory(Application.StartupPath);
        EnsureDesktopFolder();
    }

    // Mono's file dialog opens in the desktop folder when the folder it last showed is gone (a test's temporary
    // folder) and refuses to open a file while that folder is missing: the desktop folder is made if it is absent.
    public static void EnsureDesktopFolder()
    {
        Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
    }
}

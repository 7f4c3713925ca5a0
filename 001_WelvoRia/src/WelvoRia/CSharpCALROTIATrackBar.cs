namespace WelvoRia
{
    /// <summary>
    /// The settings page's power/gain track bar: a TrackBar whose value the page sets from the
    /// unit's settings and reads on MouseUp.
    /// </summary>
    public class CSharpCALROTIATrackBar : System.Windows.Forms.TrackBar
    {
    }
}

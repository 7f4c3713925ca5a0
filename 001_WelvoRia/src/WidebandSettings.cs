using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The parts every wideband discovery grid builds in its constructor: the settings box shown on a
/// double click (XC max and min for the colour scale, a colour button, a Done button) and the fade
/// timer.
/// </summary>
internal static class CWidebandSettings
{
    public static GroupBox Create(Control owner, out NumericUpDown max, out NumericUpDown min, out Button colour, out Button done)
    {
        GroupBox settings = new GroupBox { Text = "Settings", Location = new Point(25, 25), Size = new Size(190, 130), Visible = false, BackColor = SystemColors.Control };
        max = new NumericUpDown { DecimalPlaces = 2, Increment = 0.05m, Minimum = 0m, Maximum = 1m, Value = 1m, Location = new Point(100, 20), Width = 70 };
        min = new NumericUpDown { DecimalPlaces = 2, Increment = 0.05m, Minimum = 0m, Maximum = 1m, Value = 0m, Location = new Point(100, 48), Width = 70 };
        colour = new Button { Text = "Colour", Location = new Point(10, 90), Size = new Size(75, 25) };
        done = new Button { Text = "Done", Location = new Point(100, 90), Size = new Size(75, 25) };
        settings.Controls.Add(new Label { Text = "Max XC", Location = new Point(10, 22), AutoSize = true });
        settings.Controls.Add(new Label { Text = "Min XC", Location = new Point(10, 50), AutoSize = true });
        settings.Controls.AddRange(new Control[] { max, min, colour, done });
        owner.Controls.Add(settings);
        return settings;
    }

    public static Timer CreateTimer(EventHandler tick)
    {
        Timer timer = new Timer { Interval = 500 };
        timer.Tick += tick;
        timer.Start();
        return timer;
    }
}

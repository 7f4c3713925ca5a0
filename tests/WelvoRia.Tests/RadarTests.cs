using System;
using System.Reflection;
using System.Windows.Forms;
using Ixmebex.UIControls;
using WelvoRia;
using Xunit;

// Program part 001: the navigation radar.
[Collection("Forms")]
public class RadarTests
{
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    static (double, double) At(NavChartControl nav, int uid)
    {
        double x = double.NaN, y = double.NaN;
        nav.GetObjectPosition(uid, ref x, ref y);
        return (x, y);
    }

    /// <summary>
    /// The radar window as Tools > Show Radar opens it: an attitude telegram fills the corner texts,
    /// a USBL telegram adds the beacon once and moves it; with pitch/roll compensation ticked the
    /// corrected position and depth are shown; Remove Beacons leaves only the HPT.
    /// </summary>
    [Fact]
    public void Radar_PlacesHptAndBeaconFromAttitudeAndUsblTelegrams()
    {
        using (Radar radar = new Radar())
        {
            radar.m_CRadarControl.AddObject(1, 0, 2, "HPT", 0.0, 0.0);
            radar.Show();
            NavChartControl nav = radar.m_CRadarControl.m_NAVChart;
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_ATTITUDE, new CInstrumentTelegramAttitude(30.0, 0.0, 45.0, null, null));
            Assert.Equal(("Pitch", "30.00", "0.00", "45.00"), (nav.InfoTextTopLeftLabel, nav.InfoTextTopLeftValue, nav.InfoTextTopRightValue, nav.InfoTextBottomRightValue));

            double x = 3.0, y = 4.0, z = 10.0;
            new CUSBLrotation().Rpt(0.0, 30.0, ref x, ref y, ref z);
            CInstrumentTelegramUSBL usbl = new CInstrumentTelegramUSBL(7, "B7", 3.0, 4.0, 10.0, x, y, z, null);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_POSITION, usbl);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_POSITION, usbl);
            Assert.Equal(new[] { 7 }, radar.m_TrackingIDs);
            Assert.Equal((0.0, 0.0), At(nav, 0));
            Assert.Equal((3.0, 4.0), At(nav, 7));
            Assert.Equal("10.00m", nav.InfoTextBottomLeftValue);

            Field<CheckBox>(radar, "m_PitchRollCompensate").Checked = true;
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_POSITION, usbl);
            Assert.Equal((x, y), At(nav, 7));
            Assert.Equal(z.ToString("f2") + "m", nav.InfoTextBottomLeftValue);

            Field<Button>(radar, "m_RemoveBeacons").PerformClick();
            Assert.Null(radar.m_TrackingIDs);
            Assert.False(nav.IsObjectPositionValid(7));
            Assert.Equal((0.0, 0.0), At(nav, 0));
        }
    }

    /// <summary>
    /// The pitch/roll correction turns a beacon position about the transceiver: the slant range is
    /// kept, level stays unchanged, and 30 degrees of pitch moves 10 m straight down to 5 m back
    /// and 8.66 m down; the heading turn is counterclockwise.
    /// </summary>
    [Fact]
    public void AttitudeRotation_KeepsRangeAndTurnsByPitchRollAndHeading()
    {
        CUSBLrotation rot = new CUSBLrotation();
        double x = 3.0, y = 4.0, z = 12.0;
        rot.Rpt(0.0, 0.0, ref x, ref y, ref z);
        Assert.Equal((3.0, 4.0, 12.0), (x, y, z));

        x = 0.0; y = 0.0; z = 10.0;
        rot.Rpt(0.0, 30.0, ref x, ref y, ref z);
        Assert.Equal((0.0, -5.0, 8.660), (Math.Round(x, 3), Math.Round(y, 3), Math.Round(z, 3)));

        x = 2.0; y = -1.0; z = 7.0;
        rot.Rpt(-12.0, 20.0, ref x, ref y, ref z);
        Assert.Equal(Math.Sqrt(54.0), Math.Sqrt(x * x + y * y + z * z), 6);

        x = 1.0; y = 0.0;
        rot.TrigRotate2D(90.0, ref x, ref y);
        Assert.Equal((0.0, 1.0), (Math.Round(x, 6), Math.Round(y, 6)));
    }
}

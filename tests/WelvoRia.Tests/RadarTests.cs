using System;
using System.Reflection;
using System.Windows.Forms;
using Ixmebex.UIControls;
using NanoDockDriver;
using WelvoRia;
using Xunit;

// Program part 001: the navigation radar and the Nano dock page.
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
    /// The dock page's Refresh posts the refresh command; with no dock attached the driver behind
    /// it connects to none and the page keeps showing no dock state.
    /// </summary>
    [Fact]
    public void DockingPage_WithNoDockReportsNone()
    {
        bool refresh = false;
        MediatedEventHandler h = (id, o) => refresh = true;
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_NANO_DOCK_REFRESH);
        using (Form f = new Form())
        using (CDockingControl page = new CDockingControl())
        {
            f.Controls.Add(page);
            f.Show();
            page.btnRefresh.PerformClick();
            Assert.True(refresh);
            CNanoDockDriver dock = new CNanoDockDriver();
            Assert.False(dock.ConnectToDock());
            Assert.NotEqual(0, dock.GetNanoStatus(out bool c, out bool e, out bool ch, out ushort mA, out byte dev));
            Assert.Null(page.picNanoConnected.Image);
        }
        CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_NANO_DOCK_REFRESH);
    }
}

using BthWrapper;
using Xunit;

namespace WelvoRia.Tests
{
    [Collection("Forms")]   // not beside the iWand bench test's press of the same singleton
    public class BluetoothTests
    {
        // The iWand bench test's Bluetooth button (subscribe, then discover) on a PC with no radio.
        [Fact]
        public void DiscoveryWithoutRadioReportsErrorAndNoDevices()
        {
            DiscoveryComponent seek = DiscoveryComponent.getInstance();
            int updates = 0;
            seek.SubscribeToDeviceList(() => updates++);

            Assert.False(seek.DiscoverDevicesAsync());
            Assert.Equal("Error trying to discover Bluetooth devices", seek.LastError);
            // A second press reuses the component; its failure lands in the outer handler.
            Assert.False(seek.DiscoverDevicesAsync());
            Assert.Equal("No suitable Bluetooth stack found on this PC", seek.LastError);
            Assert.Equal(0, updates);
            Assert.Empty(seek.CollectedDevices);
        }
    }
}

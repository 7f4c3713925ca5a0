/*
 * Tests drive CHPTBootLoader and LegacyBootloader against a unit process started by
 * TestUnit.Start, reached over a loopback TCP port that EthernetController opens. MakeSRecord
 * writes a temporary S-record image, and each test feeds it to the bootloader's file-version,
 * download and update calls. Each test that starts the unit kills it in a finally block, so a
 * failed assertion cannot leave the process running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Bootloader;
using Ixmebex.Communication;
using Ixmebex.Time;
using Xunit;

namespace WelvoRia.Tests
{
    // The bootloaders as CBootLoad drives them, against the stand-in unit's bootloader mode over TCP.
    public class BootloaderTests
    {
        /// <summary>
        /// One time provider is shared by every port this class opens.
        /// </summary>
        private static readonly ITimeProvider Clock = new TimeProvider();

        // Starts the stand-in unit and opens a TCP port to it.
        private static Process StartUnit(out ICommunicationDevice icd)
        {
            int port;
            // TestUnit.Start reports its listening port through the out parameter, and "host:port"
            // is the string form EthernetController.GetPort takes for TCP.
            Process p = TestUnit.Start(out port);
            icd = new EthernetController().GetPort("127.0.0.1:" + port, Clock);
            return p;
        }

        // A 256-byte S2 image with an "@(#)" version marker; bBadChecksum spoils the last record.
        private static string MakeSRecord(string version, bool bBadChecksum = false)
        {
            // The pattern is i & 0x7F, so bytes run 0..127 twice; for example, offset 200 holds
            // 72.
            byte[] image = Enumerable.Range(0, 256).Select(i => (byte)(i & 0x7F)).ToArray();
            // The version is padded to 52 characters, so the marker and text fill offsets 16 to
            // 71; the padding is why the tests Trim what GetFileVersion returns.
            Encoding.ASCII.GetBytes("@(#)" + version.PadRight(52)).CopyTo(image, 16);
            var sb = new StringBuilder("S00600004844521B\n");
            // 256 bytes at 16 per record give 16 data records, at addresses 0, 16, ..., 240.
            for (int a = 0; a < image.Length; a += 16)
            {
                // The count byte of 20 covers 3 address bytes, 16 data bytes and 1 checksum; for a
                // = 240 the address bytes are 00 00 F0.
                byte[] rec = new byte[] { 20, 0, (byte)(a >> 8), (byte)a }.Concat(image.Skip(a).Take(16)).ToArray();
                // The checksum is 0xFF minus the low byte of the sum of count, address and data;
                // only the record at 240 gets +1, so only the last record fails its check.
                int sum = 0xFF - (rec.Sum(b => b) & 0xFF) + (bBadChecksum && a == 240 ? 1 : 0);
                // BitConverter gives dash-separated uppercase hex, and removing the dashes yields
                // the plain hex digits an S-record line holds.
                sb.Append("S2" + BitConverter.ToString(rec).Replace("-", "") + (sum & 0xFF).ToString("X2") + "\n");
            }
            string file = Path.GetTempFileName();
            File.WriteAllText(file, sb.Append("S804000000FB\n").ToString());
            return file;
        }

        [Fact]
        public void CHPTDownloadSetRunningEraseAndUpdate()
        {
            ICommunicationDevice icd;
            Process unit = StartUnit(out icd);
            try
            {
                // The CHPT bootloader reports slot details into null ref arrays and allocates them
                // itself, unlike the legacy one below.
                var boot = new CHPTBootLoader(false, false);
                string file = MakeSRecord("Test application 3.1.4");
                Assert.Equal("Test application 3.1.4", boot.GetFileVersion(file).Trim());
                Assert.Equal("Unit bootloader 1.0", boot.GetBootLoaderVersion(icd));
                Assert.True(boot.DownloadApplication(1, file, icd));
                Assert.True(boot.SetRunningApplication(1, icd));
                Assert.True(boot.EraseApplication(0, icd));
                // Erasing slot 0 leaves slot 1 as the only runnable image.
                Assert.False(boot.SetRunningApplication(0, icd));   // an erased slot cannot run

                // The arrays start as null and are filled by the call.
                string[] apps = null; int[] len = null, crc = null; int active = -1;
                Assert.True(boot.GetApplicationDetails(ref apps, ref len, ref crc, ref active, icd));
                // Slot 0 reads back empty, with length 0, after the erase; slot 1 holds the
                // 256-byte image.
                Assert.Equal(new[] { "", "Test application 3.1.4" }, apps);
                Assert.Equal(new[] { 0, 256 }, len);
                Assert.Equal(1, active);

                // The bootloader takes the new image only with the right key.
                Assert.False(boot.UpdateBootloader("WRONG_KEY", file, icd));
                // The refused update leaves the old version in place.
                Assert.Equal("Unit bootloader 1.0", boot.GetBootLoaderVersion(icd));
                // The new image carries a different marker text, and the version query after the
                // update reads that text back.
                Assert.True(boot.UpdateBootloader("BOOTLOADER_UPDATE_KEY", MakeSRecord("Unit bootloader 1.1"), icd));
                Assert.Equal("Unit bootloader 1.1", boot.GetBootLoaderVersion(icd));
            }
            finally { unit.Kill(); }
        }

        [Fact]
        public void CHPTRefusesBadFiles()
        {
            var boot = new CHPTBootLoader(false, false);
            string status = "";
            // Every status message is appended with a ";" separator, so Contains can find any one
            // of them after the call.
            boot.SubscribeForStatus((s, e) => status += ((BootloaderStatusEventArgs)e).status + ";");
            string noHeader = Path.GetTempFileName();
            // Skipping the first line drops the S0 header record; the version check fails on the
            // file alone, before any unit is started.
            File.WriteAllLines(noHeader, File.ReadAllLines(MakeSRecord("X")).Skip(1));
            Assert.Equal("Invalid file version", boot.GetFileVersion(noHeader));
            ICommunicationDevice icd;
            Process unit = StartUnit(out icd);
            try
            {
                // The last data record carries a wrong checksum.
                Assert.False(boot.DownloadApplication(1, MakeSRecord("Bad", true), icd));
                Assert.Contains("Checksum error, ending file load", status);
                string[] apps = null; int[] len = null, crc = null; int active = -1;
                Assert.True(boot.GetApplicationDetails(ref apps, ref len, ref crc, ref active, icd));
                // Slot 1 length stays 0, so the file was refused before any of it was sent.
                Assert.Equal(0, len[1]);   // nothing reached the unit
            }
            finally { unit.Kill(); }
        }

        [Fact]
        public void LegacyDownload()
        {
            ICommunicationDevice icd;
            Process unit = StartUnit(out icd);
            try
            {
                var boot = new LegacyBootloader();
                string file = MakeSRecord("Legacy application 1.2");
                Assert.Equal("Legacy application 1.2", boot.GetFileVersion(file).Trim());
                Assert.Equal("Unit bootloader 1.0", boot.GetBootLoaderVersion(icd));
                Assert.True(boot.DownloadApplication(1, file, icd));
                // The legacy bootloader returns false for a set-running request, even for the slot
                // it has just written.
                Assert.False(boot.SetRunningApplication(1, icd));

                // Unlike the CHPT calls, the legacy details call is handed arrays already sized to
                // three slots.
                var apps = new string[3]; var len = new int[3]; var crc = new int[3]; int active = -1;
                boot.GetBootLoaderVersion(icd);
                Assert.True(boot.GetApplicationDetails(ref apps, ref len, ref crc, ref active, icd));
                // The downloaded image stands in slot 1 (the dialog test lists the slots themselves).
                Assert.Equal("Legacy application 1.2", apps[1]);
                // Length 256 matches the full image from MakeSRecord.
                Assert.Equal(256, len[1]);
            }
            finally { unit.Kill(); }
        }
    }
}

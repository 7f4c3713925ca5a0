/*
 * Checks the reply parser, the NMEA and attitude decoders and the KML writer. AskUnit starts a
 * unit process, sends each command over TCP and collects one reply line per command before killing
 * the process; the first test feeds those live replies to CParsedDetails.Parse, while the others
 * parse fixed strings. Several replies can be concatenated into one Parse call, each filling its
 * own command object and leaving the others null. The GPS test depends on call order, since later
 * sentences reuse state set by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;
using WelvoRia;
using Xunit;

// Program part 001, data side: the reply parser, GPS/attitude decoding and KML.
[Collection("Forms")]
public class ParsingTests
{
    // Asks the stand-in unit each command over TCP and returns its reply lines.
    private static string[] AskUnit(params string[] commands)
    {
        // The port comes back through the out argument; the finally kills the process even when
        // connecting or reading throws.
        Process unit = TestUnit.Start(out int nPort);
        try
        {
            // Reader and writer share one network stream; CRLF line endings and AutoFlush send
            // each command at once.
            using (var client = new TcpClient("127.0.0.1", nPort))
            using (var r = new StreamReader(client.GetStream()))
            using (var w = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                // A missing reply makes ReadLine throw after 10 s instead of hanging the test.
                client.ReceiveTimeout = 10000;
                // One line is read per command before the next is written, so reply i answers
                // command i; ToArray runs the lazy Select while the streams and the process are
                // still open.
                return commands.Select(c => { w.WriteLine(c); return r.ReadLine(); }).ToArray();
            }
        }
        finally { unit.Kill(); }
    }

    [Fact]
    public void UnitRepliesFillTheirCommands()
    {
        string[] replies = AskUnit("FS", "CS:LG30", "VS", "SC", "US", "SP");
        var pd = new CParsedDetails();
        Assert.True(pd.Parse(replies[0] + replies[1]));
        Assert.Equal("00A1B2C3", pd.FSCommand.szUID);
        Assert.Equal(0x41F, pd.FSCommand.nFL);
        Assert.Equal(new[] { "184", "187", "190" }, pd.FSCommand.szPower);
        Assert.Equal(1234, pd.CSCommand.nAddress);
        Assert.Equal(30, pd.CSCommand.nLG);
        // VS was not in the parsed string, so its object stays null.
        Assert.Null(pd.VSCommand);
        pd = new CParsedDetails();
        pd.Parse(replies[2] + replies[3] + replies[4]);
        Assert.Equal("TL123456", pd.VSCommand.szBatteryType);
        Assert.Equal(12.0, pd.VSCommand.nBatteryCurrent);
        Assert.True(pd.SCCommand.bAuthenticated && pd.SCCommand.bBatteryConnected && !pd.SCCommand.bLocked);
        Assert.Equal("1234-007", pd.USCommand.szSerialNumber);
        // The SP fix of beacon 1201 (30, 40, 120 m) comes back through KX/KY at its channel's 14.5 kHz.
        pd = new CParsedDetails();
        Assert.True(pd.Parse(replies[5], 1500, 14500));
        // 130 is the straight-line distance of (30, 40, 120): the square root of 900 + 1600 +
        // 14400.
        Assert.Equal(130, pd.Range);
        Assert.Equal(30.0, pd.X, 0);
        Assert.Equal(40.0, pd.Y, 0);
        Assert.Equal(120.0, pd.Z, 0);
        Assert.Equal(90.0, pd.nXC());
    }

    [Fact]
    public void OtherCommandRepliesAndFailures()
    {
        var pd = new CParsedDetails();
        // Each reply starts with '>', so one string carries several replies.
        pd.Parse(">PFL:1234,UID00A1B2C3,FV1.2,PV2,FL1F>PSU:3V33.31,5V5.02,M5V-5.05,VB1G,VB2GT>DISC:1234,2010>SENS:1234,TEMP;21.5;3,GPS;50.1;-1.2;4.0;E2");
        Assert.Equal(0x1F, pd.PFLCommand.nFL);
        Assert.Equal(-5.05, pd.PSUCommand.nMinus5V);
        Assert.True(pd.PSUCommand.bVB1Good && !pd.PSUCommand.bVB1Trip && pd.PSUCommand.bVB2Trip);
        Assert.True(pd.DISCCommand.bUnitDiscovered);
        Assert.Equal("2010", pd.DISCCommand.szDiscoveredAddress);
        Assert.Equal(2, pd.SENSCommand.nValidSensors);
        Assert.Equal(SENSORType.ST_GPS, pd.SENSCommand.cSensors[1].eType);
        Assert.True(pd.SENSCommand.cSensors[1].bError);
        Assert.Equal(-1.2, pd.SENSCommand.cSensors[1].nReadingB);
        // Refused, unknown, partial and empty replies fill nothing.
        pd = new CParsedDetails();
        pd.Parse(">FS:FAILED LOCKED>CS:?>VS:1234,WKT1>DISC:1234,NONE>SENS:1234,XYZ;1;2");
        Assert.Null(pd.FSCommand);
        Assert.Null(pd.CSCommand);
        Assert.Null(pd.VSCommand);
        Assert.False(pd.DISCCommand.bUnitDiscovered);
        Assert.False(new CParsedDetails().Parse(""));
        // An MR reply lacking most of its fields makes Parse return false rather than a partial
        // fix.
        Assert.False(new CParsedDetails().Parse(">MR:5510;R12;JX0.1;RT8"));
    }

    [Fact]
    public void RangeRepliesGivePositionsAndDiagnostics()
    {
        string mr = ">MR:5510;R100;JX0.6;JY0.0;RT8;QJ0.02;AJX0.0;AJY0.6;ART7;AQJ0.05,[XC40;50;60,SNR20;22,DBV-20;-30,SXC2;2;1;0;0;1;3;4;0;0],AHRP90.5;1.5;-2.0";
        var pd = new CParsedDetails();
        // The expected X and Z are 99 × 0.6 and 99 × 0.8, with 0.8 completing a unit vector with
        // JX 0.6 and JY 0.0.
        Assert.True(pd.Parse(mr, 1485, 25500, 0.32, false));
        Assert.Equal(99.0, pd.RangeInMeters, 3);
        Assert.Equal(59.4, pd.X, 3);
        Assert.Equal(79.2, pd.Z, 3);
        Assert.Equal(8, pd.RTValue);
        Assert.Equal(7.0, pd.ARTValue);
        // 50 is the mean of the XC values 40, 50 and 60; likewise -25 is the mean of the DBV
        // values -20 and -30.
        Assert.Equal(50.0, pd.nXC());
        Assert.Equal(-25.0, pd.nDBV());
        Assert.Equal(2, pd.nDBVArray.Length);
        Assert.Equal(5.0, pd.pfSXCMag[1, 0]);
        Assert.Equal(2, pd.sxcLags);
        Assert.True(pd.m_AHRPValid);
        Assert.Equal(-2.0, pd.m_AppendedPitch);
        // The alternate fix places the beacon on Y; a detection threshold above the correlation refuses it.
        pd = new CParsedDetails();
        // With 1500 instead of 1485 the range reads as 100 rather than 99, so Y is 100 × AJY 0.6 =
        // 60.
        pd.Parse(mr, 1500, 0, 0, true);
        Assert.Equal(60.0, pd.Y, 3);
        Assert.Equal(0.0, pd.X, 3);
        Assert.False(new CParsedDetails().Parse(mr, 1500, 25500, 0.6, false));
    }

    [Fact]
    public void NmeaAndAttitudeDecodingAndKml()
    {
        var gps = new CGPSDecoder();
        Assert.True(gps.Parse("$GPZDA,123519.00,04,07,2024,00,00*6C"));
        Assert.True(gps.m_bTimeValid);
        Assert.Equal(new DateTime(2024, 7, 4, 12, 35, 19), gps.m_DateTime);
        Assert.True(gps.Parse("$GPGGA,123520,5000.000,N,00100.000,W,1,08,0.9,45.4,M,46.9,M,,*6C"));
        // Each sentence type sets its own valid flag and clears the others.
        Assert.True(gps.m_bPositionValid && !gps.m_bTimeValid);
        // 00100.000,W is one degree and zero minutes west, so -1.0; UTM zone 30 spans 6°W to 0°.
        Assert.Equal(-1.0, gps.m_fLong, 6);
        Assert.Equal(30, gps.m_UTMZone);
        Assert.InRange(gps.m_UTMNorthing, 5540546.0, 5540549.0);
        Assert.InRange(gps.m_UTMEasting, 643328.0, 643331.0);
        // GGA carries only a time, so the date comes from the ZDA parsed before it.
        Assert.Equal(new DateTime(2024, 7, 4, 12, 35, 20), gps.m_DateTime);
        Assert.True(gps.Parse("$GPVTG,054.7,T,034.4,M,005.5,N,010.2,K*48"));
        Assert.True(gps.m_bVTGValid && !gps.m_bPositionValid);
        Assert.Equal(10.2, gps.m_dSpeedKM);
        // Bad checksum, no fix and truncated sentences are refused.
        Assert.False(gps.Parse("$GPGGA,123520,5000.000,N,00100.000,W,1,08,0.9,45.4,M,46.9,M,,*6D"));
        // A fix quality of 0 is refused by DecodeGGA itself.
        Assert.False(gps.DecodeGGA("$GPGGA,123520,5000.000,N,00100.000,W,0,00,,,M,,M,,"));
        Assert.False(gps.Parse("$GPVTG,054.7,T"));

        var att = new CAttitudeDecoder();
        // The non-numeric field x makes the sentence fail.
        Assert.False(att.ParseSon2("$SON2,1.25,x,271.0"));

        string dir = Path.Combine(Path.GetTempPath(), "kml" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        new KMLLine(new List<KMLCoordinates> { new KMLCoordinates(-1.0, 50.0, 45.4), new KMLCoordinates(-1.5, 50.5) }, "TrackOutput", "Track output", dir, "run.kml").Save();
        XNamespace ns = "http://www.opengis.net/kml/2.2";
        // The second point has no altitude and is written with 0.
        Assert.Equal("-1,50,45.4 -1.5,50.5,0", XDocument.Load(Path.Combine(dir, "run.kml")).Descendants(ns + "coordinates").Single().Value);
        // The directory is removed only when every assertion above has passed.
        Directory.Delete(dir, true);
    }
}

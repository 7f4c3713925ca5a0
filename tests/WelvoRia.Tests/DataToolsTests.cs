/*
 * Tests exercise the wideband monitor grids, the unit TAT table in CUnitSettings, and two log and
 * data fixes in CDataManipulator. They sit in the "Forms" collection, so xUnit runs them one after
 * another with the other tests in it. The grid tests snapshot every CChannelBox colour, make one
 * SetDiscoveryCellFound call, and check which cells changed. Cells reads a grid's private cell
 * arrays by reflection. The file tests write temp inputs and read back what the code writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelvoRia;
using Xunit;

// Program part 001, data side: wideband monitor grids, unit TAT table, Utilities menu fixes.
[Collection("Forms")]
public class DataToolsTests
{
    /// <summary>
    /// Reads the named private array from the grid by reflection and drops its null entries.
    /// </summary>
    private static CChannelBox[] Cells(Control grid, string szArray)
    {
        object cells = grid.GetType().GetField(szArray, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
        return ((Array)cells).Cast<CChannelBox>().Where(c => c != null).ToArray();
    }

    // What MonitorReplyHandler hands each grid for one MON: value: the address, the score, the kind.
    [Theory]
    [InlineData(typeof(CWidebandOneChannel), 101, EChannelType.CM_DISCOVERY_RESPONDER, "m_DiscoveryCellReplies")]
    [InlineData(typeof(CWidebandOneChannel), 500, EChannelType.CM_CHANNEL_RESPONDER, "m_DiscoveryCellCRS")]
    [InlineData(typeof(CWidebandOneChannelLMF), 101, EChannelType.CM_DISCOVERY_INITIATOR, "m_DiscoveryCellInterrogations")]
    [InlineData(typeof(CWidebandTwoChannelQ63), 1701, EChannelType.CM_DISCOVERY_INITIATOR, "m_DiscoveryCellInterrogations")]
    [InlineData(typeof(CWidebandTwoChannelQ63LMF), 1600, EChannelType.CM_CHANNEL_INITIATOR, "m_DiscoveryCellCIS")]
    [InlineData(typeof(CWidebandTwoChannelQ127), 5000, EChannelType.CM_CHANNEL_RESPONDER, "m_DiscoveryCellCRS")]
    [InlineData(typeof(CWidebandTwoChannelQ127LMF), 4901, EChannelType.CM_DISCOVERY_RESPONDER, "m_DiscoveryCellReplies")]
    [InlineData(typeof(CWidebandTwoChannelSubChannels), 5, EChannelType.CM_DISCOVERY_SUB_CHANNELS, "m_DiscoveryCellSubscriptionWBV2")]
    public void MonitorValueLightsOnlyItsCell(Type gridType, int nAddress, EChannelType eType, string szArray)
    {
        // Every grid type is built through the same four-int constructor, so one theory covers all
        // of them.
        using (Control grid = (Control)Activator.CreateInstance(gridType, 0, 0, 640, 420))
        {
            List<CChannelBox> all = grid.Controls.OfType<CChannelBox>().ToList();
            // Snapshotting first makes the check independent of each grid's starting palette.
            Dictionary<CChannelBox, Color> before = all.ToDictionary(c => c, c => c.BackColor);
            // The method is called by name on the concrete type, since the grid's static type here
            // is just Control.
            gridType.GetMethod("SetDiscoveryCellFound").Invoke(grid, new object[] { nAddress, 0.6, eType });
            CChannelBox[] changed = all.Where(c => c.BackColor != before[c]).ToArray();
            // Exactly one cell changes colour, and it must belong to the array for that channel
            // kind.
            Assert.Single(changed);
            Assert.Contains(changed[0], Cells(grid, szArray));
            // The cell text ends with the address, for example "1701".
            Assert.EndsWith(nAddress.ToString(), changed[0].Text);
        }
    }

    [Fact]
    public void WeakerDetectionKeepsStrongerAndUnknownAddressChangesNothing()
    {
        using (CWidebandOneChannel grid = new CWidebandOneChannel(0, 0, 640, 420))
        {
            CChannelBox cell = Cells(grid, "m_DiscoveryCellReplies").Single(c => c.Text == "101");
            grid.SetDiscoveryCellFound(101, 0.6, EChannelType.CM_DISCOVERY_RESPONDER);
            Color strong = cell.BackColor;
            // A weaker score of 0.3 after 0.6 leaves the colour unchanged; a stronger 0.9 then
            // changes it.
            grid.SetDiscoveryCellFound(101, 0.3, EChannelType.CM_DISCOVERY_RESPONDER);
            Assert.Equal(strong, cell.BackColor);
            grid.SetDiscoveryCellFound(101, 0.9, EChannelType.CM_DISCOVERY_RESPONDER);
            Assert.NotEqual(strong, cell.BackColor);

            Dictionary<CChannelBox, Color> before = grid.Controls.OfType<CChannelBox>().ToDictionary(c => c, c => c.BackColor);
            // No responder cell here carries 1599, so every cell keeps its colour.
            grid.SetDiscoveryCellFound(1599, 0.7, EChannelType.CM_DISCOVERY_RESPONDER);
            Assert.All(before, kv => Assert.Equal(kv.Value, kv.Key.BackColor));
        }
    }

    // The unit TAT table from a settings file, and GetUnitTAT's name defaults behind it.
    [Fact]
    public void UnitTatTableFromSettingsFile()
    {
        string szFile = Path.GetTempFileName();
        // Five lines: a "#" comment, a header, "101,12.5,25000" with a frequency, a blank line,
        // and "102;0" with a semicolon; only two of them count as unit entries.
        File.WriteAllLines(szFile, new[] { "# unit,TAT ms,frequency Hz", "Unit,TAT", "101,12.5,25000", "", "102;0" });
        try
        {
            using (CUnitSettings settings = new CUnitSettings())
            {
                settings.LoadSettings(szFile);
                Assert.Equal(2, settings.m_NumberUnitSettings);
                Assert.Equal(12.5, settings.GetUnitTAT(101));
                // The third field of the first entry becomes its frequency.
                Assert.Equal(25000.0, settings.m_UnitFreq[0]);
                // A unit number missing from the table gives 0.0.
                Assert.Equal(0.0, settings.GetUnitTAT(103));
                // A name absent from the file still gives 60 from GetUnitTAT's built-in name
                // defaults.
                Assert.Equal(60.0, settings.GetUnitTAT("HPR7"));
            }
        }
        finally
        {
            File.Delete(szFile);
        }
    }

    // A unit named with letters in the table: the lookup by number passes over it
    [Fact]
    public void UnitTatByNumberSkipsNamedUnits()
    {
        string szFile = Path.GetTempFileName();
        // The named entry comes first, so the numeric lookup has to pass it to reach 101.
        File.WriteAllLines(szFile, new[] { "HPR7,60", "101,12.5" });
        try
        {
            using (CUnitSettings settings = new CUnitSettings())
            {
                settings.LoadSettings(szFile);
                Assert.Equal(12.5, settings.GetUnitTAT(101));
            }
        }
        finally
        {
            File.Delete(szFile);
        }
    }

    // Marksman fix (Utilities menu): wrapped reply lines are rejoined and the stripped log holds only the kept lines.
    [Fact]
    public void MarksmanFixRejoinsWrappedLines()
    {
        string dir = Path.Combine(Path.GetTempPath(), "marksman" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string log = Path.Combine(dir, "log.txt");
        // ";KX3" continues the ">SP" reply on the line before it; "plain" is neither a reply nor a
        // continuation.
        File.WriteAllLines(log, new[] { "10:00:00 >SP:1201,R12", "10:00:01 ;KX3", "10:00:02 <SP", "10:00:03 plain" });
        new CDataManipulator().FixLogFileAndCreateNew(log);
        // The continuation is joined to its reply without its own timestamp, and "plain" loses its
        // timestamp. The output name is the log name without its extension plus "StrippedLog.txt".
        Assert.Equal(new[] { "10:00:00 >SP:1201,R12;KX3", "10:00:02 <SP", "plain" }, File.ReadAllLines(Path.Combine(dir, "logStrippedLog.txt")));
    }

    // Casius Jx/Jy (Utilities menu): fixes whose primary Jx/Jy match the comms log take the log's alternate fix.
    [Fact]
    public void CasiusFixesTakeTheLogsAlternateFix()
    {
        TestImages.EnsureDesktopFolder();
        string dir = Path.Combine(Path.GetTempPath(), "casius" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string cas = Path.Combine(dir, "run.xml"), log = Path.Combine(dir, "comms.txt");
        // Only the first entry's Jx 0.6, Jy 0 and QjSum 0.02 match the log's JX, JY and QJ values;
        // the second entry matches nothing.
        File.WriteAllText(cas, "<Casius><DataSet><AcousticData Jx=\"0.6\" Jy=\"0\" QjSum=\"0.02\"/><AcousticData Jx=\"0.1\" Jy=\"0.1\" QjSum=\"0.01\"/></DataSet></Casius>");
        // AJX, AJY and AQJ carry the alternate fix: 0.2, 0.6 and 0.05.
        File.WriteAllLines(log, new[] { ">MR:5510;R100;JX0.6;JY0.0;RT8;QJ0.02;AJX0.2;AJY0.6;ART7;AQJ0.05" });
        // The modal answers are queued in order: the Casius file first, then the comms log, then
        // null.
        var answers = new Queue<string>(new[] { cas, log });
        using (TestUnit.AnswerModals(() => answers.Count > 0 ? answers.Dequeue() : null))
        {
            string cwd = Environment.CurrentDirectory; // the file dialog moves it
            new CDataManipulator().ReplaceCasiusJxJyWithAlternate();
            // The saved directory is restored so later tests resolve relative paths as before.
            Environment.CurrentDirectory = cwd;
        }
        // The result is written beside the input, with "Alternate" appended to its path.
        var data = System.Xml.Linq.XDocument.Load(cas + "Alternate").Descendants("AcousticData").ToArray();
        Assert.Equal(new[] { "0.2", "0.6", "0.05" }, new[] { "Jx", "Jy", "QjSum" }.Select(a => data[0].Attribute(a).Value));
        Assert.Equal("0.1", data[1].Attribute("Jx").Value);
    }
}

// Stand-in for the maker's production database client (Mpdb.Client.MpdbClient and Mpdb.MpdbHelpers),
// which cannot be had: only the members the program calls, over a small store in one local XML file
// instead of the database server. The store is "connected" while its file exists. Its layout:
//   <Mpdb>
//     <Assembly SerialNumber="1234-5" Drawing="8315-000-01"/>
//     <TestProcedure Uid="1" Name="BT-8315-000-01" Revision="2">
//       <Test Uid="11" Number="2.01" Description="..." Lower="0" Upper="10"/>
//     </TestProcedure>
//     <Transducer Name="HYD-01" Type="eHydrophone" Calibration="-200.5" CalibratedUntil="2030-01-01" MinFrequency="0" MaxFrequency="0"/>
//     <Result SerialNumber="1234-5" TestUid="11" Pass="true" Value="1.5" Text="..." User="AB" Time="..."/>
//   </Mpdb>
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Mpdb.Client
{
    public class MpdbClient
    {
        public enum eTDCRType { eHydrophone, eProjector, eProjectorHVR, eProjectorLMI }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly string m_szStoreFile;
        private readonly object m_Lock = new object();

        /// <summary>The store is Mpdb\mpdb.xml under the user's application data folder.</summary>
        public MpdbClient()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mpdb"))
        {
        }

        /// <summary>The store is mpdb.xml in the given folder.</summary>
        public MpdbClient(string szFolder)
        {
            m_szStoreFile = Path.Combine(szFolder, "mpdb.xml");
        }

        public bool IsConnectedToDataBase()
        {
            return File.Exists(m_szStoreFile);
        }

        /// <summary>Drawing number of the assembly with this serial number; "" when none is registered.</summary>
        public bool FindAssembly(string szSerialNumber, out string szDrawingNumber)
        {
            XElement assembly = Load()?.Elements("Assembly").FirstOrDefault(a => (string)a.Attribute("SerialNumber") == szSerialNumber);
            szDrawingNumber = assembly == null ? "" : (string)assembly.Attribute("Drawing") ?? "";
            return assembly != null;
        }

        /// <summary>Uid of the highest revision of the named test procedure.</summary>
        public bool GetTestProcUidOfLatestTestProcedure(string szTestProcedure, out int nTestProcUid)
        {
            XElement proc = Load()?.Elements("TestProcedure").Where(p => (string)p.Attribute("Name") == szTestProcedure)
                .OrderByDescending(p => (int?)p.Attribute("Revision") ?? 0).FirstOrDefault();
            nTestProcUid = proc == null ? 0 : (int)proc.Attribute("Uid");
            return proc != null;
        }

        /// <summary>
        /// One row per test of the procedure: its uid, number, description and limits, with the last
        /// result saved for that test (DBNull when none).
        /// </summary>
        public bool GetLocalResultsDataTable(int nTestProcUid, out DataTable dt)
        {
            dt = null;
            XElement root = Load();
            XElement proc = root?.Elements("TestProcedure").FirstOrDefault(p => (int)p.Attribute("Uid") == nTestProcUid);
            if (proc == null)
                return false;
            dt = new DataTable("LocalResults");
            dt.Columns.Add("test_uid", typeof(int));
            dt.Columns.Add("test_number", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("lower_threshold", typeof(double));
            dt.Columns.Add("upper_threshold", typeof(double));
            dt.Columns.Add("serial_number", typeof(string));
            dt.Columns.Add("pass", typeof(bool));
            dt.Columns.Add("value", typeof(double));
            dt.Columns.Add("result_text", typeof(string));
            dt.Columns.Add("user", typeof(string));
            dt.Columns.Add("time", typeof(DateTime));
            foreach (XElement test in proc.Elements("Test"))
            {
                int nUid = (int)test.Attribute("Uid");
                XElement last = root.Elements("Result").LastOrDefault(r => (int)r.Attribute("TestUid") == nUid);
                dt.Rows.Add(nUid, (string)test.Attribute("Number"), (string)test.Attribute("Description") ?? "",
                    Number(test, "Lower"), Number(test, "Upper"),
                    (object)(string)last?.Attribute("SerialNumber") ?? DBNull.Value,
                    last == null ? (object)DBNull.Value : (bool)last.Attribute("Pass"),
                    last == null ? (object)DBNull.Value : Number(last, "Value"),
                    (object)(string)last?.Attribute("Text") ?? DBNull.Value,
                    (object)(string)last?.Attribute("User") ?? DBNull.Value,
                    last == null ? (object)DBNull.Value : DateTime.Parse((string)last.Attribute("Time"), Inv, DateTimeStyles.RoundtripKind));
            }
            return true;
        }

        public bool SaveSingleResultToMpdb(string szSerialNumber, int nTestUid, bool bPass, double dValue, string szText, string szUser)
        {
            lock (m_Lock)
            {
                XElement root = Load();
                if (root == null)
                    return false;
                root.Add(new XElement("Result",
                    new XAttribute("SerialNumber", szSerialNumber ?? ""), new XAttribute("TestUid", nTestUid),
                    new XAttribute("Pass", bPass), new XAttribute("Value", dValue.ToString("R", Inv)),
                    new XAttribute("Text", szText ?? ""), new XAttribute("User", szUser ?? ""),
                    new XAttribute("Time", DateTime.UtcNow.ToString("o", Inv))));
                root.Document.Save(m_szStoreFile);
                return true;
            }
        }

        /// <summary>Names of the transducers of this type whose calibration has not expired.</summary>
        public string[] ListCalibratedTDCRs(eTDCRType type)
        {
            XElement root = Load();
            if (root == null)
                return new string[0];
            return root.Elements("Transducer").Where(t => IsCalibrated(t, type, 0.0))
                .Select(t => (string)t.Attribute("Name")).ToArray();
        }

        /// <summary>
        /// True when the named transducer of this type holds an unexpired calibration covering the
        /// frequency (0 = any); gives its calibration value in dB (a hydrophone's receive sensitivity
        /// in dB re 1V/uPa, a projector's transmit response in dB re 1uPa/V @ 1m).
        /// </summary>
        public bool CheckTDCRCal(string szName, eTDCRType type, double dFrequency, out double dCalibration)
        {
            XElement tdcr = Load()?.Elements("Transducer").FirstOrDefault(t => (string)t.Attribute("Name") == szName && IsCalibrated(t, type, dFrequency));
            dCalibration = tdcr == null ? 0.0 : Number(tdcr, "Calibration");
            return tdcr != null;
        }

        private static bool IsCalibrated(XElement t, eTDCRType type, double dFrequency)
        {
            if ((string)t.Attribute("Type") != type.ToString())
                return false;
            string until = (string)t.Attribute("CalibratedUntil");
            if (until != null && DateTime.Parse(until, Inv) < DateTime.Today)
                return false;
            double dMin = Number(t, "MinFrequency"), dMax = Number(t, "MaxFrequency");
            return dFrequency == 0.0 || ((dMin == 0.0 || dFrequency >= dMin) && (dMax == 0.0 || dFrequency <= dMax));
        }

        private static double Number(XElement e, string name)
        {
            string s = (string)e.Attribute(name);
            return s == null ? 0.0 : double.Parse(s, Inv);
        }

        private XElement Load()
        {
            lock (m_Lock)
                return File.Exists(m_szStoreFile) ? XDocument.Load(m_szStoreFile).Root : null;
        }
    }
}

namespace Mpdb
{
    /// <summary>Look-ups in the table that MpdbClient.GetLocalResultsDataTable gives.</summary>
    public static class MpdbHelpers
    {
        public static bool GetTestUidByTestNumber(DataTable dt, string szTestNumber, out int nTestUid)
        {
            DataRow row = Find(dt, szTestNumber);
            nTestUid = row == null ? 0 : (int)row["test_uid"];
            return row != null;
        }

        /// <summary>The first out value is the lower limit, the second the upper limit.</summary>
        public static bool GetTestProcThresholds(DataTable dt, string szTestNumber, out double dLower, out double dUpper)
        {
            DataRow row = Find(dt, szTestNumber);
            dLower = row == null ? 0.0 : (double)row["lower_threshold"];
            dUpper = row == null ? 0.0 : (double)row["upper_threshold"];
            return row != null;
        }

        private static DataRow Find(DataTable dt, string szTestNumber)
        {
            return dt?.Rows.Cast<DataRow>().FirstOrDefault(r => (string)r["test_number"] == szTestNumber);
        }
    }
}

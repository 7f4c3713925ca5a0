// Stand-in for Ixmebex.Casius.Casius2XMLFile, the Casius2 export file library, which cannot be had:
// only the members the program calls. The file is XML; every <DataSet> element (at any depth) holds
// <AcousticData> elements whose Jx, Jy and QjSum are read from an attribute or a child element of
// that name. Everything else in the file is kept as loaded. CreateCasiusXMLFile writes the edited
// values back into the XML, and Save writes it out.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Ixmebex.Casius
{
    public class Casius2XMLFile
    {
        private XDocument m_Document = new XDocument(new XElement("Casius2"));

        public List<Casius2DataSet> DataSets { get; private set; } = new List<Casius2DataSet>();

        public Casius2XMLFile Load(string szFileName)
        {
            var file = new Casius2XMLFile { m_Document = XDocument.Load(szFileName) };
            file.DataSets = file.m_Document.Descendants("DataSet").Select(e => new Casius2DataSet(e)).ToList();
            return file;
        }

        public void CreateCasiusXMLFile()
        {
            foreach (Casius2DataSet dataSet in DataSets)
                foreach (Casius2AcousticData datum in dataSet.AcousticDataList)
                    datum.Write();
        }

        public void Save(string szFileName)
        {
            m_Document.Save(szFileName);
        }
    }

    public class Casius2DataSet
    {
        public List<Casius2AcousticData> AcousticDataList { get; }

        internal Casius2DataSet(XElement element)
        {
            AcousticDataList = element.Elements("AcousticData").Select(e => new Casius2AcousticData(e)).ToList();
        }
    }

    public class Casius2AcousticData
    {
        private readonly XElement m_Element;

        public double Jx { get; set; }
        public double Jy { get; set; }
        public double QjSum { get; set; }

        internal Casius2AcousticData(XElement element)
        {
            m_Element = element;
            Jx = Read("Jx");
            Jy = Read("Jy");
            QjSum = Read("QjSum");
        }

        private double Read(string name)
        {
            string s = (string)m_Element.Attribute(name) ?? (string)m_Element.Element(name);
            return s == null ? 0.0 : double.Parse(s, CultureInfo.InvariantCulture);
        }

        internal void Write()
        {
            WriteValue("Jx", Jx);
            WriteValue("Jy", Jy);
            WriteValue("QjSum", QjSum);
        }

        private void WriteValue(string name, double value)
        {
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            if (m_Element.Element(name) != null)
                m_Element.Element(name).Value = s;
            else
                m_Element.SetAttributeValue(name, s);
        }
    }
}

/*
 * Rewrites acoustic position data using values parsed from a comms log. One path loads a Casius2
 * file and a log, parses each log line into SUSBL records, and overwrites every acoustic datum
 * whose Jx and Jy exactly equal a record's with that record's alternate values, then saves a copy.
 * A second path reads a log, merges wrapped lines through CombineWrappedLines and writes the
 * result beside the input. ParseUSBLCommsLogData hands parsed records back to a caller. Each
 * method reads its whole file into a string array grown by one element per line, and
 * CParsedDetails.Parse decides which lines count as data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using Ixmebex.Casius;

public class CDataManipulator
{

    public CDataManipulator()
    {

    }

    /// <summary>
    /// Both dialogs must be accepted in turn; cancelling either ends the method with no change and
    /// no message.
    /// </summary>
    public void ReplaceCasiusJxJyWithAlternate()
    {
        // Counts matches, not errors: a datum matching several log records adds one per match.
        var nNumberOfErrors = 0;
        var casData = new Casius2XMLFile();
        var opfd = new OpenFileDialog();

        opfd.Title = "Select UnZipped Casius2 file";
        if (opfd.ShowDialog() == DialogResult.OK)
        {
            casData = casData.Load(opfd.FileName);
            var opfdLog = new OpenFileDialog();
            opfdLog.Title = "Select comms log";
            if (opfdLog.ShowDialog() == DialogResult.OK)
            {

                var pszResultsFileData = new string[0];
                SUSBL[] pX = new SUSBL[0];

                // Gates the whole rewrite: if no parsed line has a nonzero AJX value, the Casius2
                // file is left alone and only the error box appears.
                var boFoundAlternates = false;
                var srTextFile = File.OpenText(opfdLog.FileName);


                //load the entire log file into memory 
                if (srTextFile.EndOfStream != true)
                {
                    do 
                    {
                        Array.Resize(ref pszResultsFileData, pszResultsFileData.Length + 1);
                        pszResultsFileData[pszResultsFileData.Length - 1] = srTextFile.ReadLine();
                    } while (srTextFile.EndOfStream != true);
                }

                foreach (var pszLine in pszResultsFileData)
                {
                    var parsedDetails = new WelvoRia.CParsedDetails();
                    if (parsedDetails.Parse(pszLine))
                    {
                        //if there are data
                        if (0.0 != parsedDetails.AJXValue)
                        {
                            //we have received some Alternate fixes from the transponder, so start a new file
                            boFoundAlternates = true;
                        }
                        // Every parsed line is stored, including those whose alternate values are
                        // zero; only the flag above depends on AJX.
                        Array.Resize(ref pX, pX.Length + 1);
                        pX[pX.Length - 1] = new SUSBL();
                        pX[pX.Length - 1].jX = parsedDetails.JXValue;
                        pX[pX.Length - 1].jY = parsedDetails.JYValue;
                        pX[pX.Length - 1].nRT = parsedDetails.RTValue;
                        pX[pX.Length - 1].qJ = parsedDetails.QJSum;
                        pX[pX.Length - 1].ajX = parsedDetails.AJXValue;
                        pX[pX.Length - 1].ajY = parsedDetails.AJYValue;
                        pX[pX.Length - 1].anRT = parsedDetails.ARTValue;
                        pX[pX.Length - 1].aqJ = parsedDetails.AQJSum;
                    }
                };
                if (boFoundAlternates == true)
                {
                    //we have alternates lets fix the Casias file
                    foreach (var dataSet in casData.DataSets)
                    {
                        foreach (var datum in dataSet.AcousticDataList)
                        {
                            //lets find the relevant place in our results file
                            foreach (var pos in pX)
                            {
                                //sadly lets use the Jx and Jy as 
                                if ((datum.Jx == pos.jX) && (datum.Jy == pos.jY))
                                {
                                    //then we have the relevant bit
                                    //replace the Jx & Jy in the casius file with the aletrnate data
                                    datum.Jx = pos.ajX;
                                    datum.Jy = pos.ajY;
                                    datum.QjSum = pos.aqJ;
                                    nNumberOfErrors ++;
                                }
                            }
                        }
                    }

                    //now save the file
                    casData.CreateCasiusXMLFile();
                    // The suffix goes after the full name, extension included, so survey.xml is
                    // saved as survey.xmlAlternate. CreateCasiusXMLFile is called before Save.
                    casData.Save(opfd.FileName + "Alternate");
                    MessageBox.Show(@"Replacements made " + nNumberOfErrors, "Info");

                }
                else
                {
                    MessageBox.Show("no Alternate Jx Jy found", "Error");
                }
            }
        }
    }

    /// <summary>
    /// One parsed log line: the primary values and, in the fields prefixed with a, the alternate
    /// values copied from CParsedDetails.
    /// </summary>
    public class SUSBL
    {
        public double jX;
        public double jY;
        public double qJ;
        public double nRT;
        public double ajX;
        public double ajY;
        public double aqJ;
        public double anRT;
    }

    /// <summary>
    /// Writes a merged copy of a log next to it. Nothing is shown to the user, and write errors are
    /// not reported.
    /// </summary>
    public void FixLogFileAndCreateNew(string szFilename)
    {
        string[] pszResultsFileData = new string[0];

        const bool boTrue = true;

        String szFilenameOut;

        string szFilenameWithoutExtension;

        // A name with no dot gives -1 here, and Remove then throws ArgumentOutOfRangeException
        // before any file is opened.
        int nIndex = szFilename.LastIndexOf(".");
        szFilenameWithoutExtension = szFilename.Remove(nIndex);


        var srTextFile = File.OpenText(szFilename);

        // For C:\logs\run1.txt the output is C:\logs\run1StrippedLog.txt.
        szFilenameOut = szFilenameWithoutExtension + "StrippedLog.txt";
        StreamWriter srTextFileOut;
        // An existing output file is appended to, so running twice on the same log leaves the
        // merged text in it twice.
        if (File.Exists(szFilenameOut))
        {
            srTextFileOut = File.AppendText(szFilenameOut);
        }
        else
        {
            srTextFileOut = File.CreateText(szFilenameOut);
        }

        //load the entire log file into memory 
        if (srTextFile.EndOfStream != boTrue)
        {
            do 
            {
                Array.Resize(ref pszResultsFileData, pszResultsFileData.Length + 1);
                pszResultsFileData[pszResultsFileData.Length - 1] = srTextFile.ReadLine();
            } while (srTextFile.EndOfStream != boTrue);
        }
        // The return value is discarded; the array comes back merged and cut to its kept lines.
        CombineWrappedLines(ref pszResultsFileData);

        //lets save the file now it is fixed to the disc
        try
        {
            // Any exception while writing is swallowed and the loop stops. Both streams are still
            // closed afterwards.
            foreach (var pszLine in pszResultsFileData)
            {
                srTextFileOut.WriteLine(pszLine);
            }

        }
        catch (Exception)
        {
            //it didnt work
        }

        srTextFileOut.Close();
        srTextFile.Close();
    }

    /// <summary>
    /// If any line contains ",&gt;", returns 1 and leaves the array untouched. Otherwise returns 0
    /// after compacting the array in place: continuation lines are joined onto the preceding line,
    /// and lines outside a wrapped block lose their prefix up to the first space.
    /// </summary>
    public int CombineWrappedLines(ref string[] szFileLines)
    {
        bool boWrap = false;
        // A single ",>" anywhere in the file switches off all merging.
        foreach (var szLine in szFileLines)
        {
            if(szLine.Contains(",>"))
            {
                boWrap = true;
                break;
            }
        }
        // nLastStart always equals Resized - 1, the last kept slot. Resized never passes the read
        // position, so the in-place writes only overwrite entries already visited.
        if (!boWrap)
        {
            bool bStart = false;
            int Resized = 0;
            int nLastStart = -1;
            String _newTail;
            String szLine;

            int nCharPosition;
            foreach (var pszLine in szFileLines)
            {
                szLine = pszLine;
                nCharPosition = szLine.IndexOf(' ');

                // Lines with no space, or whose first character is a space, are dropped.
                if (nCharPosition > 0)
                {
                    _newTail = szLine.Remove(0, nCharPosition + 1);
                    // A tail with ">" opens a wrapped block. The whole line, prefix included, is
                    // kept, and following plain lines are joined to it until a line whose tail has
                    // "<".
                    if (_newTail.Contains(">"))
                    {
                        bStart = true;
                        szFileLines[Resized] = szLine;
                        Resized++;
                        nLastStart++;
                    }
                    else
                        if (_newTail.Contains("<"))
                        {
                            bStart = false;
                            szFileLines[Resized] = szLine;
                            Resized++;
                            nLastStart++;
                        }
                        else if (bStart == true)
                        {
                            // Only the tail is joined, with no separator. For example, "t1 >A,1"
                            // then "t2 23" becomes "t1 >A,123".
                            string strNewLine = szFileLines[nLastStart] + _newTail;
                            szFileLines[nLastStart] = strNewLine;

                        }
                        else
                        {
                            // Outside a block, a plain line is kept with its prefix and first
                            // space removed, so "t4 ping" becomes "ping".
                            szFileLines[Resized] = _newTail;
                            Resized++;
                            nLastStart++;
                        }
                }
            }

            // If no line was kept, the array keeps its original length and contents.
            if(Resized!=0)
                Array.Resize(ref szFileLines, Resized);

        }
        return (boWrap ? 1 : 0);
    }
    /// <summary>
    /// The array is passed by reference and replaced by the records parsed from the chosen log; the
    /// bool shows whether any line parsed.
    /// </summary>
    public bool ParseUSBLCommsLogData(ref SUSBL[] sUSBLPositions)
    {
        bool boFoundData = false;
        string[] pszResultsFileData = null;
        OpenFileDialog opfd = new OpenFileDialog();
        opfd.Title = "Select comms log";
        // On cancel the caller's array is left as it was and false is returned.
        if (opfd.ShowDialog() == DialogResult.OK)
        {
            pszResultsFileData = new string[0];
            sUSBLPositions = new SUSBL[0];


            var srTextFile = File.OpenText(opfd.FileName);
            if (srTextFile.EndOfStream != true)
            {
                do
                {
                    Array.Resize(ref pszResultsFileData, pszResultsFileData.Length + 1);
                    pszResultsFileData[pszResultsFileData.Length - 1] = srTextFile.ReadLine();


                } while (srTextFile.EndOfStream != true);
            }


            foreach (var pszLine in pszResultsFileData)
            {
                var parsedDetails = new WelvoRia.CParsedDetails();
                // Every line that parses is appended, whether or not its alternate values are
                // zero.
                if (parsedDetails.Parse(pszLine))
                {
                    boFoundData = true;
                    Array.Resize(ref sUSBLPositions, sUSBLPositions.Length + 1);
                    sUSBLPositions[sUSBLPositions.Length - 1] = new SUSBL();
                    sUSBLPositions[sUSBLPositions.Length - 1].jX = parsedDetails.JXValue;
                    sUSBLPositions[sUSBLPositions.Length - 1].jY = parsedDetails.JYValue;

                    sUSBLPositions[sUSBLPositions.Length - 1].nRT = parsedDetails.RTValue;
                    sUSBLPositions[sUSBLPositions.Length - 1].qJ = parsedDetails.QJSum;
                    sUSBLPositions[sUSBLPositions.Length - 1].ajX = parsedDetails.AJXValue;
                    sUSBLPositions[sUSBLPositions.Length - 1].ajY = parsedDetails.AJYValue;
                    sUSBLPositions[sUSBLPositions.Length - 1].anRT = parsedDetails.ARTValue;
                    sUSBLPositions[sUSBLPositions.Length - 1].aqJ = parsedDetails.AQJSum;
                }
            };
        }
        return boFoundData;

    }
}

/*
 * Parses one PFT reply line into paired X and Y series and a linear scale for them; the
 * constructor stores Parse's result in m_bValid.
 */
using System;
using System.Runtime.InteropServices;

namespace WelvoRia
{
    internal class CPFTCommand
    {
        public double[] pFreqScale; //Frequency Axis
        public double[] pFreqXmG;
        public double[] pFreqYmG;
        public bool m_bValid;
        public int m_nPoints;

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Parse(String szDataInputLine)
        {
            int i, j;
            int nDataStart = 2;
            // Used when no field contains N.
            int nSize = 512;
            double nStep;
            string[] pArray;
            string[] pArray2;

            if ((szDataInputLine.Contains("PFT:")) && (!szDataInputLine.Contains("FAILED")))
            {
                pArray = szDataInputLine.Split(new char[] { ',' });

                // A field containing N sets both the count and the data start, while a field
                // containing T only moves the data start. The last matching field wins, and the
                // header field with 'PFT:' itself matches T.
                for (i = 0; i < pArray.Length; i++)
                {
                    if (pArray[i].Contains("N"))
                    {
                        nDataStart = i + 1;
                        int iter = pArray[i].IndexOf("N");
                        // Removes everything through the first N, so 'N256' leaves '256'; a
                        // non-numeric remainder makes TryParse set nSize to 0.
                        pArray[i] = pArray[i].Remove(0, iter + 1);
                        int.TryParse(pArray[i], out nSize);
                        if (nSize < 0 || nSize > pArray.Length)
                        {
                            nSize = pArray.Length;  //Cannot hold more points than fields in the line
                        }
                    }
                    else if (pArray[i].Contains("T"))
                    {
                        nDataStart = i + 1;
                    }
                }

                Array.Resize<double>(ref this.pFreqXmG, nSize);
                Array.Resize<double>(ref this.pFreqYmG, nSize);

                int nCount = 0;
                // Each data field is 'X;Y', parsed with the current culture. A field without ';'
                // throws after X is written; the catch skips nCount++, so the next field
                // overwrites that slot. Once nCount reaches nSize, writes throw and the remaining
                // fields are dropped.
                for (i = nDataStart; i < pArray.Length; i++)
                {
                    try
                    {
                        pArray2 = pArray[i].Split(new char[] { ';' });
                        double nValue = 0;
                        if (double.TryParse(pArray2[0], out nValue))
                        {
                            pFreqXmG[nCount] = nValue;
                        }

                        nValue = 0;
                        if (double.TryParse(pArray2[1], out nValue))
                        {
                            pFreqYmG[nCount] = nValue;
                        }
                        nCount++;
                    }
                    catch (System.Exception) { }
                }
                Array.Resize<double>(ref this.pFreqScale, nSize);

                //Frequency Scale Calculate
                for (i = 0; i < nCount; i++)
                {
                    // Example: an nCount of 256 gives a step of 122.0703125 / 512 ≈ 0.2384, so the
                    // last entry is about 60.80.
                    nStep = 122.0703125 / (nCount << 1);
                    pFreqScale[i] = (i * nStep);
                }

                // Returns true for any accepted line, even when no pairs were read.
                return true;
            }

            return false;
        }

        //25-Sep-2024
        public CPFTCommand(string szText)
        {
            m_bValid = Parse(szText);
        }
    }
}

/*
 * Parses one FFT reply line into an array of spectrum values and a matching frequency axis, plus
 * gain, element index, and average and peak level. The constructor sets defaults and then stores
 * Parse's result in m_bValid. Parse rejects lines by keyword, scans the comma fields for GAIN, E1
 * to E7, SF and EF markers, and reads the semicolon-separated values from the field after GAIN, or
 * from field 4. It then builds pFreq in one of four layouts, chosen by an integer read from a
 * field that starts with F.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace WelvoRia
{ //27-Sep-2022 - Complete Rewrite to support legacy+current+future versions
    //x.x.x.25: 27-Sep-2022 - Rewrote & Fixed FFT to support ALL revisions (up to v2.6)
    // - $FFT:E7,F0000.000,F62500.000,G0045.33043,G0046.37418, .... ,C
    internal class CFFTCommand
    {
        /// <summary>
        /// Frequency for each stored value in pFFT; it is built after the values and has the same
        /// length.
        /// </summary>
        public double[] pFreq;
        public double[] pFFT;
        /// <summary>
        /// Spectrum bounds. Each accepted line resets them to 0 and 62500, SF and EF fields replace
        /// them, and layouts 1 and 2 overwrite them.
        /// </summary>
        public double m_nMinFrequency;
        public double m_nMaxFrequency;
        /// <summary>
        /// Mean of the stored values; it is NaN when none parse, because a double sum of 0 is
        /// divided by a count of 0.
        /// </summary>
        public double nAverageNoise;
        /// <summary>
        /// Largest stored value from index 11 onward, starting from 0, so a spectrum of only
        /// negative values gives 0.
        /// </summary>
        public double nMaxNoiseSpike;
        public int m_nGain;
        public bool m_bValid;
        public int m_nPoints;
        /// <summary>
        /// True when the raw line contains 'SN' anywhere.
        /// </summary>
        public bool m_bSpectralFFT; //25-Sep-2024
        /// <summary>
        /// The constructor sets this to 1, but each accepted Parse resets it to 0 unless an E1 to
        /// E7 field is present; a later E field overrides an earlier one.
        /// </summary>
        public int nElementIndex;

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Parse(string szDataInputLine)
        {
            string[] pArray;
            string[] pArray2;
            // Index of the comma field that holds the values when no GAIN field is present.
            int nDataStart = 4;
            int i, j;
            double nLocalSpan;

            // Rejects lines that lack 'FFT:' or that contain '?', FAILED, NO_REPLY, NO_DATA or
            // STOP; all these checks are case-sensitive.
            if ((!szDataInputLine.Contains("?")) &&
                (szDataInputLine.Contains("FFT:")) &&
                (!szDataInputLine.Contains("FAILED")) &&
                (!szDataInputLine.Contains("NO_REPLY")) &&
                (!szDataInputLine.Contains("NO_DATA")) &&
                (!szDataInputLine.Contains("STOP"))
                )
            {
                int nStartFreq = 0;
                m_bSpectralFFT = szDataInputLine.Contains("SN");    //25-Sep-2024
                m_nMinFrequency = 0;
                m_nMaxFrequency = 62500;
                pArray = szDataInputLine.Split(new char[] { ',' });
                nElementIndex = 0;
                // The GAIN test comes first, so a GAIN field is never read as an element or SF/EF
                // marker, and the last GAIN field sets nDataStart. SF and EF values accept
                // thousands separators, and a failed parse sets that bound to 0.
                for (int k = 0; k < pArray.Length; k++)
                {
                    if (pArray[k].Contains("GAIN"))
                    {
                        nDataStart = k + 1;
                    }
                    else if (pArray[k].Contains("E1"))
                    {
                        nElementIndex = 1;
                    }
                    else if (pArray[k].Contains("E2"))
                    {
                        nElementIndex = 2;
                    }
                    else if (pArray[k].Contains("E3"))
                    {
                        nElementIndex = 3;
                    }
                    else if (pArray[k].Contains("E4"))
                    {
                        nElementIndex = 4;
                    }
                    else if (pArray[k].Contains("E5"))
                    {
                        nElementIndex = 5;
                    }
                    else if (pArray[k].Contains("E6"))
                    {
                        nElementIndex = 6;
                    }
                    else if (pArray[k].Contains("E7"))
                    {
                        nElementIndex = 7;
                    }
                    else if (pArray[k].Contains("SF"))
                    {
                        double.TryParse(pArray[k].Replace("SF", ""), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out m_nMinFrequency);
                    }
                    else if (pArray[k].Contains("EF"))
                    {
                        double.TryParse(pArray[k].Replace("EF", ""), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out m_nMaxFrequency);
                    }
                }

                // With no field at nDataStart the line is rejected before it is indexed.
                if (nDataStart >= pArray.Length)
                {
                    return false;
                }

                pArray2 = pArray[nDataStart].Split(new char[] { ';' });

                // Sized for every semicolon entry and later shrunk to the number that parsed, so
                // pFFT holds the parsed values packed with no gaps.
                Array.Resize<double>(ref this.pFFT, pArray2.Length);

                int nCount = 0;
                nAverageNoise = 0;
                nMaxNoiseSpike = 0;
                for (i = 0; i < pArray2.Length; i++)
                {
                    try
                    {
                        double TempValue = 0;
                        if (Double.TryParse(pArray2[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempValue))
                        {
                            pFFT[nCount] = TempValue;
                            nAverageNoise += pFFT[nCount];
                            // The first 11 stored values (indices 0 to 10) are left out of the
                            // spike search.
                            if (pFFT[nCount] > nMaxNoiseSpike && nCount > 10)
                            {
                                nMaxNoiseSpike = pFFT[nCount];
                            }
                            nCount++;
                        }
                    }
                    catch (System.Exception) { }
                }

                Array.Resize<double>(ref this.pFFT, nCount);

                // Example: stored values 1, 2 and 3 sum to 6 and give an average of 2.
                nAverageNoise /= nCount;

                // Searches from index 1 for a field starting with GAIN, and the first one whose
                // remainder parses as an integer wins; a failed parse sets m_nGain to 0 and the
                // search goes on.
                for (i = 1; i < pArray.Length; i++)
                {
                    if (pArray[i].IndexOf("GAIN") == 0)
                    {
                        pArray[i] = pArray[i].Substring(4);
                        if (Int32.TryParse(pArray[i], out m_nGain))
                        {
                            break;  //Exit Loop
                        }
                    }
                }

                // nStartFreq comes from the first field after index 0 that starts with F and whose
                // remainder parses as a plain integer. 'F0000.000' fails because of its decimal
                // point, and each failure leaves nStartFreq at 0, so the default layout is used
                // unless a field such as 'F1' is present.
                for (j = 1; j < pArray.Length; j++)
                {
                    if (pArray[j].IndexOf("F") == 0)
                    {
                        pArray[j] = pArray[j].Substring(1);
                        if (Int32.TryParse(pArray[j], out nStartFreq))
                        {
                            break;  //Exit Loop
                        }
                    }
                }

                // A value other than -1, 0, 1 or 2 matches no branch, and pFreq keeps whatever
                // Resize left in it (0 in new slots).
                Array.Resize<double>(ref this.pFreq, nCount);

                //0 = default span, -1 = f=index ie fft[1].freq = 1
                if (nStartFreq == -1)  //freq=index
                {
                    for (i = 0; i < nCount; i++)
                    {
                        pFreq[i] = i;
                    }
                }
                else if (nStartFreq == 0)
                {
                    Array.Resize<double>(ref this.pFreq, pFFT.Length);
                    for (i = 0; i < nCount; i++)
                    {
                        nLocalSpan = m_nMinFrequency;
                        // Linear from the minimum up to, but not including, the maximum. Example:
                        // 0 to 62500 over 250 values gives a step of 250, so pFreq[1] is 250 and
                        // the last entry is 62250.
                        pFreq[i] = ((m_nMaxFrequency - nLocalSpan) * i / nCount) + nLocalSpan;
                    }
                }
                else if (nStartFreq == 1)
                {
                    // Layouts 1 and 2 replace any SF/EF bounds.
                    m_nMinFrequency = 0.0;
                    m_nMaxFrequency = 2 * 15625.0f;

                    nStartFreq = 26000;
                    // The step is truncated to an integer. Example: 125 values give 31250 / 125 =
                    // 250, and 26000 - 15625 is 10375, so pFreq runs 10375, 10625 and so on.
                    int nStep = (int)(m_nMaxFrequency / (nCount));											//x2 (writes only every odd bin) - x32 oversample = 250
                    for (i = 0, j = 0; i < nCount; i++, j += nStep)
                    {
                        pFreq[i] = nStartFreq + j - 15625;
                    }
                }
                else if (nStartFreq == 2)
                {
                    m_nMinFrequency = 0.0;
                    m_nMaxFrequency = 15625.0f;

                    nStartFreq = 7812;
                    // Example: 125 values give a step of 125, and the two 7812 terms cancel, so
                    // pFreq runs 0, 125, 250 and so on.
                    int nStep = (int)(m_nMaxFrequency / (nCount));											//x2 (writes only every odd bin) - x32 oversample = 250

                    for (i = 0, j = 0; i < nCount; i++, j += nStep)
                    {
                        pFreq[i] = nStartFreq + j - 7812;
                    }
                }

                // Equal to nCount, because pFFT was shrunk to the parsed count.
                m_nPoints = pFFT.Length;

                return true;
            }

            return false;
        }

        //25-Sep-2024
        public CFFTCommand(string szText)
        {
            // Defaults are set before Parse; a rejected line keeps them.
            m_nGain = 0;
            nElementIndex = 1;
            m_bValid = Parse(szText);
        }
    }
}

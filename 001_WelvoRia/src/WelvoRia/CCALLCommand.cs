/*
 * Parses one CALL reply line into per-record arrays of frequency, time offset, correlation,
 * signal-to-noise, level and per-element phase values, and builds a CSV text copy of them. The
 * constructor runs Parse once. Parse cuts the line so it starts at an optional TEMP field or at
 * the first 'F', splits it into comma-separated records, and reads each record's
 * semicolon-separated fields with the longest static pattern that matches. The phase-element count
 * comes from the first record and sizes the two-dimensional phase array. Every accepted call
 * resizes or replaces the same fields, so a second Parse on one object reuses them.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace WelvoRia
{ //27-Sep-2022 - Complete Rewrite to support legacy+current+future versions

    //13-June-2023: Added Support for Multiple Elements
    //27-Sep-2022: Complete Rewrite to support legacy+current+future versions
    //v2.4.0.21: Optimised and Cleaned Up
    //v2.6.0/v2.4.2.2: 13-Sep-2024: Modified To Support CALL TEMP
    //$CALL TEMP45,F37500.000,T0.000,XC-0.062,SNR5.530,DBV44.940,A0.000,B-0.771,C-7.682,D0.681
    //$CALL TEMP37,F37500;T20001633.000;XC-0.048;SNR5.774;DBV-205.881;A-1.226;B173.373;C-6.498;D-20.864
    //$CALL F37500.000,T136.000,XC-0.107,SNR9.203,DBV232.080,A0.000,B0.795,C7.612,D0.558

    internal class CCALLCommand
    {
        /// <summary>
        /// The eight patterns share the prefix F, T, XC, SNR, DBV, A and add named phase groups for
        /// 1, 2, 3, 4, 5, 7, 10 or 13 elements. None is anchored, so a record with more elements
        /// also matches every shorter pattern; that is why Parse tries them from the longest down.
        /// Fields inside a record must be separated by semicolons.
        /// </summary>
        private static Regex regexCALLrecord1Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord2Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord3Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord4Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*);D(?<D>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord5Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*);D(?<D>[-+]?\\d*.\\d*);E(?<E>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord7Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*);D(?<D>[-+]?\\d*.\\d*);E(?<E>[-+]?\\d*.\\d*);F(?<F>[-+]?\\d*.\\d*);G(?<G>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord10Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*);D(?<D>[-+]?\\d*.\\d*);E(?<E>[-+]?\\d*.\\d*);F(?<F>[-+]?\\d*.\\d*);G(?<G>[-+]?\\d*.\\d*);H(?<H>[-+]?\\d*.\\d*);I(?<I>[-+]?\\d*.\\d*);J(?<J>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex regexCALLrecord13Element = new Regex("F(?<Freq>[-+]?\\d*.\\d*);T(?<Time>[-+]?\\d*.\\d*);XC(?<XC>[-+]?\\d*.\\d*);SNR(?<SNR>[-+]?\\d*.\\d*);DBV(?<DBV>[-+]?\\d*.\\d*);A(?<A>[-+]?\\d*.\\d*);B(?<B>[-+]?\\d*.\\d*);C(?<C>[-+]?\\d*.\\d*);D(?<D>[-+]?\\d*.\\d*);E(?<E>[-+]?\\d*.\\d*);F(?<F>[-+]?\\d*.\\d*);G(?<G>[-+]?\\d*.\\d*);H(?<H>[-+]?\\d*.\\d*);I(?<I>[-+]?\\d*.\\d*);J(?<J>[-+]?\\d*.\\d*);K(?<K>[-+]?\\d*.\\d*);L(?<L>[-+]?\\d*.\\d*);M(?<M>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);



        /// <summary>
        /// pFreq through pDBVValue hold one value per comma-separated record, in record order,
        /// filled by index in Parse.
        /// </summary>
        public double[] pFreq;
        public double[] pTimeOffset;
        /// <summary>
        /// Indexed [element, record]; element 0 is phase A, and the first dimension is nElements as
        /// counted from the first record.
        /// </summary>
        public double[,] pPhaseOffset;
        public double[] pXCValue;
        public double[] pSNRValue;
        public double[] pDBVValue;
        /// <summary>
        /// After an accepted Parse, entry 0 is the fixed header row and each matched record adds
        /// one row after it.
        /// </summary>
        public string[] szCSVArray;
        /// <summary>
        /// Phase values per record: the first record's semicolon field count minus the five base
        /// fields, never below 0.
        /// </summary>
        public int nElements;
        /// <summary>
        /// Set only from a TEMP field; otherwise it keeps its previous value, which is 0 on a new
        /// object.
        /// </summary>
        public double m_CPUTemperature;

        /// <summary>
        /// Runs Parse once and discards its result, so a rejected line leaves every array field
        /// null.
        /// </summary>
        public CCALLCommand(string szText)
        {
            Parse(szText);
        }

        /// <summary>
        /// Returns true on every path, accepted or not, so the result tells callers nothing. A line
        /// is accepted only if it contains CALL and neither FAILED nor Failed; these checks are
        /// case-sensitive.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Parse(string szDataInputLine)
        {   //01-Oct-2022:Complete Rewrite
            // Flags naming the pattern that matched; they decide how many phase groups are read
            // further down.
            bool bElement13 = false, bElement10 = false, bElement7 = false, bElement5 = false;
            bool bElement4 = false, bElement3 = false, bElement2 = false;
            string[] pElements1, pElements2;
            // Becomes 1 when the first comma field is a TEMP field, so records start at field
            // index 1.
            int startOfData = 0;

            if ((szDataInputLine.Contains("CALL") && !szDataInputLine.Contains("FAILED") && !szDataInputLine.Contains("Failed")))
            {

                StringBuilder sb = new StringBuilder();
                sb.Append("Frequency,Time offset in microseconds,Correlation,Signal to noise,Signal level,Phase ElementA,Phase ElementB,Phase ElementC,Phase ElementD,Phase ElementE");

                // Resizing to length 1 keeps one slot and drops any data rows from a previous
                // call; the header is then written into it, so each accepted call starts the CSV
                // afresh.
                Array.Resize<string>(ref this.szCSVArray, 1);
                szCSVArray[0] = sb.ToString();



                //CheckSum isn't critical - and won't break anything - because the Regex matches will just fail

                int isTemp = szDataInputLine.IndexOf("TEMP");
                if (isTemp >= 0)
                {
                    // Dropping everything before TEMP makes the first comma field 'TEMP<n>', e.g.
                    // '$CALL TEMP37,F37500;...' becomes 'TEMP37,F37500;...'.
                    szDataInputLine = szDataInputLine.Substring(isTemp);
                }
                else
                {
                    // '$CALL' contains no F, so for '$CALL F37500.000,...' the cut starts at the
                    // frequency field; with no F at all the line is kept whole.
                    int quadPart = szDataInputLine.IndexOf("F");    //11/10/17 - v1.3.0-QUAD - Remove NO_APM:
                    if (quadPart >= 0)
                    {
                        szDataInputLine = szDataInputLine.Substring(quadPart);
                    }
                }

                // Each comma-separated field is one record, and that record's own fields are
                // separated by semicolons.
                pElements1 = szDataInputLine.Split(new char[] { ',' });
                int isTemp1 = pElements1[0].IndexOf("TEMP");
                if (isTemp1 >= 0)
                {
                    // Removes everything up to and including 'TEMP', so 'TEMP37' becomes '37'; if
                    // that text does not parse, TryParse sets m_CPUTemperature to 0.
                    pElements1[0] = pElements1[0].Substring(isTemp1+4);
                    double.TryParse(pElements1[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m_CPUTemperature);
                    startOfData = 1;    //New Layout with TEMP;
                }

                // One slot per record after any TEMP field. Example: 'TEMP37,F37500;...;D-20.864'
                // splits into 2 fields, and 2 minus startOfData 1 gives length 1. Resize keeps
                // earlier values in the slots it retains.
                Array.Resize<double>(ref this.pFreq, (pElements1.Length - startOfData));
                Array.Resize<double>(ref this.pTimeOffset, (pElements1.Length - startOfData));
                Array.Resize<double>(ref this.pXCValue, (pElements1.Length - startOfData));
                Array.Resize<double>(ref this.pSNRValue, (pElements1.Length - startOfData));
                Array.Resize<double>(ref this.pDBVValue, (pElements1.Length - startOfData));

                // Only the first record is split here; the element count taken from it is applied
                // to every record.
                pElements2 = pElements1[startOfData].Split(new char[] { ';' });

                // Five base fields (F, T, XC, SNR, DBV) come before the phase values. Example:
                // 'F37500;T20001633.000;XC-0.048;SNR5.774;DBV-205.881;A-1.226;B173.373;C-6.498;D-20.864'
                // has 9 fields, giving 4 elements; a record with 5 or fewer fields gives 0.
                nElements = Math.Max(0, pElements2.Length - 5);
                // A new array on each call, so phase values from a previous Parse are not kept.
                pPhaseOffset = new double[nElements, (pElements1.Length - startOfData)];



                // i indexes the output arrays and i + startOfData indexes the input fields, so
                // output slot 0 is the first record after any TEMP field.
                for (int i = 0; (i + startOfData) < pElements1.Length; i++)
                {
                    Match MC;

                    // Longest pattern first, because a shorter unanchored pattern would also match
                    // this record and read too few phase groups.
                    if (regexCALLrecord13Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord13Element.Match(pElements1[(i + startOfData)]);
                        bElement13 = true;
                    }
                    else if (regexCALLrecord10Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord10Element.Match(pElements1[(i + startOfData)]);
                        bElement10 = true;
                    }
                    else if (regexCALLrecord7Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord7Element.Match(pElements1[(i + startOfData)]);
                        bElement7 = true;
                    }
                    else if (regexCALLrecord5Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord5Element.Match(pElements1[(i + startOfData)]);
                        bElement5 = true;
                    }
                    else if (regexCALLrecord4Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord4Element.Match(pElements1[(i + startOfData)]);
                        bElement4 = true;
                    }
                    else if (regexCALLrecord3Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord3Element.Match(pElements1[(i + startOfData)]);
                        bElement3 = true;
                    }
                    else if (regexCALLrecord2Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord2Element.Match(pElements1[(i + startOfData)]);
                        bElement2 = true;
                    }
                    else if (regexCALLrecord1Element.IsMatch(pElements1[(i + startOfData)]))
                    {
                        MC = regexCALLrecord1Element.Match(pElements1[(i + startOfData)]);
                    }
                    else
                    {
                        // A record that matches no pattern gets no values and no CSV row, and its
                        // array slots stay as they were.
                        continue;
                    }

                    // When a group is empty or does not parse, TryParse writes 0 into the slot.
                    Double.TryParse(MC.Groups["Freq"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pFreq[i]);
                    Double.TryParse(MC.Groups["Time"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pTimeOffset[i]);
                    Double.TryParse(MC.Groups["XC"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pXCValue[i]);
                    Double.TryParse(MC.Groups["SNR"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pSNRValue[i]);
                    Double.TryParse(MC.Groups["DBV"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pDBVValue[i]);

                    // Every pattern has group A, so phase A is read without a check.
                    Double.TryParse(MC.Groups["A"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[0, i]);

                    // Each nested level reads the groups its pattern adds: B, C, D and E one at a
                    // time, then F and G for 7 elements, H to J for 10 and K to M for 13.
                    if (bElement2 || bElement3 || bElement4 || bElement5 || bElement7 || bElement10 || bElement13)
                    {
                        Double.TryParse(MC.Groups["B"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[1, i]);

                        if (bElement3 || bElement4 || bElement5 || bElement7 || bElement10 || bElement13)
                        {
                            Double.TryParse(MC.Groups["C"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[2, i]);

                            if (bElement4 || bElement5 || bElement7 || bElement10 || bElement13)
                            {
                                Double.TryParse(MC.Groups["D"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[3, i]);

                                if (bElement5 || bElement7 || bElement10 || bElement13)
                                {
                                    Double.TryParse(MC.Groups["E"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[4, i]);

                                    if (bElement7 || bElement10 || bElement13)
                                    {
                                        Double.TryParse(MC.Groups["F"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[5, i]);

                                        Double.TryParse(MC.Groups["G"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[6, i]);

                                        if (bElement10 || bElement13)
                                        {
                                            Double.TryParse(MC.Groups["H"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[7, i]);

                                            Double.TryParse(MC.Groups["I"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[8, i]);

                                            Double.TryParse(MC.Groups["J"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[9, i]);

                                            if (bElement13)
                                            {
                                                Double.TryParse(MC.Groups["K"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[10, i]);

                                                Double.TryParse(MC.Groups["L"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[11, i]);

                                                Double.TryParse(MC.Groups["M"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out pPhaseOffset[12, i]);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }

                    //CSV
                    StringBuilder sbLine = new StringBuilder();
                    // Five base columns, then one column per phase element up to nElements, in the
                    // same order as the arrays.
                    sbLine.AppendFormat("{0},{1},{2},{3},{4}", pFreq[i], pTimeOffset[i], pXCValue[i], pSNRValue[i], pDBVValue[i]);

                    for (int j = 0; j < nElements; j++)
                    {
                        sbLine.AppendFormat(",{0}", pPhaseOffset[j, i]);
                    }

                    // The CSV array grows by one per matched record, so its length is the matched
                    // record count plus one for the header.
                    Array.Resize<string>(ref this.szCSVArray, (szCSVArray.Length + 1));
                    szCSVArray[(szCSVArray.Length - 1)] = sbLine.ToString();

                }//For Loop
            }

            return true;
        }
    }
}

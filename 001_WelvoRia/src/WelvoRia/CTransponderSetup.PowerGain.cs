/*
 * Turns a unit type plus a range and a baseline into a set of integer settings, written through
 * caller-supplied pointers, and flags when those distances pass per-type limits.
 * ReturnPowerGainSettingsBasedOnRange picks each value from a stepped threshold table for each
 * unit type. In the LBL Positioning scenario, for the types that take part, a second table keyed
 * on the baseline replaces some outputs and combines the gain through SnapGain.
 * IsBeyondExpectedRange reads the m_eUnitType field, clears and then sets the shared flags
 * m_bBeyondExpectedRange and m_bBeyondExpectedBaseline, and returns the flag or flags that matter
 * for the current scenario. The two methods share m_bBeyondExpectedBaseline: the first can set it
 * for one unit type, but the second always clears it first, so a later IsBeyondExpectedRange call
 * discards that mark.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WelvoRia 
{
    public partial class CTransponderSetup : UserControl
    {
        /// <summary>
        /// The return value is marshalled as a one-byte bool for interop callers. Every pointer
        /// must be valid and writable. nRXW is written on every path. The other five outputs are
        /// written only when the method returns true, so on false the caller keeps whatever values
        /// they already held.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ReturnPowerGainSettingsBasedOnRange(int nRange, int nBaseline, EUnitType eType, int* nNPL, int* nTPL, int* nSPL, int* nLG, int* nBLK, int* nRXW)
        {
            // Result of the call; it stays true for every unit type that has a table and becomes
            // false only in the final unsupported case.
            bool flag = true;
            // True when the LBL Positioning scenario is active and the unit type takes part in it.
            // It makes nRXW follow the baseline and turns on the baseline override block inside
            // each eligible case.
            bool flag2 = false;
            // Baseline-derived gain. It is assigned only inside the override blocks, where every
            // branch sets it before SnapGain reads it.
            int nGain;
            // The scenario test is an exact, case-sensitive text match on the combo box. The two
            // excluded types always take nRXW from the range, even in LBL mode.
            if (this.m_ScenarioType.Text == "LBL Positioning" && eType != EUnitType.IXSea_Oceano && eType != EUnitType.IXBlue_GPS_Virtual_Transponder)
            {
                // Entering this branch is the only place flag2 becomes true, so the later override
                // blocks run only for the LBL scenario and the non-excluded types.
                flag2 = true;
                // Inclusive upper bounds are checked in ascending order, and the first match wins.
                // For example, baseline 2500 fails 100, 500, 1000 and 2000, then passes 3000,
                // giving 4800. Baseline 5500 reaches the last branch and gets 7600 because it is
                // not above 6000. Baseline 7000 gets 10000.
                if (nBaseline <= 100)
                {
                    *nRXW = 800;
                }
                else if (nBaseline <= 500)
                {
                    *nRXW = 1600;
                }
                else if (nBaseline <= 1000)
                {
                    *nRXW = 2000;
                }
                else if (nBaseline <= 2000)
                {
                    *nRXW = 3600;
                }
                else if (nBaseline <= 3000)
                {
                    *nRXW = 4800;
                }
                else if (nBaseline <= 4000)
                {
                    *nRXW = 6000;
                }
                else if (nBaseline <= 5000)
                {
                    *nRXW = 7600;
                }
                else
                {
                    *nRXW = ((nBaseline > 6000) ? 10000 : 7600);
                }
            }
            else if (nRange <= 100)
            {
                *nRXW = 800;
            }
            else if (nRange <= 500)
            {
                *nRXW = 1600;
            }
            else if (nRange <= 1000)
            {
                *nRXW = 2000;
            }
            else if (nRange <= 2000)
            {
                *nRXW = 3600;
            }
            else if (nRange <= 3000)
            {
                *nRXW = 4800;
            }
            else if (nRange <= 4000)
            {
                *nRXW = 6000;
            }
            else if (nRange <= 5000)
            {
                *nRXW = 7600;
            }
            else
            {
                *nRXW = ((nRange > 6000) ? 10000 : 7600);
            }
            // Each supported case fills nNPL, nSPL, nTPL, nLG and nBLK from a range table of
            // inclusive upper bounds checked in ascending order. A zero or negative range always
            // lands in the first row. nRXW has already been set above, and no case changes it.
            switch (eType)
            {
                // Nine rows. The row for range zero or below repeats the values of the 51 to 100
                // row. In the two longest-range rows nTPL stays at 190 while nNPL and nSPL climb
                // to 193 and 196, and nBLK moves from 100 to 500 above 2000.
                case EUnitType.EvoLogics_USBL_S2S_18_34:
                    // Example: range 1500 fails 0, 25, 50, 100, 500 and 1000, then passes 2000.
                    // That gives nNPL, nSPL and nTPL 190, nLG 26 and nBLK 100.
                    if (nRange <= 0)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 193;
                        *nSPL = 193;
                        *nTPL = 190;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 190;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // In LBL mode only nNPL, nBLK and the gain are replaced from the baseline;
                    // nSPL and nTPL keep their range-based values. Example: range 1500 and
                    // baseline 2500 give nNPL 193 and nBLK 500, keep nSPL and nTPL at 190, and set
                    // nLG to SnapGain(26, 34).
                    if (flag2)
                    {
                        // The baseline rows reuse the nNPL, gain and nBLK columns of the range
                        // table above with the same bounds, so equal range and baseline produce
                        // the same values here.
                        if (nBaseline <= 0)
                        {
                            *nNPL = 187;
                            // For baseline zero or below, the gain comes from the same row values
                            // as the 51 to 100 row, just as in the range table.
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 166;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 166;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 187;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 187;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 187;
                            nGain = 20;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 190;
                            nGain = 26;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 193;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else
                        {
                            // Only this unit type marks the baseline here. It is marked above
                            // 3000, while IsBeyondExpectedRange uses 4000 for this type and clears
                            // the flag on entry, so this mark lasts only until that method next
                            // runs.
                            m_bBeyondExpectedBaseline = true;
                            *nNPL = 196;
                            // The largest gain in this type's table also covers every baseline
                            // above 3000, with no upper limit.
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Leaving the switch here keeps flag true, and the override result stands as
                    // the final output.
                    break;
                // Eleven rows, reaching further than the previous type, with the top bound at
                // 5000. The 51 to 100 row uses gain 0. In the top two rows nTPL holds at 196 while
                // nNPL and nSPL rise to 199 and 202, and nLG tops out at 40 for both.
                case EUnitType.EvoLogics_USBL_S2S_10_16:
                    // Example: range 4500 passes the 5000 bound after failing 4000, giving nNPL
                    // and nSPL 199, nTPL 196, nLG 40 and nBLK 500.
                    if (nRange <= 0)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 0;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 196;
                        *nLG = 26;
                        *nBLK = 500;
                    }
                    else if (nRange <= 4000)
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 196;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else if (nRange <= 5000)
                    {
                        *nNPL = 199;
                        *nSPL = 199;
                        *nTPL = 196;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 202;
                        *nSPL = 202;
                        *nTPL = 196;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // LBL override for this type. It follows the same pattern as the first case:
                    // nNPL, nBLK and the gain come from the baseline, and nSPL and nTPL stay
                    // range-based. Unlike the first case, no baseline flag is set here.
                    if (flag2)
                    {
                        // Example: baseline 80 fails 0, 25 and 50 and passes 100, giving nNPL 190,
                        // gain 0 and nBLK 100. nLG becomes SnapGain of the range-based nLG and 0.
                        if (nBaseline <= 0)
                        {
                            *nNPL = 190;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 169;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 169;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 190;
                            // A zero gain in this row is taken as is and passed to SnapGain like
                            // any other value.
                            nGain = 0;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 190;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 190;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 190;
                            nGain = 20;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 196;
                            // Above 2000 the baseline moves nNPL to 196 and nBLK to 500 in the
                            // same step, matching the range table's switch point.
                            nGain = 26;
                            *nBLK = 500;
                        }
                        else if (nBaseline <= 4000)
                        {
                            *nNPL = 196;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else if (nBaseline <= 5000)
                        {
                            *nNPL = 199;
                            nGain = 40;
                            *nBLK = 500;
                        }
                        else
                        {
                            *nNPL = 202;
                            // The top two rows share gain 40 and differ only in nNPL, 199 versus
                            // 202.
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Exits with flag still true.
                    break;
                // Nine rows. Here the row for range zero or below matches the 101 to 500 row (181
                // and gain 14), not the 51 to 100 row. From range 1001 upward nTPL stays at 181
                // while nNPL and nSPL move to 187.
                case EUnitType.SonULM_S2S_6_16:
                    // Example: range 700 passes the 1000 bound, giving nNPL, nSPL and nTPL 181,
                    // nLG 20 and nBLK 100.
                    if (nRange <= 0)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 181;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 181;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 181;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // LBL override for this type. nNPL, nBLK and the gain follow the baseline,
                    // nSPL and nTPL keep their range values, and nLG becomes SnapGain of the
                    // range-based value and the baseline gain.
                    if (flag2)
                    {
                        if (nBaseline <= 0)
                        {
                            *nNPL = 181;
                            // Zero or negative baseline takes gain 14, matching this type's range
                            // table rather than the 6 used by the first two types.
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 166;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 166;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 181;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 181;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 181;
                            nGain = 20;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 187;
                            nGain = 26;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 187;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else
                        {
                            *nNPL = 187;
                            // Every baseline above 3000 lands here, so nNPL holds at 187 across
                            // the top three bands.
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Exits with flag still true.
                    break;
                // Ten rows. The zero-or-below row matches the 101 to 500 row. nLG stays at 26
                // across both the 1001 to 2000 and 2001 to 3000 bands; only nNPL, nSPL and nBLK
                // step up at 2000. nTPL stays at 187 from 2001 upward.
                case EUnitType.Ixmebex_Micro_Ranger_ShortBase:
                    // Example: range 3500 passes the 4000 bound, giving nNPL and nSPL 193, nTPL
                    // 187, nLG 34 and nBLK 500.
                    if (nRange <= 0)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 0;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 187;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 193;
                        *nSPL = 193;
                        *nTPL = 187;
                        *nLG = 26;
                        *nBLK = 500;
                    }
                    else if (nRange <= 4000)
                    {
                        *nNPL = 193;
                        *nSPL = 193;
                        *nTPL = 187;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 193;
                        *nSPL = 193;
                        *nTPL = 187;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // LBL override for this type, built on the same pattern. Only nNPL, nBLK and,
                    // through SnapGain, nLG follow the baseline.
                    if (flag2)
                    {
                        if (nBaseline <= 0)
                        {
                            *nNPL = 187;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 169;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 169;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 187;
                            // Gain 0 for baselines of 51 to 100, mirroring the range table row.
                            nGain = 0;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 187;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 187;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 187;
                            nGain = 26;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 193;
                            // The gain repeats 26 from the previous band; crossing 2000 changes
                            // only nNPL and nBLK.
                            nGain = 26;
                            *nBLK = 500;
                        }
                        else if (nBaseline <= 4000)
                        {
                            *nNPL = 193;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else
                        {
                            *nNPL = 193;
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Exits with flag still true.
                    break;
                // Twelve rows, the only table with a separate band between 5000 and 6000. It has
                // no LBL override block, because the scenario check at the top never sets flag2
                // for this type. Even in the LBL scenario, every output, nRXW included, follows
                // the range.
                case EUnitType.IXSea_Oceano:
                    // Example: range 6500 exceeds 6000 and takes the final row: nNPL and nSPL 199,
                    // nTPL 190, nLG 64 and nBLK 500.
                    if (nRange <= 0)
                    {
                        *nNPL = 178;
                        *nSPL = 178;
                        *nTPL = 178;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 169;
                        *nSPL = 169;
                        *nTPL = 169;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 178;
                        *nSPL = 178;
                        *nTPL = 178;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 178;
                        *nSPL = 178;
                        *nTPL = 178;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 184;
                        *nSPL = 184;
                        *nTPL = 184;
                        *nLG = 34;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 184;
                        *nSPL = 184;
                        *nTPL = 184;
                        *nLG = 40;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 190;
                        *nLG = 46;
                        *nBLK = 500;
                    }
                    else if (nRange <= 4000)
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 190;
                        *nLG = 46;
                        *nBLK = 500;
                    }
                    else if (nRange <= 5000)
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 190;
                        *nLG = 54;
                        *nBLK = 500;
                    }
                    else if (nRange <= 6000)
                    {
                        *nNPL = 196;
                        *nSPL = 196;
                        *nTPL = 190;
                        *nLG = 60;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 199;
                        *nSPL = 199;
                        *nTPL = 190;
                        *nLG = 64;
                        *nBLK = 500;
                    }
                    // Exits with flag still true.
                    break;
                // Ignores range and baseline for the five main outputs and reuses the last stored
                // command, if any. This type is not excluded from LBL mode, so nRXW may still
                // follow the baseline.
                case EUnitType.Manual:
                    {
                        // Copies the field into a local so the null test and the first read use
                        // the same reference.
                        CCSCommand lastCSCommand = m_LastCSCommand;
                        // With no stored command, falls back to fixed defaults of 160 for the
                        // three levels, gain 20 and nBLK 80.
                        if (lastCSCommand != null)
                        {
                            *nNPL = lastCSCommand.nNPL;
                            *nSPL = m_LastCSCommand.nSPL;
                            *nTPL = m_LastCSCommand.nTPL;
                            *nLG = m_LastCSCommand.nLG;
                            *nBLK = m_LastCSCommand.nBLK;
                        }
                        else
                        {
                            *nNPL = 160;
                            *nSPL = 160;
                            *nTPL = 160;
                            *nLG = 20;
                            *nBLK = 80;
                        }
                        // Exits with flag still true, so Manual always reports success.
                        break;
                    }
                // Nine rows. The zero-or-below row matches the 101 to 500 row. The 51 to 100 row
                // drops nNPL to 178. nTPL holds at 184 from 1001 upward while nNPL and nSPL keep
                // rising.
                case EUnitType.NOC_HLF5_beacon:
                    // Example: range 2500 passes the 3000 bound, giving nNPL and nSPL 190, nTPL
                    // 184, nLG 34 and nBLK 500.
                    if (nRange <= 0)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 178;
                        *nSPL = 178;
                        *nTPL = 178;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 184;
                        *nSPL = 184;
                        *nTPL = 184;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 184;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 184;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 190;
                        *nSPL = 190;
                        *nTPL = 184;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // LBL override for this type. nNPL, nBLK and the SnapGain input come from the
                    // baseline, while nSPL and nTPL stay range-based.
                    if (flag2)
                    {
                        // The bounds and values repeat this type's range table, so a baseline
                        // equal to the range reproduces the same nNPL and nBLK.
                        if (nBaseline <= 0)
                        {
                            *nNPL = 181;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 166;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 166;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 178;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 181;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 184;
                            nGain = 20;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 187;
                            nGain = 26;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 190;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else
                        {
                            *nNPL = 190;
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Exits with flag still true.
                    break;
                // This table matches the previous type's table up to range 2000. Above that, nNPL
                // rises to 193 and then 196, while nSPL stays at 190. This is the only table where
                // nNPL and nSPL part in the top bands.
                case EUnitType.NOC_HLF6_responder:
                    // Example: range 3500 takes the last row: nNPL 196, nSPL 190, nTPL 184, nLG 40
                    // and nBLK 500.
                    if (nRange <= 0)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 25)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 50)
                    {
                        *nNPL = 166;
                        *nSPL = 166;
                        *nTPL = 166;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 100)
                    {
                        *nNPL = 178;
                        *nSPL = 178;
                        *nTPL = 178;
                        *nLG = 6;
                        *nBLK = 100;
                    }
                    else if (nRange <= 500)
                    {
                        *nNPL = 181;
                        *nSPL = 181;
                        *nTPL = 181;
                        *nLG = 14;
                        *nBLK = 100;
                    }
                    else if (nRange <= 1000)
                    {
                        *nNPL = 184;
                        *nSPL = 184;
                        *nTPL = 184;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    else if (nRange <= 2000)
                    {
                        *nNPL = 187;
                        *nSPL = 187;
                        *nTPL = 184;
                        *nLG = 26;
                        *nBLK = 100;
                    }
                    else if (nRange <= 3000)
                    {
                        *nNPL = 193;
                        *nSPL = 190;
                        *nTPL = 184;
                        *nLG = 34;
                        *nBLK = 500;
                    }
                    else
                    {
                        *nNPL = 196;
                        *nSPL = 190;
                        *nTPL = 184;
                        *nLG = 40;
                        *nBLK = 500;
                    }
                    // LBL override. Because nSPL is not touched here, it keeps the range-based 190
                    // even when the baseline drives nNPL to 193 or 196.
                    if (flag2)
                    {
                        if (nBaseline <= 0)
                        {
                            *nNPL = 181;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 25)
                        {
                            *nNPL = 166;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 50)
                        {
                            *nNPL = 166;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 100)
                        {
                            *nNPL = 178;
                            nGain = 6;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 500)
                        {
                            *nNPL = 181;
                            nGain = 14;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 1000)
                        {
                            *nNPL = 184;
                            nGain = 20;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 2000)
                        {
                            *nNPL = 187;
                            nGain = 26;
                            *nBLK = 100;
                        }
                        else if (nBaseline <= 3000)
                        {
                            *nNPL = 193;
                            nGain = 34;
                            *nBLK = 500;
                        }
                        else
                        {
                            *nNPL = 196;
                            // Every baseline above 3000 lands here, with no further step.
                            nGain = 40;
                            *nBLK = 500;
                        }
                        *nLG = SnapGain(*nLG, nGain);
                    }
                    // Exits with flag still true.
                    break;
                // Three unit types share a two-row table split at range 50, and a zero or negative
                // range takes the first row. There is no override block, so in LBL mode only nRXW
                // follows the baseline.
                case EUnitType.Ixmebex_Micro_Ranger_LongBase:
                case EUnitType.IXBlue_CX:
                case EUnitType.RJE_ABSIS_Mini:
                    // Example: range 60 fails the 50 bound, giving nNPL and nSPL 184, nTPL 172,
                    // nLG 20 and nBLK 100. Range 50 gives 172 throughout with gain 0.
                    if (nRange <= 50)
                    {
                        *nNPL = 172;
                        *nSPL = 172;
                        *nTPL = 172;
                        *nLG = 0;
                        *nBLK = 100;
                    }
                    else
                    {
                        *nNPL = 184;
                        *nSPL = 184;
                        *nTPL = 172;
                        *nLG = 20;
                        *nBLK = 100;
                    }
                    break;
                // This type and any unlisted value return false. nRXW has already been written
                // from the range, but the other five outputs are left as the caller passed them.
                case EUnitType.IXBlue_GPS_Virtual_Transponder:
                default:
                    flag = false;
                    break;
            }
            // True for every type with a table, false only for the unsupported case above.
            return flag;
        }

        /// <summary>
        /// Judges the unit in the m_eUnitType field, not a passed-in type, so it can disagree with
        /// a ReturnPowerGainSettingsBasedOnRange call made with a different eType. The result is
        /// marshalled as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBeyondExpectedRange(int nRange, int nBaseline)
        {
            // Both flags are cleared first, so a mark left by an earlier call, or by the baseline
            // branch in the settings method, never survives into this result.
            m_bBeyondExpectedRange = false;
            m_bBeyondExpectedBaseline = false;
            // Each limit is exclusive: a distance equal to the limit is still in range. Manual and
            // any unlisted type leave both flags false.
            switch (m_eUnitType)
            {
                // Range and baseline above 4000 are both flagged. The early break inside the
                // baseline test exits the same way as the break after it.
                case EUnitType.EvoLogics_USBL_S2S_18_34:
                case EUnitType.Ixmebex_Micro_Ranger_ShortBase:
                case EUnitType.NOC_HLF6_responder:
                    if (nRange > 4000)
                    {
                        m_bBeyondExpectedRange = true;
                    }
                    if (nBaseline > 4000)
                    {
                        m_bBeyondExpectedBaseline = true;
                        break;
                    }
                    break;
                // The range limit here is 6000 while the baseline limit stays at 4000. Example:
                // range 5000 with baseline 4500 flags only the baseline.
                case EUnitType.EvoLogics_USBL_S2S_10_16:
                case EUnitType.IXSea_Oceano:
                    if (nRange > 6000)
                    {
                        m_bBeyondExpectedRange = true;
                    }
                    if (nBaseline > 4000)
                    {
                        m_bBeyondExpectedBaseline = true;
                    }
                    break;
                // Both range and baseline are limited to 3000.
                case EUnitType.SonULM_S2S_6_16:
                case EUnitType.NOC_HLF5_beacon:
                    if (nRange > 3000)
                    {
                        m_bBeyondExpectedRange = true;
                    }
                    if (nBaseline > 3000)
                    {
                        m_bBeyondExpectedBaseline = true;
                        break;
                    }
                    break;
                // Both limits are 1000. This group includes the GPS virtual type, which the
                // settings method rejects but this method still checks.
                case EUnitType.Ixmebex_Micro_Ranger_LongBase:
                case EUnitType.IXBlue_CX:
                case EUnitType.IXBlue_GPS_Virtual_Transponder:
                    if (nRange > 1000)
                    {
                        m_bBeyondExpectedRange = true;
                    }
                    if (nBaseline > 1000)
                    {
                        m_bBeyondExpectedBaseline = true;
                        break;
                    }
                    break;
                // Manual units are never flagged, whatever the distances.
                case EUnitType.Manual:
                    break;
                // Both range and baseline are limited to 2000.
                case EUnitType.RJE_ABSIS_Mini:
                    if (nRange > 2000)
                    {
                        m_bBeyondExpectedRange = true;
                    }
                    if (nBaseline > 2000)
                    {
                        m_bBeyondExpectedBaseline = true;
                        break;
                    }
                    break;
                // Types not listed above leave both flags cleared and so are never reported as
                // beyond range.
                default:
                    break;
            }
            // In the LBL scenario either flag counts. Unlike the settings method, this check
            // excludes no unit type. Example: a unit limited to 3000 with range 2500 and baseline
            // 3500 returns true in LBL mode and false otherwise.
            if (m_ScenarioType.Text == "LBL Positioning")
            {
                return m_bBeyondExpectedBaseline || m_bBeyondExpectedRange;
            }
            // Outside LBL mode only the range matters, though the baseline flag is still left set
            // for other readers.
            return m_bBeyondExpectedRange;
        }
    }
}

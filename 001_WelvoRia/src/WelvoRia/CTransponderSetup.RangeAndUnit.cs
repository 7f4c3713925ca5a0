/*
 * Works out a transponder's expected range and baseline in metres from its power and gain
 * settings, and sets the setup panel's controls from the unit's identity strings and functionality
 * bits. SetUnitType sets m_eUnitType and the flags m_bLMF and m_bHPRAllowed. SetBatteryStatus
 * reads m_eUnitType, and PopulateCISSettings reads m_bLMF. Range values reach the two track bars
 * through SetTrackBarRange, which uses RangeToIndex; IndexToRange undoes that mapping for the
 * twelve listed steps. ResetTransponderDetails clears cached replies, report strings and display
 * fields, and subscribes to received telegrams once. DASCalOnOff and GC6OnOff post command
 * telegrams to the current port.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Timers;
using System.Windows.Forms;
using System.Xml.XPath;
using Mpdb;

namespace WelvoRia
{
    public partial class CTransponderSetup : UserControl
    {
        /// <summary>
        /// Returns the range and writes the baseline through the pointer, which must point to a
        /// writable int, so callers need an unsafe context. For most unit types the baseline comes
        /// from nNPL and the range from nSPL, both on the same kind of tiered scale, with nLG
        /// choosing a value inside a tier. Example for EPat7Omni with NPL 180, SPL 192 and LG 10:
        /// NPL is in 167..187 and LG is in 7..14, so the baseline is 500. SPL is in 191..193, so
        /// the range is 3000.
        /// </summary>
        public unsafe int ReturnRangeBasedOnPowerGainSettings(EUnitType eType, int nNPL, int nTPL, int nSPL, int nLG, int nBLK, int* baseline)
        {
            // Both outputs start at 1000, so a unit type with no case here (EUnknown, for example)
            // returns 1000 for both.
            int nRange = 1000;
            *baseline = 1000;
            switch (eType)
            {
                case EUnitType.EPat7Omni:
                    // NPL tiers here are up to 166, 167..187, 188..190, 191..193 and above. Note
                    // that the first range tier below ends at 169, not 166. A value of 168 with LG
                    // 4 therefore gives a baseline of 100 but a range of 25.
                    if (nNPL <= 166)
                    {
                        *baseline = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nNPL <= 187)
                    {
                        // In this tier, LG up to 6 gives 100, LG 7..14 gives 500, and anything
                        // higher gives 1000.
                        if (nLG <= 6)
                        {
                            *baseline = 100;
                        }
                        else
                        {
                            *baseline = ((nLG <= 14) ? 500 : 1000);
                        }
                    }
                    else
                    {
                        // Above 187 the gain no longer matters; only the NPL value picks 2000,
                        // 3000 or 5000.
                        if (nNPL <= 190)
                        {
                            *baseline = 2000;
                        }
                        else if (nNPL <= 193)
                        {
                            *baseline = 3000;
                        }
                        else
                        {
                            *baseline = 5000;
                        }

                    }
                    // The range applies the same tier scheme to nSPL, with a first tier that ends
                    // at 169.
                    if (nSPL <= 169)
                    {
                        nRange = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nSPL <= 187)
                    {
                        if (nLG <= 6)
                        {
                            nRange = 100;
                        }
                        else
                        {
                            nRange = ((nLG <= 14) ? 500 : 1000);
                        }
                    }
                    else
                    {
                        if (nSPL <= 190)
                        {
                            nRange = 2000;
                        }
                        else if (nSPL <= 193)
                        {
                            nRange = 3000;
                        }
                        else
                        {
                            nRange = 5000;
                        }

                    }
                    break;
                // The directional variant reaches 7000 and splits the middle tier into four gain
                // steps.
                case EUnitType.EPat7Dir:
                    if (nNPL <= 169)
                    {
                        *baseline = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nNPL <= 190)
                    {
                        // LG of 0 or less gives 100, 1..6 gives 500, 7..14 gives 1000, and above
                        // 14 gives 2000.
                        if (nLG <= 0)
                        {
                            *baseline = 100;
                        }
                        else if (nLG <= 6)
                        {
                            *baseline = 500;
                        }
                        else
                        {
                            *baseline = ((nLG <= 14) ? 1000 : 2000);
                        }
                    }
                    else if (nNPL <= 196)
                    {
                        *baseline = ((nLG <= 26) ? 3000 : 4000);
                    }
                    else
                    {
                        *baseline = ((nNPL <= 199) ? 5000 : 7000);
                    }
                    if (nSPL <= 169)
                    {
                        nRange = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nSPL <= 190)
                    {
                        if (nLG <= 0)
                        {
                            nRange = 100;
                        }
                        else if (nLG <= 6)
                        {
                            nRange = 500;
                        }
                        else
                        {
                            nRange = ((nLG <= 14) ? 1000 : 2000);
                        }
                    }
                    else
                    {
                        // This matches the baseline's upper tiers. SPL 191..196 gives 3000 when LG
                        // is up to 26 and 4000 otherwise. SPL 197..199 gives 5000, and SPL above
                        // 199 gives 7000. Example: SPL 198 gives 5000 for any LG.
                        nRange = ((nSPL <= 196) ? ((nLG <= 26) ? 3000 : 4000) : ((nSPL > 199) ? 7000 : 5000));
                    }
                    break;
                // These tiers stop at 187, with NPL and SPL split at 166/169, 181 and 187.
                case EUnitType.EOmni:
                    if (nNPL <= 166)
                    {
                        *baseline = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nNPL <= 181)
                    {
                        if (nLG <= 6)
                        {
                            *baseline = 100;
                        }
                        else
                        {
                            *baseline = ((nLG <= 14) ? 500 : 1000);
                        }
                    }
                    else if (nNPL <= 187)
                    {
                        // In the 182..187 tier, the gain decides: up to 26 gives 2000, 27..34
                        // gives 3000, and above 34 gives 4000.
                        if (nLG <= 26)
                        {
                            *baseline = 2000;
                        }
                        else
                        {
                            *baseline = ((nLG <= 34) ? 3000 : 4000);
                        }
                    }
                    if (nSPL <= 169)
                    {
                        nRange = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nSPL <= 181)
                    {
                        if (nLG <= 6)
                        {
                            nRange = 100;
                        }
                        else
                        {
                            nRange = ((nLG <= 14) ? 500 : 1000);
                        }
                    }
                    else if (nSPL <= 187)
                    {
                        if (nLG <= 26)
                        {
                            nRange = 2000;
                        }
                        else
                        {
                            nRange = ((nLG <= 34) ? 3000 : 4000);
                        }
                    }
                    break;
                // The middle tier tests "< 6" and then "<= 6", so only LG exactly 6 gives 500. LG
                // 5 gives 100, and LG 7 gives 1000.
                case EUnitType.EDir:
                    if (nNPL <= 169)
                    {
                        *baseline = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nNPL <= 187)
                    {
                        if (nLG < 6)
                        {
                            *baseline = 100;
                        }
                        else if (nLG <= 6)
                        {
                            *baseline = 500;
                        }
                        else
                        {
                            *baseline = ((nLG <= 14) ? 1000 : 2000);
                        }
                    }
                    else if (nNPL <= 193)
                    {
                        // In 188..193, LG up to 26 gives 3000, 27..34 gives 4000, and above 34
                        // gives 5000.
                        if (nLG <= 26)
                        {
                            *baseline = 3000;
                        }
                        else
                        {
                            *baseline = ((nLG <= 34) ? 4000 : 5000);
                        }
                    }
                    if (nSPL <= 169)
                    {
                        nRange = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nSPL <= 187)
                    {
                        if (nLG < 6)
                        {
                            nRange = 100;
                        }
                        else if (nLG <= 6)
                        {
                            nRange = 500;
                        }
                        else
                        {
                            nRange = ((nLG <= 14) ? 1000 : 2000);
                        }
                    }
                    else if (nSPL <= 193)
                    {
                        if (nLG <= 26)
                        {
                            nRange = 3000;
                        }
                        else
                        {
                            nRange = ((nLG <= 34) ? 4000 : 5000);
                        }
                    }
                    break;
                // EPa5 uses only nNPL and copies the resulting range into the baseline, so the two
                // outputs always match for this type.
                case EUnitType.EPa5:
                    if (nNPL <= 169)
                    {
                        nRange = ((nLG <= 6) ? 25 : 50);
                    }
                    else if (nNPL <= 178)
                    {
                        // LG of exactly 20 gives 0, which RangeToIndex maps to index 0 and
                        // SetTrackBarRange labels "In Air Testing". Otherwise LG up to 14 gives
                        // 100 and higher gives 500. Example: LG 22 gives 500.
                        nRange = ((nLG != 20) ? ((nLG <= 14) ? 100 : 500) : 0);
                    }
                    else if (nNPL <= 184)
                    {
                        nRange = ((nLG <= 34) ? 1000 : 2000);
                    }
                    else if (nNPL <= 190)
                    {
                        nRange = 3000;
                    }
                    else if (nNPL <= 196)
                    {
                        // LG up to 46 gives 4000, 47..54 gives 5000, and above 54 gives 6000.
                        nRange = ((nLG <= 46) ? 4000 : ((nLG > 54) ? 6000 : 5000));
                    }
                    else
                    {
                        nRange = 7000;
                    }
                    *baseline = nRange;
                    break;
                // This type has fixed values; the power and gain inputs are ignored. SetUnitType
                // disables the power group box for it.
                case EUnitType.EPat7IWand:
                    *baseline = 50;
                    nRange = 50;
                    break;
                case EUnitType.ENimhOmni:
                    // For the NIMH types, the first four NPL tiers set the baseline and the range
                    // to the same value.
                    if (nNPL <= 166)
                    {
                        if (nLG <= 6)
                        {
                            *baseline = 25;
                            nRange = 25;
                        }
                        else
                        {
                            *baseline = 50;
                            nRange = 50;
                        }
                    }
                    else if (nNPL <= 178)
                    {
                        *baseline = 100;
                        nRange = 100;
                    }
                    else if (nNPL <= 181)
                    {
                        *baseline = 500;
                        nRange = 500;
                    }
                    else if (nNPL <= 187)
                    {
                        *baseline = 2000;
                        nRange = 2000;
                    }
                    else if (nNPL <= 190)
                    {
                        if (nLG >= 40)
                        {
                            *baseline = 4000;
                        }
                        else
                        {
                            *baseline = 500;
                            nRange = 3000;
                        }
                    }
                    break;
                case EUnitType.ENimhDir:
                    if (nNPL <= 166)
                    {
                        if (nLG <= 6)
                        {
                            *baseline = 25;
                            nRange = 25;
                        }
                        else
                        {
                            *baseline = 50;
                            nRange = 50;
                        }
                    }
                    else if (nNPL <= 178)
                    {
                        *baseline = 100;
                        nRange = 100;
                    }
                    else if (nNPL <= 181)
                    {
                        *baseline = 500;
                        nRange = 500;
                    }
                    else if (nNPL <= 187)
                    {
                        *baseline = 2000;
                        nRange = 2000;
                    }
                    else if (nNPL <= 193)
                    {
                        if (nLG >= 40)
                        {
                            *baseline = 4000;
                        }
                        else
                        {
                            *baseline = 500;
                            nRange = 3000;
                        }
                    }
                    else if (nNPL <= 196)
                    {
                        if (nLG >= 40)
                        {
                            *baseline = 4000;
                        }
                        else
                        {
                            *baseline = 500;
                            nRange = 4000;
                        }
                    }
                    break;
                // These three types share a single threshold: NPL up to 172 gives 50 for both
                // outputs, and anything above gives 1000.
                case EUnitType.ETrx6:
                case EUnitType.ETrx12:
                case EUnitType.EProsOTL:
                    if (nNPL <= 172)
                    {
                        *baseline = 50;
                        nRange = 50;
                    }
                    else
                    {
                        *baseline = 1000;
                        nRange = 1000;
                    }
                    break;
                // Fixed values, as with EPat7IWand; SetUnitType also disables the power controls
                // for EVa5.
                case EUnitType.EVa5:
                    nRange = 500;
                    *baseline = 500;
                    break;
            }
            return nRange;
        }

        /// <summary>
        /// Resets the type to EUnknown, then takes the first rule that matches, in this order: type
        /// string, battery type, length of the power string, then substrings of szTDCR. Order
        /// matters. A TDCR containing both "PA5" and "OMNI" becomes EPa5, because the PA checks
        /// come before the OMNI check. The power-length test dereferences m_LastFSCommand, so it
        /// must be non-null whenever the earlier tests fail.
        /// </summary>
        public void SetUnitType(int nFunctionality, string szTDCR, string szBand, string szBatteryType, string szType)
        {
            m_eUnitType = EUnitType.EUnknown;
            // Always-on is shown by default and hidden only for the 8262 types and NIMH batteries.
            m_AlwaysON.Visible = true;
            if (szType.Contains("8262"))
            {
                // Bit 0 of nFunctionality chooses between the two types. For example, 3 gives
                // ETrx12 and 2 gives ETrx6.
                m_eUnitType = (((nFunctionality & 1) != 0) ? EUnitType.ETrx12 : EUnitType.ETrx6);
                m_AlwaysON.Visible = false;
            }
            // This if/else chain continues the 8262 test above, so a type string containing
            // 8262 keeps ETrx6 or ETrx12 and is not replaced by the later branches.
            else if (szType.Contains("8366"))
            {
                m_eUnitType = EUnitType.EProsOTL;
            }
            else if (szBatteryType == "NIMH")
            {
                // The battery test is an exact, case-sensitive string comparison.
                m_eUnitType = ((!szTDCR.Contains("OMNI")) ? EUnitType.ENimhDir : EUnitType.ENimhOmni);
                m_AlwaysON.Visible = false;
            }
            else if (m_LastFSCommand.szPower.Length == 3)
            {
                m_eUnitType = (szTDCR.Contains("OMNI") ? EUnitType.EOmni : EUnitType.EDir);
            }
            else if (szTDCR.Contains("PA5") || szTDCR.Contains("PA7") || szTDCR.Contains("PA13") || szTDCR.Contains("SA5"))
            {
                m_eUnitType = EUnitType.EPa5;
            }
            else if (szTDCR.Contains("VA5"))
            {
                m_eUnitType = EUnitType.EVa5;
            }
            else if (szTDCR.Contains("OMNI"))
            {
                m_eUnitType = EUnitType.EPat7Omni;
            }
            else if (szTDCR.Contains("DIR"))
            {
                m_eUnitType = EUnitType.EPat7Dir;
            }
            else if (szTDCR.Contains("IWAND"))
            {
                m_eUnitType = EUnitType.EPat7IWand;
            }
            // m_bLMF is only ever set to true here. ResetTransponderDetails is what clears it, so
            // a reset must come before this call for a new unit. PopulateCISSettings reads the
            // flag, so it should run after this call.
            if (szTDCR.Contains("LMF") || szBand.Contains("LMF"))
            {
                m_bLMF = true;
            }
            // HPR needs bit value 2 and a band with neither LMF nor HF. Example: nFunctionality 2
            // with band "HF" leaves the group disabled.
            if ((nFunctionality & 2) != 0 && !szTDCR.Contains("LMF") && !szBand.Contains("LMF") && !szBand.Contains("HF"))
            {
                m_bHPRAllowed = true;
                m_HPRGroupBox.Enabled = true;
            }
            else
            {
                m_HPRGroupBox.Enabled = false;
            }
            if (szBand.Contains("HF"))
            {
                m_RangeTestGroupBox.Enabled = false;
            }
            else
            {
                m_RangeTestGroupBox.Enabled = true;
            }
            // Bit value 0x10 or an authenticated SC reply enables navigation. The null check
            // covers the period before any SC reply has arrived, including just after a reset.
            if ((nFunctionality & 0x10) != 0 || (m_LastSCCommand != null && m_LastSCCommand.bAuthenticated))
            {
                m_NavigationGroupBox.Enabled = true;
            }
            else
            {
                m_NavigationGroupBox.Enabled = false;
            }
            // This runs after the type is settled. The two fixed-value types get their power group
            // disabled and the explanatory note shown.
            switch (m_eUnitType)
            {
                case EUnitType.EPat7IWand:
                case EUnitType.EVa5:
                    m_GroupBoxPower.Enabled = false;
                    m_UnitDoesNotHavePowerGainSettingsNote.Visible = true;
                    break;
                default:
                    m_GroupBoxPower.Enabled = true;
                    m_UnitDoesNotHavePowerGainSettingsNote.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Both values are converted to positions 0..11, and unlisted metre values fall to position
        /// 5. The vertical bar is inverted. Example: range 2000 gives index 6 and vertical value 5,
        /// while range 7000 gives vertical value 0. The labels show the raw metre value rather than
        /// the step it was snapped to.
        /// </summary>
        public void SetTrackBarRange(int nRange, int baseline)
        {
            int nRangeIndex = RangeToIndex(nRange);
            int nBaselineIndex = RangeToIndex(baseline);
            m_TrackBarHorizontal.Value = nBaselineIndex;
            // Index 0 only arises from a value of 0 metres, such as the EPa5 case with LG 20.
            if (nBaselineIndex == 0)
            {
                m_HorizontalTrackBarLabel.Text = "In Air Testing";
            }
            else
            {
                m_HorizontalTrackBarLabel.Text = "Baseline = " + baseline + "m";
            }
            m_TrackBarVertical.Value = 11 - nRangeIndex;
            if (nRangeIndex == 0)
            {
                m_VerticalTrackBarLabel.Text = "In Air Testing";
            }
            else
            {
                m_VerticalTrackBarLabel.Text = "Range = " + nRange + "m";
            }
        }

        /// <summary>
        /// Draws the battery area from the last VS reply and, for the connect button, the last SC
        /// reply. It does nothing until a VS reply exists. A value of -1.0 in capacity, current or
        /// temperature means unknown, and that label is left unchanged. Example: capacity 40 with
        /// the battery connected selects Battery50.jpg.
        /// </summary>
        public void SetBatteryStatus()
        {
            if (m_LastVSCommand == null)
            {
                return;
            }
            // An empty battery type means no battery fitted. The function clears the readings,
            // hides the button and picture, and returns before any image is loaded.
            if (m_LastVSCommand.szBatteryType == "")
            {
                m_BatteryType.Text = "No Battery";
                m_BatteryCapacity.Text = "";
                m_BatteryVoltage.Text = "";
                m_BatteryTemp.Text = "";
                if (m_LastVSCommand.bExternalPower)
                {
                    m_ExternalPwr.Text = "External power";
                }
                m_BatteryConnect.Visible = false;
                m_BatteryPic.Image = null;
                return;
            }
            // Set only when the connect button will read "Connect", meaning the battery is
            // disconnected. It selects the "dis" image variants below.
            bool bShowDisconnected = false;
            m_BatteryType.Text = "Type = " + m_LastVSCommand.szBatteryType;
            if (m_LastVSCommand.nBatteryCapacityLeft != -1.0)
            {
                m_BatteryCapacity.Text = m_LastVSCommand.nBatteryCapacityLeft + "%";
            }
            // The voltage is always shown with one decimal, and the current is appended only when
            // known, for example "16.8V 120.0mA".
            m_BatteryVoltage.Text = $"{m_LastVSCommand.nBatteryVoltage:f1}V ";
            if (m_LastVSCommand.nBatteryCurrent != -1.0)
            {
                m_BatteryVoltage.Text = m_BatteryVoltage.Text + $"{m_LastVSCommand.nBatteryCurrent:f1}" + "mA";
            }
            if (m_LastVSCommand.nBatteryTemperature != -1.0)
            {
                m_BatteryTemp.Text = $"{m_LastVSCommand.nBatteryTemperature:f1}" + "°C";
            }
            // Charging takes precedence over external power when both are reported.
            m_ExternalPwr.Text = "";
            if (m_LastVSCommand.bCharging)
            {
                m_ExternalPwr.Text = "Charging";
            }
            else if (m_LastVSCommand.bExternalPower)
            {
                m_ExternalPwr.Text = "External power";
            }
            // ETrx6 units never show the connect button, even if the SC reply says the battery can
            // be disconnected.
            if (m_LastSCCommand != null && m_LastSCCommand.bCanBeDisconnected && m_eUnitType != EUnitType.ETrx6)
            {
                m_BatteryConnect.Visible = true;
                if (m_LastSCCommand.bBatteryConnected)
                {
                    m_BatteryConnect.Text = "Disconnect";
                }
                else
                {
                    m_BatteryConnect.Text = "Connect";
                    bShowDisconnected = true;
                }
            }
            else
            {
                m_BatteryConnect.Visible = false;
            }
            // This test has to follow the button logic above, because unknown capacity hides the
            // button again even when it was just made visible.
            if (m_LastVSCommand.nBatteryCapacityLeft == -1.0)
            {
                m_ToolTip.SetToolTip(m_BatteryPic, "Due to transponder type the battery level can not be predicted, ensure it is fully charged prior to deployment");
                m_BatteryConnect.Visible = false;
                // Without a capacity figure, voltage alone picks the picture. Example: 16.5 V
                // shows the 25 image and "Battery Low", while 17.0 V or more shows the 50 image
                // and blanks the temperature and power text.
                if (m_LastVSCommand.nBatteryVoltage < 17.0)
                {
                    // Image.FromFile throws if the file is missing under the images folder next to
                    // the executable.
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery25.jpg");
                    m_ExternalPwr.Text = "Battery Low";
                }
                else
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery50.jpg");
                    m_BatteryTemp.Text = "";
                    m_ExternalPwr.Text = "";
                }
            }
            else if (m_LastVSCommand.nBatteryCapacityLeft < 25.0)
            {
                m_ToolTip.SetToolTip(m_BatteryPic, "Battery image is an indication of level only");
                if (bShowDisconnected)
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery25dis.jpg");
                }
                else
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery25.jpg");
                }
            }
            else if (m_LastVSCommand.nBatteryCapacityLeft < 50.0)
            {
                m_ToolTip.SetToolTip(m_BatteryPic, "Battery image is an indication of level only");
                if (bShowDisconnected)
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery50dis.jpg");
                }
                else
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery50.jpg");
                }
            }
            else
            {
                m_ToolTip.SetToolTip(m_BatteryPic, "Battery image is an indication of level only");
                if (bShowDisconnected)
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery75dis.jpg");
                }
                else
                {
                    m_BatteryPic.Image = Image.FromFile(Application.StartupPath + "/" + "images/Battery75.jpg");
                }
            }
        }

        /// <summary>
        /// The reset is skipped only when all three hold: already subscribed, next command
        /// triggered, and a non-zero refresh timeout. Example: subscribed, trigger true and timeout
        /// 10 does nothing, while the same state with timeout 0 resets. The first call always
        /// resets, because m_bSubscribed starts out false.
        /// </summary>
        public void ResetTransponderDetails()
        {
            if (m_bSubscribed != true || !bTriggerNextCommand || m_nNextRefreshTimeout == 0)
            {
                // Sets the refresh countdown and the port and trigger flags so that a new round of
                // queries can start.
                m_nNextRefreshTimeout = 10;
                m_bSendPort = true;
                bTriggerNextCommand = true;
                m_RangeTestPassFail.Visible = false;
                m_RangeTestPassFail.Text = "Not Tested";
                m_SensorTestPassFail.Visible = false;
                m_SensorTestPassFail.Text = "Not Tested";
                m_bReleaseTestDone = false;
                m_bUpdateTAT = false;
                m_bUpdateRXW = false;
                m_bUpdateCIS = false;
                m_bUpdateNPL = false;
                m_bUpdateSPL = false;
                m_bUpdateTPL = false;
                m_bUpdateBLK = false;
                m_bUpdateLG = false;
                m_bUpdateAT = false;
                m_bUpdateEU = false;
                m_bUpdateEC = false;
                m_bUpdateRSP = false;
                m_bUpdatePPR = false;
                m_BatteryType.Text = "";
                m_BatteryCapacity.Text = "";
                m_BatteryVoltage.Text = "";
                m_BatteryTemp.Text = "";
                m_ExternalPwr.Text = "";
                szReportCSCmd = "";
                szReportVSCmd = "";
                szReportFSCmd = "";
                szReportMSCmd = "";
                szReportSCCmd = "";
                szReportFVICmd = "";
                szReportUSCmd = "";
                szReportMRCmd = "";
                szReportCKHWCmd = "";
                szReportRELCmd = "";
                szReportBVCmd = "";
                szReportDCMDCmd = "";
                szReportPORTCmd = "";
                szReportOPTCmd = "";
                szReportSMSCmd1 = "";
                szReportSMSCmd2 = "";
                // Nulling the cached replies makes SetBatteryStatus return early and turns off
                // SetUnitType's authenticated-navigation path until fresh replies arrive.
                m_LastCSCommand = null;
                m_LastSCCommand = null;
                m_LastFSCommand = null;
                m_LastVSCommand = null;
                m_LastUSCommand = null;
                m_LastSENSCommand = null;
                m_LastDCMDCommand = null;
                m_bCheckHardwarePassed = false;
                m_GenerateReport.Enabled = false;
                m_Sensors.Clear();
                m_SensorTestGroupBox.Enabled = false;
                // Cleared here because SetUnitType can only set it.
                m_bLMF = false;
                m_bRetrySensorMeasurement = false;
                m_TATDisplay.Enabled = false;
                m_CommonInterrogateChannel.Enabled = false;
                m_SerialNumber.Text = "";
                m_UID.Text = "";
                m_DepthRating.Text = "";
                m_TDR.Text = "";
                m_FV.Text = "";
                m_DV.Text = "";
                m_FL.Text = "";
                m_PPRModes.Text = "";
                // The PPR list is left with the single entry "NONE".
                m_PPRModes.Items.Clear();
                m_PPRModes.Items.Add("NONE");
                m_CheckHardwarePassFail.Text = "";
                m_bUpdateReleaseCounter = false;
                m_ReleaseTimer.Visible = false;
                m_ReleaseOpenClose.Enabled = false;
                m_bDASCALBeingSent = false;
                m_BatteryConnect.Visible = false;
                m_SensorsResults.Clear();
                // Moves the hardware-check result label back to its starting position next to the
                // visible check button.
                m_CheckHardwarePassFail.Left = 84;
                m_CheckHardware.Visible = true;
                // Subscribes once, guarded by m_bSubscribed, so repeated resets do not register
                // the callback twice. The polling timer starts at the same time.
                if (!m_bSubscribed)
                {
                    m_bSubscribed = true;
                    CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                    m_Timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Sends the on or off command to the current port through the event mediator. It then sets
        /// the hold-off tick to 1, as GC6OnOff does.
        /// </summary>
        public void DASCalOnOff([MarshalAs(UnmanagedType.U1)] bool bOn)
        {
            CCommsTelegram data = ((!bOn) ? new CCommsTelegram("DASCAL:OFF") : new CCommsTelegram("DASCAL:ON"));
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, data);
            m_nHoldOffTick = 1;
        }

        /// <summary>
        /// Also zeroes the sensor retry tick. The message box shown when switching on is modal and
        /// blocks the caller until it is dismissed.
        /// </summary>
        public void GC6OnOff([MarshalAs(UnmanagedType.U1)] bool bOn)
        {
            CCommsTelegram data = ((!bOn) ? new CCommsTelegram("SENS:PWR;OFF;HRP") : new CCommsTelegram("SENS:PWR;ON;HRP"));
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, data);
            m_nHoldOffTick = 1;
            m_nSensorRetryTick = 0;
            if (bOn)
            {
                MessageBox.Show("Lodestar will now take 1 minute to turn on");
            }
        }

        /// <summary>
        /// The acoustic address selects the channel family: 1701..3199 gives CIS16xx, 3201..6399
        /// gives CIS48xx, and anything else, including 3200, gives CIS00xx. LMF limits the list to
        /// 11 entries, or to 4 for CIS00. Example: address 2000 with value 3 selects "CIS1603". The
        /// text is set even when that entry is not in the list, as with LMF and value 12.
        /// </summary>
        public void PopulateCISSettings(int nCISValue)
        {
            int nAddress = 0;
            // Non-numeric text leaves nAddress at 0, which falls through to the CIS00 list.
            _ = int.TryParse(m_AcousticAddress.Text, out nAddress);
            // Clearing first means repeated calls replace the list instead of adding to it.
            m_CommonInterrogateChannel.Items.Clear();
            if (nAddress >= 1701 && nAddress <= 3199)
            {
                if (m_bLMF)
                {
                    m_CommonInterrogateChannel.Items.AddRange(new object[11]
                    {
                        "CIS1600", "CIS1601", "CIS1602", "CIS1603", "CIS1604", "CIS1605", "CIS1606", "CIS1607", "CIS1608", "CIS1609",
                        "CIS1610"
                    });
                }
                else
                {
                    m_CommonInterrogateChannel.Items.AddRange(new object[15]
                    {
                        "CIS1600", "CIS1601", "CIS1602", "CIS1603", "CIS1604", "CIS1605", "CIS1606", "CIS1607", "CIS1608", "CIS1609",
                        "CIS1610", "CIS1611", "CIS1612", "CIS1613", "CIS1614"
                    });
                }
                // "D2" pads the value to two digits, so 3 becomes "03". Values of 100 or more
                // produce longer names.
                m_CommonInterrogateChannel.Text = "CIS16" + nCISValue.ToString("D2");
                return;
            }
            if (nAddress >= 3201 && nAddress <= 6399)
            {
                if (m_bLMF)
                {
                    m_CommonInterrogateChannel.Items.AddRange(new object[11]
                    {
                        "CIS4800", "CIS4801", "CIS4802", "CIS4803", "CIS4804", "CIS4805", "CIS4806", "CIS4807", "CIS4808", "CIS4809",
                        "CIS4810"
                    });
                }
                else
                {
                    m_CommonInterrogateChannel.Items.AddRange(new object[15]
                    {
                        "CIS4800", "CIS4801", "CIS4802", "CIS4803", "CIS4804", "CIS4805", "CIS4806", "CIS4807", "CIS4808", "CIS4809",
                        "CIS4810", "CIS4811", "CIS4812", "CIS4813", "CIS4814"
                    });
                }
                m_CommonInterrogateChannel.Text = "CIS48" + nCISValue.ToString("D2");
                return;
            }
            if (m_bLMF)
            {
                m_CommonInterrogateChannel.Items.AddRange(new object[4] { "CIS0000", "CIS0001", "CIS0002", "CIS0003" });
            }
            else
            {
                m_CommonInterrogateChannel.Items.AddRange(new object[15]
                {
                    "CIS0000", "CIS0001", "CIS0002", "CIS0003", "CIS0004", "CIS0005", "CIS0006", "CIS0007", "CIS0008", "CIS0009",
                    "CIS0010", "CIS0011", "CIS0012", "CIS0013", "CIS0014"
                });
            }
            m_CommonInterrogateChannel.Text = "CIS00" + nCISValue.ToString("D2");
        }

        /// <summary>
        /// Maps the twelve range steps, 0 to 7000 metres, onto indices 0..11. Any other value
        /// returns 5, the same index as 1000. Example: 750 gives 5.
        /// </summary>
        public int RangeToIndex(int nRange)
        {
            int result = 5;
            switch (nRange)
            {
                case 0:
                    result = 0;
                    break;
                case 25:
                    result = 1;
                    break;
                case 50:
                    result = 2;
                    break;
                case 100:
                    result = 3;
                    break;
                case 500:
                    result = 4;
                    break;
                case 1000:
                    result = 5;
                    break;
                case 2000:
                    result = 6;
                    break;
                case 3000:
                    result = 7;
                    break;
                case 4000:
                    result = 8;
                    break;
                case 5000:
                    result = 9;
                    break;
                case 6000:
                    result = 10;
                    break;
                case 7000:
                    result = 11;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The inverse of RangeToIndex for indices 0..11, so each listed range survives a round
        /// trip. Any other index returns 1000.
        /// </summary>
        public int IndexToRange(int nIndex)
        {
            int result = 1000;
            switch (nIndex)
            {
                case 0:
                    result = 0;
                    break;
                case 1:
                    result = 25;
                    break;
                case 2:
                    result = 50;
                    break;
                case 3:
                    result = 100;
                    break;
                case 4:
                    result = 500;
                    break;
                case 5:
                    result = 1000;
                    break;
                case 6:
                    result = 2000;
                    break;
                case 7:
                    result = 3000;
                    break;
                case 8:
                    result = 4000;
                    break;
                case 9:
                    result = 5000;
                    break;
                case 10:
                    result = 6000;
                    break;
                case 11:
                    result = 7000;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds one CRLF-terminated line for each set bit, in ascending bit order. Zero returns
        /// "No Functionality". Bit 0x80 and bits above 0x1000 add nothing, so 0x80 on its own
        /// returns an empty string. Example: 0x11 gives "Transceiver \r\nNavigation \r\n". The same
        /// bit values 1, 2 and 0x10 drive SetUnitType.
        /// </summary>
        public string GetFunctionalityList(int nFL)
        {
            string szFunctionality = "";
            if (nFL == 0)
            {
                szFunctionality = "No Functionality";
            }
            if ((nFL & 1) != 0)
            {
                szFunctionality += "Transceiver \r\n";
            }
            if ((nFL & 2) != 0)
            {
                szFunctionality += "HPR400 \r\n";
            }
            if ((nFL & 4) != 0)
            {
                szFunctionality += "SMS \r\n";
            }
            if ((nFL & 8) != 0)
            {
                szFunctionality += "Modem \r\n";
            }
            if ((nFL & 0x10) != 0)
            {
                szFunctionality += "Navigation \r\n";
            }
            if ((nFL & 0x20) != 0)
            {
                szFunctionality += "Generation 5 Commands \r\n";
            }
            if ((nFL & 0x40) != 0)
            {
                szFunctionality += "Generation 6 Commands \r\n";
            }
            if ((nFL & 0x100) != 0)
            {
                szFunctionality += "Ixmebex Navigation \r\n";
            }
            if ((nFL & 0x200) != 0)
            {
                szFunctionality += "Subscription Navigation \r\n";
            }
            if ((nFL & 0x400) != 0)
            {
                szFunctionality += "USBL Enabled \r\n";
            }
            if ((nFL & 0x800) != 0)
            {
                szFunctionality += "Authentication Possible \r\n";
            }
            if ((nFL & 0x1000) != 0)
            {
                szFunctionality += "Autonomous Logging \r\n";
            }
            return szFunctionality;
        }

        public void SetPortTypeToNanoNeedsConnecting([MarshalAs(UnmanagedType.U1)] bool bNano)
        {
        }
    }
}

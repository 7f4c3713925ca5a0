/*
 * Hosts nine address grids, one per band, each on its own tab, and merges their selections into a
 * single selection reported through events. Setting properties pass each value to all grids, or to
 * the subset the property concerns; getters read it back from one representative grid. When a grid
 * raises SelectionChangedEvent, SelectionChangedEventHandler clears every other grid, stores the
 * list and ungreys OK. It then raises SelectionMadeEvent when the OK button is hidden, or
 * SelectionClickEvent when it is shown. The OK and Cancel buttons close an enclosing Popup and
 * raise SelectionMadeEvent with the selection, or with null. Tab visibility means membership in
 * the TabControl's Items, and insertions follow the fixed band order in m_BandTypeTabAssociation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Ixmebex.UIControls;
using Ixmebex.WpfControls;
using ProductSettingsNS;

namespace Ixmebex.UI
{
    public partial class WpfAddressSelector : UserControl
    {
        /// <summary>
        /// Holds the most recent selection reported by a grid. The handler replaces the reference
        /// with the grid's own list rather than copying its items, so later changes the grid makes
        /// to that list show up here too. It starts as an empty list.
        /// </summary>
        private List<AddressCell> m_SelectedCells = new List<AddressCell>();

        /// <summary>
        /// Being static, one instance of each command serves every selector, and each constructor
        /// adds its key gestures to that same shared InputGestures collection.
        /// </summary>
        public static RoutedCommand EscapeCommand = new RoutedCommand();

        public static RoutedCommand OKCommand = new RoutedCommand();

        /// <summary>
        /// The selection argument is the list from the reporting grid, or null when the Cancel path
        /// raises SelectionMadeEvent; subscribers must handle both.
        /// </summary>
        public delegate void SelectionMadeDelegate(object sender, List<AddressCell> selection);

        /// <summary>
        /// Raised by OK (current selection), Cancel (null) and the clear button (current
        /// selection). It is also raised on every grid selection change while the OK button is
        /// hidden, so without visible buttons each click commits at once.
        /// </summary>
        public event SelectionMadeDelegate SelectionMadeEvent;

        /// <summary>
        /// Raised on a grid selection change only while the OK button is not Hidden; the selection
        /// is then provisional until OK or Enter commits it through SelectionMadeEvent.
        /// </summary>
        public event SelectionMadeDelegate SelectionClickEvent;

        /// <summary>
        /// InitializeComponent must run first because every named field used below (grids, buttons,
        /// tabs, label) is created by it. All nine grids share one SelectionChangedEventHandler,
        /// which is what keeps the selection confined to a single grid.
        /// </summary>
        public WpfAddressSelector()
        {
            InitializeComponent();

            // The beacon-limit warning starts hidden; only the static warning event or the
            // MaximumAllowedBeacons setter shows it.
            m_MaxBeaconsReachedLabel.Visibility = System.Windows.Visibility.Hidden;

            // Escape maps to EscapeCommand, which EscapeCommandHandler turns into a Cancel click
            // while Cancel is visible.
            EscapeCommand.InputGestures.Add(new KeyGesture(Key.Escape));
            OKCommand.InputGestures.Add(new KeyGesture(Key.Enter));
            OKCommand.InputGestures.Add(new KeyGesture(Key.Return));

            // WB1 logic
            m_WpfAddressSelectorWB1.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // This is a static event, so every instance shows its warning when any grid reaches
            // the limit. The handler is attached from construction, so cells preselected before
            // the control is shown still set the warning, and again on each load; unloading
            // detaches it, so a discarded control is not kept referenced.
            FastAddressGridElement.BeaconLimitWarningEvent += FastAddressGridElement_BeaconLimitWarningEvent;
            // Removing before adding keeps exactly one subscription however the calls interleave.
            // Construction leaves one. The first Loaded removes it, leaving zero, and adds it
            // back, giving one. Unloaded leaves zero, and a later Loaded removes nothing and adds
            // one, so the count is again one.
            Loaded += (s, e) =>
            {
                FastAddressGridElement.BeaconLimitWarningEvent -= FastAddressGridElement_BeaconLimitWarningEvent;
                FastAddressGridElement.BeaconLimitWarningEvent += FastAddressGridElement_BeaconLimitWarningEvent;
            };
            Unloaded += (s, e) => FastAddressGridElement.BeaconLimitWarningEvent -= FastAddressGridElement_BeaconLimitWarningEvent;
            // WB2 logic
            m_WpfAddressSelectorWB2.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // WB2+ logic
            m_WpfAddressSelectorWB2_Plus.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // HPR400 logic
            m_WpfAddressSelectorHPR400.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // WB1 Quickset logic
            m_WpfAddressSelectorQuicksetWB1.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // WB2 Quickset logic
            m_WpfAddressSelectorQuicksetWB2.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // AODC logic
            m_WpfAddressSelectorAODC.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // SST logic
            m_WpfAddressSelectorSST.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // OBC logic
            m_WpfAddressSelectorOBC.SelectionChangedEvent += new AddressCell.SelectionChangedDelegate(SelectionChangedEventHandler);
            // button logic
            m_OKButton.Greyed = true;
            // OK stays greyed until SelectionChangedEventHandler receives a non-empty selection;
            // ClearAllCellsToUnused and ClearSelectedCells grey it again.
            m_OKButton.PresetStyle = MyButton.Style.OK;

            m_CancelButton.PresetStyle = MyButton.Style.Cancel;

            // The order of this list is the left-to-right tab order that ShowTab keeps. Reordering
            // these entries changes where ShowTab inserts tabs, but not where ShowIndividualTab
            // does, since its indexes are computed separately.
            m_BandTypeTabAssociation = new List<Tuple<BandType, TabItem>>();
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.WB1, m_WB1TAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.WB2, m_WB2TAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.WB2_Plus, m_WB2_PlusTAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.HPR300_400, m_HPR400TAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.QuickSetWB1, m_Quickset1TAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.QuickSetWB2, m_Quickset2TAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.AODC, m_AODCTAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.SST, m_SSTTAB));
            m_BandTypeTabAssociation.Add(new Tuple<BandType, TabItem>(BandType.OBC, m_OBCTAB));
        }

        /// <summary>
        /// Handles the static grid event and is also called directly by the MaximumAllowedBeacons
        /// setter. True shows the label. False uses Hidden rather than Collapsed, so the label
        /// keeps its layout space and nothing around it moves when the warning toggles.
        /// </summary>
        void FastAddressGridElement_BeaconLimitWarningEvent(bool bLimitReached)
        {
            m_MaxBeaconsReachedLabel.Visibility = bLimitReached ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Exposes the inner TabControl itself; adding or removing items through it changes what
        /// IsTabVisible reports and the insert positions ShowTab and ShowIndividualTab compute.
        /// </summary>
        public TabControl TabControl
        {
            get { return m_TabControl; }
        }


        /// <summary>
        /// The setter only swaps the stored reference; it does not change any grid's cells or the
        /// OK button's greyed state.
        /// </summary>
        public List<AddressCell> SelectedCells
        {
            get { return m_SelectedCells; }
            set { m_SelectedCells = value; }
        }

        /// <summary>
        /// The getter reads only the WB1 grid, so it is accurate only while all grids are set
        /// through this setter. Setting the value also updates the warning label directly. A value
        /// of 0 shows it, since no beacon can be picked. Any other value, such as 5, passes false
        /// and hides it, even if a grid had earlier raised the warning.
        /// </summary>
        public int MaximumAllowedBeacons
        {
            get
            {
                return m_WpfAddressSelectorWB1.MaximumAllowedBeacons;
            }

            set
            {
                m_WpfAddressSelectorWB1.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorWB2.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorWB2_Plus.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorHPR400.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorQuicksetWB1.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorQuicksetWB2.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorAODC.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorSST.MaximumAllowedBeacons = value;
                m_WpfAddressSelectorOBC.MaximumAllowedBeacons = value;

                FastAddressGridElement_BeaconLimitWarningEvent(value == 0);
            }
        }

        /// <summary>
        /// Pushed to all nine grids alike; the getter reports the WB1 grid's value and so assumes
        /// they were set together here.
        /// </summary>
        public string BeaconTypeName
        {
            get
            {
                return m_WpfAddressSelectorWB1.BeaconTypeName;
            }

            set
            {
                m_WpfAddressSelectorWB1.BeaconTypeName = value;
                m_WpfAddressSelectorWB2.BeaconTypeName = value;
                m_WpfAddressSelectorWB2_Plus.BeaconTypeName = value;
                m_WpfAddressSelectorHPR400.BeaconTypeName = value;
                m_WpfAddressSelectorQuicksetWB1.BeaconTypeName = value;
                m_WpfAddressSelectorQuicksetWB2.BeaconTypeName = value;
                m_WpfAddressSelectorAODC.BeaconTypeName = value;
                m_WpfAddressSelectorSST.BeaconTypeName = value;
                m_WpfAddressSelectorOBC.BeaconTypeName = value;
            }
        }

        /// <summary>
        /// Applied to every grid; single-grid selection across tabs is still enforced by
        /// SelectionChangedEventHandler whatever this is set to.
        /// </summary>
        public bool Multiselect
        {
            get
            {
                return m_WpfAddressSelectorWB1.Multiselect;
            }

            set
            {
                m_WpfAddressSelectorWB1.Multiselect = value;
                m_WpfAddressSelectorWB2.Multiselect = value;
                m_WpfAddressSelectorWB2_Plus.Multiselect = value;
                m_WpfAddressSelectorHPR400.Multiselect = value;
                m_WpfAddressSelectorQuicksetWB1.Multiselect = value;
                m_WpfAddressSelectorQuicksetWB2.Multiselect = value;
                m_WpfAddressSelectorAODC.Multiselect = value;
                m_WpfAddressSelectorSST.Multiselect = value;
                m_WpfAddressSelectorOBC.Multiselect = value;
            }
        }

        /// <summary>
        /// Maps a single band to its grid. BandType.None, or any value that is not exactly one of
        /// the nine cases (for instance WB1 and WB2 combined as flags), matches no case and returns
        /// null, so callers must check the result.
        /// </summary>
        public FastAddressGridElement GetAddressSelectorForBand(BandType bandType)
        {
            FastAddressGridElement selector = null;
            switch (bandType)
            {
                case BandType.WB1:
                    selector = m_WpfAddressSelectorWB1;
                    break;

                case BandType.WB2:
                    selector = m_WpfAddressSelectorWB2;
                    break;

                case BandType.WB2_Plus:
                    selector = m_WpfAddressSelectorWB2_Plus;
                    break;

                case BandType.HPR300_400:
                    selector = m_WpfAddressSelectorHPR400;
                    break;

                case BandType.QuickSetWB1:
                    selector = m_WpfAddressSelectorQuicksetWB1;
                    break;

                case BandType.QuickSetWB2:
                    selector = m_WpfAddressSelectorQuicksetWB2;
                    break;

                case BandType.AODC:
                    selector = m_WpfAddressSelectorAODC;
                    break;

                case BandType.SST:
                    selector = m_WpfAddressSelectorSST;
                    break;

                case BandType.OBC:
                    selector = m_WpfAddressSelectorOBC;
                    break;
            }

            return selector;
        }

        /// <summary>
        /// Only the HPR300_400 grid receives this setting; the other grids are unaffected.
        /// </summary>
        public bool AllowHPR300
        {
            get
            {
                return m_WpfAddressSelectorHPR400.AllowHPR300;
            }

            set
            {
                m_WpfAddressSelectorHPR400.AllowHPR300 = value;
            }
        }

        /// <summary>
        /// Applies only to the WB2 and WB2_Plus grids; the getter reads the WB2 grid.
        /// </summary>
        public bool RestrictAddressRanges
        {
            get
            {
                return m_WpfAddressSelectorWB2.RestrictAddressRanges;
            }

            set
            {
                m_WpfAddressSelectorWB2.RestrictAddressRanges = value;
                m_WpfAddressSelectorWB2_Plus.RestrictAddressRanges = value;
            }
        }

        /// <summary>
        /// Besides the WB2 and WB2_Plus grids, the same flag goes to the two matching
        /// frequency-advice elements, so the warning shown beside those tabs stays consistent with
        /// the grids.
        /// </summary>
        public bool WarnRestrictAddressRanges
        {
            get
            {
                return m_WpfAddressSelectorWB2.WarnRestrictAddressRanges;
            }

            set
            {
                m_WpfAddressSelectorWB2.WarnRestrictAddressRanges = value;
                m_WpfAddressSelectorWB2_Plus.WarnRestrictAddressRanges = value;
                
                m_FrequencyAdviceWB2.WarnRestrictAddressRanges = value;
                m_FrequencyAdviceWB2_Plus.WarnRestrictAddressRanges = value;
            }
        }

        /// <summary>
        /// Reaches the WB1, WB2 and WB2_Plus grids and their three frequency-advice elements; the
        /// getter reads the WB2 grid, so setting and reading do not start from the same grid.
        /// </summary>
        public bool LMFAddressRanges
        {
            get
            {
                return m_WpfAddressSelectorWB2.LMFAddressRanges;
            }

            set
            {
                m_WpfAddressSelectorWB1.LMFAddressRanges = value;
                m_WpfAddressSelectorWB2.LMFAddressRanges = value;
                m_WpfAddressSelectorWB2_Plus.LMFAddressRanges = value;

                m_FrequencyAdviceWB1.LMFAddressRanges = value;
                m_FrequencyAdviceWB2.LMFAddressRanges = value;
                m_FrequencyAdviceWB2_Plus.LMFAddressRanges = value;
            }
        }

        /// <summary>
        /// A null list is skipped. Each entry goes through SetCellState, which may move the
        /// selected tab, so after the loop the tab shown is the one chosen by the last entry any
        /// grid accepted.
        /// </summary>
        public void PreSelectCells(List<BeaconAddressInfo> alreadyUsedCells)
        {
            if (alreadyUsedCells != null)
            {
                foreach (BeaconAddressInfo entry in alreadyUsedCells)
                {
                    SetCellState(entry.Address, entry.State);
                }
            }
        }

        /// <summary>
        /// Gives every address the same state. Unlike PreSelectCells, the list is iterated without
        /// a null check, so callers must pass a list.
        /// </summary>
        public void PreSelectCellsIdentical(List<string> addresses, Status state)
        {      
            foreach (string address in addresses)
            {
                SetCellState(address, state);
            }
        }

        /// <summary>
        /// The getter checks only the OK button and returns true just for Visible. The setter
        /// switches both buttons together, so in normal use they agree.
        /// </summary>
        public bool IsOKCancelVisible
        {
            get
            {
                return m_OKButton.Visibility == System.Windows.Visibility.Visible;               
            }

            set
            {
                SetOKCancelButtonVisibility(value);
            }
        }

        /// <summary>
        /// Hides with Hidden, not Collapsed. SelectionChangedEventHandler compares against Hidden
        /// exactly, so a button collapsed elsewhere would be treated as shown and selection changes
        /// would raise SelectionClickEvent instead of SelectionMadeEvent.
        /// </summary>
        void SetOKCancelButtonVisibility(bool bVisible)
        {
            m_OKButton.Visibility = bVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            m_CancelButton.Visibility = bVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Only removes the TabItems from the control; they stay referenced by their fields and by
        /// m_BandTypeTabAssociation, so ShowTab and ShowIndividualTab can insert them again with
        /// their grids and cell states intact.
        /// </summary>
        public void HideAllTabs()
        {
            m_TabControl.Items.Clear();
        }

        /// <summary>
        /// hides a specific tab type
        /// </summary>
        /// <param name="tabToRemove">The tab to remove</param>
        public void HideTab(BandType tabToRemove)
        {
            // A tab that is not currently present, or a value that names no single band, leaves
            // Items unchanged.
            if (IsTabVisible(tabToRemove))
            {
                switch (tabToRemove)
                {
                    case BandType.WB1:
                        m_TabControl.Items.Remove(m_WB1TAB);
                        break;

                    case BandType.WB2:
                        m_TabControl.Items.Remove(m_WB2TAB);
                        break;

                    case BandType.WB2_Plus:
                        m_TabControl.Items.Remove(m_WB2_PlusTAB);
                        break;

                    case BandType.HPR300_400:
                        m_TabControl.Items.Remove(m_HPR400TAB);
                        break;

                    case BandType.QuickSetWB1:
                        m_TabControl.Items.Remove(m_Quickset1TAB);
                        break;

                    case BandType.QuickSetWB2:
                        m_TabControl.Items.Remove(m_Quickset2TAB);
                        break;

                    case BandType.AODC:
                        m_TabControl.Items.Remove(m_AODCTAB);
                        break;

                    case BandType.SST:
                        m_TabControl.Items.Remove(m_SSTTAB);
                        break;

                    case BandType.OBC:
                        m_TabControl.Items.Remove(m_OBCTAB);
                        break;
                }
            }
        }

        /// <summary>
        /// takes flags of tabs that should be shown
        /// </summary>
        /// <param name="tabs">flags enum of tab types that should be shown</param>
        public void ShowTab(BandType tabs)
        {
            // pos counts tabs already present ahead of the current entry in the fixed order. A
            // present tab advances it, and a requested absent tab is inserted at pos and also
            // advances it. Example: only HPR400 shown at index 0, call with WB1 and WB2 flags. WB1
            // goes in at 0 (pos 1), WB2 at 1 (pos 2), WB2_Plus is skipped, and HPR400 is found
            // (pos 3), giving WB1, WB2, HPR400. This works only if the tabs already present are in
            // that same relative order. Selection is left unchanged.
            int pos = 0;
            foreach (var bandType in m_BandTypeTabAssociation)
            {
                if (IsTabVisible(bandType.Item1))
                {
                    ++pos;
                }
                else if (tabs.HasFlag(bandType.Item1))
                {
                    m_TabControl.Items.Insert(pos++, bandType.Item2);
                }
            }
        }

        /// <summary>
        /// Returns without changing the selection when the tab is already present. Otherwise it
        /// inserts the tab, then selects the first tab.
        /// </summary>
        public void ShowIndividualTab(BandType tabToShow)
        {
            if (IsTabVisible(tabToShow))
            {
                return;
            }

            // For the first six bands the insert index equals the number of tabs already present
            // that come before it in the fixed order. For example, QuickSetWB1 with WB1 and HPR400
            // present goes in at index 2, and QuickSetWB2 with only QuickSetWB1 present goes in at
            // index 1.
            switch (tabToShow)
            {
                case BandType.WB1:
                    m_TabControl.Items.Insert(0, m_WB1TAB);
                    break;

                case BandType.WB2:
                    if (IsTabVisible(BandType.WB1))  
                    {
                        m_TabControl.Items.Insert(1, m_WB2TAB);
                    }
                    else
                    {
                        m_TabControl.Items.Insert(0, m_WB2TAB);
                    }
                    break;

                case BandType.WB2_Plus:
                    if (IsTabVisible(BandType.WB1))
                    {
                        if (IsTabVisible(BandType.WB2))
                        {
                            m_TabControl.Items.Insert(2, m_WB2_PlusTAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_WB2_PlusTAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2))
                    {
                        m_TabControl.Items.Insert(1, m_WB2_PlusTAB);
                    }
                    else
                    {
                        m_TabControl.Items.Insert(0, m_WB2_PlusTAB);
                    }
                    break;

                case BandType.HPR300_400:
                    if (IsTabVisible(BandType.WB1))
                    {
                        if (IsTabVisible(BandType.WB2))
                        {
                            if (IsTabVisible(BandType.WB2_Plus))
                            {
                                m_TabControl.Items.Insert(3, m_HPR400TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_HPR400TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.WB2_Plus))
                        {
                            m_TabControl.Items.Insert(2, m_HPR400TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_HPR400TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2))
                    {
                        if (IsTabVisible(BandType.WB2_Plus))
                        {
                            m_TabControl.Items.Insert(2, m_HPR400TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_HPR400TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2_Plus))
                    {
                        m_TabControl.Items.Insert(1, m_HPR400TAB);
                    }
                    else
                    {
                        m_TabControl.Items.Insert(0, m_HPR400TAB);
                    }
                    break;

                case BandType.QuickSetWB1:
                    if (IsTabVisible(BandType.WB1))
                    {
                        if (IsTabVisible(BandType.WB2))
                        {
                            if (IsTabVisible(BandType.WB2_Plus))
                            {
                                if (IsTabVisible(BandType.HPR300_400))
                                {
                                    m_TabControl.Items.Insert(4, m_Quickset1TAB);
                                }
                                else
                                {
                                    m_TabControl.Items.Insert(3, m_Quickset1TAB);
                                }
                            }
                            else if (IsTabVisible(BandType.HPR300_400))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset1TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset1TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.WB2_Plus))
                        {
                            if (IsTabVisible(BandType.HPR300_400))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset1TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset1TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.HPR300_400))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset1TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset1TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2))
                    {
                        if (IsTabVisible(BandType.WB2_Plus))
                        {
                            if (IsTabVisible(BandType.HPR300_400))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset1TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset1TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.HPR300_400))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset1TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset1TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2_Plus))
                    {
                        if (IsTabVisible(BandType.HPR300_400))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset1TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset1TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.HPR300_400))
                    {
                        m_TabControl.Items.Insert(1, m_Quickset1TAB);
                    }
                    else
                    {
                        m_TabControl.Items.Insert(0, m_Quickset1TAB);
                    }
                    break;

                case BandType.QuickSetWB2:
                    if (IsTabVisible(BandType.WB1))
                    {
                        if (IsTabVisible(BandType.WB2))
                        {
                            if (IsTabVisible(BandType.WB2_Plus))
                            {
                                if (IsTabVisible(BandType.HPR300_400))
                                {
                                    if (IsTabVisible(BandType.QuickSetWB1))
                                    {
                                        m_TabControl.Items.Insert(5, m_Quickset2TAB);
                                    }
                                    else
                                    {
                                        m_TabControl.Items.Insert(4, m_Quickset2TAB);
                                    }
                                }
                                else if (IsTabVisible(BandType.QuickSetWB1))
                                {
                                    m_TabControl.Items.Insert(4, m_Quickset2TAB);
                                }
                                else
                                {
                                    m_TabControl.Items.Insert(3, m_Quickset2TAB);
                                }
                            }
                            else if (IsTabVisible(BandType.HPR300_400))
                            {
                                if (IsTabVisible(BandType.QuickSetWB1))
                                {
                                    m_TabControl.Items.Insert(4, m_Quickset2TAB);
                                }
                                else
                                {
                                    m_TabControl.Items.Insert(3, m_Quickset2TAB);
                                }
                            }
                            else if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.WB2_Plus))
                        {
                            if (IsTabVisible(BandType.HPR300_400))
                            {
                                if (IsTabVisible(BandType.QuickSetWB1))
                                {
                                    m_TabControl.Items.Insert(4, m_Quickset2TAB);
                                }
                                else
                                {
                                    m_TabControl.Items.Insert(3, m_Quickset2TAB);
                                }
                            }
                            else if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.HPR300_400))
                        {
                            if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.QuickSetWB1))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset2TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset2TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2))
                    {
                        if (IsTabVisible(BandType.WB2_Plus))
                        {
                            if (IsTabVisible(BandType.HPR300_400))
                            {
                                if (IsTabVisible(BandType.QuickSetWB1))
                                {
                                    m_TabControl.Items.Insert(4, m_Quickset2TAB);
                                }
                                else
                                {
                                    m_TabControl.Items.Insert(3, m_Quickset2TAB);
                                }
                            }
                            else if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.HPR300_400))
                        {
                            if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.QuickSetWB1))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset2TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset2TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.WB2_Plus))
                    {
                        if (IsTabVisible(BandType.HPR300_400))
                        {
                            if (IsTabVisible(BandType.QuickSetWB1))
                            {
                                m_TabControl.Items.Insert(3, m_Quickset2TAB);
                            }
                            else
                            {
                                m_TabControl.Items.Insert(2, m_Quickset2TAB);
                            }
                        }
                        else if (IsTabVisible(BandType.QuickSetWB1))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset2TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset2TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.HPR300_400))
                    {
                        if (IsTabVisible(BandType.QuickSetWB1))
                        {
                            m_TabControl.Items.Insert(2, m_Quickset2TAB);
                        }
                        else
                        {
                            m_TabControl.Items.Insert(1, m_Quickset2TAB);
                        }
                    }
                    else if (IsTabVisible(BandType.QuickSetWB1))
                    {
                        m_TabControl.Items.Insert(1, m_Quickset2TAB);
                    }
                    else
                    {
                        m_TabControl.Items.Insert(0, m_Quickset2TAB);
                    }
                    break;

                case BandType.AODC:
                    // AODC, SST and OBC are appended at the end, so their order relative to each
                    // other follows the order of the calls, unlike ShowTab, which places them by
                    // the fixed list.
                    m_TabControl.Items.Add(m_AODCTAB);
                    break;

                case BandType.SST:
                    m_TabControl.Items.Add(m_SSTTAB);
                    break;

                case BandType.OBC:
                    m_TabControl.Items.Add(m_OBCTAB);
                    break;
            }

            // Selecting index 0 only after confirming the control has items avoids setting an
            // index on an empty TabControl; any insertion therefore moves the view to the first
            // tab.
            if (m_TabControl.Items.Count > 0)
            {
                m_TabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Visible here means the TabItem is in Items, not its Visibility property. BandType.None
        /// or a combined value matches no case and gives false.
        /// </summary>
        public bool IsTabVisible(BandType tabType)
        {
            bool tabVisible = false;
            switch (tabType)
            {
                case BandType.WB1:
                    tabVisible = m_TabControl.Items.Contains(m_WB1TAB);
                    break;

                case BandType.WB2:
                    tabVisible = m_TabControl.Items.Contains(m_WB2TAB);
                    break;

                case BandType.WB2_Plus:
                    tabVisible = m_TabControl.Items.Contains(m_WB2_PlusTAB);
                    break;

                case BandType.HPR300_400:
                    tabVisible = m_TabControl.Items.Contains(m_HPR400TAB);
                    break;

                case BandType.QuickSetWB1:
                    tabVisible = m_TabControl.Items.Contains(m_Quickset1TAB);
                    break;

                case BandType.QuickSetWB2:
                    tabVisible = m_TabControl.Items.Contains(m_Quickset2TAB);
                    break;

                case BandType.AODC:
                    tabVisible = m_TabControl.Items.Contains(m_AODCTAB);
                    break;

                case BandType.SST:
                    tabVisible = m_TabControl.Items.Contains(m_SSTTAB);
                    break;

                case BandType.OBC:
                    tabVisible = m_TabControl.Items.Contains(m_OBCTAB);
                    break;
            }

            return tabVisible;
        }

        /// <summary>
        /// Compares the selected item by reference with each of the nine tabs; no selection, or an
        /// item that is not one of them, leaves BandType.None.
        /// </summary>
        public BandType GetActiveTabBandType()
        {
            BandType bandType = BandType.None;
            TabItem tabItem = m_TabControl.SelectedItem as TabItem;
            if (tabItem == m_WB1TAB)
            {
                bandType = BandType.WB1;
            }
            else if (tabItem == m_WB2TAB)
            {
                bandType = BandType.WB2;
            }
            else if (tabItem == m_WB2_PlusTAB)
            {
                bandType = BandType.WB2_Plus;
            }
            else if (tabItem == m_HPR400TAB)
            {
                bandType = BandType.HPR300_400;
            }
            else if (tabItem == m_Quickset1TAB)
            {
                bandType = BandType.QuickSetWB1;
            }
            else if (tabItem == m_Quickset2TAB)
            {
                bandType = BandType.QuickSetWB2;
            }
            else if (tabItem == m_AODCTAB)
            {
                bandType = BandType.AODC;
            }
            else if (tabItem == m_SSTTAB)
            {
                bandType = BandType.SST;
            }
            else if (tabItem == m_OBCTAB)
            {
                bandType = BandType.OBC;
            }

            return bandType;
        }

        /// <summary>
        /// Greys OK before clearing the grids. This method does not itself reset m_SelectedCells or
        /// raise any event of this control.
        /// </summary>
        public void ClearAllCellsToUnused()
        {
            m_OKButton.Greyed = true;
            m_WpfAddressSelectorAODC.ClearAllCellsToUnused();
            m_WpfAddressSelectorSST.ClearAllCellsToUnused();
            m_WpfAddressSelectorQuicksetWB1.ClearAllCellsToUnused();
            m_WpfAddressSelectorQuicksetWB2.ClearAllCellsToUnused();
            m_WpfAddressSelectorWB2_Plus.ClearAllCellsToUnused();
            m_WpfAddressSelectorWB2.ClearAllCellsToUnused();
            m_WpfAddressSelectorWB1.ClearAllCellsToUnused();
            m_WpfAddressSelectorHPR400.ClearAllCellsToUnused();
            m_WpfAddressSelectorOBC.ClearAllCellsToUnused();
        }

        /// <summary>
        /// Clears only the selected cells in all nine grids and greys OK; m_SelectedCells is not
        /// touched here.
        /// </summary>
        public void ClearSelectedCells()
        {
            m_OKButton.Greyed = true;
            m_WpfAddressSelectorAODC.ClearSelectedCells();
            m_WpfAddressSelectorSST.ClearSelectedCells();
            m_WpfAddressSelectorQuicksetWB1.ClearSelectedCells();
            m_WpfAddressSelectorQuicksetWB2.ClearSelectedCells();
            m_WpfAddressSelectorWB2_Plus.ClearSelectedCells();
            m_WpfAddressSelectorWB2.ClearSelectedCells();
            m_WpfAddressSelectorWB1.ClearSelectedCells();
            m_WpfAddressSelectorHPR400.ClearSelectedCells();
            m_WpfAddressSelectorOBC.ClearSelectedCells();
        }

        /// <summary>
        /// Offers the address to all nine grids without stopping at the first that accepts. Each
        /// grid whose SetCellState returns true selects its own tab, and the last one wins. Because
        /// this order differs from the tab order, if both the WB2 and WB1 grids return true, the
        /// WB1 tab ends up selected. InvalidateVisual then forces the tab control to redraw with
        /// the new cell states.
        /// </summary>
        public void SetCellState(string address, Status state)
        {
            if (m_WpfAddressSelectorAODC.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_AODCTAB;
            }

            if (m_WpfAddressSelectorSST.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_SSTTAB;
            }

            if (m_WpfAddressSelectorQuicksetWB1.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_Quickset1TAB;
            }

            if (m_WpfAddressSelectorQuicksetWB2.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_Quickset2TAB;
            }

            if (m_WpfAddressSelectorHPR400.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_HPR400TAB;
            }

            if (m_WpfAddressSelectorWB2_Plus.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_WB2_PlusTAB;
            }

            if (m_WpfAddressSelectorWB2.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_WB2TAB;
            }

            if (m_WpfAddressSelectorWB1.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_WB1TAB;
            }
            
            if (m_WpfAddressSelectorOBC.SetCellState(address, state))
            {
                m_TabControl.SelectedItem = m_OBCTAB;
            }

            m_TabControl.InvalidateVisual();
        }


        /// <summary>
        /// Keeps the selection within one grid. Every grid except the sender, compared by
        /// reference, has its selection cleared; the incoming list becomes m_SelectedCells; and OK
        /// is enabled only for a non-empty list. An exception in that block is caught and dropped,
        /// and the event step below still runs with whatever SelectedCells then holds.
        /// </summary>
        private void SelectionChangedEventHandler(object sender, List<AddressCell> selection)
        {
            try
            {
                if (!object.ReferenceEquals(m_WpfAddressSelectorWB1, sender))
                {
                    m_WpfAddressSelectorWB1.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorWB2, sender))
                {
                    m_WpfAddressSelectorWB2.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorWB2_Plus, sender))
                {
                    m_WpfAddressSelectorWB2_Plus.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorHPR400, sender))
                {
                    m_WpfAddressSelectorHPR400.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorQuicksetWB1, sender))
                {
                    m_WpfAddressSelectorQuicksetWB1.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorQuicksetWB2, sender))
                {
                    m_WpfAddressSelectorQuicksetWB2.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorAODC, sender))
                {
                    m_WpfAddressSelectorAODC.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorSST, sender))
                {
                    m_WpfAddressSelectorSST.ClearSelectedCells();
                }

                if (!object.ReferenceEquals(m_WpfAddressSelectorOBC, sender))
                {
                    m_WpfAddressSelectorOBC.ClearSelectedCells();
                }

                m_SelectedCells = selection;

                if (m_SelectedCells.Count > 0)
                {
                    m_OKButton.Greyed = false;
                }
                else
                {
                    m_OKButton.Greyed = true;
                }
            }
            catch
            { }

            // Only the exact value Hidden counts as no buttons. In that mode each change is a
            // final choice and raises SelectionMadeEvent; otherwise SelectionClickEvent reports
            // the provisional choice and OK commits it later.
            if (m_OKButton.Visibility == Visibility.Hidden)
            {
                if (SelectionMadeEvent != null) SelectionMadeEvent(this, SelectedCells);
            }
            else
            {
                if(SelectionClickEvent != null) SelectionClickEvent(this, SelectedCells);
            }
        }

        /// <summary>
        /// Escape acts only while Cancel is visible. The null arguments are fine because
        /// m_CancelButton_Click ignores both of them.
        /// </summary>
        private void EscapeCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_CancelButton.Visibility == Visibility.Visible)
            {
                m_CancelButton_Click(null, null);
            }
        }
        
        /// <summary>
        /// Enter or Return performs an OK click only while the OK button is visible, passing nulls
        /// that m_OKButton_Click does not read.
        /// </summary>
        private void OKCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_OKButton.Visibility == Visibility.Visible)
            {
                m_OKButton_Click(null, null);
            }
        }

        /// <summary>
        /// Closes the hosting popup only when this control sits directly in a Grid, inside a
        /// Border, inside a Popup; any other hosting leaves the container open and only raises the
        /// event. The event carries the current SelectedCells, which may be empty.
        /// </summary>
        private void m_OKButton_Click(object sender, EventArgs e)
        {
            if (this.Parent != default(UIElement))
            {
                Grid topGrid = this.Parent as Grid;
                if (topGrid != null)
                {
                    Border border1 = topGrid.Parent as Border;
                    if (border1 != null)
                    {
                        System.Windows.Controls.Primitives.Popup popup = border1.Parent as System.Windows.Controls.Primitives.Popup;
                        if (popup != null)
                        {
                            popup.IsOpen = false;
                        }
                    }
                }
            }

            if (SelectionMadeEvent != null) SelectionMadeEvent(this, SelectedCells);
        }

        /// <summary>
        /// Uses the same Grid, Border, Popup walk as OK to close the popup.
        /// </summary>
        private void m_CancelButton_Click(object sender, EventArgs e)
        {
            if (this.Parent != default(UIElement))
            {
                Grid topGrid = this.Parent as Grid;
                if (topGrid != null)
                {
                    Border border1 = topGrid.Parent as Border;
                    if (border1 != null)
                    {
                        System.Windows.Controls.Primitives.Popup popup = border1.Parent as System.Windows.Controls.Primitives.Popup;
                        if (popup != null)
                        {
                            popup.IsOpen = false;
                        }
                    }
                }
            }

            // Passing null instead of a list lets subscribers tell a cancel apart from an empty
            // selection, which OK or the clear button can report.
            if (SelectionMadeEvent != null) SelectionMadeEvent(this, null);
        }

        /// <summary>
        /// Focuses the WB1 grid, then gives keyboard focus to this control itself, so keyboard
        /// focus ends on the control rather than on the grid.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_WpfAddressSelectorWB1.Focus();
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Clears every tab and then adds the bands for the given name one by one through ShowTab,
        /// so the final order follows m_BandTypeTabAssociation whatever order the list has. An
        /// unknown name yields an empty list, and no tabs are shown.
        /// </summary>
        public void ShowTabsForBeaconType(string beaconTypeName)
        {
            List<BandType> bandTypes = GetFrequencyBandsFromBeaconType(beaconTypeName);
            HideAllTabs();

            foreach (var bandType in bandTypes)
            {
                ShowTab(bandType);
            }

            // focus on WB2 tab rather than WB1
            if (bandTypes.Contains(BandType.WB2))
            {
                // When WB2 is among the bands its tab is selected instead of the first one;
                // otherwise index 0, normally WB1 when present, is chosen.
                m_TabControl.SelectedItem = m_WB2TAB;
            }
            else
            {
                m_TabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Starts from the WB1 tab, so BandType.None or a combined flag value selects WB1.
        /// Selection is set by item reference and no check is made that the tab is currently in
        /// Items.
        /// </summary>
        public void SelectTab(BandType bandType)
        {
            var bandTypeTabToSelect = m_WB1TAB;
            switch(bandType)
            {
                case BandType.WB1:
                    bandTypeTabToSelect = m_WB1TAB;
                    break;

                case BandType.WB2:
                    bandTypeTabToSelect = m_WB2TAB;
                    break;

                case BandType.WB2_Plus:
                    bandTypeTabToSelect = m_WB2_PlusTAB;
                    break;

                case BandType.HPR300_400:
                    bandTypeTabToSelect = m_HPR400TAB;
                    break;

                case BandType.QuickSetWB1:
                    bandTypeTabToSelect = m_Quickset1TAB;
                    break;

                case BandType.QuickSetWB2:
                    bandTypeTabToSelect = m_Quickset2TAB;
                    break;

                case BandType.AODC:
                    bandTypeTabToSelect = m_AODCTAB;
                    break;

                case BandType.SST:
                    bandTypeTabToSelect = m_SSTTAB;
                    break;

                case BandType.OBC:
                    bandTypeTabToSelect = m_OBCTAB;
                    break;
            }

            m_TabControl.SelectedItem = bandTypeTabToSelect;
        }

        /// <summary>
        /// Static, and keyed on an exact, case-sensitive match of the type name. A name with no
        /// case, or null, falls through and returns an empty list. Each call builds a new list, so
        /// callers may change it freely.
        /// </summary>
        public static List<BandType> GetFrequencyBandsFromBeaconType(string typeName)
        {
            var bandList = new List<BandType>();

            switch (typeName)
            {
                     // Compatts
                case "Compatt 6":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "Compatt 5":
                     bandList.AddRange(new BandType[1] { BandType.WB1 });
                     break;
                    
                // DPTs
                case "DPT 6G":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "DPTi 6G":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "DPT":
                     bandList.AddRange(new BandType[2] { BandType.WB1, BandType.QuickSetWB1});
                     break;
                 case "DPTi":
                     bandList.AddRange(new BandType[2] { BandType.WB1, BandType.QuickSetWB1 });
                     break;

                 // WMT
                 case "WMT":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;

                 // WSM
                 case "WSM 6":
                     // The ProductSettings checks run on every call, so the bands for this name
                     // depend on the product at call time; either check adds WB1 and WB2 in front
                     // of the two quickset bands.
                     if (ProductSettings.IsRanger2Pro() || ProductSettings.IsMarksman())
                     {
                         // 6x range of beacon types
                         bandList.AddRange(new BandType[4] { BandType.WB1, BandType.WB2, BandType.QuickSetWB1, BandType.QuickSetWB2 });
                     }
                     else
                     {
                         bandList.AddRange(new BandType[2] { BandType.QuickSetWB1, BandType.QuickSetWB2 });
                     }
                     break;
                 case "WSM 6+":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "WSM":
                     // Same product check as above; when it passes, WB1 is added ahead of
                     // QuickSetWB1, otherwise only QuickSetWB1 remains.
                     if (ProductSettings.IsRanger2Pro() || ProductSettings.IsMarksman())
                     {
                         // 2x range of beacon types
                         bandList.AddRange(new BandType[2] { BandType.WB1, BandType.QuickSetWB1 });
                     }
                     else
                     {
                         bandList.AddRange(new BandType[1] { BandType.QuickSetWB1 });
                     }
                     break;

                 // GyroCompatts
                 case "GyroCompatt 6":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "GyroCompatt 5":
                     bandList.AddRange(new BandType[1] { BandType.WB1 });
                     break;

                 // RovNav
                 case "RovNav 6":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 
                 // Nano Responder
                 case "NanoResponder":
                     bandList.AddRange(new BandType[1] { BandType.QuickSetWB1 });
                     break;

                 // AvTrak
                 case "AvTrak 6":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;
                 case "AvTrak 2":
                     bandList.AddRange(new BandType[1] { BandType.WB1 });
                     break;

                 // HPR & PGT
                 case "HPR":
                     // Both this name and the next map to the single HPR300_400 tab, whose grid
                     // alone receives the AllowHPR300 setting.
                     bandList.AddRange(new BandType[1] { BandType.HPR300_400 });
                     break;
                 case "PGT":
                     bandList.AddRange(new BandType[1] { BandType.HPR300_400 });
                     break;

                 // AODC
                 case "AODC":
                     bandList.AddRange(new BandType[1] { BandType.AODC });
                     break;

                 // SST
                 case "SST":
                     bandList.AddRange(new BandType[1] { BandType.SST });
                     break;

                 // PVT
                 case "PVT":
                     bandList.AddRange(new BandType[3] { BandType.WB1, BandType.WB2, BandType.WB2_Plus });
                     break;

                 // OBC
                 case "OBC":
                     bandList.AddRange(new BandType[1] { BandType.OBC });
                     break;
            }

            return bandList;
        }

        /// <summary>
        /// Clears the selected cells in every grid and greys OK, then reports through
        /// SelectionMadeEvent. The event carries SelectedCells, which this method does not itself
        /// reset; its contents after the clears depend on what the grids report back through
        /// SelectionChangedEventHandler.
        /// </summary>
        private void m_ClearButton_Click(object sender, EventArgs e)
        {
            ClearSelectedCells();
            if (SelectionMadeEvent != null) SelectionMadeEvent(this, SelectedCells);
        }

        /// <summary>
        /// Built once in the constructor and never changed after; ShowTab walks it to decide insert
        /// positions, and each tab here is the same TabItem object held by the matching field.
        /// </summary>
        private List<Tuple<BandType, TabItem>> m_BandTypeTabAssociation;
    }
}

/*
 * Draws a grid of beacon address cells as WPF child visuals and turns mouse clicks, drags and
 * shift-clicks into a list of selected AddressCell objects, capped at MaximumAllowedBeacons.
 * Setting BandType or BeaconTypeName picks the grid's row and column counts and rebuilds the
 * visual list as a background, a grid and one CellDrawingVisual per cell. Loaded and SizeChanged
 * recompute cell and font size and ask each visual to redraw. m_SelectedCells is the shared
 * selection state: ToggleAddressCellState, SetSelectedRange, SetCellState and the clear methods
 * keep it in step with cell states, and the mouse handlers then raise SelectionChangedEvent with
 * it sorted. The restriction flags move cells between Unused and Invalid by address, and the
 * static BeaconLimitWarningEvent reports whether the count has reached the maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Ixmebex.UI;
using Ixmebex.UIControls;
using System.Windows.Documents;

namespace Ixmebex.UIControls
{
	public class FastAddressGridElement : FrameworkElement
	{
		/// <summary>
		/// Raised by the mouse handlers after a click, a drag step or a shift-range changes the
		/// selection; SetCellState and the clear methods do not raise it.
		/// </summary>
		public event AddressCell.SelectionChangedDelegate SelectionChangedEvent;

		public delegate void BeaconLimitWarningDelegate(bool bLimitReached);
		/// <summary>
		/// Static, so every grid instance raises it to the same subscribers; the argument is true
		/// only while the selected count equals MaximumAllowedBeacons exactly.
		/// </summary>
		static public event BeaconLimitWarningDelegate BeaconLimitWarningEvent;

		/// <summary>
		/// Row and column counts per band, applied by CreateAllVisuals; WB1, for example, gives 15
		/// rows of 14 cells, 210 cells in all.
		/// </summary>
		static readonly int AODC_ROWS = 1;
		static readonly int AODC_COLS = 2;

		static readonly int QSWB1_ROWS = 5;
		static readonly int QSWB1_COLS = 3;

		static readonly int QSWB2_ROWS = 3;
		static readonly int QSWB2_COLS = 4;

		static readonly int HPR_ROWS = 9;
		static readonly int HPR_COLS = 9;

		static readonly int WB1_ROWS = 15;
		static readonly int WB1_COLS = 14;

		static readonly int WB2_ROWS = 14;
		static readonly int WB2_COLS = 15;

		static readonly int WB2_PLUS_ROWS = 14;
		static readonly int WB2_PLUS_COLS = 14;

		static readonly int SST_ROWS = 20;
		static readonly int SST_COLS = 21;

		static readonly int OBC_ROWS = 20;
		static readonly int OBC_COLS = 21;

		BandType m_BandType = BandType.WB1;
		/// <summary>
		/// Every path that adds to this list first checks Contains and that Count is below
		/// m_MaximumAllowedBeacons, so it holds no duplicates and does not grow past the cap.
		/// </summary>
		List<AddressCell> m_SelectedCells = new List<AddressCell>();

		/// <summary>
		/// Current grid dimensions, set by CreateAllVisuals and read by the cell sizing and by the
		/// nested loop that builds the cells.
		/// </summary>
		int m_ColumnCount = WB2_COLS;
		int m_RowCount = WB2_ROWS;
		/// <summary>
		/// Cell size in whole device-independent units; CalculateTableParameters replaces these
		/// starting values.
		/// </summary>
		int m_RowHeight = 25;
		int m_ColumnWidth = 50;
		double m_FontSize = 16.0;
		string m_sBeaconTypeName = String.Empty;
		int m_MaximumAllowedBeacons = 4000;

		public int MaximumAllowedBeacons
		{
			get { return m_MaximumAllowedBeacons; }
			set
			{
				m_MaximumAllowedBeacons = value;
				// Clearing the selection here means a lowered limit cannot leave more cells
				// selected than allowed.
				ClearSelectedCells();
			}
		}

		public string BeaconTypeName
		{
			get { return m_sBeaconTypeName; }
			set
			{
				// The name is passed into each new AddressCell, so the cells are rebuilt; the
				// fixed 200 by 200 size only gives a provisional cell and font size until Loaded
				// or SizeChanged supplies the real one.
				m_sBeaconTypeName = value;
				CalculateTableParameters(new Size(200, 200));
				CreateAllVisuals();
			}
		}

		public BandType BandType
		{
			get { return m_BandType; }
			set
			{
				// Switching band rebuilds every cell from scratch, discarding the cell states held
				// by the old visuals.
				m_BandType = value;
				CalculateTableParameters(new Size(200, 200));
				CreateAllVisuals();
			}
		}

		bool m_bAllowHPR300 = false;
		public bool AllowHPR300
		{
			get { return m_bAllowHPR300; }
			set
			{
				// Acts only on a real change and only in the HPR300_400 band; in other bands the
				// flag reaches cells when CreateAllVisuals passes it to each new AddressCell.
				if (m_bAllowHPR300 != value)
				{
					m_bAllowHPR300 = value;
					if (BandType == BandType.HPR300_400)
					{
						foreach (DrawingVisual v in m_VisualCollection)
						{
							CellDrawingVisual cv = v as CellDrawingVisual;
							if (cv != null)
							{
								// Only cells whose address offset from HPR_BASE is in
								// HPRSpecificAddressList are touched. Enabling turns such a cell
								// from Invalid to Unused; disabling sets it to Invalid whatever
								// state it had. Each touched cell is then redrawn.
								if (AddressCell.HPRSpecificAddressList.Contains(cv.AddressCell.AddressAsNumber() - AddressCell.HPR_BASE))
								{
									if (cv.AddressCellState == Status.Invalid && m_bAllowHPR300)
									{
										cv.AddressCellState = Status.Unused;
									}
									else if (!m_bAllowHPR300)
									{
										cv.AddressCellState = Status.Invalid;
									}
									cv.Update();
								}
							}
						}
					}
				}
			}
		}

		bool m_bRestrictAddressRanges = false;
		public bool RestrictAddressRanges
		{
			get
			{
				return m_bRestrictAddressRanges;
			}
			set
			{
				m_bRestrictAddressRanges = value;
				// Re-applied only for the two WB2 bands, the only ones whose check reads this
				// flag; in WB1 IsAddressRestricted ignores it.
				if (BandType == BandType.WB2 || BandType == BandType.WB2_Plus)
				{
					ApplyRestrictAddressRange();
				}
			}
		}

		bool m_bWarnRestrictAddressRanges = false;
		public bool WarnRestrictAddressRanges
		{
			get
			{
				return m_bWarnRestrictAddressRanges;
			}
			set
			{
				m_bWarnRestrictAddressRanges = value;
				// Redraws every visual without changing any cell state; the flag is read by
				// IsAddressWarnedRestricted, not IsAddressRestricted.
				UpdateExistingVisuals();
			}
		}

		bool m_bLmfAddressRanges = false;
		public bool LMFAddressRanges
		{
			get
			{
				return m_bLmfAddressRanges;
			}
			set
			{
				// Unlike RestrictAddressRanges, this re-applies in every band, and only when the
				// value actually changes.
				if (m_bLmfAddressRanges != value)
				{
					m_bLmfAddressRanges = value;
					ApplyRestrictAddressRange();
				}
			}
		}

		/// <summary>
		/// Check if we've reached the user-requested maximum number of beacons in the fleet. If yes
		/// then fire off a warning.
		/// </summary>
		private void CheckAndFireBeaconLimitWarning()
		{
			// The null check covers an event with no subscribers. With a maximum of 4000, 4000
			// selected cells give true and 3999 give false.
			if (BeaconLimitWarningEvent != null)
			{
				BeaconLimitWarningEvent(m_SelectedCells.Count == MaximumAllowedBeacons);
			}
		}

		/// <summary>
		/// Restricted Unused cells become Invalid and Invalid cells no longer restricted become
		/// Unused again. Selected cells keep their state.
		/// </summary>
		private void ApplyRestrictAddressRange()
		{
			bool bResult = false;
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					bResult = IsAddressRestricted(cv.AddressCell.Address);
					// Only Unused and Invalid cells swap; a Selected cell stays Selected even when
					// its address becomes restricted.
					if (bResult && cv.AddressCellState == Status.Unused)
					{
						cv.AddressCellState = Status.Invalid;
					}
					else if (cv.AddressCellState == Status.Invalid && !bResult)
					{
						cv.AddressCellState = Status.Unused;
					}
					// Every cell is redrawn whether or not its state changed.
					cv.Update();
				}
			}
		}

		/// <summary>
		/// Decides from the address text alone which cells the restriction flags make Invalid. WB1
		/// reads the third and fourth characters and the WB2 bands read the first two, so the
		/// string needs at least four or two characters or Substring throws. A non-numeric slice or
		/// any other band gives false. Example in WB2 with both flags on: "1805" gives 18, which is
		/// inside 17..27 so the LMF test passes, but 18 is below 20 so the second test restricts
		/// it.
		/// </summary>
		public bool IsAddressRestricted(string sAddress)
		{
			bool bResult = false;
			int x;
			switch (BandType)
			{
				case BandType.WB1:
					if (m_bLmfAddressRanges && int.TryParse(sAddress.Substring(2, 2), out x))
					{
						bResult = x > 3;
					}
					break;
				case BandType.WB2:
					if (int.TryParse(sAddress.Substring(0, 2), out x))
					{
						if (m_bLmfAddressRanges)
						{
							// The LMF window is tested first, and if it already restricts, the
							// second window is skipped; for WB2 the two windows overlap in 20..27.
							bResult = (x < 17 || x > 27) ? true : false;
						}
						if (!bResult && m_bRestrictAddressRanges)
						{
							bResult = (x < 20 || x > 30) ? true : false;
						}
					}
					break;
				case BandType.WB2_Plus:
					if (int.TryParse(sAddress.Substring(0, 2), out x))
					{
						if (m_bLmfAddressRanges)
						{
							// WB2_Plus uses the same two tests shifted up by 32: 49..59 and
							// 52..62.
							bResult = (x < 49 || x > 59) ? true : false;
						}
						if (!bResult && m_bRestrictAddressRanges)
						{
							bResult = (x < 52 || x > 62) ? true : false;
						}
					}
					break;
			}
			return bResult;
		}

		/// <summary>
		/// Uses the same windows as IsAddressRestricted, but the second test reads
		/// WarnRestrictAddressRanges instead of RestrictAddressRanges, so it can flag addresses
		/// that were not made Invalid.
		/// </summary>
		public bool IsAddressWarnedRestricted(string sAddress)
		{
			bool bResult = false;
			int x;
			switch (BandType)
			{
				case BandType.WB1:
					if (m_bLmfAddressRanges && int.TryParse(sAddress.Substring(2, 2), out x))
					{
						bResult = x > 3;
					}
					break;
				case BandType.WB2:
					if (int.TryParse(sAddress.Substring(0, 2), out x))
					{
						if (m_bLmfAddressRanges)
						{
							bResult = (x < 17 || x > 27) ? true : false;
						}
						if (!bResult && m_bWarnRestrictAddressRanges)
						{
							bResult = (x < 20 || x > 30) ? true : false;
						}
					}
					break;
				case BandType.WB2_Plus:
					if (int.TryParse(sAddress.Substring(0, 2), out x))
					{
						if (m_bLmfAddressRanges)
						{
							bResult = (x < 49 || x > 59) ? true : false;
						}
						if (!bResult && m_bWarnRestrictAddressRanges)
						{
							bResult = (x < 52 || x > 62) ? true : false;
						}
					}
					break;
			}
			return bResult;
		}

		/// <summary>
		/// When false, a click clears the other selections first, SetCellState does the same for
		/// Selected requests, and the shift and ctrl checks report false, which turns off range
		/// selection.
		/// </summary>
		public bool Multiselect { get; set; }

		public double FontSize
		{
			get
			{
				return m_FontSize;
			}
		}

		public Rect ClientRect
		{
			get
			{
				return new Rect(0, 0, Width, Height);
			}
		}

		/// <summary>
		/// Built from whole-unit cell sizes, so it can be a few units smaller than the element
		/// because the divisions in CalculateTableParameters truncate.
		/// </summary>
		public Rect GridRect
		{
			get
			{
				return new Rect(0, 0,
					m_ColumnCount * m_ColumnWidth,
					m_RowHeight * m_RowCount);
			}
		}

		public int ColumnCount
		{
			get
			{
				return m_ColumnCount;
			}
		}

		public int RowCount
		{
			get
			{
				return m_RowCount;
			}
		}

		public int RowHeight
		{
			get
			{
				return m_RowHeight;
			}
		}

		public int ColumnWidth
		{
			get
			{
				return m_ColumnWidth;
			}
		}

		/// <summary>
		/// Return the list of visuals used by this element
		/// </summary>
		public VisualCollection VisualCollection
		{
			get
			{
				return m_VisualCollection;
			}
		}

		/// <summary>
		/// Holds the child visuals in a fixed order: background at index 0, grid at 1, then the
		/// cells row by row. It is created with this element as its parent so that WPF renders them
		/// through the overrides below.
		/// </summary>
		VisualCollection m_VisualCollection = null;

		/// <summary>
		/// Wires up the mouse and layout handlers only; no cells exist until BandType or
		/// BeaconTypeName is set, since CreateAllVisuals runs only from those setters.
		/// </summary>
		public FastAddressGridElement()
		{
			this.SnapsToDevicePixels = true;

			Multiselect = true;
			AllowHPR300 = false;
			PreviewMouseLeftButtonDown += new MouseButtonEventHandler(FastAddressGridElement_PreviewMouseLeftButtonDown);
			PreviewMouseLeftButtonUp += new MouseButtonEventHandler(FastAddressGridElement_PreviewMouseLeftButtonUp);
			PreviewMouseMove += new MouseEventHandler(FastAddressGridElement_PreviewMouseMove);
			MouseLeave += new MouseEventHandler(FastAddressGridElement_MouseLeave);
			Loaded += new RoutedEventHandler(FastAddressGridElement_Loaded);
			SizeChanged += new SizeChangedEventHandler(FastAddressGridElement_SizeChanged);

			m_VisualCollection = new VisualCollection(this);
		}

		void FastAddressGridElement_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Recomputes cell and font size for the new size and redraws the existing visuals in
			// place rather than rebuilding them.
			CalculateTableParameters(e.NewSize);
			UpdateExistingVisuals();
		}

		void FastAddressGridElement_Loaded(object sender, RoutedEventArgs e)
		{
			// Uses the laid-out size, replacing any sizes computed from the fixed 200 by 200 used
			// in the property setters.
			CalculateTableParameters(new Size(ActualWidth, ActualHeight));
			UpdateExistingVisuals();
		}

		/// <summary>
		/// Flips one cell between Unused and Selected using PreviousStatus, then brings
		/// m_SelectedCells in line with the result. A plain Unused cell becomes Selected only while
		/// fewer than m_MaximumAllowedBeacons are selected. A Selected cell whose PreviousStatus is
		/// Unused returns to Unused. Otherwise PreviousStatus is written back as the state and
		/// reset to Invalid, with the cap checked when that restores Selected. Ends by raising the
		/// limit warning; SelectionChangedEvent is left to the callers.
		/// </summary>
		private void ToggleAddressCellState(CellDrawingVisual cdv)
		{
			if (cdv.AddressCellState == Status.Unused)
			{
				if (cdv.PreviousStatus == Status.Unused)
				{
					if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
					{
						cdv.AddressCellState = Status.Selected;
					}
				}
				else if (cdv.PreviousStatus == Status.Selected)
				{
					if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
					{
						cdv.AddressCellState = cdv.PreviousStatus;
						cdv.PreviousStatus = Status.Invalid;
					}
				}
				else
				{
					cdv.AddressCellState = cdv.PreviousStatus;
					cdv.PreviousStatus = Status.Invalid;
				}
			}
			else if (cdv.AddressCellState == Status.Selected)
			{
				if (cdv.PreviousStatus == Status.Unused)
				{
					cdv.AddressCellState = Status.Unused;
				}
				else if (cdv.PreviousStatus == Status.Selected)
				{
					if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
					{
						cdv.AddressCellState = cdv.PreviousStatus;
						cdv.PreviousStatus = Status.Invalid;
					}
				}
				else
				{
					cdv.AddressCellState = cdv.PreviousStatus;
					cdv.PreviousStatus = Status.Invalid;
				}
			}

			// A Selected result is added once and only under the cap; any other result is removed,
			// and Remove does nothing when the cell was not in the list.
			if (cdv.AddressCellState == Status.Selected)
			{
				if (!m_SelectedCells.Contains(cdv.AddressCell))
				{
					if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
					{
						m_SelectedCells.Add(cdv.AddressCell);
					}
				}
			}
			else
			{
				m_SelectedCells.Remove(cdv.AddressCell);
			}

			CheckAndFireBeaconLimitWarning();
		}

		/// <summary>
		/// True between a left press and a release on this element; PreviewMouseMove acts only
		/// while it is set.
		/// </summary>
		bool m_bLeftMouseDown = false;

		/// <summary>
		/// Anchor for shift-click and shift-drag ranges; a plain click on a selectable cell sets
		/// it, and a plain click on a cell in any other state clears it.
		/// </summary>
		CellDrawingVisual m_FirstCellVisualInSelection = null;

		/// <summary>
		/// With shift held and an anchor set, selects the numeric address range from the anchor to
		/// this cell. A plain press on an Unused or Selected cell toggles it and makes it both the
		/// drag start and the new anchor. A plain press on any other state clears the anchor, so a
		/// later shift-click does nothing.
		/// </summary>
		void FastAddressGridElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			m_bLeftMouseDown = true;

			Point pt = e.GetPosition(sender as IInputElement);
			Rect r;

			DrawingVisual v = HitTest(pt, out r);
			if (v != null)
			{
				CellDrawingVisual cellDrawingVisual = v as CellDrawingVisual;
				if (cellDrawingVisual != null)
				{
					// IsShiftKeyDown is false in single-select mode, so this branch runs only with
					// Multiselect on; pressing the anchor itself again does nothing.
					if (IsShiftKeyDown())
					{
						if (m_FirstCellVisualInSelection != null)
						{
							if (cellDrawingVisual != m_FirstCellVisualInSelection)
							{
								SetSelectedRange(m_FirstCellVisualInSelection, cellDrawingVisual);
								FireSelectionChanged();
							}
						}
					}
					else if (cellDrawingVisual.AddressCellState == Status.Unused ||
							cellDrawingVisual.AddressCellState == Status.Selected)
					{
						// In single-select mode the old selection is dropped before toggling.
						if (!Multiselect)
						{
							ClearSelectedCells();
						}

						ToggleAddressCellState(cellDrawingVisual);
						m_LastDraggedOverCellVisual = cellDrawingVisual;
						m_FirstCellVisualInSelection = cellDrawingVisual;
						FireSelectionChanged();
					}
					else
					{
						m_FirstCellVisualInSelection = null;
					}
				}
			}
		}

		/// <summary>
		/// The cell most recently toggled by a plain drag; the next drag step toggles it again
		/// before moving on, and MouseLeave toggles it once more.
		/// </summary>
		CellDrawingVisual m_LastDraggedOverCellVisual = null;

		/// <summary>
		/// With shift held, the range from the anchor to the cell under the pointer is selected
		/// again, which only adds cells. Without shift, entering a new Unused or Selected cell
		/// toggles the previous drag cell again and then toggles the new one. Entering a cell in
		/// another state only re-toggles the previous cell and records the new one, so the next
		/// step's re-toggle lands on that cell, where ToggleAddressCellState changes no state.
		/// </summary>
		void FastAddressGridElement_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			Point pt = e.GetPosition(sender as IInputElement);
			Rect r;

			DrawingVisual v = HitTest(pt, out r);
			if (v != null)
			{
				CellDrawingVisual cellDrawingVisual = v as CellDrawingVisual;
				if (cellDrawingVisual != null && m_bLeftMouseDown)
				{
					if (IsShiftKeyDown())
					{
						if (m_FirstCellVisualInSelection != null)
						{
							if (cellDrawingVisual != m_FirstCellVisualInSelection)
							{
								SetSelectedRange(m_FirstCellVisualInSelection, cellDrawingVisual);
								FireSelectionChanged();
							}
						}
					}

					else
					{
						// Moves within the same cell are ignored, so a cell is toggled once per
						// entry rather than once per mouse event.
						if (cellDrawingVisual != m_LastDraggedOverCellVisual)
						{
							if (cellDrawingVisual.AddressCellState == Status.Unused ||
								cellDrawingVisual.AddressCellState == Status.Selected)
							{
								if (m_LastDraggedOverCellVisual != null)
								{
									ToggleAddressCellState(m_LastDraggedOverCellVisual);
								}
								ToggleAddressCellState(cellDrawingVisual);
								m_LastDraggedOverCellVisual = cellDrawingVisual;
								FireSelectionChanged();
							}
							else
							{
								if (m_LastDraggedOverCellVisual != null)
								{
									ToggleAddressCellState(m_LastDraggedOverCellVisual);
									m_LastDraggedOverCellVisual = cellDrawingVisual;
									FireSelectionChanged();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ends the drag without another toggle, so the last dragged-over cell keeps the state its
		/// latest toggle gave it; the anchor stays for later shift-clicks.
		/// </summary>
		void FastAddressGridElement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				m_bLeftMouseDown = false;
				m_LastDraggedOverCellVisual = null;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Leaving the element during a drag toggles the last dragged cell one more time and
		/// forgets it; SelectionChangedEvent is not raised here.
		/// </summary>
		void FastAddressGridElement_MouseLeave(object sender, MouseEventArgs e)
		{
			if (m_LastDraggedOverCellVisual != null)
			{
				ToggleAddressCellState(m_LastDraggedOverCellVisual);
			}
			m_LastDraggedOverCellVisual = null;
		}

		/// <summary>
		/// Resets every cell that is not Unused, Invalid ones included, and empties the list;
		/// neither event is raised.
		/// </summary>
		public void ClearAllCellsToUnused()
		{
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					if (cv.AddressCellState != Status.Unused)
					{
						cv.AddressCellState = Status.Unused;
						cv.PreviousStatus = Status.Invalid;
                    }
				}
			}
			m_SelectedCells.Clear();
		}

		/// <summary>
		/// Only Selected cells go back to Unused, and Invalid cells keep their state; neither event
		/// is raised.
		/// </summary>
		public void ClearSelectedCells()
		{
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					if (cv.AddressCellState == Status.Selected)
					{
						cv.AddressCellState = Status.Unused;
						cv.PreviousStatus = Status.Invalid;
					}
				}
			}
			m_SelectedCells.Clear();
		}

		/// <summary>
		/// Sets one cell by its address text and, during the same scan, re-syncs m_SelectedCells
		/// against every cell. Numeric text is zero-padded to four digits before comparing, so "42"
		/// matches a cell whose Address is "0042"; other text must match exactly. A Selected
		/// request is ignored once the cap is reached. Returns true if any cell, not just the
		/// target, is Selected after the scan.
		/// </summary>
		public bool SetCellState(string sAddress, Status state)
		{
			if (state == Status.Selected && !Multiselect)
			{
				ClearSelectedCells();
			}

			bool bSelected = false;
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					int iAddress;
					// The parse is repeated for each cell but does not depend on the cell, so
					// every cell takes the same branch.
					if (int.TryParse(sAddress, out iAddress))
					{
						string sAddressFormatted = String.Format(@"{0:D4}", iAddress);
						if (cv.AddressCell.Address == sAddressFormatted)
						{
							if (state == Status.Selected)
							{
								if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
								{
									cv.AddressCell.State = state;
									cv.Update();
								}
							}
							else
							{
								cv.AddressCell.State = state;
								cv.Update();
							}
						}

						// This check runs for every cell, not only the matched one, so any cell
						// whose State disagrees with the list is added or removed here.
						if (cv.AddressCell.State == Status.Selected)
						{
							if (!m_SelectedCells.Contains(cv.AddressCell))
							{
								if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
								{
									m_SelectedCells.Add(cv.AddressCell);
								}
							}
							bSelected = true;
						}
						else
						{
							if (m_SelectedCells.Contains(cv.AddressCell))
							{
								m_SelectedCells.Remove(cv.AddressCell);
							}
						}
					}
					else
					{
						if (cv.AddressCell.Address == sAddress)
						{
							if (state == Status.Selected)
							{
								if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
								{
									cv.AddressCell.State = state;
									cv.Update();
								}
							}
							else
							{
								cv.AddressCell.State = state;
								cv.Update();
							}
						}

						if (cv.AddressCell.State == Status.Selected)
						{
							if (!m_SelectedCells.Contains(cv.AddressCell))
							{
								if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
								{
									m_SelectedCells.Add(cv.AddressCell);
								}
							}
							bSelected = true;
						}
						else
						{
							if (m_SelectedCells.Contains(cv.AddressCell))
							{
								m_SelectedCells.Remove(cv.AddressCell);
							}
						}
					}
				}
			}
			// Raises only the limit warning; this method does not raise SelectionChangedEvent.
			CheckAndFireBeaconLimitWarning();
			return bSelected;
		}

		/// <summary>
		/// Picks the dimensions for m_BandType and rebuilds all visuals. A band not listed returns
		/// before anything is cleared, so the old cells and dimensions stay. Exceptions during the
		/// rebuild are swallowed.
		/// </summary>
		private void CreateAllVisuals()
		{
			try
			{
				switch (m_BandType)
				{
					case BandType.WB1:
						m_RowCount = WB1_ROWS;
						m_ColumnCount = WB1_COLS;
						break;
					case BandType.WB2:
						m_RowCount = WB2_ROWS;
						m_ColumnCount = WB2_COLS;
						break;
					case BandType.WB2_Plus:
						m_RowCount = WB2_PLUS_ROWS;
						m_ColumnCount = WB2_PLUS_COLS;
						break;
					case BandType.HPR300_400:
						m_RowCount = HPR_ROWS;
						m_ColumnCount = HPR_COLS;
						break;
					case BandType.QuickSetWB1:
						m_RowCount = QSWB1_ROWS;
						m_ColumnCount = QSWB1_COLS;
						break;
					case BandType.QuickSetWB2:
						m_RowCount = QSWB2_ROWS;
						m_ColumnCount = QSWB2_COLS;
						break;
					case BandType.AODC:
						m_RowCount = AODC_ROWS;
						m_ColumnCount = AODC_COLS;
						break;
					case BandType.SST:
						m_RowCount = SST_ROWS;
						m_ColumnCount = SST_COLS;
						break;
					case BandType.OBC:
						m_RowCount = OBC_ROWS;
						m_ColumnCount = OBC_COLS;
						break;
					default:
						return;
				}

				// The background is added first and the grid second, so the cells, added last,
				// draw on top of them; HitTest skips the first two because they are not
				// CellDrawingVisual.
				m_VisualCollection.Clear();
				BackgroundDrawingVisual bdv = new BackgroundDrawingVisual(this);
				m_VisualCollection.Add(bdv);

				GridDrawingVisual gdv = new GridDrawingVisual(this);
				m_VisualCollection.Add(gdv);

				// Cells are added in row-major order, so cell (y, x) sits at index 2 + y *
				// m_ColumnCount + x; row 1, column 3 of a 14-column WB1 grid is index 19.
				for (int y = 0; y < m_RowCount; y++)
				{
					for (int x = 0; x < m_ColumnCount; x++)
					{
						AddressCell addressCell = new AddressCell(y, x, m_sBeaconTypeName, m_BandType, m_RowCount, m_ColumnCount, AllowHPR300);
						CellDrawingVisual cdv = new CellDrawingVisual(addressCell, this);
						m_VisualCollection.Add(cdv);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Redraws in place each visual that implements IVisual; an exception from one visual is
		/// swallowed so the others still update.
		/// </summary>
		private void UpdateExistingVisuals()
		{
			foreach (Visual v in m_VisualCollection)
			{
				IVisual iv = v as IVisual;
				if (iv != null)
				{
					try
					{ iv.Update(); }
					catch { }
				}
			}
		}

		/// <summary>
		/// These two overrides expose m_VisualCollection to WPF as the element's children; without
		/// them the visuals would not be rendered.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get
			{
				return m_VisualCollection.Count;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index < 0 || index >= m_VisualCollection.Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			return m_VisualCollection[index];
		}

		/// <summary>
		/// Takes all the space offered, so cell sizes follow the container; the SizeChanged handler
		/// then resizes the cells.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			return availableSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			return finalSize;
		}

		/// <summary>
		/// Return the visual at the specified point
		/// </summary>
		private DrawingVisual HitTest(Point pt, out Rect cellRect)
		{
			DrawingVisual visual = null;
			cellRect = Rect.Empty;

			// Scans the cells in order and returns the first whose rectangle contains the point;
			// on a miss it returns null and cellRect stays Rect.Empty.
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					Rect r = cv.GetCellRect();
					if (r.Contains(pt))
					{
						visual = v;
						cellRect = r;
						break;
					}
				}
			}
			return visual;
		}

		/// <summary>
		/// Fire the SelectionChanged event with a list argument that contains each of the selected cells.
		/// </summary>
		private void FireSelectionChanged()
		{
			// The list is sorted in place with CellComparer, and handlers receive the list itself
			// rather than a copy, so they see later changes to it.
			m_SelectedCells.Sort(new CellComparer());

			// Fire off an event to let people know that the selection has changed.
			if (SelectionChangedEvent != null)
			{
				SelectionChangedEvent(this, m_SelectedCells);
			}
		}

		private bool IsShiftKeyDown()
		{
			bool bResult  = Multiselect &&
				(Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift));
			return bResult;
		}

		private bool IsCtrlKeyDown()
		{
			bool bResult  = Multiselect &&
				(Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl));
			return bResult;
		}

		/// <summary>
		/// Derives whole-unit cell sizes and a font size from the given size. The font is the
		/// smaller of a height-based and a width-based estimate, and never below 7. Example,
		/// general branch at 700 by 302 with 15 rows and 14 columns: column width 700/14 = 50, row
		/// height (302 - 2)/15 = 20, height font 302/15/2.4 ≈ 8.39, width font 50/3.2 ≈ 15.63, so
		/// FontSize becomes about 8.39.
		/// </summary>
		private void CalculateTableParameters(Size newSize)
		{
			double widthBasedFontSize = 0.0;
			double heightBasedFontSize = 0.0;
			// AODC cells take a fifth of each column and row share. The QuickSet bands use the
			// full share with smaller font divisors than the general branch, which gives larger
			// text.
			if (m_BandType == BandType.AODC)
			{
				m_ColumnWidth = (int)(newSize.Width / m_ColumnCount / 5);
				m_RowHeight = (int)(newSize.Height / m_RowCount / 5);
				heightBasedFontSize = newSize.Height / m_RowCount / 24;
				widthBasedFontSize = newSize.Width / m_ColumnCount / 32;
			}
			else if (m_BandType == BandType.QuickSetWB1 || m_BandType == BandType.QuickSetWB2)
			{
				m_ColumnWidth = (int)(newSize.Width / m_ColumnCount);
				m_RowHeight = (int)(newSize.Height / m_RowCount);
				heightBasedFontSize = newSize.Height / m_RowCount / 1.5;
				widthBasedFontSize = newSize.Width / m_ColumnCount / 3.4;
			}
			else
			{
				m_ColumnWidth = (int)(newSize.Width / m_ColumnCount);
				m_RowHeight = (int)((newSize.Height - 2) / m_RowCount);
				heightBasedFontSize = newSize.Height / m_RowCount / 2.4;
				widthBasedFontSize = newSize.Width / m_ColumnCount / 3.2;
			}

			// Make sure that the font size is as big as possible given the cell size, but is constrained by it.
			double localFontSize = 0.0;
			if (heightBasedFontSize < widthBasedFontSize)
			{
				localFontSize = heightBasedFontSize;
			}
			else
			{
				localFontSize = widthBasedFontSize;
			}

			if (localFontSize < 7)
			{
				localFontSize = 7.0;
			}
			m_FontSize = localFontSize;
		}

		/// <summary>
		/// Scans the cells and returns the first whose numeric address matches, or null if none
		/// does. SetSelectedRange calls it once per address, so a range costs its length times the
		/// cell count in comparisons.
		/// </summary>
		CellDrawingVisual GetCellDrawingVisualFromAddress(int address)
		{
			foreach (DrawingVisual v in m_VisualCollection)
			{
				CellDrawingVisual cv = v as CellDrawingVisual;
				if (cv != null)
				{
					int cvAddress = cv.AddressCell.AddressAsNumber();
					if (cvAddress == address)
					{
						return cv;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Selects every cell whose numeric address lies between the two ends, inclusive and in
		/// either order, so the range follows address numbers rather than a rectangle on screen.
		/// Example: ends numbered 105 and 103 are swapped to 103..105, and cells 103, 104 and 105
		/// are visited, with numbers that have no cell skipped. It only adds, never deselects, and
		/// stops adding once the cap is reached; exceptions are swallowed.
		/// </summary>
		void SetSelectedRange(CellDrawingVisual from, CellDrawingVisual to)
		{
			try
			{
				int addressFrom = from.AddressCell.AddressAsNumber();
				int addressTo = to.AddressCell.AddressAsNumber();

				// normalise addresses
				if (addressFrom > addressTo)
				{
					int temp = addressTo;
					addressTo = addressFrom;
					addressFrom = temp;
				}

				// for each address from->to
				for (int i = addressFrom; i <= addressTo; i++)
				{
					CellDrawingVisual cv = GetCellDrawingVisualFromAddress(i);
					if (cv != null)
					{
						if (cv.AddressCellState == Status.Unused || cv.AddressCellState == Status.Selected)
						{
							// Don't go above the maximum number of beacons - else we'll warn that we've selected too many
							if (m_SelectedCells.Count < m_MaximumAllowedBeacons)
							{
								cv.AddressCellState = Status.Selected;
								cv.PreviousStatus = Status.Invalid;
								if (!m_SelectedCells.Contains(cv.AddressCell))
								{
									m_SelectedCells.Add(cv.AddressCell);
								}
							}
						}
					}
				}

				CheckAndFireBeaconLimitWarning();
			}
			catch
			{
			}
		}
	}
}

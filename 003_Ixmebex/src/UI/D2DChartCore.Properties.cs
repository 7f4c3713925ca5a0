using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Ixmebex.Helpers;
using Ixmebex.Dxf;

namespace Ixmebex.UI
{
	public sealed partial class D2DChartCore : UserControl
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the font height in DirectX units to use for the bottom left text box
		/// </summary>
		public float BottomLeftInfoTextLabelFontHeight
		{
			get
			{
				return m_BottomLeftInfoTextLabelFontHeight;
			}
			set
			{
				// Without a DirectWrite factory the new height is discarded, not stored, so a
				// value set before the factory exists is lost and the getter keeps returning the
				// old height.
				if( m_DirectWriteFactory != null )
				{
					m_BottomLeftInfoTextLabelFontHeight = value;

					if( m_BottomLeftInfoTextLabelFormat != null )
					{
						// The old format is disposed before it is replaced, so only one native
						// text format is held for this text box at a time.
						m_BottomLeftInfoTextLabelFormat.Dispose();
						m_BottomLeftInfoTextLabelFormat = null;
					}

					// The format is rebuilt rather than edited because a DirectWrite text format
					// cannot change its font size once created.
					m_BottomLeftInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat( "Arial", m_BottomLeftInfoTextLabelFontHeight, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight.Bold, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle.Normal, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch.Normal, CultureInfo.CurrentUICulture );
					m_BottomLeftInfoTextLabelFormat.TextAlignment = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.TextAlignment.Leading;
				}
			}
		}

		/// <summary>
		/// Gets or sets the font height in DirectX units to use for the bottom right text box
		/// </summary>
		public float BottomRightInfoTextLabelFontHeight
		{
			get
			{
				return m_BottomRightInfoTextLabelFontHeight;
			}
			set
			{
				// Like the bottom-left height, the value is dropped without a factory, and the old
				// format is disposed before a new one is built.
				if( m_DirectWriteFactory != null )
				{
					m_BottomRightInfoTextLabelFontHeight = value;

					if( m_BottomRightInfoTextLabelFormat != null )
					{
						m_BottomRightInfoTextLabelFormat.Dispose();
						m_BottomRightInfoTextLabelFormat = null;
					}

					m_BottomRightInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat( "Arial", m_BottomRightInfoTextLabelFontHeight, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight.Bold, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle.Normal, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch.Normal, CultureInfo.CurrentUICulture );
					m_BottomRightInfoTextLabelFormat.TextAlignment = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.TextAlignment.Leading;
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum history length for every object.
		/// </summary>
		public int MaximumHistoryForAllObjects
		{
			get
			{
				return m_nMaximumHistoryForAllObjects;
			}

			set
			{
				try
				{
					// The value is stored before the loop, so objects added later can take it up,
					// and the new limit is applied to every existing object in the loop.
					m_nMaximumHistoryForAllObjects = value;

					foreach( ChartObject chartObject in m_ChartObjects.Values )
					{
						chartObject.MaximumHistory = m_nMaximumHistoryForAllObjects;
					}

					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		#region Colors

		/// <summary>
		/// Gets or sets the color of the banner - the message which can appear across probably the middle of the control
		/// </summary>
		public ColorF BannerColor
		{
			get
			{
				return m_BannerColor;
			}

			set
			{
				try
				{
					m_BannerColor = value;

					// While the brush does not exist, only the colour is stored and no refresh
					// happens; the stored colour is presumably used when the brush is created.
					if( m_BannerBrush != null )
					{
						Utilities.SetBrushColor( ref m_BannerBrush, m_BannerColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the top left text box label
		/// </summary>
		public ColorF TopLeftInfoTextLabelColor
		{
			get
			{
				return m_TopLeftInfoTextLabelColor;
			}

			set
			{
				try
				{
					m_TopLeftInfoTextLabelColor = value;

					if( m_TopLeftInfoTextLabelBrush != null )
					{
						Utilities.SetBrushColor( ref m_TopLeftInfoTextLabelBrush, m_TopLeftInfoTextLabelColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the top left text box data
		/// </summary>
		public ColorF TopLeftInfoTextDataColor
		{
			get
			{
				return m_TopLeftInfoTextDataColor;
			}

			set
			{
				try
				{
					m_TopLeftInfoTextDataColor = value;

					if( m_TopLeftInfoTextDataBrush != null )
					{
						Utilities.SetBrushColor( ref m_TopLeftInfoTextDataBrush, m_TopLeftInfoTextDataColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}


		/// <summary>
		/// Gets or sets the color of the top right text box data
		/// </summary>
		public ColorF TopRightInfoTextDataColor
		{
			get
			{
				return m_TopRightInfoTextDataColor;
			}

			set
			{
				try
				{
					m_TopRightInfoTextDataColor = value;

					if( m_TopRightInfoTextDataBrush != null )
					{
						Utilities.SetBrushColor( ref m_TopRightInfoTextDataBrush, m_TopRightInfoTextDataColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the bottom left text box data 
		/// </summary>
		public ColorF BottomLeftInfoTextDataColor
		{
			get
			{
				return m_BottomLeftInfoTextDataColor;
			}

			set
			{
				try
				{
					m_BottomLeftInfoTextDataColor = value;

					if( m_BottomLeftInfoTextDataBrush != null )
					{
						Utilities.SetBrushColor( ref m_BottomLeftInfoTextDataBrush, m_BottomLeftInfoTextDataColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the bottom right text box data 
		/// </summary>
		public ColorF BottomRightInfoTextDataColor
		{
			get
			{
				return m_BottomRightInfoTextDataColor;
			}

			set
			{
				try
				{
					m_BottomRightInfoTextDataColor = value;

					if( m_BottomRightInfoTextDataBrush != null )
					{
						Utilities.SetBrushColor( ref m_BottomRightInfoTextDataBrush, m_BottomRightInfoTextDataColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the grid ruler text
		/// </summary>
		public ColorF GridTextColor
		{
			get
			{
				return m_GridTextColor;
			}

			set
			{
				try
				{
					m_GridTextColor = value;

					if( m_GridTextBrush != null )
					{
						Utilities.SetBrushColor( ref m_GridTextBrush, m_GridTextColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the grid lines
		/// </summary>
		public ColorF GridLineColor
		{
			get
			{
				return m_GridLineColor;
			}

			set
			{
				try
				{
					m_GridLineColor = value;

					if( m_GridLineBrush != null )
					{
						Utilities.SetBrushColor( ref m_GridLineBrush, m_GridLineColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the polar grid's compass ring lines
		/// </summary>
		public ColorF CompassRingColor
		{
			get
			{
				return m_CompassRingColor;
			}

			set
			{
				try
				{
					m_CompassRingColor = value;

					if( m_CompassRingBrush != null )
					{
						Utilities.SetBrushColor( ref m_CompassRingBrush, m_CompassRingColor );
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		#endregion Colors

		/// <summary>
		/// Gets or sets the units used for any distance measurements
		/// </summary>
		public Unit Unit
		{
			get
			{
				return m_Unit;
			}

			set
			{
				try
				{
					// A refresh happens only when the unit really changes.
					if( m_Unit != value )
					{
						m_Unit = value;
						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the chart renders objects using anti aliasing or not
		/// </summary>
		public bool HighQualityRendering
		{
			get
			{
				return m_bHighQualityRendering;
			}

			set
			{
				try
				{
					m_bHighQualityRendering = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the banner message is shown or not
		/// </summary>
		public bool ShowBannerMessage
		{
			get
			{
				return m_bShowBannerMessage;
			}

			set
			{
				try
				{
					m_bShowBannerMessage = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the chart backdrop (grids and rulers) are shown or not
		/// </summary>
		public bool ShowBackdrop
		{
			get
			{
				return m_bShowBackdrop;
			}

			set
			{
				try
				{
					m_bShowBackdrop = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether beacon histories are shown or not
		/// </summary>
		public bool ShowHistory
		{
			get
			{
				return m_bShowHistory;
			}

			set
			{
				try
				{
					m_bShowHistory = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether all text box information is shown or not
		/// </summary>
		public bool ShowInfoText
		{
			get
			{
				return m_bShowInfoText;
			}

			set
			{
				try
				{
					m_bShowInfoText = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether vehicle course made good arrows are shown or not
		/// </summary>
		public bool ShowCourseMadeGoodArrows
		{
			get
			{
				return m_bShowCourseMadeGoodArrows;
			}

			set
			{
				try
				{
					m_bShowCourseMadeGoodArrows = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether vehicle headings are shown or not
		/// </summary>
		public bool ShowHeadingArrows
		{
			get
			{
				return m_bShowHeadingArrows;
			}

			set
			{
				try
				{
					m_bShowHeadingArrows = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether closed polygon regions are shown or not
		/// </summary>
		public bool ShowRegions
		{
			get
			{
				return m_bShowRegions;
			}

			set
			{
				try
				{
					m_bShowRegions = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the range bearing lines are shown or not
		/// </summary>
		public bool ShowRangeBearingLines
		{
			get
			{
				return m_bShowRangeBearingLines;
			}

			set
			{
				try
				{
					m_bShowRangeBearingLines = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the range bearing values use large or small font
		/// </summary>
		public bool ShowRangeBearingLargeFont
		{
			get
			{
				return m_bShowRangeBearingLargeFont;
			}

			set
			{
				try
				{
					m_bShowRangeBearingLargeFont = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the paths are shown for Pulsed Range Bearing Lines or not
		/// </summary>
		public bool ShowPulsedAcousticPaths
		{
			get
			{
				return m_bShowPulsedAcousticPaths;
			}

			set
			{
				try
				{
					m_bShowPulsedAcousticPaths = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the paths are shown for Range Bearing Lines or not
		/// </summary>
		public bool ShowAcousticPaths
		{
			get
			{
				return m_bShowAcousticPaths;
			}

			set
			{
				try
				{
					m_bShowAcousticPaths = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the watch circles are shown or not
		/// </summary>
		public bool ShowWatchCircles
		{
			get
			{
				return m_bShowWatchCircles;
			}

			set
			{
				try
				{
					m_bShowWatchCircles = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether waypoints are shown or not
		/// </summary>
		public bool ShowWayPoints
		{
			get
			{
				return m_bShowWayPoints;
			}

			set
			{
				try
				{
					m_bShowWayPoints = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether vehicle reference points are shown or not
		/// </summary>
		public bool ShowVehicleReferencePoints
		{
			get
			{
				return m_bShowVehicleReferencePoints;
			}

			set
			{
				try
				{
					m_bShowVehicleReferencePoints = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether vehicle planned elliptical run lines are shown or not
		/// </summary>
		public bool ShowRunLines
		{
			get
			{
				return m_bShowRunLines;
			}

			set
			{
				try
				{
					m_bShowRunLines = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether polar grid is shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowPolarGrid
		{
			get
			{
				return m_bShowPolarGrid;
			}

			set
			{
				try
				{
					m_bShowPolarGrid = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the polar grid's compass ring is shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowPolarCompassRing
		{
			get
			{
				return m_bShowPolarCompassRing;
			}

			set
			{
				try
				{
					m_bShowPolarCompassRing = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the polar grid's NSEW axes are shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowPolarNSEWAxes
		{
			get
			{
				return m_bShowPolarNSEWAxes;
			}

			set
			{
				try
				{
					m_bShowPolarNSEWAxes = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the mini north up symbol is shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowMiniNorthUpSymbol
		{
			get
			{
				return m_bShowMiniNorthUpSymbol;
			}

			set
			{
				try
				{
					m_bShowMiniNorthUpSymbol = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the raw acoustic position lines are shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowRawAcousticPositions
		{
			get
			{
				return m_bShowRawAcousticPositions;
			}

			set
			{
				try
				{
					m_bShowRawAcousticPositions = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the curved acoustic paths are shown or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowCurvedAcousticPaths
		{
			get
			{
				return m_bShowCurvedAcousticPaths;
			}

			set
			{
				try
				{
					m_bShowCurvedAcousticPaths = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the acoustic paths are animated or not - ignored in ModeEnum.Rectangular mode
		/// </summary>
		public bool ShowAnimatedAcousticPaths
		{
			get
			{
				return m_bShowAnimatedAcousticPaths;
			}

			set
			{
				try
				{
					m_bShowAnimatedAcousticPaths = value;

					// The step size and the timer interval are set together, so that how far an
					// animated path advances and how often it advances stay matched.
					if( m_bShowAnimatedAcousticPaths )
					{
						PulsedAcousticPath.AnimationPercentStepSize = PulsedAcousticPath.ShortStepSize;
						m_RangeLineHouseKeeperTimer.Interval = PulsedAcousticPath.ShortIntervalMillisecs;
					}
					else
					{
						PulsedAcousticPath.AnimationPercentStepSize = PulsedAcousticPath.LongStepSize;
						m_RangeLineHouseKeeperTimer.Interval = PulsedAcousticPath.LongIntervalMillisecs;
					}

					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether beacon labels are shown or not - ignored in ModeEnum.Rectangular mode (just has no effect)
		/// </summary>
		public bool ShowBeaconLabels
		{
			get
			{
				return m_bShowBeaconLabels;
			}

			set
			{
				try
				{
					m_bShowBeaconLabels = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether waypoint labels are shown or not - ignored in ModeEnum.Rectangular mode (just has no effect)
		/// </summary>
		public bool ShowWayPointLabels
		{
			get
			{
				return m_bShowWayPointLabels;
			}

			set
			{
				try
				{
					m_bShowWayPointLabels = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether vehicle reference point labels are shown or not - ignored in ModeEnum.Rectangular mode (just has no effect)
		/// </summary>
		public bool ShowVehicleReferencePointLabels
		{
			get
			{
				return m_bShowVehicleReferencePointLabels;
			}

			set
			{
				try
				{
					m_bShowVehicleReferencePointLabels = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the special calibration ellipses are shown or not
		/// </summary>
		public bool ShowCalibratingBeaconAnimation
		{
			get
			{
				return m_bShowCalibratingBeaconAnimation;
			}

			set
			{
				try
				{
					m_bShowCalibratingBeaconAnimation = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether beacon and/or vehicle error ellipses are shown or not
		/// </summary>
		public bool ShowErrorEllipses
		{
			get
			{
				return m_bShowErrorEllipses;
			}

			set
			{
				try
				{
					m_bShowErrorEllipses = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the grid style
		/// </summary>
		public GridStyle GridStyle
		{
			get
			{
				return m_GridStyle;
			}

			set
			{
				try
				{
					m_GridStyle = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the chart orientation
		/// </summary>
		public ChartOrientation ChartOrientation
		{
			get
			{
				return m_ChartOrientation;
			}

			set
			{
				try
				{
					m_ChartOrientation = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the interaction mode of the chart - the mouse over pixel cursor changes depending on the mode
		/// </summary>
		public UIMode InteractionMode
		{
			get
			{
				return m_InteractionMode;
			}

			set
			{
				try
				{
					m_InteractionMode = value;

					// Any region still being drawn is discarded on every mode assignment,
					// including re-assigning the same mode, so a half-drawn region never survives
					// a mode switch.
					RemoveCurrentRegion();

					switch( m_InteractionMode )
					{
						case UIMode.Pan:

							// In Pan mode the hand cursor appears only when panning is allowed;
							// otherwise the plain arrow shows that dragging will do nothing.
							if( AllowPanning )
							{
								this.Cursor = m_HandCursor;
							}
							else
							{
								this.Cursor = Cursors.Arrow;
							}

							break;

						case UIMode.MoveObject:

							this.Cursor = m_MoveCursor;
							break;

						case UIMode.DrawRegion:

							this.Cursor = m_CrossCursor;
							break;

						case UIMode.DrawRangeBearingLine:

							this.Cursor = m_RangeBearingCursor;
							break;

						case UIMode.AddWayPoint:

							this.Cursor = m_AddWPCursor;
							break;

						case UIMode.EditRunLineTemplate:

							this.Cursor = m_RunLineCursor;
							break;

						case UIMode.MouseCoordinates:

							this.Cursor = m_CrossCursor;
							break;
					}

					// The mouse coordinates are reset on every mode change; the pixel point is
					// parked at (-1000, -1000), well off any visible area, so no stale cursor
					// position is shown before the next mouse move.
					m_MouseCoordinateMetres = new Point2D( 0.0d, 0.0d );
					m_MouseCoordinatePixels = new Point2F( -1000, -1000 );
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		private void RemoveCurrentRegion()
		{
			if( m_CurrentRegion != null )
			{
				// The geometries are released before the point list is cleared and the reference
				// dropped, so nothing is left holding them once the region is gone.
				m_CurrentRegion.RemoveGeometries();
				m_CurrentRegion.Region.Clear();
				m_CurrentRegion = null;
			}
		}

		/// <summary>
		/// Gets or sets the run line type (for ellipses) when the mouse down is released in RunLineEdit mode
		/// </summary>
		public RunLineType SelectedRunLineType
		{
			get
			{
				return m_SelectedRunLineType;
			}

			set
			{
				try
				{
					m_SelectedRunLineType = value;
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the run line spacing in metres when the mouse down is released in RunLineEdit mode
		/// </summary>
		public double SelectedRunLineSpacingMetres
		{
			get
			{
				return m_SelectedRunLineSpacingMetres;
			}

			set
			{
				try
				{
					m_SelectedRunLineSpacingMetres = value;
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the run line count (multiples) when the mouse down is released in RunLineEdit mode
		/// </summary>
		public int SelectedRunLineCount
		{
			get
			{
				return m_SelectedRunLineCount;
			}

			set
			{
				try
				{
					m_SelectedRunLineCount = value;
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets the mouse co-ordinates (X, Y)m relative to the data origin - only updated when UIMode is MouseCoordinates
		/// </summary>
		public Point2D MouseCoordinateMetres
		{
			get
			{
				return m_MouseCoordinateMetres;
			}
		}

		/// <summary>
		/// Gets the mouse co-ordinates (X, Y) pixels relative to the data origin - only updated when UIMode is MouseCoordinates
		/// </summary>
		public Point2D MouseCoordinatePixels
		{
			get
			{
				// The pixel point is converted on each read, so a caller gets a Point2D that stays
				// apart from the internal Point2F.
				return ( Point2D ) m_MouseCoordinatePixels;
			}
		}

		#region Text Boxes

		/// <summary>
		/// Gets or sets a value indicating whether it is possible to pan the control via the mouse
		/// </summary>
		public bool AllowPanning
		{
			get
			{
				return m_bAllowPanning;
			}

			set
			{
				try
				{
					m_bAllowPanning = value;
					// Re-assigning the current mode runs the InteractionMode setter only for its
					// cursor choice, because the Pan cursor depends on AllowPanning; it also
					// discards any region being drawn and resets the mouse coordinates.
					this.InteractionMode = m_InteractionMode;			// To set the cursor appropriately
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the banner message appearing horizontally across probably the middle of the control
		/// </summary>
		public string Bannermessage
		{
			get
			{
				return m_Bannermessage;
			}

			set
			{
				try
				{
					m_Bannermessage = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the data to appear in the top left text box
		/// </summary>
		public string TopLeftData
		{
			get
			{
				return m_TopLeftData;
			}

			set
			{
				try
				{
					m_TopLeftData = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the data to appear in the top right text box
		/// </summary>
		public string TopRightData
		{
			get
			{
				return m_TopRightData;
			}

			set
			{
				try
				{
					m_TopRightData = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the data to appear in the bottom left text box
		/// </summary>
		public string BottomLeftData
		{
			get
			{
				return m_BottomLeftData;
			}

			set
			{
				try
				{
					m_BottomLeftData = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the data to appear in the bottom right text box
		/// </summary>
		public string BottomRightData
		{
			get
			{
				return m_BottomRightData;
			}

			set
			{
				try
				{
					m_BottomRightData = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the label to appear in the top left text box
		/// </summary>
		public string TopLeftLabel
		{
			get
			{
				return m_TopLeftLabel;
			}

			set
			{
				try
				{
					m_TopLeftLabel = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the label to appear in the top right text box
		/// </summary>
		public string TopRightLabel
		{
			get
			{
				return m_TopRightLabel;
			}

			set
			{
				try
				{
					m_TopRightLabel = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the label to appear in the bottom left text box
		/// </summary>
		public string BottomLeftLabel
		{
			get
			{
				return m_BottomLeftLabel;
			}

			set
			{
				try
				{
					m_BottomLeftLabel = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Gets or sets the label to appear in the bottom right text box
		/// </summary>
		public string BottomRightLabel
		{
			get
			{
				return m_BottomRightLabel;
			}

			set
			{
				try
				{
					m_BottomRightLabel = value;
					RefreshAll();
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		#endregion Text Boxes

		/// <summary>
		/// Gets or sets the object to pin
		/// This can be set using an external impetus - such as an AUV (using AUVID) OR a Beacon (using the unique 6 digit number)
		/// </summary>
		public long PinnedObject
		{
			get
			{
				return m_PinnedObject;
			}

			set
			{
				try
				{
					// -1 is never stored, so assigning -1 leaves the current pin in place;
					// re-assigning the same ID is also a no-op, so the callback and the refresh
					// only fire on a real change.
					if( value != -1L && m_PinnedObject != value )
					{
						// The pan position is recomputed before m_PinnedObject changes, so the
						// transform used here still reflects the previously pinned object;
						// reordering these steps would centre on a different point.
						if( m_bAllowPanning && m_ChartObjects.ContainsKey( value ) )	// Reset the pan position so it's dead centre for this valid object
						{
							ChartObject chartObject = m_ChartObjects[ value ];
							m_PanPositionPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip( chartObject.PrimaryPositionMetres );
							// The client origin is derived from the pan position, so it must be
							// recalculated after every change to m_PanPositionPixels or the two
							// fall out of step.
							ReCalculateClientOriginRelMetresFromPanPositionPixels();
						}

						// The ID is stored even when no chart object has it yet, so an object
						// added later under this ID becomes pinned without setting the property
						// again.
						m_PinnedObject = value;

						// Listeners receive ObjectType.None when the ID is not in m_ChartObjects,
						// so a handler must accept a pin to an object that does not exist yet.
						if( ai != null )
						{
							if( m_ChartObjects.ContainsKey( value ) )
							{
								ai( value, m_ChartObjects[ value ].ObjectType );
							}
							else
							{
								ai( value, ObjectType.None );
							}
						}

						RefreshAll();
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}
			}
		}

		/// <summary>
		/// Returns true if a pinned object is set and it's valid heading
		/// </summary>
		public bool IsPinnedObjectHeadingValid
		{
			get
			{
				ChartObject chartObject = GetPinnedChartObject();

				// Returns false both when nothing is pinned and when the pinned ID has no chart
				// object.
				return( chartObject != null ? chartObject.PrimaryHeadingValid : false );
			}
		}

		/// <summary>
		/// Gets the number of pixels per metre
		/// </summary>
		public float PixelsPerUnit
		{
			get
			{
				return m_PixelsPerMetre;
			}
		}

		#endregion Public Properties

		/// <summary>
		/// Gets the primary position (X, Y m)
		/// </summary>
		public Point2D GetPrimaryPosition( long nID )
		{
			// An unknown ID yields (0, 0), which looks the same as an object that is really at the
			// origin; use a ContainsKey-style check if the two must be told apart.
			Point2D primaryPosition = new Point2D( 0.0d, 0.0d );

			if( m_ChartObjects.ContainsKey( nID ) )
			{
				ChartObject chartObject = m_ChartObjects[ nID ];
				primaryPosition.X = chartObject.PrimaryPositionMetres.X;
				primaryPosition.Y = chartObject.PrimaryPositionMetres.Y;
			}

			return primaryPosition;
		}

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the control has been initialized or not
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				// A factory object whose native interface is null also counts as not initialized,
				// so the flag alone is not enough.
				return m_bIsInitialized && m_D2DFactory != null && m_D2DFactory.NativeInterface != IntPtr.Zero;
			}
		}

		/// <summary>
		/// Gets the DxfEngine
		/// </summary>
		public DxfEngine DxfEngine
		{
			get
			{
				return m_DxfEngine;
			}
		}

		#endregion Properties

		#region DirectX/Direct2D Render Targets

		/// <summary>
		/// Gets a value indicating whether the chart object is using a compatible render target or not
		/// </summary>
		private bool UsingCompatibleRenderTarget
		{
			get
			{
				// Both bitmap modes draw off-screen into the same compatible bitmap target, so
				// they count as compatible here.
				return( ( m_RenderMode == RenderModes.BitmapRenderTargetOnPaint || m_RenderMode == RenderModes.BitmapRenderTargetRealTime ) );
			}
		}

		/// <summary>
		/// Sets the render mode (HWND, DC or Compatible)
		/// </summary>
		private RenderModes RenderMode
		{
			get
			{
				return m_RenderMode;
			}
			set
			{
				// The setter calls SetRenderMode and does not assign the field directly, so that
				// switching modes goes through that method's own work.
				SetRenderMode( value );
			}
		}

		/// <summary>
		/// Gets the application's render target 
		/// (protected from one thread accessing it while being used from another)
		/// </summary>
		private RenderTarget RenderTarget
		{
			get
			{
				RenderTarget renderTarget = null;

				try
				{
					// The mode is read and the target chosen under the render lock, so another
					// thread cannot switch modes halfway through the choice.
					lock( m_RenderSyncObject )
					{
						switch( m_RenderMode )
						{
							case RenderModes.BitmapRenderTargetOnPaint:
							case RenderModes.BitmapRenderTargetRealTime:

								renderTarget = m_BitmapRenderTarget;
								break;

							case RenderModes.DCRenderTarget:

								renderTarget = m_DCRenderTarget;
								break;

							case RenderModes.HwndRenderTarget:
							// Any unrecognised mode falls back to the HWND target.
							default:

								renderTarget = m_HwndRenderTarget;
								break;
						}
					}
				}
				catch( Exception ex )
				{
					WindowsEvent.Log( ex );
				}

				// The result can be null, either when the chosen target was never created or when
				// an exception was logged, so callers must check it.
				return renderTarget;
			}
		}

		#endregion DirectX/Direct2D Render Targets
	}
}

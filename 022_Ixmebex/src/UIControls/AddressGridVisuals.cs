using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Ixmebex.UI;

namespace Ixmebex.UIControls
{
	/// <summary>
	/// A visual of the address grid that redraws itself from its owner's current sizes.
	/// </summary>
	public interface IVisual
	{
		void Update();
	}

	/// <summary>
	/// Fills the area the cells take.
	/// </summary>
	public class BackgroundDrawingVisual : DrawingVisual, IVisual
	{
		FastAddressGridElement m_Owner;

		public BackgroundDrawingVisual(FastAddressGridElement owner)
		{
			m_Owner = owner;
			Update();
		}

		public void Update()
		{
			using (DrawingContext dc = RenderOpen())
			{
				dc.DrawRectangle(Brushes.White, null, m_Owner.GridRect);
			}
		}
	}

	/// <summary>
	/// Draws the lines between rows and columns.
	/// </summary>
	public class GridDrawingVisual : DrawingVisual, IVisual
	{
		FastAddressGridElement m_Owner;

		public GridDrawingVisual(FastAddressGridElement owner)
		{
			m_Owner = owner;
			Update();
		}

		public void Update()
		{
			Pen pen = new Pen(Brushes.LightSteelBlue, 1);
			Rect r = m_Owner.GridRect;
			using (DrawingContext dc = RenderOpen())
			{
				for (int x = 0; x <= m_Owner.ColumnCount; x++)
				{
					dc.DrawLine(pen, new Point(x * m_Owner.ColumnWidth + 0.5, 0), new Point(x * m_Owner.ColumnWidth + 0.5, r.Height));
				}
				for (int y = 0; y <= m_Owner.RowCount; y++)
				{
					dc.DrawLine(pen, new Point(0, y * m_Owner.RowHeight + 0.5), new Point(r.Width, y * m_Owner.RowHeight + 0.5));
				}
			}
		}
	}

	/// <summary>
	/// One address cell: its box, coloured by state, and its address text.
	/// </summary>
	public class CellDrawingVisual : DrawingVisual, IVisual
	{
		FastAddressGridElement m_Owner;

		public CellDrawingVisual(AddressCell addressCell, FastAddressGridElement owner)
		{
			AddressCell = addressCell;
			m_Owner = owner;
			PreviousStatus = Status.Unused;
			Update();
		}

		public AddressCell AddressCell { get; private set; }

		/// <summary>
		/// The state held before a change the toggling may return to; Invalid when there is none.
		/// </summary>
		public Status PreviousStatus { get; set; }

		public Status AddressCellState
		{
			get { return AddressCell.State; }
			set
			{
				AddressCell.State = value;
				Update();
			}
		}

		public Rect GetCellRect()
		{
			return new Rect(AddressCell.ColumnIndex * m_Owner.ColumnWidth, AddressCell.RowIndex * m_Owner.RowHeight,
				m_Owner.ColumnWidth, m_Owner.RowHeight);
		}

		public void Update()
		{
			Brush fill = Brushes.White;
			Brush text = Brushes.SteelBlue;
			switch (AddressCell.State)
			{
				case Status.Selected:
					fill = Brushes.SteelBlue;
					text = Brushes.White;
					break;
				case Status.Invalid:
					fill = Brushes.Gainsboro;
					text = Brushes.DarkGray;
					break;
				default:
					if (m_Owner.IsAddressWarnedRestricted(AddressCell.Address))
					{
						fill = Brushes.Moccasin;
					}
					break;
			}

			Rect r = GetCellRect();
			FormattedText ft = new FormattedText(AddressCell.Address, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
				new Typeface("Segoe UI"), m_Owner.FontSize, text, VisualTreeHelper.GetDpi(this).PixelsPerDip);
			using (DrawingContext dc = RenderOpen())
			{
				dc.DrawRectangle(fill, null, new Rect(r.X + 1, r.Y + 1, System.Math.Max(0, r.Width - 1), System.Math.Max(0, r.Height - 1)));
				dc.DrawText(ft, new Point(r.X + (r.Width - ft.Width) / 2, r.Y + (r.Height - ft.Height) / 2));
			}
		}
	}
}

/*
 * Shows a discovery display inside a GroupBox. It holds a 14-row by 11-column grid of
 * interrogation cells, a grid of reply cells with the same shape, and a row each of 11 CIS and 11
 * CRS cells, each tagged with a numeric address. CreateDiscoveryDisplay must run first to build
 * the cells and add them; ReSizeDiscoveryCells, also driven by ResizePanel, then lays them out.
 * SetDiscoveryCellFound maps an address to its cell, colours the cell from the colour map by
 * correlation, keeps the correlation in the cell's tooltip and arms a fade of ten timer ticks.
 * While bGlobalFadeEnable is set, each timer tick steps every cell's colormapindex down through
 * PerformFade and recolours it, and ClearAllDiscoveryCells puts every cell back to its base grey.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;


namespace WelvoRia
{
	public partial class CWidebandTwoChannelQ63LMF:GroupBox
	{

		/// <summary>
		/// Public switch read on every timer tick; while it is false, FadeCells is skipped and
		/// bFadeOn and nFadeCount stay as they are.
		/// </summary>
		public bool  bGlobalFadeEnable;
		/// <summary>
		/// Colour map shared by found-marking and fading; every GetColor call passes a scale of 100
		/// and m_nColorMapType, and Dispose releases the map.
		/// </summary>
		private readonly CColorMapCALROTIA m_ColorMapCALROTIA;
		
		private int m_nColorMapType;
		private int m_Left, m_Top, m_Width, m_Height;
		private GroupBox m_Settings;
		private Button m_SettingsDone;
		private Button m_DisplayColor;
		private NumericUpDown m_MaxXCValue, m_MinXCValue;
		/// <summary>
		/// Indexed [row 0..13, column 0..10]; cell [m,n] carries address (17+n)*100 + m+1, so
		/// column 0 holds 1701..1714 and column 10 holds 2701..2714.
		/// </summary>
		private CChannelBox [,] m_DiscoveryCellInterrogations;
		/// <summary>
		/// Same indexing and address layout as the interrogation grid.
		/// </summary>
		private CChannelBox [,] m_DiscoveryCellReplies;
		/// <summary>
		/// Eleven cells for addresses 1600..1610; index = address - 1600.
		/// </summary>
		private CChannelBox [] m_DiscoveryCellCIS;
		/// <summary>
		/// Eleven cells for addresses 1700, 1800 … 2700; index = (address - 1700)/100.
		/// </summary>
		private CChannelBox [] m_DiscoveryCellCRS;
		private CChannelBox [] m_DiscoveryCellNav;
		/// <summary>
		/// Set by SetDiscoveryCellFound to allow ten fade steps; FadeCells counts nFadeCount down
		/// and clears bFadeOn on the tenth.
		/// </summary>
		private bool bFadeOn;
		private int nFadeCount;
		private System.Windows.Forms.Timer m_Timer;
		private System.Windows.Forms.ToolTip toolTip1;
		
		/// <summary>
		/// Clear all discovery boxes
		/// </summary>
		public void ClearAllDiscoveryCells ()
		{
			int j;
			int i = 0;
			do
			{
				j = 0;
				do
				{
					if (m_DiscoveryCellInterrogations[j,i] != null)
					{
						m_DiscoveryCellInterrogations [j, i].BackColor = Color.LightGray;
						// If a fade is still running, the next FadeCells tick lifts 0 to 1 and
						// repaints the cell in the map's index-1 colour, replacing this grey.
						m_DiscoveryCellInterrogations [j, i].colormapindex = 0;
						// Emptying the tooltip also drops the stored correlation that
						// SetDiscoveryCellFound compares against, so the next find on this cell
						// always repaints it.
						toolTip1.SetToolTip(m_DiscoveryCellInterrogations [j, i], "");
					}
					if (m_DiscoveryCellReplies[j,i] != null)
					{
						m_DiscoveryCellReplies [j, i].BackColor = Color.LightGray;
						m_DiscoveryCellReplies [j, i].colormapindex = 0;
						toolTip1.SetToolTip(m_DiscoveryCellReplies [j, i], "");
					}
					j++;

				}
				while (j < 14);
				i ++;
			}
			while (i < 11);

			// The two grids are null-checked cell by cell, but the CIS and CRS rows are not, so
			// this must follow CreateDiscoveryDisplay.
			j = 0;
			do
			{
				m_DiscoveryCellCIS[j].BackColor = Color.Gray;
				m_DiscoveryCellCIS[j].colormapindex = 0;
				toolTip1.SetToolTip(m_DiscoveryCellCIS [j], "");
				j++;

			}
			while (j < 11);

			j = 0;			
			do
			{
				m_DiscoveryCellCRS[j].BackColor = Color.DarkGray;
				m_DiscoveryCellCRS[j].colormapindex = 0;
				toolTip1.SetToolTip(m_DiscoveryCellCRS [j], "");
				j++;

			}
			while (j < 11);

		}


		/// <summary>
		/// Mark and Address as found
		/// </summary>
		/// <param name="nAddress">The address found</param>
		/// <param name="nCorr">Peak Correlation level of the address</param>
		/// <param name="eType">Type of Interrogation</param>
		public void SetDiscoveryCellFound (int nAddress, double nCorr, EChannelType eType)
		{
			int nCorrValue;
			int k;
			int l;
			int m;
			int n;
			int o;
			Color nColor=Color.White;
			string sToolTip;
			StringBuilder sTipText = new StringBuilder();
			// nCorrValue stays 1 when nCorr is not positive, so colormapindex is not raised by such a call.
			nCorrValue = 1;
			// Every call restarts the fade budget at ten ticks, whatever was left of it.
			bFadeOn = true;
			nFadeCount = 10;

			if (nCorr > 0)
			{
				double nMaxCorr = Convert.ToDouble (m_MaxXCValue.Value);
				double nMinCorr = Convert.ToDouble (m_MinXCValue.Value);
				// Scales the correlation against the range max - min. With max 2.0, min 0.0 and
				// nCorr 0.5, nCorrValue = 50/2 = 25.
				nCorrValue = (int)((nCorr * 100)/((nMaxCorr - nMinCorr)));
				nColor = m_ColorMapCALROTIA.GetColor (nCorrValue, 100, m_nColorMapType);
				sTipText.AppendFormat("Correlation level = {0}", nCorr);
			}
			else
			{
				// For a non-positive correlation, the fixed index 10 gives the colour and no
				// tooltip text is built, so the cell's stored correlation stays as it was.
				nColor = m_ColorMapCALROTIA.GetColor (10, 100, m_nColorMapType);
			}




			// The search walks the grid in the same order CreateDiscoveryDisplay numbered it: l
			// runs 1..14 down a column, then k moves to the next hundred. Example: nAddress 1905
			// matches at n = 2 (k = 19), m = 4 (l = 5). An address with no cell passes through all
			// 154 cells, and the call changes nothing but the fade state.
			if (eType == EChannelType.CHANNEL_II)
			{
				k = 17;
				l = 1;
					n = 0;
					do
					{
						m = 0;
						o = k * 100;
						do
						{
							if (o + l == nAddress)
							{
								bool bShow = true;
								sToolTip = toolTip1.GetToolTip (m_DiscoveryCellInterrogations[m, n]);
								// A previous find left "Correlation level = X" in the tooltip; the
								// prefix is 19 characters, so skipping 20 also drops the space and
								// leaves X to parse.
								int nIndex = sToolTip.IndexOf ("Correlation level =");
								if (nIndex >= 0)
								{
									sToolTip = sToolTip.Substring(nIndex + 20);
									// A weaker correlation than the one already shown keeps the
									// existing colour and tooltip.
									if (Convert.ToDouble (sToolTip) > nCorr)
									{
										bShow = false;
									}
								}

								// colormapindex only rises here, even when bShow is false, so the
								// fade restarts from the highest level seen.
								if (nCorrValue > m_DiscoveryCellInterrogations [m,n].colormapindex)
								{
									m_DiscoveryCellInterrogations [m,n].colormapindex = nCorrValue;
								}
								if (bShow)
								{
									m_DiscoveryCellInterrogations [m,n].BackColor = nColor;
									if (nCorr > 0)
									{
										toolTip1.SetToolTip(m_DiscoveryCellInterrogations [m, n], sTipText.ToString());
									}
								}
								// Stops at the first match, since each address belongs to exactly
								// one cell.
								return;
							}
							else
							{
								l ++;
								if (l > 14)
								{
									l = 1;
									k ++;
									o += 100;
									if (o > 6300)
									{
										return;
									}
								}
							}
							m++;
						}
						while (m < 14);
						n++;
					}
					while (n < 11);
				

			}
			else if (eType == EChannelType.CHANNEL_IR)
			{
				// Reply addresses use the interrogation layout, matched against
				// m_DiscoveryCellReplies.
				k = 17;
				l = 1;
				n = 0;
				do
				{
					m = 0;
					o = k * 100;
					do
					{
						if (o + l == nAddress)
						{
							bool bShow = true;
							sToolTip = toolTip1.GetToolTip (m_DiscoveryCellReplies[m, n]);
							int nIndex = sToolTip.IndexOf ("Correlation level =");
							if (nIndex >= 0)
							{
								sToolTip = sToolTip.Substring(nIndex + 20);
								if (Convert.ToDouble (sToolTip) > nCorr)
								{
									bShow = false;
								}
							}

							if (nCorrValue > m_DiscoveryCellReplies [m,n].colormapindex)
							{
								m_DiscoveryCellReplies [m,n].colormapindex = nCorrValue;
							}

							if (bShow)
							{
								m_DiscoveryCellReplies [m,n].BackColor = nColor;
								if (nCorr > 0)
								{
									toolTip1.SetToolTip(m_DiscoveryCellReplies [m, n], sTipText.ToString());
								}
							}
							return;
						}
						else
						{
							l ++;
							if (l > 14)
							{
								l = 1;
								k ++;
								o += 100;
								if (o > 6300)
								{
									return;
								}
							}
						}
						m++;
					}
					while (m < 14);
					n++;
				}
				while (n < 11);
				
			}
			else if (eType == EChannelType.CHANNEL_CIS)
			{
				m= 0;

				do
				{
					
					// CIS cell m matches address 1600 + m, so 1600..1610 are the only hits.
					if ((m + 1600) == nAddress)
					{
						bool bShow = true;
						sToolTip = toolTip1.GetToolTip (m_DiscoveryCellCIS[m]);
						int nIndex = sToolTip.IndexOf ("Correlation level =");
						if (nIndex >= 0)
						{
							sToolTip = sToolTip.Substring(nIndex + 20);
							if (Convert.ToDouble (sToolTip) > nCorr)
							{
								bShow = false;
							}
						}

						if (nCorrValue > m_DiscoveryCellCIS [m].colormapindex)
						{
							m_DiscoveryCellCIS [m].colormapindex = nCorrValue;
						}

						if (bShow)
						{
							m_DiscoveryCellCIS [m].BackColor = nColor;
							if (nCorr > 0)
							{
								toolTip1.SetToolTip(m_DiscoveryCellCIS [m], sTipText.ToString());
							}
						}
						return;
					}
					m++;
				}
				while (m < 11);
			}
			else if (eType == EChannelType.CHANNEL_CRS)
			{
				m= 0;
				// k steps by 100 in step with m, so 2300 matches m = 6 and addresses between the
				// hundreds find no cell.
				k = 1700;
				do
				{
					
					if (k == nAddress)
					{
						bool bShow = true;
						sToolTip = toolTip1.GetToolTip (m_DiscoveryCellCRS[m]);
						int nIndex = sToolTip.IndexOf ("Correlation level =");
						if (nIndex >= 0)
						{
							sToolTip = sToolTip.Substring(nIndex + 20);
							if (Convert.ToDouble (sToolTip) > nCorr)
							{
								bShow = false;
							}
						}

						if (nCorrValue > m_DiscoveryCellCRS [m].colormapindex)
						{
							m_DiscoveryCellCRS [m].colormapindex = nCorrValue;
						}

						if (bShow)
						{
							m_DiscoveryCellCRS [m].BackColor = nColor;
							if (nCorr > 0)
							{
								toolTip1.SetToolTip(m_DiscoveryCellCRS [m], sTipText.ToString());
							}
						}
						return;
					}
					m++;
					k += 100;
				}
				while (k < 2800);

			}

		}

		/// <summary>
		/// Create the timing channel cells
		/// </summary>
		public void CreateDiscoveryDisplay()
		{
			
			bool bEmptyFound = true;

			int m;
			
			StringBuilder sPopUpText = new StringBuilder();
			int i, j, k, l;
			int nBaseChannelAddress;
			int nChannelAddressCounter;
			
			nBaseChannelAddress = 17;
			nChannelAddressCounter = 1;


			int nY;
			
			bool bFillBlank = false;
			j = 0;

			do
			{
				m = 0;
				// nY is rebuilt from the base for each column; a column has exactly 14 cells, so
				// the counter wraps on the last one and the next column starts a hundred higher:
				// column 0 is II1701..II1714, column 1 is II1801..II1814.
				nY = nBaseChannelAddress * 100;
				do
				{
					m_DiscoveryCellInterrogations[m, j] = new CChannelBox ();
					m_DiscoveryCellInterrogations[m, j].Name = "m_DiscoveryCellInterrogations";
					m_DiscoveryCellInterrogations[m, j].TabIndex = 0;
					m_DiscoveryCellInterrogations[m, j].AutoSize = false; 
					sPopUpText.Remove(0, sPopUpText.Length);
					// A cell reads "-" only once bFillBlank has been set by the base address
					// passing its limit; otherwise it shows its prefix and address.
					if (bFillBlank == bEmptyFound)
					{
						sPopUpText.Append("-");
					}
					else
					{
						sPopUpText.AppendFormat("II{0}", nY + nChannelAddressCounter);
					}

					m_DiscoveryCellInterrogations[m,j].Text = sPopUpText.ToString();
					m_DiscoveryCellInterrogations[m,j].BackColor = Color.LightGray;
					m_DiscoveryCellInterrogations[m,j].ForeColor = Color.White;
					m_DiscoveryCellInterrogations[m,j].ReadOnly = true;
				
					// Once added to Controls, the cells are disposed with the GroupBox; their
					// position and size are set later by ReSizeDiscoveryCells.
					this.Controls.Add(m_DiscoveryCellInterrogations[m, j]);
					nChannelAddressCounter ++;
					if (nChannelAddressCounter > 14)
					{
						nChannelAddressCounter = 1;
						nBaseChannelAddress ++;
						nY += 100;
						if (nBaseChannelAddress > 31)
						{
							bFillBlank = true;
						}
					}
					m++;
				}
				while (m < 14);
				j++;
			}
			while (j < 11);



			// Counters are reset so the reply grid gets the same addresses as the interrogation
			// grid, with the IR prefix.
			nBaseChannelAddress = 17;
			nChannelAddressCounter = 1;
			bFillBlank = false;
			k = 0;
			do
			{
				m = 0;
				nY = nBaseChannelAddress * 100;
				do
				{
					m_DiscoveryCellReplies[m, k] = new CChannelBox ();
					m_DiscoveryCellReplies[m, k].Name = "m_DiscoveryCellInterrogations";
					m_DiscoveryCellReplies[m, k].TabIndex = 0;
					m_DiscoveryCellReplies[m, k].AutoSize = false; 
					sPopUpText.Remove(0, sPopUpText.Length);
					if (bFillBlank == bEmptyFound)
					{
						sPopUpText.Append("-");
					}
					else
					{
						sPopUpText.AppendFormat("IR{0}", nY + nChannelAddressCounter);
					}

					m_DiscoveryCellReplies[m,k].Text = sPopUpText.ToString();
					m_DiscoveryCellReplies[m,k].BackColor = Color.LightGray;
					m_DiscoveryCellReplies[m,k].ForeColor = Color.White;
					m_DiscoveryCellReplies[m,k].ReadOnly = true;
				
					this.Controls.Add(m_DiscoveryCellReplies[m, k]);
					nChannelAddressCounter ++;
					if (nChannelAddressCounter > 14)
					{
						nChannelAddressCounter = 1;
						nBaseChannelAddress ++;
						nY += 100;
						if (nBaseChannelAddress > 63)
						{
							bFillBlank = true;
						}
					}
					m++;
				}
				while (m < 14);
				k++;
			}
			while (k < 11);

			i = 0;
			do
			{
				m_DiscoveryCellCIS[i] = new CChannelBox ();
				m_DiscoveryCellCIS[i].Name = "m_DiscoveryCellInterrogations";
				m_DiscoveryCellCIS[i].TabIndex = 0;
				m_DiscoveryCellCIS[i].AutoSize = false; 
				sPopUpText.Remove(0, sPopUpText.Length);
				sPopUpText.AppendFormat("CI{0}", i + 1600);

				m_DiscoveryCellCIS[i].Text = sPopUpText.ToString();
				m_DiscoveryCellCIS[i].BackColor = Color.Gray;
				m_DiscoveryCellCIS[i].ForeColor = Color.White;
				m_DiscoveryCellCIS[i].ReadOnly = true;
				
				this.Controls.Add(m_DiscoveryCellCIS[i]);
				i ++;
			}
			while (i < 11);

			l = 0;
			// CRS labels step by hundreds, CR1700..CR2700, matching the CRS lookup in
			// SetDiscoveryCellFound.
			k = 1700;
			do
			{
				m_DiscoveryCellCRS[l] = new CChannelBox ();
				m_DiscoveryCellCRS[l].Name = "m_DiscoveryCellInterrogations";
				m_DiscoveryCellCRS[l].TabIndex = 0;
				m_DiscoveryCellCRS[l].AutoSize = false; 
				sPopUpText.Remove(0, sPopUpText.Length);
				sPopUpText.AppendFormat("CR{0}", k);

				m_DiscoveryCellCRS[l].Text = sPopUpText.ToString();
				m_DiscoveryCellCRS[l].BackColor = Color.DarkGray;
				m_DiscoveryCellCRS[l].ForeColor = Color.White;
				m_DiscoveryCellCRS[l].ReadOnly = true;
				
				this.Controls.Add(m_DiscoveryCellCRS[l]);
				l ++;
				k+=100;
			}
			while (k < 2800);

			// Lays the new cells out at once; resize events that came before this call had nothing
			// to place.
			ReSizeDiscoveryCells ();
		}


		/// <summary>
		/// Called when the control is resized, rejig the size and position of the cells:
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ResizePanel(object sender, System.EventArgs e)
		{
			ReSizeDiscoveryCells();
		}

		/// <summary>
		/// Rejig the position and size of the sounder cells.
		/// </summary>
		private void ReSizeDiscoveryCells()
		{
			int i, nY;
			int nHeight;
			int nWidth;
			
			// The height splits into 32 bands: band 0 for CIS, 1..14 for interrogations, 15..28
			// for replies and 29 for CRS. The width splits into 30 units: interrogation columns
			// take units 1, 3 … 21 and reply columns units 2, 4 … 22, so the two grids interleave.
			// Example: a box 660 high and 620 wide gives 20 by 20 cells.
			nHeight = (this.Height - 20)/32;

			nWidth = (this.Width - 20)/30;

			// One interrogation cell stands as the sign that CreateDiscoveryDisplay has run;
			// before that, a resize does nothing.
			if (m_DiscoveryCellInterrogations[1,0] != null)
			{
					int nCounter;
					int nt;
					int nX;
					int nLeft;

				Font tFont;
				if (nHeight < 20)
				{
					tFont = new System.Drawing.Font("Arial", 6);
				}

				else if (nHeight < 30)
				{
					tFont = new System.Drawing.Font("Arial", 7);
				}

				else
				{
					tFont = new System.Drawing.Font("Arial", 8);
				}

					nCounter = 0;
					nt = nHeight + 25;
					nX = nWidth + 25;
					do
					{
						i = 0;
						nY = nt;
						do
						{
							m_DiscoveryCellInterrogations[i, nCounter].Location = new Point(nX, nY);
							// Leaves a one-pixel gap across and a two-pixel gap down between
							// neighbouring cells.
							m_DiscoveryCellInterrogations[i, nCounter].Size = new Size(nWidth - 1, nHeight - 2);
							m_DiscoveryCellInterrogations[i, nCounter].Font = tFont;
							i ++;
							nY += nHeight;
						}
						while (i < 14);
						nCounter ++;
						nX += nWidth * 2;
					}
					while (nCounter < 11);

					nCounter = 0;
					
					// Replies start below the CIS band and the 14 interrogation bands, one width
					// unit right of the interrogation columns.
					nt = (nHeight * 15) + 25;
					nLeft = (nWidth * 2) + 25;
					nX = nLeft;
					
					do
					{
						i = 0;
						nY = nt;
						do
						{
							m_DiscoveryCellReplies[i, nCounter].Location = new Point(nX, nY);
							m_DiscoveryCellReplies[i, nCounter].Size = new Size(nWidth - 1, nHeight - 2);
							m_DiscoveryCellReplies[i, nCounter].Font = tFont;
							i ++;
							nY += nHeight;
						}
						while (i < 14);
						nCounter ++;
						nX += nWidth * 2;
				}
				while (nCounter < 11);

				nCounter = 0;

				nX = nWidth + 25;
				
				do
				{
					// The CIS row sits in the top band, aligned with the interrogation columns.
					m_DiscoveryCellCIS[nCounter].Location = new Point(nX, 25);
					m_DiscoveryCellCIS[nCounter].Size = new Size(nWidth - 1, nHeight - 2);
					m_DiscoveryCellCIS[nCounter].Font = tFont;
					nCounter ++;
					nX += nWidth * 2;
				}
				while (nCounter < 11);

				nCounter = 0;

				int nCrsY;
				// The CRS row sits below the 14 reply bands, aligned with the reply columns.
				nCrsY = (nHeight * 29) + 25;
				nX = nLeft;

				do
				{
					m_DiscoveryCellCRS[nCounter].Location = new Point(nX, nCrsY);
					m_DiscoveryCellCRS[nCounter].Size = new Size(nWidth - 1, nHeight - 2);
					m_DiscoveryCellCRS[nCounter].Font = tFont;
					nCounter ++;
					nX += nWidth * 2;
				}
				while (nCounter < 11);


			}
		
		}

		/// <summary>
		/// Steps a colour-map index toward 1: by 2 above 30, by 1 from 6 to 30, while 5 or less
		/// drops straight to 1. Example: ten ticks take 60 down to 40, and 30 reaches 5 after 25
		/// ticks.
		/// </summary>
		private int PerformFade (int currentindex)
		{

			if (currentindex > 50)
			{
				return currentindex - 2;
			}
			if (currentindex > 30)
			{
				return currentindex - 2;
			}
			if (currentindex > 5)
			{
				return currentindex - 1;
			}
			return 1;
		}

		/// <summary>
		/// Fade all cells
		/// </summary>
		private void FadeCells()
		{
			if (bFadeOn)
			{
			

				int i, j, k, newindex;
				CChannelBox thisbox;
				CChannelBox nextbox;
				// The tick that brings nFadeCount to zero still fades, so each
				// SetDiscoveryCellFound yields exactly ten fade steps unless another call restarts
				// the count.
				if (--nFadeCount == 0)
				{
					bFadeOn = false;
				}
				k = 0;
				do
				{
					i = 0;
					do
					{
						if (m_DiscoveryCellInterrogations[i, k] != null)
						{
				
							newindex = PerformFade (m_DiscoveryCellInterrogations[i,k].colormapindex);
							if (newindex >= 0)
							{
								// The colour is rebuilt from colormapindex alone, so a colour kept
								// by the bShow check in SetDiscoveryCellFound gives way to the
								// colour of the stored level on the next tick.
								m_DiscoveryCellInterrogations[i,k].BackColor = m_ColorMapCALROTIA.GetColor (newindex, 100, m_nColorMapType);
								m_DiscoveryCellInterrogations[i,k].colormapindex = newindex;
							}
						}
							i++;
					}
						while (i < 14);
					k++;
				}
				while (k < 11);

				j = 0;

				do
				{
					i = 0;
					do
					{
						if (m_DiscoveryCellReplies[i, j] != null)
						{
							newindex = PerformFade (m_DiscoveryCellReplies[i,j].colormapindex);
							if (newindex >= 0)
							{
								m_DiscoveryCellReplies[i,j].BackColor = m_ColorMapCALROTIA.GetColor (newindex, 100, m_nColorMapType);
								m_DiscoveryCellReplies[i,j].colormapindex = newindex;
							}
						}
						i++;
					}
						while (i < 14);
					j++;
				}
				while (j < 11);


				k= 0;
				do
				{
					
					nextbox = m_DiscoveryCellCRS[k];
					if (nextbox != null)
					{
						newindex = PerformFade (nextbox.colormapindex);
						if (newindex >= 0)
						{
							m_DiscoveryCellCRS[k].BackColor = m_ColorMapCALROTIA.GetColor (newindex, 100, m_nColorMapType);
							m_DiscoveryCellCRS[k].colormapindex = newindex;
						}
					}
					k++;
				}
				while (k < 11);

				i = 0;
				do
				{
					thisbox = m_DiscoveryCellCIS[i];
					if (thisbox != null)
					{
						newindex = PerformFade (thisbox.colormapindex);
						if (newindex >= 0)
						{
							m_DiscoveryCellCIS[i].BackColor = m_ColorMapCALROTIA.GetColor (newindex, 100, m_nColorMapType);
							m_DiscoveryCellCIS[i].colormapindex = newindex;
						}
					}
					i++;
				}
				while (i < 11);
				

			}
		}

		private void m_DoubleClick( object sender, System.EventArgs e)
		{
			// Opens the settings group; m_SettingsClick hides it again.
			m_Settings.Visible = true;
		
		}

		
		private void m_SettingsClick( object sender, System.EventArgs e)
		{
			m_Settings.Visible = false;
		}

		private void m_TimerTick(object sender, EventArgs e)
		{
			// Ticks while the switch is off do not use up nFadeCount, so the fade resumes where it
			// stopped.
			if (bGlobalFadeEnable)
			{
				FadeCells();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The colour map is disposed in finally, so it is released even if the base
					// disposal throws; when disposing is false only the base runs.
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)m_ColorMapCALROTIA).Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		
	}

}

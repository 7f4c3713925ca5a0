/*
 * Shows a grid of read-only address cells and colours the cell for an address when a correlation
 * result arrives for it, then fades those colours step by step on a timer. CreateDiscoveryDisplay
 * builds and places the cells, so it must run before the other cell methods. SetDiscoveryCellFound
 * maps a correlation between the two spinner bounds onto a colour-map index from 0 to 100. It
 * repaints the matching cell unless that cell's tooltip already records a higher correlation, and
 * it arms ten fade steps. Each timer tick calls FadeCells while bGlobalFadeEnable is set, which
 * lowers every cell's colormapindex and repaints it. ClearAllDiscoveryCells restores the gray
 * backgrounds and empties the tooltips.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace WelvoRia
{
	public partial class CWidebandOneChannelLMF : System.Windows.Forms.GroupBox
	{
		/// <summary>
		/// Public switch checked on each timer tick; while it is false, FadeCells is not called and
		/// cell colours stay as they are.
		/// </summary>
		public bool bGlobalFadeEnable;

		int m_Left;
		int m_Top;
		int m_Width;
		int m_Height;

		/// <summary>
		/// Fade state shared by SetDiscoveryCellFound and FadeCells: each result turns fading on
		/// and sets the count to 10, and FadeCells counts down and turns fading off at 0, so one
		/// result gives ten fade passes.
		/// </summary>
		bool bFadeOn;
		int nFadeCount;

		GroupBox m_Settings;
		Button m_SettingsDone;
		Button m_DisplayColor;
		/// <summary>
		/// Upper and lower correlation bounds that SetDiscoveryCellFound maps onto colour-map
		/// indexes 0 to 100.
		/// </summary>
		NumericUpDown m_MaxXCValue;
		NumericUpDown m_MinXCValue;
		System.Windows.Forms.Timer m_Timer;

		/// <summary>
		/// Indexed [row, column] with 16 rows and 3 columns; the cells where row equals column stay
		/// null, their places taken by CIS cells 1 to 3, so every loop over this grid checks for
		/// null.
		/// </summary>
		CChannelBox[,] m_DiscoveryCellInterrogations;
		/// <summary>
		/// Same [row, column] shape; in column c the null cell sits at row 2 − c, and each column
		/// holds the addresses of interrogation column 2 − c in the same rows.
		/// </summary>
		CChannelBox[,] m_DiscoveryCellReplies;
		/// <summary>
		/// ClearAllDiscoveryCells and SetDiscoveryCellFound read these without null checks, so
		/// CreateDiscoveryDisplay must have filled them first.
		/// </summary>
		CChannelBox[] m_DiscoveryCellCIS;
		CChannelBox[] m_DiscoveryCellCRS;

		ToolTip toolTip1;

		/// <summary>
		/// Turns an index out of 100 into a colour using the map picked by m_nColorMapType;
		/// disposed with this control.
		/// </summary>
		readonly CColorMapCALROTIA m_ColorMapCALROTIA;
		int m_nColorMapType;

		/// <summary>
		/// Clearing the tooltips also erases each cell's stored best correlation, so the next
		/// result for a cell is drawn whatever its level; colormapindex is left as it is.
		/// </summary>
		public void ClearAllDiscoveryCells()
		{
			int i;
			int j;

			Color bg;

			j = 0;
			do
			{
				i = 0;
				do
				{
					if (m_DiscoveryCellInterrogations[i, j] != null)
					{
						bg = Color.LightGray;
						m_DiscoveryCellInterrogations[i, j].BackColor = bg;
						toolTip1.SetToolTip(m_DiscoveryCellInterrogations[i, j], "");
					}
					i++;
				} while (i < 16);
				j++;
			} while (j < 3);

			j = 0;
			do
			{
				i = 0;
				do
				{
					if (m_DiscoveryCellReplies[i, j] != null)
					{
						bg = Color.LightGray;
						m_DiscoveryCellReplies[i, j].BackColor = bg;
						toolTip1.SetToolTip(m_DiscoveryCellReplies[i, j], "");
					}
					i++;
				} while (i < 16);
				j++;
			} while (j < 3);

			j = 0;
			do
			{
				bg = Color.DarkGray;
				m_DiscoveryCellCRS[j].BackColor = bg;
				toolTip1.SetToolTip(m_DiscoveryCellCRS[j], "");
				j++;
			} while (j < 15);

			i = 0;
			do
			{
				bg = Color.Gray;
				m_DiscoveryCellCIS[i].BackColor = bg;
				toolTip1.SetToolTip(m_DiscoveryCellCIS[i], "");
				i++;
			} while (i < 4);
		} // ClearAllDiscoveryCells


		/// <summary>
		/// Colours the first cell in the group chosen by eType whose displayed address equals
		/// nAddress. If no cell matches, or eType is none of the four handled groups, only the fade
		/// state changes.
		/// </summary>
		public void SetDiscoveryCellFound(int nAddress, double nCorr, EChannelType eType)
		{
			int nFoundAdd;
			int ii;
			int jj;
			int kk;
			int xx;
			int rr;

			StringBuilder strMessage = new StringBuilder();
			String strText;
			Color colorFound;
			colorFound = new Color();
			int nIndex;
			nIndex = 0;
			nFoundAdd = 0;

			bFadeOn = true;
			nFadeCount = 10;

			// A correlation of zero or below keeps nIndex at 0, takes colour index 1 and writes no
			// tooltip message.
			if (nCorr > 0)
			{
				double dd;
				double cc2;
				dd = System.Convert.ToDouble(m_MaxXCValue.Value);
				cc2 = System.Convert.ToDouble(m_MinXCValue.Value);
				// Scales linearly between the bounds: with min 0.2, max 0.8 and nCorr 0.5, (0.5 −
				// 0.2) × 100 / 0.6 = 50. Equal or inverted bounds give 100 once nCorr reaches the
				// maximum, else 0. The result is clamped to 0–100.
				if (dd > cc2)
				{
					nIndex = (int)(((nCorr - cc2) * 100) / (dd - cc2));
				}
				else
				{
					nIndex = (nCorr >= dd) ? 100 : 0;
				}
				nIndex = Math.Max(0, Math.Min(100, nIndex));
				colorFound = m_ColorMapCALROTIA.GetColor(nIndex, 100, m_nColorMapType);
				strMessage.AppendFormat("Correlation level = {0}", nCorr);
			}
			else colorFound = m_ColorMapCALROTIA.GetColor(1, 100, m_nColorMapType);


			// The search stops on the first match, so jj and ii point at that cell afterwards.
			// Text is parsed with Convert.ToInt32, so every non-null cell here must hold a number,
			// as CreateDiscoveryDisplay writes.
			if (eType == EChannelType.INTERROGATION_CHANNEL)
			{
				bool bMatched;
				bMatched = false;

				ii = 0;
				do
				{
					jj = 0;
					do
					{
						if(m_DiscoveryCellInterrogations[jj, ii] != null)
						{
							nFoundAdd = System.Convert.ToInt32(m_DiscoveryCellInterrogations[jj, ii].Text);
						
							if (nFoundAdd == nAddress) bMatched = true;
						}
						if (!bMatched) jj ++;
					} while (!bMatched && jj < 16);
					if (!bMatched) ii++;
				} while (!bMatched && ii < 3);

				if (!bMatched) return;

				bool bSet;
				bSet = true;

				// The tooltip is the only record of the best correlation drawn on a cell. The
				// number is read after "Correlation level =" plus one space (19 + 1 = 20
				// characters), which must match the text strMessage builds. A stored value above
				// nCorr keeps the old colour.
				strText = toolTip1.GetToolTip(m_DiscoveryCellInterrogations[jj, ii]);
				xx = strText.IndexOf("Correlation level =");
				if (xx >= 0)
				{
					strText = strText.Substring(xx + 20);
					if(System.Convert.ToDouble(strText) > nCorr) bSet = false;
				}

				// colormapindex is raised even when the colour is kept, so a weaker result still
				// lifts the fade level without repainting.
				if(nIndex > m_DiscoveryCellInterrogations[jj, ii].colormapindex) m_DiscoveryCellInterrogations[jj, ii].colormapindex = nIndex;
				if(bSet)
				{
					m_DiscoveryCellInterrogations[jj, ii].BackColor = colorFound;
					if (nCorr > 0)
					{
						toolTip1.SetToolTip(m_DiscoveryCellInterrogations[jj, ii], strMessage.ToString());
					}
				}
			}
			else if (eType == EChannelType.REPLY_CHANNEL)
			{
				// Reply cells are matched inline, and the method returns after the first match.
				ii = 0;
				do
				{
					jj = 0;
					do
					{
						if (m_DiscoveryCellReplies[jj, ii] != null)
						{
							// Text that is not a number, such as the "-" CreateDiscoveryDisplay
							// writes for addresses of 3 or below, throws; the exception is
							// swallowed and nFoundAdd keeps its earlier value.
							try
							{
								nFoundAdd = System.Convert.ToInt32(m_DiscoveryCellReplies[jj, ii].Text);
							}
							catch (Exception)
							{

							}
							if(nFoundAdd == nAddress)
							{
								bool bSet;
								bSet = true;

								strText = toolTip1.GetToolTip(m_DiscoveryCellReplies[jj, ii]);
								xx = strText.IndexOf("Correlation level =");
								if (xx >= 0)
								{
									strText = strText.Substring(xx + 20);
									if(System.Convert.ToDouble(strText) > nCorr) bSet = false;
								}

								if(nIndex > m_DiscoveryCellReplies[jj, ii].colormapindex) m_DiscoveryCellReplies[jj, ii].colormapindex = nIndex;
								if(bSet)
								{
									m_DiscoveryCellReplies[jj, ii].BackColor = colorFound;
									if (nCorr > 0)
									{
										toolTip1.SetToolTip(m_DiscoveryCellReplies[jj, ii], strMessage.ToString());
									}
								}

								return;
							}
						}
						jj++;
					} while (jj < 16);
					ii++;
				} while (ii < 3);
			}
			else if (eType == EChannelType.CHARTONE_REQUEST_SENDER)
			{
				bool bMatched;
				bMatched = false;

				rr = 0;
				do
				{
					nFoundAdd = System.Convert.ToInt32(m_DiscoveryCellCRS[rr].Text);
					if(nFoundAdd == nAddress)
					{
						bMatched = true;
					}
					else rr ++;
				} while (!bMatched && rr < 15);

				if (!bMatched) return;

				bool bSet2;
				bSet2 = true;

				strText = toolTip1.GetToolTip(m_DiscoveryCellCRS[rr]);
				xx = strText.IndexOf("Correlation level =");
				if (xx >= 0)
				{
					strText = strText.Substring(xx + 20);
					if(System.Convert.ToDouble(strText) > nCorr) bSet2 = false;
				}

				CChannelBox chanCRS;
				chanCRS = m_DiscoveryCellCRS[rr];
				if(nIndex > chanCRS.colormapindex) chanCRS.colormapindex = nIndex;
				if(bSet2)
				{
					m_DiscoveryCellCRS[rr].BackColor = colorFound;
					// Unlike the other groups, a repainted CRS cell also has its colormapindex set
					// to this nIndex, even when that is lower than the value kept just above.
					m_DiscoveryCellCRS[rr].colormapindex = nIndex;
					if (nCorr > 0)
					{
						toolTip1.SetToolTip(m_DiscoveryCellCRS[rr], strMessage.ToString());
					}
				}
			}
			else if (eType == EChannelType.CHARTONE_INCIDENT_SENDER)
			{
				bool bMatched;
				bMatched = false;

				// The four CIS cells hold addresses 0, 1, 2 and 3, as built by
				// CreateDiscoveryDisplay.
				kk = 0;
				do
				{
					nFoundAdd = System.Convert.ToInt32(m_DiscoveryCellCIS[kk].Text);
					if(nFoundAdd == nAddress)
					{
						bMatched = true;
					}
					else kk++;
				} while (!bMatched && kk < 4);

				if (!bMatched) return;

				bool bSet3;
				bSet3 = true;

				strText = toolTip1.GetToolTip(m_DiscoveryCellCIS[kk]);
				xx = strText.IndexOf("Correlation level =");
				if (xx >= 0)
				{
					strText = strText.Substring(xx + 20);
					if(System.Convert.ToDouble(strText) > nCorr) bSet3 = false;
				}

				CChannelBox chanCIS;
				chanCIS = m_DiscoveryCellCIS[kk];
				if(nIndex > chanCIS.colormapindex) chanCIS.colormapindex = nIndex;
				if(bSet3)
				{
					m_DiscoveryCellCIS[kk].BackColor = colorFound;
					if (nCorr > 0)
					{
						toolTip1.SetToolTip(m_DiscoveryCellCIS[kk], strMessage.ToString());
					}
				}
			}
		} // SetDiscoveryCellFound


		/// <summary>
		/// Builds every cell with its address text and colours, adds it to this control and lays it
		/// out. Running it again puts new controls into the arrays.
		/// </summary>
		public void CreateDiscoveryDisplay()
		{
			StringBuilder strAddress = new StringBuilder();

			int jj;
			int kk;
			int xx;
			int yy;
			int zz;
			int rr;

			int nLess;
			
			// nLess is a rotating hundreds digit kept in 0–15 by & 0x0f; starting at 17 makes the
			// first column begin at (17 − 1) & 15 = 0.
			nLess = 17;

			
			yy = 1;
			xx = 0;
			do
			{
				// Each column starts one step further back, so cell [zz, xx] gets (xx + 1) + 100 ×
				// ((zz − xx) mod 16). Column 0 gives 1, 101 … 1501; column 1 gives 1502, 2, 102 …;
				// column 2 gives 1403, 1503, 3 ….
				nLess = (nLess - 1)&0x0f;

				zz = 0;
				do
				{
					// The diagonal cell is not made in the interrogation grid; it becomes CIS cell
					// yy instead, so CIS 1, 2 and 3 carry addresses 1, 2 and 3.
					if (zz != xx)
					{
						m_DiscoveryCellInterrogations[zz, xx] = new CChannelBox();
						this.m_DiscoveryCellInterrogations[zz, xx].Name = "m_DiscoveryCellInterrogations";
						this.m_DiscoveryCellInterrogations[zz, xx].TabIndex = 0;
						this.m_DiscoveryCellInterrogations[zz, xx].AutoSize = false;
						jj = xx + nLess * 100 + 1;
						nLess = (nLess + 1) & 0x0f;
						strAddress.Remove(0, strAddress.Length);
						strAddress.AppendFormat("{0}", jj);
						m_DiscoveryCellInterrogations[zz, xx].Text = strAddress.ToString();
						Color bg;
						bg = Color.LightGray;
						m_DiscoveryCellInterrogations[zz, xx].BackColor = bg;
						Color fg;
						fg = Color.White;
						m_DiscoveryCellInterrogations[zz, xx].ForeColor = fg;
						m_DiscoveryCellInterrogations[zz, xx].ReadOnly = true;
						this.Controls.Add(m_DiscoveryCellInterrogations[zz, xx]);
					}
					else
					{
						m_DiscoveryCellCIS[yy] = new CChannelBox();
						this.m_DiscoveryCellCIS[yy].Name = "m_DiscoveryCellCIS";
						this.m_DiscoveryCellCIS[yy].TabIndex = 0;
						this.m_DiscoveryCellCIS[yy].AutoSize = false;
						jj = xx + nLess * 100 + 1;
						nLess = (nLess + 1) & 0x0f;
						strAddress.Remove(0, strAddress.Length);
						strAddress.AppendFormat("{0}", jj);
						m_DiscoveryCellCIS[yy].Text = strAddress.ToString();
						Color bg;
						bg = Color.Gray;
						m_DiscoveryCellCIS[yy].BackColor = bg;
						Color fg;
						fg = Color.White;
						m_DiscoveryCellCIS[yy].ForeColor = fg;
						m_DiscoveryCellCIS[yy].ReadOnly = true;
						this.Controls.Add(m_DiscoveryCellCIS[yy]);
						yy++;
					}
					zz++;
				} while (zz < 16);
				xx++;
			} while (xx < 3);


			// Middle column: CIS 0 with address 0 on top, then CRS 0 to 14 with addresses 100 to
			// 1500.
			xx = 0;
			do
			{
				if (xx == 0)
				{
					m_DiscoveryCellCIS[0] = new CChannelBox();
					this.m_DiscoveryCellCIS[0].Name = "m_DiscoveryCellInterrogations";
					this.m_DiscoveryCellCIS[0].TabIndex = 0;
					this.m_DiscoveryCellCIS[0].AutoSize = false;
					strAddress.Remove(0, strAddress.Length);
					strAddress.AppendFormat("{0}", 0);
					m_DiscoveryCellCIS[0].Text = strAddress.ToString();
					Color bg;
					bg = Color.Gray;
					m_DiscoveryCellCIS[0].BackColor = bg;
					Color fg;
					fg = Color.White;
					m_DiscoveryCellCIS[0].ForeColor = fg;
					m_DiscoveryCellCIS[0].ReadOnly = true;
					this.Controls.Add(m_DiscoveryCellCIS[0]);
				}
				else
				{
					rr = xx - 1;
					m_DiscoveryCellCRS[rr] = new CChannelBox();
					this.m_DiscoveryCellCRS[rr].Name = "m_DiscoveryCellInterrogations";
					this.m_DiscoveryCellCRS[rr].TabIndex = 0;
					this.m_DiscoveryCellCRS[rr].AutoSize = false;
					strAddress.Remove(0, strAddress.Length);
					strAddress.AppendFormat("{0}", xx * 100);
					m_DiscoveryCellCRS[rr].Text = strAddress.ToString();
					Color bg;
					bg = Color.DarkGray;
					m_DiscoveryCellCRS[rr].BackColor = bg;
					Color fg;
					fg = Color.White;
					m_DiscoveryCellCRS[rr].ForeColor = fg;
					m_DiscoveryCellCRS[rr].ReadOnly = true;
					this.Controls.Add(m_DiscoveryCellCRS[rr]);
				}
				xx++;
			} while (xx < 16);

			

			int nLessr;
			int nRemaining;

			// The units digit counts nRemaining down 3, 2, 1 over the three columns, and nLessr
			// starts each column at 14, 15 and 0. kk runs 2 down to −13, giving sixteen rows. The
			// row where kk equals zz (row 2 − zz) is skipped but still advances nLessr. Column 0
			// gives 1403, 1503, skip, 103 … 1303.
			zz = 0;
			nRemaining = 3;
			nLessr = 13;
			do
			{
				nLessr = (nLessr + 1) & 0x0f;

				xx = 0;
				kk = 2;
				do
				{
					if (kk != zz)
					{
						m_DiscoveryCellReplies[xx, zz] = new CChannelBox();
						this.m_DiscoveryCellReplies[xx, zz].Name = "m_DiscoveryCellInterrogations";
						this.m_DiscoveryCellReplies[xx, zz].TabIndex = 0;
						this.m_DiscoveryCellReplies[xx, zz].AutoSize = false;
						jj = (nRemaining & 0x0f) + nLessr * 100;
						nLessr = (nLessr + 1) & 0x0f;
						strAddress.Remove(0, strAddress.Length);

						if (jj > 3)
						{
							strAddress.AppendFormat("{0}", jj);
						}
						else
						{
							strAddress.Append("-");
						}
						m_DiscoveryCellReplies[xx, zz].Text = strAddress.ToString();
						Color bg;
						bg = Color.LightGray;
						m_DiscoveryCellReplies[xx, zz].BackColor = bg;
						Color fg;
						fg = Color.White;
						m_DiscoveryCellReplies[xx, zz].ForeColor = fg;
						m_DiscoveryCellReplies[xx, zz].ReadOnly = true;
						this.Controls.Add(m_DiscoveryCellReplies[xx, zz]);
					}
					else
					{
						nLessr = (nLessr + 1) & 0x0f;
					}
					xx++;
					kk--;
				} while (kk > -14);
				zz++;
				nRemaining--;
			} while (nRemaining > 0);

			// Places the new cells at once from the current size.
			ReSizeDiscoveryCells();
		}


		/// <summary>
		/// Returns at once unless a result has armed fading. Each pass counts nFadeCount down (the
		/// pass that reaches 0 still runs) and repaints every existing cell from its colormapindex
		/// stepped down by PerformFade. This includes cells never found, which then lose their gray
		/// creation colour.
		/// </summary>
		public void FadeCells()
		{
			if (bFadeOn == false) return;

			int nIndex;
			int jj;
			int rr;
			int kk;
			int pp;
			int xx;
			int cc;
			int nLevel;
			int vv;
			int ss;


			CChannelBox chanCIS;
			CChannelBox chanCRS;

			
			nFadeCount--;
			if (nFadeCount == 0)
			{
				bFadeOn = false;
			}

			Color colorFound;
			rr = 0;
			do
			{
				jj = 0;
				do
				{
					if (m_DiscoveryCellInterrogations[jj, rr] != null)
					{
					nLevel = PerformFade(m_DiscoveryCellInterrogations[jj, rr].colormapindex);
						if (nLevel >= 0)
						{
							colorFound = m_ColorMapCALROTIA.GetColor(nLevel, 100, m_nColorMapType);
							m_DiscoveryCellInterrogations[jj, rr].BackColor = colorFound;
							m_DiscoveryCellInterrogations[jj, rr].colormapindex = nLevel;
						}
					}
					jj++;
				} while (jj < 16);
				rr++;
			} while (rr < 3);

			
			nIndex = 0;
			do
			{
				vv = 0;
				do
				{
					if (m_DiscoveryCellReplies[vv, nIndex] != null)
					{
						ss = PerformFade(m_DiscoveryCellReplies[vv, nIndex].colormapindex);
						if (ss >= 0)
						{
							colorFound = m_ColorMapCALROTIA.GetColor(ss, 100, m_nColorMapType);
							m_DiscoveryCellReplies[vv, nIndex].BackColor = colorFound;
							m_DiscoveryCellReplies[vv, nIndex].colormapindex = ss;
						}
					}
					vv++;
				} while (vv < 16);
				nIndex++;
			} while (nIndex < 3);


			
			xx = 0;
			do
			{
				chanCRS = m_DiscoveryCellCRS[xx];
				if(chanCRS != null)
				{
					pp = PerformFade(chanCRS.colormapindex);
					if (pp >= 0)
					{
						colorFound = m_ColorMapCALROTIA.GetColor(pp, 100, m_nColorMapType);
						m_DiscoveryCellCRS[xx].BackColor = colorFound;
						m_DiscoveryCellCRS[xx].colormapindex = pp;
					}
				}
				xx++;
			} while (xx < 15);


			
			kk = 0;
			do
			{
				chanCIS = m_DiscoveryCellCIS[kk];
				if(chanCIS != null)
				{
					cc = PerformFade(chanCIS.colormapindex);
					if (cc >= 0)
					{
						colorFound = m_ColorMapCALROTIA.GetColor(cc, 100, m_nColorMapType);
						m_DiscoveryCellCIS[kk].BackColor = colorFound;
						m_DiscoveryCellCIS[kk].colormapindex = cc;
					}
				}
				kk++;
			} while (kk < 4);
		} // FadeCells


		/// <summary>
		/// Steps a fade level down by 2 above 30, by 1 from 6 to 30, and straight to 1 at 5 or
		/// below. A cell at 100 reaches 80 after the ten passes one result arms; 10 becomes 9 and 4
		/// becomes 1.
		/// </summary>
		int PerformFade(int currentindex)
		{
			if((currentindex > 50)) return (currentindex - 2);
			if((currentindex > 30)) return (currentindex - 2);
			if((currentindex > 5)) return (currentindex - 1);
			return (1);
		}


		void ResizePanel(object sender, System.EventArgs e)
		{
			ReSizeDiscoveryCells();
		} // ResizePanel


		/// <summary>
		/// Fits the grid to the control: nine equal column widths and sixteen row heights inside a
		/// 25-pixel margin. Columns 0–2 hold interrogations, column 4 holds CIS 0 and the CRS
		/// cells, and columns 6–8 hold replies; 3 and 5 stay empty. The guard tests cell [1, 0]
		/// because [0, 0] is the null diagonal.
		/// </summary>
		private void ReSizeDiscoveryCells()
		{
			int xx;
			int yy;
			int cellwidth;
			int cellheight;
			int pp;
			int jj;
			int kk;
			int ww;
			int mm;
			int cc;
			Font fieldfont;
			pp = 1;
			if (m_DiscoveryCellInterrogations[1, 0] != null)
			{
				// A 500-pixel-high control gives (500 − 20) / 16 = 30, not below 30, so 8-point
				// Arial; below 20 gives 6 and 20–29 gives 7.
				cellheight = (this.Height - 20) / 16;
				cellwidth = (this.Width - 22) / 9;

				if (cellheight < 20)
				{
					fieldfont = new Font("Arial", 6);
				}
				else if (cellheight < 30)
				{
					fieldfont = new Font("Arial", 7);
				}
				else
				{
					fieldfont = new Font("Arial", 8);
				}
				kk = 0;
				int nLeft = 25;
				do
				{
					jj = 0;
					int nTop = 25;
					do
					{
						// Skips the same diagonal as CreateDiscoveryDisplay and places CIS 1, 2
						// and 3 there in the order they were created.
						if (jj != kk)
						{
							Point location = new Point(nLeft, nTop);
							m_DiscoveryCellInterrogations[jj, kk].Location = location;
							Size size = new Size(cellwidth - 1, cellheight - 2);
							m_DiscoveryCellInterrogations[jj, kk].Size = size;
							m_DiscoveryCellInterrogations[jj, kk].Font = fieldfont;
						}
						else
						{
							Point location = new Point(nLeft, nTop);
							m_DiscoveryCellCIS[pp].Location = location;
							Size size = new Size(cellwidth - 1, cellheight - 2);
							m_DiscoveryCellCIS[pp].Size = size;
							m_DiscoveryCellCIS[pp].Font = fieldfont;
							pp++;
						}
						jj++;
						nTop += cellheight;
					} while (jj < 16);
					kk++;
					nLeft += cellwidth;
				} while (kk < 3);


				xx = 0;
				do
				{
					if (xx == 0)
					{
						Point location = new Point(cellwidth * 4 + 25, 25);
						m_DiscoveryCellCIS[0].Location = location;
						Size size = new Size(cellwidth - 1, cellheight - 2);
						m_DiscoveryCellCIS[0].Size = size;
						m_DiscoveryCellCIS[0].Font = fieldfont;
					}
					else
					{
						Point location = new Point(cellwidth * 4 + 25, (xx * cellheight) + 25);
						m_DiscoveryCellCRS[xx-1].Location = location;
						Size size = new Size(cellwidth - 1, cellheight - 2);
						m_DiscoveryCellCRS[xx-1].Size = size;
						m_DiscoveryCellCRS[xx-1].Font = fieldfont;
					}
					xx++;
				} while (xx < 16);

				

				cc = 0;
				mm = cellwidth * 6 + 25;
				do
				{
					xx = 0;
					yy = 25;
					ww = 2;
					do
					{
						// ww == cc picks the same row (2 − cc) that creation left null.
						if (ww != cc)
						{
							Point location = new Point(mm, yy);
							m_DiscoveryCellReplies[xx, cc].Location = location;
							Size size = new Size(cellwidth - 1, cellheight - 2);
							m_DiscoveryCellReplies[xx, cc].Size = size;
							m_DiscoveryCellReplies[xx, cc].Font = fieldfont;
						}
						xx++;
						ww--;
						yy += cellheight;
					} while (ww > -14);
					cc++;
					mm += cellwidth;
				} while (cc < 3);
			}
		} // ReSizeDiscoveryCells


		/// <summary>
		/// Shows the settings panel; m_SettingsClick hides it again.
		/// </summary>
		void m_DoubleClick(object sender, System.EventArgs e)
		{
			m_Settings.Visible = true;
		} // m_DoubleClick



		void m_SettingsClick(object sender, System.EventArgs e)
		{
			m_Settings.Visible = false;
		} // m_SettingsClick


		/// <summary>
		/// FadeCells runs only while the public switch is set, and it then also needs a recent
		/// result.
		/// </summary>
		void m_TimerTick(object sender, System.EventArgs e)
		{
			if (bGlobalFadeEnable)
			{
				FadeCells();
			}
		} // m_TimerTick

		public void Destroy()
		{
		}

		/// <summary>
		/// When disposing, calls Destroy, then the base GroupBox, then the colour map, each in a
		/// finally so a failure in one step does not skip the later ones. On the finalizer path
		/// only the base dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Destroy();
				}
				finally
				{
					try
					{
						base.Dispose(disposing);
					}
					finally
					{
						m_ColorMapCALROTIA.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}

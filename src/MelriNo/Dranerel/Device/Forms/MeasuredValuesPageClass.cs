/*
 * Draws a device's measured values on one page, either as a table or as a grid of panels. The
 * combo box picks the layout, the checkbox turns value bars on or off, and the back and forward
 * links move the first channel shown. These handlers only change fields; drawing happens in
 * PagePaintEvent. Refresh takes the channel count from the device's measurements, and panel layout
 * and navigation use that count as their bound, so both are only as current as the last Refresh.
 * Each drawing method rereads the measurements from the device instead of keeping a copy.
 */
using System;
using System.Collections.Generic;
using MelriNo.Graphic;
using MelriNo.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Device.Forms
{
	public class MeasuredValuesPageClass
	{
		private bool showBar;
		/// <summary>
		/// Index into the combo entries: 0 is the table and 1 to 5 are the panel layouts.
		/// </summary>
		private int currentDisplayKind;
		/// <summary>
		/// Zero-based channel index of the first panel cell; the other cells show the channels that
		/// follow it.
		/// </summary>
		private int panelToDraw;
		/// <summary>
		/// Channel count from the last Refresh, 0 until then.
		/// </summary>
		private int elementCount;
        /// <summary>
        /// Widest formatted length seen so far by DrawPanel. It only grows, so the length passed to
        /// Draw7Segment never shrinks between paints or between panels.
        /// </summary>
        private int maxLength;

        PageClass page;
		DeviceDialogClass parent;

		public MeasuredValuesPageClass(DeviceDialogClass parent)
		{
			this.parent = parent;

			page = new PageClass("MeasuremendValues", Texts.MvCaption, 7);

			page.InsertComboBox("DisplayKindComboBox", "", 25, GetDisplayKindComboBoxEntries());
			// Index 0 selects the table, so the navigation controls below start hidden to match.
			page.SetSelectedIndex("DisplayKindComboBox", 0);
			page.AddIndexChangedEvent(DisplayKindComboBoxIndexChanged);

			page.InsertCheckBox("BarCheckbox", Texts.MvBars, false);
			page.AddCheckedChangedEvent(BarCheckBoxCheckedChanged);

			// The min/max reset link is added only for devices with this feature.
			if (parent.Device.HasFeatures(FeaturesEnum.MeasuredValueManipulation))
			{
				page.InsertDivider("", 0);
				page.InsertLinkLabel("Reset", Texts.MvResetMinMax);
				page.AddClickEvent(ResetClicked);
			}

            page.InsertLinkLabel("PreviousLinkLabel", Texts.MvBack);
          	page.AddClickEvent(previousPanel);
            page.SetVisibility("PreviousLinkLabel", false);            

			// At this point elementCount is 0, so the label reads 1 / 0 after the channel prefix
			// until Refresh runs.
			page.InsertCaptionLabel("CurrentPanelLabel", Texts.MvChannelMask + (panelToDraw + 1).ToString() + " / " + elementCount.ToString());
            page.SetVisibility("CurrentPanelLabel", false);            
			
            page.InsertLinkLabel("NextLinkLabel", Texts.MvForward);
          	page.AddClickEvent(nextPanel);
            page.SetVisibility("NextLinkLabel", false);
            
			page.Stretch();    

			page.InsertPictureBox("MeasuremendValuePictureBox", 50, 50);

			page.Stretch();
			page.AnchorVertical();

			page.AddPaintEvent(PagePaintEvent);
		}


		private List<string> GetDisplayKindComboBoxEntries()
		{
			return new List<string>()
			{
				Texts.MvDkTable,
				Texts.MvDk1Panel,
				Texts.MvDk2Panel,
				Texts.MvDk4Panel,
				Texts.MvDk6Panel,
				Texts.MvDk8Panel
			};
		}


        private void nextPanel(PageClass sender, PageEventArgs e)
		{
			// Navigation moves one channel at a time, not a whole page of panels. With 5 channels
			// it stops at index 4, and with none it stays at 0.
			if (panelToDraw < elementCount - 1)
			{
                panelToDraw++;
            }

            // Updated even when the index did not move, so the label also shows the current
            // channel count.
            sender.SetText("CurrentPanelLabel", Texts.MvChannelMask + (panelToDraw + 1).ToString() + " / " + elementCount.ToString());
        }

        private void previousPanel(PageClass sender, PageEventArgs e)
        {
            if (panelToDraw > 0)
            {
                panelToDraw--;
            }

            sender.SetText("CurrentPanelLabel", Texts.MvChannelMask + (panelToDraw + 1).ToString() + " / " + elementCount.ToString());
        }


		private void DisplayKindComboBoxIndexChanged(PageClass sender, PageEventArgs e)
		{
			currentDisplayKind = page.GetSelectedIndex(e.Name);
			// Navigation only applies to the panel layouts, so it is hidden for the table.
			if (currentDisplayKind == 0)
			{
				sender.SetVisibility("PreviousLinkLabel",false);
				sender.SetVisibility("CurrentPanelLabel", false);
				sender.SetVisibility("NextLinkLabel", false);
			}
			else
			{
				sender.SetVisibility("PreviousLinkLabel", true);
				sender.SetVisibility("CurrentPanelLabel", true);
				sender.SetVisibility("NextLinkLabel", true);
			}

		}


		private void BarCheckBoxCheckedChanged(PageClass sender, PageEventArgs e)
		{
			showBar = page.GetChecked(e.Name);
		}


		public PageClass Page
		{
			get { return page; }
		}


        private void ResetClicked(PageClass sender, PageEventArgs e)
        {
            // Only sets a request flag on the device's measured values; nothing on the page is
            // reset here.
            parent.Device.MeasuredValues.ResetMinMaxRequest = true;
        }


		public void Refresh()
		{
			MeasurementClass measurement = parent.Device.MeasuredValues;

			// This count bounds navigation and panel drawing until the next Refresh.
			elementCount = measurement.Count;

			page.Refresh("MeasuremendValuePictureBox");

			page.SetText("CurrentPanelLabel", Texts.MvChannelMask + (panelToDraw + 1).ToString() + " / " + elementCount.ToString());
		}


		public void PagePaintEvent(PageClass sender, PagePaintEventArgs e)
		{
			// With no values, a notice is drawn and neither layout method runs.
			if (MeasurementClass.IsNullOrEmpty(parent.Device.MeasuredValues))
			{
				e.Canvas.DrawText(10, 10, Texts.MvNoMeasuredValuesAvailable);
				return;
			}

			if (currentDisplayKind == 0)
			{
				PaintTable(e.Canvas);
			}
			else if (currentDisplayKind >= 1 && currentDisplayKind <= 5)
			{
				PanelOrganizer(e.Canvas);
			}
		}


		/// <summary>
		/// Column kinds for the table, in the order PaintTable draws them from left to right.
		/// </summary>
		enum ToDrawEnum
		{
            Kanal,
            Messkanal,
			Messwert,
			Einheit,
			Minimum,
			Maximum
		}

		private void PanelOrganizer(CanvasClass canvas)
		{
			// The gap is 1% of the canvas height, with a minimum of 1 px: a height of 400 gives 4,
			// and a height of 50 gives 0 raised to 1.
			int spaceBetweenPanels = Math.Max((int)(canvas.Height * 0.01), 1);
			if (currentDisplayKind == 1)
			{
				RectangleStruct rectangle = new RectangleStruct(0, 0, canvas.Width, canvas.Height);

				if (panelToDraw >= 0)
				{
					DrawPanel(canvas, panelToDraw, rectangle);
				}
			}
			else if (currentDisplayKind == 2)
			{
				// Each half is narrowed by the gap, and the right half starts one gap past the
				// center. For width 500 and gap 4, the panels start at x 0 and 254 and are each
				// 246 wide.
				RectangleStruct leftPanelRect = new RectangleStruct(0, 0, (canvas.Width / 2) - spaceBetweenPanels, canvas.Height);
				RectangleStruct rightPanelRect = new RectangleStruct((canvas.Width / 2) + spaceBetweenPanels, 0, (canvas.Width / 2) - spaceBetweenPanels, canvas.Height);

				// Cell k is drawn only if channel panelToDraw + k exists, so cells past the last
				// channel stay empty.
				if (elementCount > panelToDraw)
					DrawPanel(canvas, panelToDraw, leftPanelRect);

				if (elementCount > panelToDraw + 1)
					DrawPanel(canvas, panelToDraw + 1, rightPanelRect);
			}
			else if (currentDisplayKind == 3)
			{
				// Two-by-two layout. For 500 x 400 with gap 4, cells are 246 x 196, the right
				// column starts at x 254 and the bottom row at y 204.
				int centerX = (int)(canvas.Width / 2);
				int centerY = (int)(canvas.Height / 2);

				int pWidth = centerX - spaceBetweenPanels;
				int pHeight = centerY - spaceBetweenPanels;

				RectangleStruct topLeftRect = new RectangleStruct(0, 0, pWidth, pHeight);
				RectangleStruct topRightRect = new RectangleStruct(centerX + spaceBetweenPanels, 0, pWidth, pHeight);
				RectangleStruct bottomLeftRect = new RectangleStruct(0, centerY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct bottomRightRect = new RectangleStruct(centerX + spaceBetweenPanels, centerY + spaceBetweenPanels, pWidth, pHeight);

				if (elementCount > panelToDraw)
					DrawPanel(canvas, panelToDraw, topLeftRect);

				if (elementCount > panelToDraw + 1)
					DrawPanel(canvas, panelToDraw + 1, topRightRect);

				if (elementCount > panelToDraw + 2)
					DrawPanel(canvas, panelToDraw + 2, bottomLeftRect);

				if (elementCount > panelToDraw + 3)
					DrawPanel(canvas, panelToDraw + 3, bottomRightRect);
			}
			else if (currentDisplayKind == 4)
			{
				int centerX = (int)(canvas.Width / 2);
				// Two columns by three rows. A height of 400 gives thirdY 133, rows at y 0, 137
				// and 270, and cells 129 high.
				int thirdY = (int)(canvas.Height / 3);

				int pWidth = centerX - spaceBetweenPanels;
				int pHeight = thirdY - spaceBetweenPanels;

				RectangleStruct topLeftRect = new RectangleStruct(0, 0, pWidth, pHeight);
				RectangleStruct topRightRect = new RectangleStruct(centerX + spaceBetweenPanels, 0, pWidth, pHeight);
				RectangleStruct middleLeftRect = new RectangleStruct(0, thirdY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct middleRightRect = new RectangleStruct(centerX + spaceBetweenPanels, thirdY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct bottomLeftRect = new RectangleStruct(0, (thirdY * 2) + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct bottomRightRect = new RectangleStruct(centerX + spaceBetweenPanels, (thirdY * 2) + spaceBetweenPanels, pWidth, pHeight);

				if (elementCount > panelToDraw)
					DrawPanel(canvas, panelToDraw, topLeftRect);

				if (elementCount > panelToDraw + 1)
					DrawPanel(canvas, panelToDraw + 1, topRightRect);

				if (elementCount > panelToDraw + 2)
					DrawPanel(canvas, panelToDraw + 2, middleLeftRect);

				if (elementCount > panelToDraw + 3)
					DrawPanel(canvas, panelToDraw + 3, middleRightRect);

				if (elementCount > panelToDraw + 4)
					DrawPanel(canvas, panelToDraw + 4, bottomLeftRect);

				if (elementCount > panelToDraw + 5)
					DrawPanel(canvas, panelToDraw + 5, bottomRightRect);
			}
			else if (currentDisplayKind == 5)
			{
				// A three-by-three grid filled row by row, showing up to nine channels from
				// panelToDraw on. For 600 x 450 with gap 4, cells are 196 x 146.
				int thirdX = (int)(canvas.Width / 3);
				int thirdY = (int)(canvas.Height / 3);

				int pWidth = thirdX - spaceBetweenPanels;
				int pHeight = thirdY - spaceBetweenPanels;

				RectangleStruct p0 = new RectangleStruct(0, 0, pWidth, pHeight);
				RectangleStruct p1 = new RectangleStruct(thirdX + spaceBetweenPanels, 0, pWidth, pHeight);
				RectangleStruct p2 = new RectangleStruct((thirdX * 2) + spaceBetweenPanels, 0, pWidth, pHeight);
				RectangleStruct p3 = new RectangleStruct(0, thirdY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct p4 = new RectangleStruct(thirdX + spaceBetweenPanels, thirdY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct p5 = new RectangleStruct((thirdX * 2) + spaceBetweenPanels, thirdY + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct p6 = new RectangleStruct(0, (thirdY * 2) + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct p7 = new RectangleStruct(thirdX + spaceBetweenPanels, (thirdY * 2) + spaceBetweenPanels, pWidth, pHeight);
				RectangleStruct p8 = new RectangleStruct((thirdX * 2) + spaceBetweenPanels, (thirdY * 2) + spaceBetweenPanels, pWidth, pHeight);

				if (elementCount > panelToDraw)
					DrawPanel(canvas, panelToDraw, p0);

				if (elementCount > panelToDraw + 1)
					DrawPanel(canvas, panelToDraw + 1, p1);

				if (elementCount > panelToDraw + 2)
					DrawPanel(canvas, panelToDraw + 2, p2);

				if (elementCount > panelToDraw + 3)
					DrawPanel(canvas, panelToDraw + 3, p3);

				if (elementCount > panelToDraw + 4)
					DrawPanel(canvas, panelToDraw + 4, p4);

				if (elementCount > panelToDraw + 5)
					DrawPanel(canvas, panelToDraw + 5, p5);

				if (elementCount > panelToDraw + 6)
					DrawPanel(canvas, panelToDraw + 6, p6);

				if (elementCount > panelToDraw + 7)
					DrawPanel(canvas, panelToDraw + 7, p7);

				if (elementCount > panelToDraw + 8)
					DrawPanel(canvas, panelToDraw + 8, p8);
			}
		}

        
        /// <summary>
        /// Draws one channel cell: an outline, a filled title strip with inverted text colour, an
        /// optional bar along the bottom, and a Draw7Segment readout in the space left over. The
        /// readout includes min and max when the channel has either.
        /// </summary>
        private void DrawPanel(CanvasClass canvas, int index, RectangleStruct rectangle)
        {
			MeasurementClass measurement = parent.Device.MeasuredValues;
			if(measurement != null)
			{
				ChannelMetaDataClass metaData = measurement.GetMetaData(index);

				// The title strip is 10% of the cell height, with a minimum of 15 px: a height of
				// 196 gives 19, and 100 gives 15. The font size is half of that, 9 for a 19 px
				// strip.
				int titleHeight = (int)Math.Max((rectangle.Height * 0.1f), 15);

                canvas.DrawRectangle(rectangle.Left, rectangle.Top, rectangle.Width - 1, rectangle.Height - 1);
				

				RectangleStruct titleRect = new RectangleStruct(rectangle.Left, rectangle.Top, rectangle.Width, titleHeight);
                canvas.Fill(titleRect);
                uint oldColor = canvas.ForeGroundColor;
				// XOR with 0xFFFFFF flips the 24 colour bits and leaves the top byte alone;
				// applying it again below restores the original colour.
				oldColor = oldColor ^ 0xFFFFFFu;
                canvas.ForeGroundColor = oldColor;
				canvas.SetBoldFont();
				canvas.SetFontSize(titleHeight/2);

				string colName;
				// Channels with an empty path get the caption without the path part.
				if (metaData.Path != "")
				{
					colName = String.Format(Texts.MvPanelCaptionMaskWithPath, metaData.Path, metaData.Name, metaData.Unit);
				}
				else
				{
					colName = String.Format(Texts.MvPanelCaptionMaskWithoutPath, metaData.Name, metaData.Unit);
				}

				// In integer math the padding is a tenth of the font size, so it stays 0 until the
				// title strip reaches 20 px: 19 gives 9 / 10 = 0, and 40 gives 2.
				int textPadding = (titleHeight / 2) / 10;
                canvas.DrawText(rectangle.Left + textPadding, rectangle.Top + textPadding, colName);

                canvas.SetRegularFont();
                oldColor = oldColor ^ 0xFFFFFFu;
                canvas.ForeGroundColor = oldColor;

                RectangleStruct valuesRect = new RectangleStruct(rectangle.Left, rectangle.Top + titleHeight, rectangle.Width, rectangle.Height - titleHeight);

				if (showBar)
				{ 
					// The bar height depends on the whole canvas, not the cell: 5% of the canvas
					// height with a minimum of 13 px, taken from the bottom of the value area.
					int barHeight = (int)Math.Max((canvas.Height * 0.05f), 13);
					valuesRect.Height -= barHeight;

					RectangleStruct barPanel = new RectangleStruct(rectangle.Left, rectangle.Top + rectangle.Height - barHeight, rectangle.Width - 1, barHeight - 1);
                    DrawBar(barPanel, index, canvas);
				}

				if (metaData.HasMinimum || metaData.HasMaximum)
				{
                    // Here the minimum's text length feeds maxLength; in the other branch the
                    // value's length does.
                    maxLength = Math.Max(measurement.GetFormattedMinimum(index).Length, maxLength);
                    canvas.Draw7Segment(valuesRect, maxLength, measurement.GetFormattedValue(index) , measurement.GetFormattedMinimum(index), measurement.GetFormattedMaximum(index));
				}
				else
				{
                    maxLength = Math.Max(measurement.GetFormattedValue(index).Length, maxLength);
                    canvas.Draw7Segment(valuesRect, maxLength, measurement.GetFormattedValue(index));
				}
			}
			else
			{
				canvas.DrawText(10, 10, Texts.MvNoMeasuredValuesAvailable);
			}
        }


		/// <summary>
		/// Places the table columns left to right, with each DrawColum call returning the x where
		/// the next column starts. The Minimum and Maximum columns are added only when the
		/// measurement reports them. With bars on, each row gets a bar in the space right of the
		/// last column, 25 px below the previous one to match the row spacing. Bars are drawn only
		/// if the measurement has both minimums and maximums.
		/// </summary>
		private void PaintTable(CanvasClass canvas)
		{
			MeasurementClass measurement = parent.Device.MeasuredValues;
			if (measurement != null)
			{
				// Rows start at y 30, below the titles drawn at y 5.
				PointStruct point = new PointStruct(5, 30);
				point.X = DrawColum(point, ToDrawEnum.Kanal, canvas);
				point.X = DrawColum(point, ToDrawEnum.Messkanal, canvas);
				point.X = DrawColum(point, ToDrawEnum.Messwert, canvas);
				point.X = DrawColum(point, ToDrawEnum.Einheit, canvas);

				if (measurement.HasMinimums())
				{
					point.X = DrawColum(point, ToDrawEnum.Minimum, canvas);
				}

				if (measurement.HasMaximums())
				{
					point.X = DrawColum(point, ToDrawEnum.Maximum, canvas);
				}

				// Each bar starts 7 px above its row, is 20 px high and reaches to 5 px from the
				// right edge.
				RectangleStruct valuesRect = new RectangleStruct(point.X, point.Y - 7, canvas.Width - point.X - 5, 20);

				if (showBar)
				{
					for (int index = 0; index < measurement.Count; index++)
					{
						if (measurement.HasMinimums() && measurement.HasMaximums())
						{
							DrawBar(valuesRect, index, canvas);
							valuesRect.Top += 25;
						}
					}
				}
			}
			else
			{
				canvas.DrawText(10, 10, Texts.MvNoMeasuredValuesAvailable);
			}
		}
        

		/// <summary>
		/// Builds one column's cell texts for all channels and measures the widest one. The column
		/// is widened to fit its title only when some cell has width. If every text measures zero,
		/// the column is skipped and pos.X is returned unchanged. Example: at x 5 with a widest
		/// text of 80, it returns 90 (80 plus a 5 px gap).
		/// </summary>
		private int DrawColum(PointStruct pos, ToDrawEnum toDraw, CanvasClass canvas)
		{
			MeasurementClass measurement = parent.Device.MeasuredValues;
			// A local width, separate from the maxLength field that DrawPanel uses.
			int maxLength = 0;
			string[] texts = new string[measurement.Count];
			string title = "";

			for (int i = 0; i < measurement.Count; i++)
			{
				ChannelMetaDataClass metaData = measurement.GetMetaData(i);

				switch (toDraw)
				{
                    case ToDrawEnum.Kanal:
                        texts[i] = metaData.Path;
                        break;

                    case ToDrawEnum.Messkanal:
                        texts[i] = metaData.Name;
                        break;

                    case ToDrawEnum.Messwert:    
						texts[i] = measurement.GetFormattedValue(i);
						break;

					case ToDrawEnum.Einheit:
						texts[i] = metaData.Unit;
						break;

					case ToDrawEnum.Minimum:
						texts[i] = measurement.GetFormattedMinimum(i);
						break;

					case ToDrawEnum.Maximum:
						texts[i] = measurement.GetFormattedMaximum(i);
						break;
				}

				maxLength = Math.Max((int)canvas.GetTextWidth(texts[i]), maxLength);
			}

			switch (toDraw)
			{
                case ToDrawEnum.Kanal:
                    title = Texts.MvChannel;
					break;

                case ToDrawEnum.Messkanal:
                    title = Texts.MvMeasurementChannel;
                    break;

                case ToDrawEnum.Messwert:
					title = Texts.MvMeasuredValue;
					break;

				case ToDrawEnum.Einheit:
					title = Texts.MvUnit;
					break;

				case ToDrawEnum.Minimum:
					title = Texts.MvMinimum;
					break;

				case ToDrawEnum.Maximum:
					title = Texts.MvMaximum;
					break;
			}

			if (maxLength > 0 && maxLength < canvas.GetTextWidth(title))
			{
				maxLength = (int)canvas.GetTextWidth(title);
			}

			if (maxLength > 0)
			{
				canvas.TextAlignment = AlignmentEnum.Right;
				canvas.SetBoldFont();
				canvas.DrawText(pos.X, 5, title);
				canvas.SetRegularFont();

				for (int i = 0; i < measurement.Count; i++)
				{
					ChannelMetaDataClass metaData = measurement.GetMetaData(i);

					// Value cells are always drawn. Minimum and maximum cells are drawn only for
					// channels that have them; otherwise the row is left blank so it lines up with
					// the other columns.
					if (toDraw == ToDrawEnum.Messwert || 
						(toDraw == ToDrawEnum.Minimum && metaData.HasMinimum) ||
						(toDraw == ToDrawEnum.Maximum && metaData.HasMaximum))
					{
						canvas.TextAlignment = AlignmentEnum.Left;
						// These cells are placed at the column's right end, pos.X + maxLength; the
						// text columns start at pos.X.
						canvas.DrawText(pos.X + maxLength, pos.Y, texts[i]);
						pos.Y += 25;
					}
					else if ((toDraw == ToDrawEnum.Kanal) 
						|| (toDraw==ToDrawEnum.Messkanal || (toDraw == ToDrawEnum.Einheit) ))
					{
						canvas.DrawText(pos.X, pos.Y, texts[i]);						
						pos.Y += 25;
					}
					else
					{
						pos.Y += 25;
					}
				}

				pos.X += maxLength + 5;
			}

			return (int)pos.X;
		}


		/// <summary>
		/// Maps value, minimum and maximum linearly onto the channel's range as fractions, 0 at the
		/// lower bound and 1 at the upper. Example: a range of -10 to 30 gives span 40 and offset
		/// 10, so a value of 10 becomes (10 + 10) / 0.4 / 100 = 0.5. Values outside the range give
		/// fractions below 0 or above 1. Min and max are passed on only when the channel has both.
		/// </summary>
		private void DrawBar(RectangleStruct rectangle, int index, CanvasClass canvas)
		{
			MeasurementClass measurement = parent.Device.MeasuredValues;
			ChannelMetaDataClass metaData = measurement.GetMetaData(index);

			double low = metaData.Range.LowerValue;
			double high = metaData.Range.UpperValue;

			double span = high - low;

			double offset = 0;
			if (low != 0)
			{
				offset = low * -1;
			}

			double val = ((measurement.GetValue(index) + offset) / (span / 100.0)) / 100;
			double min = ((measurement.GetMinimum(index) + offset) / (span / 100.0)) / 100;
			double max = ((measurement.GetMaximum(index) + offset) / (span / 100.0)) / 100;

			if (metaData.HasMinimum && metaData.HasMaximum)
			{
				canvas.DrawValueBar(rectangle, val, min, max);
			}
			else
			{
				canvas.DrawValueBar(rectangle, val);
            }
        }
	}
}

namespace Jalranix
{
	namespace CyvivikUi
	{
		using System;
		using System.Windows.Forms;
		using System.Drawing;

		// A custom DataGridViewColumn type used in order to display the disable checkbox.
		public class CyvivikUiDataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
		{
			/// <summary>
			/// The template is built inside try so that a throw from the cell constructor still
			/// disposes the half-built column before the exception leaves.
			/// </summary>
			public CyvivikUiDataGridViewDisableCheckBoxColumn()
			{
				bool constructed = false;
				try {
					CellTemplate = new CyvivikUiDataGridViewDisableCheckBoxCell();
					constructed = true;
				} finally {
					if (!constructed) {
						base.Dispose(true);
					}
				}
			}
		} // CyvivikUiDataGridViewDisableCheckBoxColumn


		// A custom DataGridViewCell type that can be painted as not available or read-only
		public class CyvivikUiDataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
		{
			protected bool mbNotAvailable;

			public CyvivikUiDataGridViewDisableCheckBoxCell()
			{
				bool constructed = false;
				try {
					mbNotAvailable = false;
					constructed = true;
				} finally {
					if (!constructed) {
						base.Dispose(true);
					}
				}
			}

			/// <summary>
			/// Clone is what the grid uses to copy the template into new rows; the NotAvailable
			/// flag is copied with the cell.
			/// </summary>
			public override Object Clone()
			{
				CyvivikUiDataGridViewDisableCheckBoxCell cell = (CyvivikUiDataGridViewDisableCheckBoxCell)base.Clone();
				cell.mbNotAvailable = mbNotAvailable;
				return cell;
			}

			public bool NotAvailable
			{
				get {
					return mbNotAvailable;
				}
				set {
					mbNotAvailable = value;
				}
			}

			protected override void Paint(Graphics graphics,
									  Rectangle clipBounds,
									  Rectangle cellBounds,
									  int rowIndex,
									  DataGridViewElementStates elementState,
									  Object value,
									  Object formattedValue,
									  string errorText,
									  DataGridViewCellStyle cellStyle,
									  DataGridViewAdvancedBorderStyle advancedBorderStyle,
									  DataGridViewPaintParts paintParts)
			{
				// A not-available cell draws only a light gray background and the border, with no
				// glyph and no value, so the checked state is hidden completely.
				if (mbNotAvailable) {
					if ((paintParts & DataGridViewPaintParts.Background) != 0) {
						Brush brush;
						// A selected cell keeps the selection color so the row highlight stays
						// unbroken across it.
						if ((elementState & DataGridViewElementStates.Selected) != 0) {
							brush = new SolidBrush(cellStyle.SelectionBackColor);
						} else {
							brush = new SolidBrush(Color.LightGray);
						}
						graphics.FillRectangle(brush, cellBounds);
						brush.Dispose();
					}
					if ((paintParts & DataGridViewPaintParts.Border) != 0) {
						PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
					}
				}
				else if (ReadOnly) {
					// Paint the cell's background: 
					if ((paintParts & DataGridViewPaintParts.Background) != 0) {
						Brush brush = new SolidBrush(Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor);

						graphics.FillRectangle(brush, cellBounds);
						brush.Dispose();
					}

					if ((paintParts & DataGridViewPaintParts.Border) != 0) {
						PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
					}

					// Calculate the area in which to draw the checkbox: 
					System.Windows.Forms.VisualStyles.CheckBoxState state = (value != null && (((value.GetType() == typeof(CheckState)) && ((CheckState)value == CheckState.Checked))
							|| ((value.GetType() == typeof(Boolean)) && ((bool)value)))) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
					Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, state);
					Point point = new Point(cellBounds.X, cellBounds.Y);

					// Centers the glyph vertically; for example a 22-pixel cell and a 13-pixel
					// glyph give an offset of 4.
					point.Y += (cellBounds.Height - glyphSize.Height) / 2;
					point.X += 2;
					// Draw the checkbox only if there's enough room for it: 
					if (glyphSize.Width + 4 < cellBounds.Width) {
						CheckBoxRenderer.DrawCheckBox(graphics, point, state);
					}
				} else {
					base.Paint(graphics,
					  clipBounds,
					  cellBounds,
					  rowIndex,
					  elementState,
					  value,
					  formattedValue,
					  errorText,
					  cellStyle,
					  advancedBorderStyle,
					  paintParts);
				}
			}

		} // CyvivikUiDataGridViewDisableCheckBoxCell
	} // namespace CyvivikUi
} // namespace Jalranix

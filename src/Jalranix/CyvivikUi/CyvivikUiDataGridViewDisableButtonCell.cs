/*
 * Paints a DataGridView button cell in one of two ways, chosen by the NotAvailable flag, without
 * calling the base painting. When the flag is set, only a flat background and the border are
 * drawn, so the cell shows no button and no text. Otherwise it draws the background, the border, a
 * push button inside the borders and the centered string value. ReadOnly makes the button look
 * disabled, with gray text. Clone copies the flag so that cells made from a template keep it.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Jalranix.CyvivikUi
{
    public class CyvivikUiDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public CyvivikUiDataGridViewDisableButtonCell()
        {
            bool bOk = false;

            try
            {
                // New cells start available, so they paint as a normal button until NotAvailable
                // is set.
                mbNotAvailable = false;
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The grid copies the template into new rows with Clone; the NotAvailable flag is copied
        /// with the cell.
        /// </summary>
        public override object Clone()
        {
            var cell = (CyvivikUiDataGridViewDisableButtonCell)base.Clone();
            cell.mbNotAvailable = mbNotAvailable;
            return cell;
        }

        public bool NotAvailable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbNotAvailable;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbNotAvailable = value;
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, 
            int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, 
            string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, 
            DataGridViewPaintParts paintParts)
        {
            if (mbNotAvailable)
            {
                // Each part is painted only when the grid asks for it in paintParts, so a
                // border-only paint leaves the background untouched.
                if ((paintParts & DataGridViewPaintParts.Background) != DataGridViewPaintParts.None)
                {
                    Brush brush;

                    // A selected cell that is not available uses the style's selection color so
                    // the selection still shows. Otherwise it is light gray whatever the cell
                    // style says.
                    if ((elementState & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)
                    {
                        brush = new SolidBrush(cellStyle.SelectionBackColor);
                    }
                    else
                    {
                        brush = new SolidBrush(Color.LightGray);
                    }
                    
                    graphics.FillRectangle(brush, cellBounds);
                    brush.Dispose();
                }
                
                if ((paintParts & DataGridViewPaintParts.Border) != DataGridViewPaintParts.None)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
            }
            else
            {
                if ((paintParts & DataGridViewPaintParts.Background) != DataGridViewPaintParts.None)
                {
                    var brush = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(brush, cellBounds);
                    brush.Dispose();
                }
                
                if ((paintParts & DataGridViewPaintParts.Border) != DataGridViewPaintParts.None)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
                // The button is moved by the left and top border widths and shrunk by the right
                // and bottom ones. For example, bounds (10, 20, 100, 24) with only a 1 pixel right
                // and bottom border give (10, 20, 99, 23).
                var rect = cellBounds;
                var borders = BorderWidths(advancedBorderStyle);
                rect.X += borders.X;
                rect.Y += borders.Y;
                rect.Height -= borders.Height;
                rect.Width -= borders.Width;
                var state = PushButtonState.Normal;
                var foreColor = cellStyle.ForeColor;
                // ReadOnly changes only the look here: the button is drawn in the Disabled state
                // and the text uses the system gray text color.
                if (ReadOnly)
                {
                    state = PushButtonState.Disabled;
                    foreColor = SystemColors.GrayText;
                }
                ButtonRenderer.DrawButton(graphics, rect, state);
                // Text is drawn only for a string formatted value; a null one draws no text.
                if (formattedValue is string)
                {
                    TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, rect,
                        foreColor, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.HorizontalCenter |
                        TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Protected, so derived cells can read or change the flag directly instead of through the
        /// property.
        /// </summary>
        protected bool mbNotAvailable = false;
    }
}

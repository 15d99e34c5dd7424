/*
 * Draws and drives a DataGridView text cell with a push button at its right edge. The button's
 * caption, width, read-only state and enabled state come from a CyvivikPropertyStringButton that
 * getProperty finds in the column or cell Tag. Paint narrows the cell so the base text cell draws
 * only the left part, then fills the right strip and draws a themed button with its caption. Mouse
 * moves toggle a hover flag that repaints the cell, and a left click on the current cell starts
 * editing; when the click lands on the button of a CyvivikIPropertyGrid, the grid's button event
 * is raised. InitializeEditingControl copies the value, font, property settings and colours into
 * the hosted editor, and SetValue keeps the editor's text in step with later writes to the current
 * row.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using System.Drawing;
using Jalranix.CyvivikEnums;
using Jalranix.CyvivikUtils;
using Jalranix.CyvivikData;
using Jalranix.CyvivikData.CyvivikProperties;
using Jalranix.CyvivikUi;

namespace Jalranix.CyvivikUi
{
    // *************************************************************************
    // CyvivikUiTextBoxButtonCell
    // *************************************************************************
    public class CyvivikUiTextBoxButtonCell : DataGridViewTextBoxCell
    {
        #region protected members
        // ====================================================================
        protected bool bClickedOnce;
        /// <summary>
        /// True while the pointer is inside the button rectangle; Paint draws the button as Hot
        /// only then.
        /// </summary>
        protected bool bMouseOverBtn;
        #endregion

        #region class constructors
        // ====================================================================
        public CyvivikUiTextBoxButtonCell()
            : base()
        {
            // If the style setup throws, the finally block disposes the cell and the exception
            // propagates.
            bool bOk = false;

            try
            {
                Style.Format = "s";

                bClickedOnce = false;
                bMouseOverBtn = false;

                bOk = true;
            }
            finally
            {
                if (bOk == false)
                {
                    Dispose();
                }
            }
        }
        #endregion

        #region DataGridViewTextBoxCell overrides
        // ====================================================================
        public override void InitializeEditingControl(
            int rowIndex,
            object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call lets the grid prepare its editor first. The cast below yields null
            // when the editor is another type, and then nothing else is copied.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            if (DataGridView != null)
            {
                CyvivikUiTextBoxButtonEditingControl buttonTextBox =
                    DataGridView.EditingControl as CyvivikUiTextBoxButtonEditingControl;
                if (buttonTextBox != null)
                {
                    // Throws InvalidCastException if the cell's Value is not a string; null is
                    // accepted.
                    buttonTextBox.TextBoxValue = (string)Value;
                    buttonTextBox.TextFont = Style.Font;

                    if (DataGridView != null && DataGridView.Columns != null)
                    {
                        // get the editing property
                        CyvivikPropertyStringButton p;

                        if (DataGridView.Columns.Count > ColumnIndex)
                        {
                            // Without a property the method returns here, before any colours are
                            // applied to the editor.
                            p = getProperty();
                            if (p != null)
                            {
                                buttonTextBox.ButtonText = p.ButtonText;

                                // setButtonWidth returns a width that is stored back into the
                                // property, so getBtnRect and GetPreferredSize later use the
                                // returned width.
                                p.ButtonWidth =
                                    buttonTextBox.setButtonWidth(p.ButtonWidth);

                                // Read-only and button-enabled come from status flags on the
                                // property's value, not from the cell's own ReadOnly.
                                buttonTextBox.TextReadOnly = p.Value.get_Status(PropertyStatus.ReadOnly);

                                buttonTextBox.ButtonEnabled =
                                    p.Value.get_Status(PropertyStatus.ButtonEnabled);
                            }
                            else
                            {
                                return;
                            }
                        }

                        // Also reached when the column count does not exceed ColumnIndex; in that
                        // case only the colours are applied.
                        buttonTextBox.BackColor = Style.BackColor;

                        buttonTextBox.ForeColor = Style.ForeColor;

                        // don't let the text show through
                        // The read-only colors equal the normal ones, so a read-only value is
                        // drawn like an editable one.
                        buttonTextBox.BackColorReadOnly = Style.BackColor;
                        buttonTextBox.ForeColorReadOnly = Style.ForeColor;
                    }
                }
            }
        }

        // ====================================================================
        public override Type EditType
        {
            // Return the type of the editing control that CyvivikUiTextBoxButtonCell uses.
            get
            {
                // The grid creates an editor of this type when editing begins in the cell.
                return typeof(CyvivikUiTextBoxButtonEditingControl);
            }
        }

        // ====================================================================
        public override Type ValueType
        {
            get
            {
                // Return the type of the value that CyvivikUiTextBoxButtonCell contains.
                return typeof(String);
            }
        }

        // ====================================================================
        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with an empty string rather than null.
                return "";
            }
        }
        // ====================================================================
        protected override void Paint(
            Graphics graphics,
            Rectangle clipBounds,
            Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates elementState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            if (DataGridView != null && DataGridView.Columns != null && DataGridView.Columns.Count >= ColumnIndex && ColumnIndex >= 0)
            {
                PushButtonState state;
                Color foreColor, backColor;
                Rectangle cellClip;
                CyvivikPropertyStringButton p;

                bool bSelected = false;

                // CurrentCellAddress holds the column in X and the row in Y; they are compared
                // with this cell to decide whether to draw the focus rectangle.
                Point cell = DataGridView.CurrentCellAddress;

                bSelected = (elementState & DataGridViewElementStates.Selected) ==
                    DataGridViewElementStates.Selected;

                bool bFocus = cell.X == ColumnIndex && cell.Y == rowIndex;

                state = PushButtonState.Normal;
                foreColor = SystemColors.ControlText;
                backColor = SystemColors.ControlText;


                // Without a property nothing is drawn for the cell at all, not even the base text,
                // because base.Paint sits inside this branch.
                p = getProperty();
                if (p != null)
                {
                    Rectangle cellBtnBounds;
                    SolidBrush cellBackground;
                    // The button rectangle comes from the cell's display rectangle in the grid,
                    // not from cellBounds.
                    cellBtnBounds = getBtnRect();

                    if (ReadOnly)
                    {
                        // A read-only cell draws a disabled button with a grey caption, and hover
                        // is ignored.
                        state = PushButtonState.Disabled;
                        foreColor = SystemColors.GrayText;
                    }
                    else
                    {
                        state = bMouseOverBtn ? PushButtonState.Hot : state;
                    }

                    if (bSelected)
                        cellBackground = new SolidBrush(cellStyle.SelectionBackColor);
                    else
                        cellBackground =
                            new SolidBrush(cellStyle.BackColor);

                    // set up background rectangle
                    Rectangle btnColumn = cellBounds;
                    // Example: with a cellBounds Right of 300 and a button width of 38, the strip
                    // starts at X 261 and is 39 wide, covering the button plus one pixel on its
                    // left.
                    btnColumn.X = cellBounds.Right - cellBtnBounds.Width - 1;
                    btnColumn.Width = cellBtnBounds.Width + 1;

                    // get text bounds
                    cellClip = cellBounds;
                    Rectangle newClip = clipBounds;
                    // The clip and the cell rectangle are both narrowed by the button width, so
                    // the base text cell paints only to the left of the button and its text cannot
                    // run under it.
                    newClip.Width -= cellBtnBounds.Width;
                    cellClip.Width -= cellBtnBounds.Width;

                    // paint the text area of the cell
                    base.Paint(
                       graphics,
                       newClip,
                       cellClip,
                       rowIndex,
                       elementState,
                       value,
                       formattedValue,
                       errorText,
                       cellStyle,
                       advancedBorderStyle,
                       paintParts);

                    // The strip is filled after base.Paint, so it paints over that area, using the
                    // selection back colour when the cell is selected.
                    if ((paintParts & DataGridViewPaintParts.Background) != 0)
                    {
                        graphics.FillRectangle(
                            cellBackground,
                            btnColumn);
                    }
                    if ((paintParts & DataGridViewPaintParts.Border) != 0)
                    {
                        // The border uses the full cellBounds, so one outline surrounds both the
                        // text and the button.
                        PaintBorder(
                            graphics,
                            clipBounds,
                            cellBounds,
                            cellStyle,
                            advancedBorderStyle);
                    }

                    // The focus rectangle covers only the text area. It is drawn whenever this is
                    // the grid's current cell, whatever the selection state.
                    if (bFocus && cellClip.Width > 0 && cellClip.Height > 0)
                    {
                        backColor = cellBackground.Color;
                        ControlPaint.DrawFocusRectangle(
                            graphics,
                            cellClip,
                            Color.Empty,
                            backColor);
                    }
                    // The brush is made on each paint and disposed here, because only its colour
                    // is needed after the fills.
                    cellBackground.Dispose();

                    // paint button foreground
                    ButtonRenderer.DrawButton(
                        graphics,
                        cellBtnBounds,
                        state);
                    // paint text on button
                    TextRenderer.DrawText(
                        graphics,
                        p.ButtonText,
                        DataGridView.Font,
                        cellBtnBounds,
                        foreColor);

                }  // if p
            }   // if dataGridView
        }

        // ====================================================================
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override bool SetValue(int rowIndex, object value)
        {
            String newValue;
            // The base stores the value first; only a successful store on the current row is
            // pushed to the editor.
            bool success = base.SetValue(rowIndex, value);

            // update editing cell
            if (success && DataGridView != null && DataGridView.CurrentRow != null
                && DataGridView.CurrentRow.Index == rowIndex)
            {
                CyvivikUiTextBoxButtonControl buttonCtrl = DataGridView.EditingControl as CyvivikUiTextBoxButtonControl;
                newValue = value as String;
                // A value that is not a string is still stored in the cell but is not copied to
                // the editor.
                if (buttonCtrl != null && newValue != null)
                {
                    buttonCtrl.TextBoxValue = newValue;
                }
            }

            return success;
        }
        // ====================================================================
        protected override Size GetPreferredSize(
            Graphics graphics,
            DataGridViewCellStyle cellStyle,
            int rowIndex,
            Size constraintSize)
        {
            if (DataGridView == null)
            {
                // The size (-1, -1) is returned when the cell is not in a grid.
                return new Size(-1, -1);
            }

            if (cellStyle == null)
            {
                throw new ArgumentNullException("cellStyle");
            }

            Size preferredSize = new Size();
            String valString = Value as string;
            if (!String.IsNullOrEmpty(valString))
            {
                preferredSize = MeasureTextSize(graphics, valString, cellStyle.Font, TextFormatFlags.VerticalCenter);
            }
            else
            {
                // A null or empty value is measured as a single space, so the preferred size is
                // still one line of text high.
                preferredSize = MeasureTextSize(graphics, " ", cellStyle.Font, TextFormatFlags.VerticalCenter);
            }

            if (DataGridView == null) return preferredSize;
            if (DataGridView.Columns == null) return preferredSize;

            if (DataGridView.Columns.Count > ColumnIndex)
            {
                CyvivikPropertyStringButton p = getProperty();
                if (p != null)
                {
                    // Example: text 60 pixels wide with a ButtonWidth of 40 gives 102, that is the
                    // text, the button and 2 extra pixels.
                    preferredSize.Width = p.ButtonWidth + preferredSize.Width + 2;
                }
            }

            return preferredSize;
        }

        // ====================================================================
        protected override void OnEnter(
            int rowIndex,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool throughMouseClick
            )
        {
            // Entering by keyboard counts as the first click, so the next left click acts at once;
            // entering by mouse leaves the flag for OnMouseClick.
            if (!throughMouseClick)
            {
                bClickedOnce = true;
            }
        }
        // ====================================================================
        protected override void OnLeave(
            int rowIndex,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool throughMouseClick
            )
        {
            // editing control will handle this
            bClickedOnce = false;
        }
        // ====================================================================
        protected override void OnMouseClick(
            DataGridViewCellMouseEventArgs e
            )
        {
            if (DataGridView != null)
            {
                Point cell = DataGridView.CurrentCellAddress;
                // Only clicks on the grid's current cell are handled; clicks on other cells do
                // nothing here.
                if (cell.X == e.ColumnIndex && cell.Y == e.RowIndex)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        // get button rectangle in cell
                        if (DataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
                        {
                            // did we click on the button (clicks outside button do nothing)
                            Point screenCoord = System.Windows.Forms.Control.MousePosition;
                            Point clientCoord = DataGridView.PointToClient(screenCoord);
                            Rectangle cellBtnBounds = getBtnRect();
                            // The button is hit-tested only when the grid implements
                            // CyvivikIPropertyGrid. So when bClickedOnBtn is true, iPropGrid is not
                            // null when the event is raised below.
                            CyvivikIPropertyGrid iPropGrid = DataGridView as CyvivikIPropertyGrid;

                            bool bClickedOnBtn = false;
                            if (iPropGrid != null)
                            {
                                bClickedOnBtn = cellBtnBounds.Contains(clientCoord);
                            }

                            // set focus, keep accepting InputKeys, and
                            // raise editing button clicked event
                            // editing cell raises it's own ButtonClicked event
                            CyvivikPropertyStringButton p = getProperty();
                            // A missing property or value ends the click before bClickedOnce is
                            // toggled.
                            if (p == null || p.Value == null)
                            {
                                return;
                            }
                            // Editing starts on a click after the first one (or after keyboard
                            // entry) or on any click inside the button. It starts only when the
                            // value's status is button-enabled, initialized and not invalid.
                            if (bClickedOnce || bClickedOnBtn)
                            {
                                if (p.Value.get_Status(PropertyStatus.ButtonEnabled)
                                    && !p.Value.get_Status(PropertyStatus.Uninitialized)
                                    && !p.Value.get_Status(PropertyStatus.Invalid))
                                {
                                    // allow editing
                                    DataGridView.BeginEdit(true);
                                    // raise button pressed event
                                    if (bClickedOnBtn)
                                    {
                                        iPropGrid.eventTextButtonClicked(this, e);
                                    }
                                }
                            }
                        }
                        // first click selects the cell
                        bClickedOnce = !bClickedOnce;
                    }
                }
            }
        }
        // ====================================================================
        protected override void OnMouseLeave(int rowIndex)
        {
            // Clearing the flag and invalidating the cell repaints the button in its normal state.
            bMouseOverBtn = false;

            // go back to normal state
            DataGridView.InvalidateCell(ColumnIndex, RowIndex);
        }
        // ====================================================================
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            Point hoverPoint;
            bool btnMouseOverOld = bMouseOverBtn;

            // check button rectangle in cell - change button color if required
            Point screenCoord = System.Windows.Forms.Control.MousePosition;
            hoverPoint = DataGridView.PointToClient(screenCoord);
            Rectangle cellBtnBounds = getBtnRect();
            // The hit test runs in grid client coordinates, the same space that getBtnRect uses.
            if (cellBtnBounds.Contains(hoverPoint))
            {
                bMouseOverBtn = true;
            }
            else
            {
                bMouseOverBtn = false;
            }

            // if state change need to redraw button
            if (btnMouseOverOld != bMouseOverBtn)
            {
                // The cell is repainted only when the pointer crosses the button edge, not on
                // every move.
                DataGridView.InvalidateCell(ColumnIndex, RowIndex);
            }

        }
        #endregion

        #region protected functions and methods
        // ====================================================================
        protected Rectangle getBtnRect()
        {
            // default parent rectangle
            Rectangle cellBtnBounds = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);

            // calculate button area within the cell
            int btnWidth;
            CyvivikPropertyStringButton p = getProperty();
            // Without a property, the whole display rectangle of the cell is treated as the button
            // area.
            if (p == null) return cellBtnBounds;
            btnWidth = p.ButtonWidth - 2;
            Rectangle borders = BorderWidths(DataGridView.AdvancedCellBorderStyle);
            // With Right at 300 and ButtonWidth 40, btnWidth is 38 and X is 260.
            cellBtnBounds.X = cellBtnBounds.Right - btnWidth - 2;
            cellBtnBounds.Width = btnWidth;

            // BorderWidths packs the left, top, right and bottom widths into X, Y, Width and
            // Height. So this line removes the bottom border, and the next moves the top down by
            // the top border less one pixel.
            cellBtnBounds.Height = cellBtnBounds.Height - borders.Height;
            cellBtnBounds.Y = borders.Y + cellBtnBounds.Y - 1;

            return cellBtnBounds;
        }
        // ====================================================================
        protected CyvivikPropertyStringButton getProperty()
        {
            // Lookup order is the column Tag, then the cell Tag, then the current property of a
            // CyvivikPropertyMultiple in the cell Tag. The result is null if none matches.
            CyvivikPropertyStringButton p =
                DataGridView.Columns[ColumnIndex].Tag as CyvivikPropertyStringButton;
            if (p == null)
            {
                p = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as CyvivikPropertyStringButton;
                if (p == null)
                {
                    // maybe multiple?
                    CyvivikPropertyMultiple mult = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as CyvivikPropertyMultiple;
                    if (mult != null)
                    {
                        // If the current property of the multiple is another type, the result is
                        // null.
                        p = mult.CurrentProperty as CyvivikPropertyStringButton;
                    }
                }
            }

            return p;
        }

        #endregion
    }
}

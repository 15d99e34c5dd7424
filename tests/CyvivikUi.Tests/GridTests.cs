/*
 * Tests the library's grid columns and cells inside a shown DataGridView: how they paint, edit,
 * size and report button clicks. CallerGrid stands in for the caller's grid: it counts each
 * eventTextButtonClicked, keeps its sender, and ClickCell feeds a left click into the grid's own
 * cell click handling. Host docks a control into a shown 500 × 300 form that the test then
 * disposes, and ControlTests supplies the bitmap and pixel-counting helpers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jalranix.CyvivikData.CyvivikProperties;
using Jalranix.CyvivikEnums;
using Jalranix.CyvivikUi;
using Xunit;

/// <summary>
/// The caller's part: a grid that implements CyvivikIPropertyGrid and records each click.
/// </summary>
public class CallerGrid : DataGridView, CyvivikIPropertyGrid
{
    /// <summary>
    /// Counts calls, so a test can show that a blocked click never reached the grid.
    /// </summary>
    public int Clicks;
    /// <summary>
    /// The last sender, which tells a cell's click apart from its editing control's click.
    /// </summary>
    public object ClickedBy;

    public void eventTextButtonClicked(object sender, EventArgs e)
    {
        Clicks++;
        ClickedBy = sender;
    }

    public void ClickCell(int column, int row)
    {
        // The event's point is 0, 0 in the cell, so the tests set Cursor.Position to the spot they
        // mean before calling this.
        OnCellMouseClick(new DataGridViewCellMouseEventArgs(column, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
    }
}

public class GridTests
{
    /// <summary>
    /// AllowUserToAddRows is turned off so no extra new row changes row counts or painting.
    /// </summary>
    internal static Form Host(Control control)
    {
        var form = new Form { Size = new Size(500, 300) };
        control.Dock = DockStyle.Fill;
        var grid = control as DataGridView;
        if (grid != null)
        {
            grid.AllowUserToAddRows = false;
        }
        form.Controls.Add(control);
        form.Show();
        // Mono's grid ends an edit at the first access of the form's BindingContext.
        Assert.NotNull(form.BindingContext);
        // Disposing the returned form also disposes the hosted control.
        return form;
    }

    [Fact]
    public void ExtendedComboCellEditsWithTheColumnsItems()
    {
        var grid = new DataGridView();
        var column = new CyvivikUiDataGridViewExtendedComboBoxColumn();
        column.Items.AddRange("one", "two", "three");
        grid.Columns.Add(column);
        grid.Rows.Add("one");
        grid.Rows.Add("two");
        // Row 1 keeps the value "two" but is formatted as empty, so its cell must paint no text.
        grid.CellFormatting += (sender, e) => e.Value = e.RowIndex == 1 ? "" : e.Value;
        using (Host(grid))
        {
            grid.ClearSelection();
            Bitmap shot = ControlTests.Shot(grid);
            Func<int, int> textPixels = row =>
            {
                Rectangle cell = grid.GetCellDisplayRectangle(0, row, false);
                // Leaves out a 2-pixel margin on each side and the drop-down button, taken as one
                // scroll bar width.
                var text = new Rectangle(cell.X + 2, cell.Y + 2, cell.Width - SystemInformation.VerticalScrollBarWidth - 4, cell.Height - 4);
                // Any pixel differing from the cell background counts as text.
                return ControlTests.CountPixels(shot, text, pixel => pixel.ToArgb() != grid.DefaultCellStyle.BackColor.ToArgb());
            };
            Assert.True(textPixels(0) > 0);
            Assert.Equal(0, textPixels(1));

            grid.CurrentCell = grid.Rows[0].Cells[0];
            // BeginEdit returns true once the editing control is in place.
            Assert.True(grid.BeginEdit(true));
            var combo = Assert.IsAssignableFrom<CyvivikUiComboBoxExtended>(grid.EditingControl);
            // The editing combo must hold the column's items in the column's order.
            Assert.Equal(new object[] { "one", "two", "three" }, combo.Items.Cast<object>());

            combo.SelectedIndex = 2;
            // EndEdit commits the selection, index 2, as the cell value "three".
            Assert.True(grid.EndEdit());
            Assert.Equal("three", grid.Rows[0].Cells[0].Value);
        }
    }

    [Fact]
    public void ButtonOfTheCurrentTextBoxButtonCellTellsTheGridWhenEnabled()
    {
        var grid = new CallerGrid();
        var property = new CyvivikPropertyStringButton { ButtonText = "...", ButtonWidth = 30 };
        // Column 0 gets its property from the column Tag; column 1 has none, but its row 0 cell
        // carries a CyvivikPropertyMultiple whose CurrentProperty is already enabled.
        grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { Tag = property, Width = 150 });
        grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { Width = 150 });
        grid.Rows.Add("first", "second");
        var current = new CyvivikPropertyStringButton { ButtonText = "...", ButtonWidth = 30 };
        current.Value.set_Status(PropertyStatus.ButtonEnabled, true);
        grid.Rows[0].Cells[1].Tag = new CyvivikPropertyMultiple { CurrentProperty = current };
        using (Host(grid))
        {
            Action<int> clickButton = column =>
            {
                grid.CurrentCell = grid.Rows[0].Cells[column];
                Rectangle cell = grid.GetCellDisplayRectangle(column, 0, false);
                // 15 pixels left of the cell's right edge, at half its height, lies inside the
                // 30-pixel button.
                Cursor.Position = grid.PointToScreen(new Point(cell.Right - 15, cell.Top + cell.Height / 2));
                grid.ClickCell(column, 0);
            };

            // This first click runs before ButtonEnabled is set, and the loop then blocks with
            // Uninitialized and with Invalid in turn; none of these three clicks may reach the
            // grid or start an edit.
            clickButton(0);
            property.Value.set_Status(PropertyStatus.ButtonEnabled, true);
            foreach (PropertyStatus blocking in new[] { PropertyStatus.Uninitialized, PropertyStatus.Invalid })
            {
                property.Value.set_Status(blocking, true);
                clickButton(0);
                property.Value.set_Status(blocking, false);
            }
            Assert.Equal(0, grid.Clicks);
            Assert.False(grid.IsCurrentCellInEditMode);

            // With only ButtonEnabled set, the click reaches the grid with the cell as sender and
            // starts an edit.
            clickButton(0);
            Assert.Equal(1, grid.Clicks);
            Assert.Same(grid.Rows[0].Cells[0], grid.ClickedBy);
            Assert.True(grid.IsCurrentCellInEditMode);
            // Ends the edit so that moving to column 1 starts from a cell that is not being
            // edited.
            grid.EndEdit();

            // Column 1 has no column property, so this click relies on the cell's CurrentProperty.
            clickButton(1);
            Assert.Equal(2, grid.Clicks);
            Assert.Same(grid.Rows[0].Cells[1], grid.ClickedBy);
        }
    }

    /// <summary>
    /// Paints a grid whose rows are not available, not available and selected (both copied from a
    /// not available template), read-only, and normal, all checked, and reads the cells of one of
    /// its columns.
    /// </summary>
    static void AssertNotAvailableColumnPainted(int column)
    {
        // Changing the templates before each Rows.Add makes rows 0 and 1 get cells with
        // NotAvailable set, while rows 2 and 3 do not.
        var grid = new DataGridView();
        var checkColumn = new CyvivikUiDataGridViewDisableCheckBoxColumn();
        var buttonTemplate = new CyvivikUiDataGridViewDisableButtonCell();
        grid.Columns.Add(checkColumn);
        grid.Columns.Add(new DataGridViewButtonColumn { CellTemplate = buttonTemplate });
        for (int i = 0; i < 4; i++)
        {
            ((CyvivikUiDataGridViewDisableCheckBoxCell)checkColumn.CellTemplate).NotAvailable = i < 2;
            buttonTemplate.NotAvailable = i < 2;
            grid.Rows.Add(true, "Go");
        }
        using (Host(grid))
        {
            // Row 2 becomes read-only and row 1 becomes the only selected row, giving the four
            // looks the summary lists.
            grid.Rows[2].ReadOnly = true;
            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            Bitmap shot = ControlTests.Shot(grid);
            var cells = new Rectangle[4];
            for (int row = 0; row < 4; row++)
            {
                cells[row] = grid.GetCellDisplayRectangle(column, row, false);
                // Shrinking by 2 pixels on each side leaves out the cell borders.
                cells[row].Inflate(-2, -2);
            }
            int area = cells[0].Width * cells[0].Height;

            // A not-available cell is filled with LightGray, or with the selection colour when
            // selected, and shows no glyph or caption.
            Assert.Equal(area, ControlTests.CountPixels(shot, cells[0], Color.LightGray));
            Assert.Equal(area, ControlTests.CountPixels(shot, cells[1], grid.DefaultCellStyle.SelectionBackColor));
            // A read-only cell draws no dark pixels but some GrayText, the disabled look; the
            // normal row still draws dark ones.
            Assert.Equal(0, ControlTests.CountPixels(shot, cells[2], ControlTests.IsDark));
            Assert.True(ControlTests.CountPixels(shot, cells[2], SystemColors.GrayText) > 0);
            Assert.True(ControlTests.CountPixels(shot, cells[3], ControlTests.IsDark) > 0);
        }
    }

    [Fact]
    public void NotAvailableCheckBoxCellIsGreyAndReadOnlyOneDisabled()
    {
        AssertNotAvailableColumnPainted(0);
    }

    [Fact]
    public void NotAvailableButtonCellIsGreyAndReadOnlyOneDisabled()
    {
        AssertNotAvailableColumnPainted(1);

        // A null formatted value with FormattingApplied set must paint a plain button face with no
        // caption.
        var grid = new DataGridView();
        grid.Columns.Add(new DataGridViewButtonColumn { CellTemplate = new CyvivikUiDataGridViewDisableButtonCell() });
        grid.Rows.Add("Go");
        grid.CellFormatting += (sender, e) => { e.Value = null; e.FormattingApplied = true; };
        using (Host(grid))
        {
            Rectangle cell = grid.GetCellDisplayRectangle(0, 0, false);
            cell.Inflate(-4, -4);
            Bitmap shot = ControlTests.Shot(grid);
            // More than 100 pixels of button face and no dark pixels at all.
            Assert.True(ControlTests.CountPixels(shot, cell, SystemColors.Control) > 100);
            Assert.Equal(0, ControlTests.CountPixels(shot, cell, ControlTests.IsDark));
        }
    }

    [Fact]
    public void TextBoxButtonEditingControlStoresItsTextAndTellsTheGrid()
    {
        var grid = new CallerGrid();
        grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { Width = 200 });
        grid.Rows.Add("old");
        using (Form form = Host(grid))
        {
            // The text box in front gives the test somewhere to move focus away from the editor.
            var other = new TextBox();
            form.Controls.Add(other);
            other.BringToFront();
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Assert.True(grid.BeginEdit(true));
            // The grid hosts the cell's EditType on .NET Framework; Mono's text box cell puts its
            // own text box in instead, so the test hosts the editing control the same way.
            var editor = new CyvivikUiTextBoxButtonEditingControl();
            // Putting the editor in as the grid's editing control makes EndEdit read its value.
            typeof(DataGridView).GetProperty("EditingControlInternal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, editor, null);
            editor.EditingControlDataGridView = grid;
            editor.Visible = true;

            // The editor's button must call the grid with the editor itself as sender.
            editor.Controls.OfType<Button>().Single().PerformClick();
            Assert.Same(editor, grid.ClickedBy);

            // Typing with focus in the text box and then moving focus away must leave
            // EditingControlValueChanged set, so EndEdit stores "typed".
            editor.Controls.OfType<TextBox>().Single().Focus();
            editor.TextBoxValue = "typed";
            other.Focus();
            Assert.True(editor.EditingControlValueChanged);
            Assert.True(grid.EndEdit());
            Assert.Equal("typed", grid.Rows[0].Cells[0].Value);
        }
    }

    [Fact]
    public void TextBoxButtonCellPaintsAndSizesOnlyWithAProperty()
    {
        var grid = new CallerGrid();
        // Column 0 has a property with a 40-pixel button; column 1 has none.
        grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { Width = 150, Tag = new CyvivikPropertyStringButton { ButtonText = "...", ButtonWidth = 40 } });
        grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { Width = 150 });
        grid.Rows.Add("value", "value");
        using (Host(grid))
        {
            grid.ClearSelection();
            Bitmap shot = ControlTests.Shot(grid);
            Rectangle cell = grid.GetCellDisplayRectangle(0, 0, false);
            // The text area leaves out the 40-pixel button plus a 2-pixel margin on each side; the
            // button area is the 40-pixel button less those margins, 36 wide, ending 2 pixels
            // before the cell's right edge.
            var text = new Rectangle(cell.X + 2, cell.Y + 2, cell.Width - 44, cell.Height - 4);
            var button = new Rectangle(cell.Right - 38, cell.Y + 2, 36, cell.Height - 4);
            Assert.True(ControlTests.CountPixels(shot, text, ControlTests.IsDark) > 0);
            Assert.True(ControlTests.CountPixels(shot, button, ControlTests.IsDark) > 0);
            // Over 100 button-face pixels together with dark caption pixels show the button was
            // painted.
            Assert.True(ControlTests.CountPixels(shot, button, SystemColors.Control) > 100);
            Rectangle withoutProperty = grid.GetCellDisplayRectangle(1, 0, false);
            withoutProperty.Inflate(-2, -2);
            // A cell without a property paints nothing dark, not even its "value" text.
            Assert.Equal(0, ControlTests.CountPixels(shot, withoutProperty, ControlTests.IsDark));

            using (Graphics graphics = grid.CreateGraphics())
            {
                // With a property, the preferred width is the text width plus the 40-pixel button
                // plus 2; without one, it is the text width alone.
                int textWidth = DataGridViewCell.MeasureTextSize(graphics, "value", grid.Font, TextFormatFlags.VerticalCenter).Width;
                Assert.Equal(textWidth + 40 + 2, grid.Rows[0].Cells[0].PreferredSize.Width);
                Assert.Equal(textWidth, grid.Rows[0].Cells[1].PreferredSize.Width);
            }
        }
    }
}

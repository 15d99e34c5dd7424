using System;
using System.Drawing;
using System.Linq;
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
    public int Clicks;
    public object ClickedBy;

    public void eventTextButtonClicked(object sender, EventArgs e)
    {
        Clicks++;
        ClickedBy = sender;
    }

    public void ClickCell(int column, int row)
    {
        OnCellMouseClick(new DataGridViewCellMouseEventArgs(column, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
    }
}

public class GridTests
{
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
        using (Host(grid))
        {
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Assert.True(grid.BeginEdit(true));
            var combo = Assert.IsAssignableFrom<CyvivikUiComboBoxExtended>(grid.EditingControl);
            Assert.Equal(new object[] { "one", "two", "three" }, combo.Items.Cast<object>());

            combo.SelectedIndex = 2;
            Assert.True(grid.EndEdit());
            Assert.Equal("three", grid.Rows[0].Cells[0].Value);
        }
    }

    [Fact]
    public void ButtonOfTheCurrentTextBoxButtonCellTellsTheGridWhenEnabled()
    {
        var grid = new CallerGrid();
        var property = new CyvivikPropertyStringButton { ButtonText = "...", ButtonWidth = 30 };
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
                Cursor.Position = grid.PointToScreen(new Point(cell.Right - 15, cell.Top + cell.Height / 2));
                grid.ClickCell(column, 0);
            };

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

            clickButton(0);
            Assert.Equal(1, grid.Clicks);
            Assert.Same(grid.Rows[0].Cells[0], grid.ClickedBy);
            Assert.True(grid.IsCurrentCellInEditMode);
            grid.EndEdit();

            clickButton(1);
            Assert.Equal(2, grid.Clicks);
            Assert.Same(grid.Rows[0].Cells[1], grid.ClickedBy);
        }
    }
}

/*
 * Builds a collapsible CyvivikUiDialog that shows the library's grid columns and cells, its
 * extended combo box, its text box + button control and its expandable group box together, with a
 * label that the grid and the control write their button clicks into. Main creates every control
 * first, wires the grid columns through Tag objects that carry an Index and, for the text column,
 * a button property, and puts the grid above the other controls in a horizontal SplitContainer
 * with an OK/Cancel strip below. It then hands the chosen controls to a CyvivikWindowState and
 * shows the dialog modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.CyvivikData.CyvivikProperties;
using Jalranix.CyvivikEnums;
using Jalranix.CyvivikUi;

namespace CyvivikUiDemo
{
    /// <summary>
    /// The caller's grid: it implements CyvivikIPropertyGrid and shows the clicked row's value.
    /// </summary>
    class DemoGrid : DataGridView, CyvivikIPropertyGrid
    {
        /// <summary>
        /// Main sets this before any click; eventTextButtonClicked writes into it, so leaving it
        /// null would throw on the first grid button click.
        /// </summary>
        public Label Output;

        /// <summary>
        /// Reads CurrentCell rather than sender, so it shows the value of whichever cell is current
        /// when the click arrives.
        /// </summary>
        public void eventTextButtonClicked(object sender, EventArgs e)
        {
            Output.Text = "Grid button: " + CurrentCell.Value;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Must run before any control is created for the controls to take the visual styles.
            Application.EnableVisualStyles();

            // Collapsible is set before Size, so the resize from Size runs OnResize in the
            // expanded, normal state and records 640 as ExpandedWidth again; Size would win if the
            // two widths differed. Setting Expanded to false would then switch the width to 320.
            var dialog = new CyvivikUiDialog
            {
                Text = "CyvivikUi demo",
                Collapsible = true,
                ExpandedWidth = 640,
                CollapsedWidth = 320,
                Size = new Size(640, 520),
                StartPosition = FormStartPosition.Manual
            };
            var output = new Label { Name = "output", AutoSize = true, Text = "Click a \"...\" button" };

            // The Index values 1 to 4 give each column's Tag object its own number.
            var textProperty = new CyvivikPropertyStringButton { Index = 1, ButtonText = "...", ButtonWidth = 30 };
            // The grid tests expect the text cell's button to tell the grid only while
            // ButtonEnabled is set and neither Uninitialized nor Invalid is.
            textProperty.Value.set_Status(PropertyStatus.ButtonEnabled, true);
            var grid = new DemoGrid { Name = "grid", Output = output, Dock = DockStyle.Fill, AllowUserToAddRows = false };
            var choiceColumn = new CyvivikUiDataGridViewExtendedComboBoxColumn { HeaderText = "Choice", Tag = new CyvivikPropertyBase { Index = 2 } };
            choiceColumn.Items.AddRange("Short", "A much longer choice", "Third");
            // The text column takes its button text and width from textProperty, here "..." and 30
            // pixels.
            grid.Columns.Add(new CyvivikUiTextBoxButtonColumn { HeaderText = "Text", Width = 160, Tag = textProperty });
            grid.Columns.Add(choiceColumn);
            grid.Columns.Add(new CyvivikUiDataGridViewDisableCheckBoxColumn { HeaderText = "Check", Tag = new CyvivikPropertyBase { Index = 3 } });
            grid.Columns.Add(new DataGridViewButtonColumn { HeaderText = "Button", CellTemplate = new CyvivikUiDataGridViewDisableButtonCell(), Tag = new CyvivikPropertyBase { Index = 4 } });
            // Values go in column order: text, choice, check state, button caption.
            grid.Rows.Add("first", "Short", true, "Go");
            grid.Rows.Add("second", "Third", false, "Go");
            grid.Rows.Add("third", "A much longer choice", true, "Go");
            ((CyvivikUiDataGridViewDisableCheckBoxCell)grid.Rows[1].Cells[2]).NotAvailable = true;
            // Row 2 is made read-only in the same two columns that row 1 marks as NotAvailable, so
            // the three rows show the normal, not available and read-only looks one above the
            // other.
            grid.Rows[2].Cells[2].ReadOnly = true;
            ((CyvivikUiDataGridViewDisableButtonCell)grid.Rows[1].Cells[3]).NotAvailable = true;
            grid.Rows[2].Cells[3].ReadOnly = true;

            // Images are added in the order red, green, blue, so their indexes are 0, 1 and 2.
            var images = new ImageList { ImageSize = new Size(12, 12) };
            foreach (Color color in new[] { Color.Red, Color.Green, Color.Blue })
            {
                // The bitmap matches ImageSize, so the list does not rescale it.
                var bitmap = new Bitmap(12, 12);
                // Only the Graphics is disposed; the bitmap itself stays alive inside the image
                // list.
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(color);
                }
                images.Images.Add(bitmap);
            }
            // OwnerDraw with ImgList lets the combo draw an item's mapped image before its text.
            var combo = new CyvivikUiComboBoxExtended { Name = "combo", Width = 120, DropDownStyle = ComboBoxStyle.DropDownList, ImgList = images, OwnerDraw = true };
            combo.addItem("Red");
            combo.addItem("Green, a longer item");
            combo.addItem("Blue, the longest item of this list");
            // "No image" gets no setImageIndexToItem call below, so it is shown without an image.
            combo.addItem("No image");
            // Mappings go by item text into the image list, so the text must match an added item
            // exactly.
            combo.setImageIndexToItem("Red", 0);
            combo.setImageIndexToItem("Green, a longer item", 1);
            combo.setImageIndexToItem("Blue, the longest item of this list", 2);

            var textButton = new CyvivikUiTextBoxButtonControl { Name = "textButton", Width = 200, TextBoxValue = "Type, then press" };
            // The lambda captures textButton and reads its current text at click time.
            textButton.ButtonClicked += (sender, e) => output.Text = "Control button: " + textButton.TextBoxValue;

            var check = new CheckBox { Name = "check", Text = "A check box", AutoSize = true };
            var text = new TextBox { Name = "text", Width = 150 };
            var track = new TrackBar { Name = "track", Maximum = 10, Width = 150 };
            // Collapsing shrinks the 160-pixel height to Font.Height + 2, and expanding restores
            // 160.
            var group = new CyvivikUiExpandableGroupBox { Name = "group", Text = "Group", Size = new Size(200, 160) };
            var groupContent = new FlowLayoutPanel { Dock = DockStyle.Fill };
            groupContent.Controls.AddRange(new Control[] { check, text, track });
            group.Controls.Add(groupContent);
            var toggle = new Button { Text = "Collapse / expand the group", AutoSize = true };
            toggle.Click += (sender, e) =>
            {
                // collapse saves the height before shrinking and expand restores it; checking
                // Collapsed first keeps the two calls paired.
                if (group.Collapsed)
                {
                    group.expand();
                }
                else
                {
                    group.collapse();
                }
            };

            // A horizontal orientation stacks Panel1 (the grid) above Panel2 (the other controls).
            var split = new SplitContainer { Name = "split", Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(grid);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { combo, textButton, toggle, group, output });
            split.Panel2.Controls.Add(panel);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // With RightToLeft, cancel is added first and so sits at the right edge, with ok to
            // its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            dialog.Controls.Add(split);
            dialog.Controls.Add(buttons);
            // Enter presses OK and Escape presses Cancel; the DialogResult of each button closes
            // the modal dialog.
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;

            // The list below decides which controls are handed to it for auto-saving.
            var windowState = new CyvivikWindowState(dialog, "CyvivikUiDemo");
            foreach (Control control in new Control[] { grid, combo, split, check, text, group, track })
            {
                windowState.AddControlForAutoSave(control);
            }

            // Blocks until OK or Cancel closes the dialog; the result is not used.
            dialog.ShowDialog();
        }
    }
}

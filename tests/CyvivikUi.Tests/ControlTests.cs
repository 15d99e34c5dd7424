/*
 * Tests the library's WinForms controls by showing them, taking bitmaps and counting pixels by
 * colour to check what they paint, and by checking their properties and events directly. Shot, the
 * two CountPixels overloads and IsDark are also used by GridTests, which reads grid pixels the
 * same way. Each test builds its own control and shows or hosts it before reading pixels.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalranix.CyvivikUi;
using Xunit;

public class ControlTests
{
    /// <summary>
    /// DoEvents first lets pending layout and paint messages run, so the bitmap shows the latest
    /// state; the caller owns the returned bitmap.
    /// </summary>
    internal static Bitmap Shot(Control control)
    {
        Application.DoEvents();
        var shot = new Bitmap(control.Width, control.Height);
        control.DrawToBitmap(shot, new Rectangle(Point.Empty, control.Size));
        return shot;
    }

    /// <summary>
    /// Compares ToArgb values because Color equality also compares names, which would make
    /// Color.Red differ from a pixel with the same ARGB.
    /// </summary>
    internal static int CountPixels(Bitmap shot, Rectangle area, Color color)
    {
        return CountPixels(shot, area, pixel => pixel.ToArgb() == color.ToArgb());
    }

    /// <summary>
    /// The area is half-open: x runs from Left to Right - 1 and y from Top to Bottom - 1, so
    /// Rectangle(0, 0, 30, h) checks 30 × h pixels, and the area must lie inside the bitmap or
    /// GetPixel throws.
    /// </summary>
    internal static int CountPixels(Bitmap shot, Rectangle area, Func<Color, bool> test)
    {
        int count = 0;
        for (int x = area.Left; x < area.Right; x++)
        {
            for (int y = area.Top; y < area.Bottom; y++)
            {
                if (test(shot.GetPixel(x, y)))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Text and glyphs drawn in the normal fore colour; grey text and disabled glyphs are lighter.
    /// </summary>
    internal static bool IsDark(Color pixel)
    {
        // 80 is the cut-off per channel between the normal fore colour and the lighter grey ones.
        return pixel.R < 80 && pixel.G < 80 && pixel.B < 80;
    }

    /// <summary>
    /// Makes the protected OnDrawItem reachable, so a test can draw any item index directly.
    /// </summary>
    class DrawnCombo : CyvivikUiComboBoxExtended
    {
        public void DrawItemAt(Graphics graphics, int index)
        {
            // Draws into a fixed 100 × 20 rectangle with no selection or focus state.
            OnDrawItem(new DrawItemEventArgs(graphics, Font, new Rectangle(0, 0, 100, 20), index, DrawItemState.None));
        }
    }

    [Fact]
    public void OwnerDrawnItemShowsItsMappedImageBeforeItsText()
    {
        using (var form = new Form())
        {
            var images = new ImageList { ImageSize = new Size(12, 12) };
            var red = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(red))
            {
                g.Clear(Color.Red);
            }
            images.Images.Add(red);
            var combo = new DrawnCombo { Width = 150, DropDownStyle = ComboBoxStyle.DropDownList, ImgList = images, OwnerDraw = true };
            combo.addItem("mapped");
            combo.addItem("plain");
            combo.addItem("outside");
            combo.setImageIndexToItem("mapped", 0);
            // Index 1 lies past the only image in the list, so "outside" checks that an
            // out-of-range mapping draws no image.
            combo.setImageIndexToItem("outside", 1);
            form.Controls.Add(combo);
            form.Show();

            // Selects each item in turn and counts red pixels in the leftmost 30 pixels, where a
            // mapped image would be drawn.
            var redPixels = new int[3];
            for (int i = 0; i < 3; i++)
            {
                combo.SelectedIndex = i;
                redPixels[i] = CountPixels(Shot(combo), new Rectangle(0, 0, 30, combo.Height), Color.Red);
            }
            // More than 50 red pixels out of the image's 144 shows that the mapped image was
            // drawn.
            Assert.True(redPixels[0] > 50);
            combo.SelectedIndex = 0;
            Bitmap shot = Shot(combo);
            // x = 100 lies right of the short item text, so this pixel is taken as the background.
            Color background = shot.GetPixel(100, 4);
            // Non-background pixels from x = 24 onward show that the text is drawn to the right of
            // the image.
            Assert.True(CountPixels(shot, new Rectangle(24, 4, 40, combo.Height - 8), pixel => pixel != background) > 20);
            Assert.Equal(0, redPixels[1]);
            Assert.Equal(0, redPixels[2]);

            using (var bitmap = new Bitmap(100, 20))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // Items.Count is one past the last item; the test expects drawing it not to throw.
                combo.DrawItemAt(graphics, combo.Items.Count);
            }
        }
    }

    [Fact]
    public void DropDownWidthFollowsTheLongestItem()
    {
        using (var form = new Form())
        {
            var combo = new CyvivikUiComboBoxExtended { Width = 60 };
            form.Controls.Add(combo);
            form.Show();
            string longItem = new string('W', 40);

            combo.addItem("a");
            // With only a short item, the drop-down width stays at the control's 60-pixel width.
            Assert.Equal(60, combo.DropDownWidth);
            combo.addItem(longItem);
            Assert.True(combo.DropDownWidth >= TextRenderer.MeasureText(longItem, combo.Font).Width);

            // Removing the long item, and clearing later, must bring the width back down to 60.
            combo.removeItem(longItem);
            Assert.Equal(60, combo.DropDownWidth);

            combo.insertItem(0, longItem);
            Assert.True(combo.DropDownWidth > 60);
            combo.clear();
            Assert.Equal(60, combo.DropDownWidth);

            int dropDowns = 0;
            combo.DropDown += (sender, e) => dropDowns++;
            // Opening the list must still raise DropDown exactly once.
            combo.DroppedDown = true;
            Assert.Equal(1, dropDowns);
        }
    }

    [Fact]
    public void CollapsibleDialogSwitchesAndRecordsItsWidths()
    {
        using (var dialog = new CyvivikUiDialog { Collapsible = true, ExpandedWidth = 400, CollapsedWidth = 200 })
        {
            // Collapsing switches the width to CollapsedWidth, 200, and expanding switches it back
            // to 400.
            dialog.Expanded = false;
            Assert.Equal(200, dialog.Width);
            dialog.Expanded = true;
            Assert.Equal(400, dialog.Width);

            // This resize happens while expanded and normal, so OnResize records 450 as
            // ExpandedWidth, and expanding again restores 450 instead of 400.
            dialog.Width = 450;
            dialog.Expanded = false;
            Assert.Equal(450, dialog.ExpandedWidth);
            dialog.Expanded = true;
            Assert.Equal(450, dialog.Width);
        }
    }

    [Fact]
    public void GroupBoxCollapsesToItsCaptionAndExpandsBack()
    {
        using (var group = new CyvivikUiExpandableGroupBox { Height = 120 })
        {
            group.collapse();
            // The second call must be a no-op; if it saved the height again it would save the
            // caption height, and expand could not restore 120.
            group.collapse();
            Assert.True(group.Collapsed);
            // The collapsed height is Font.Height + 2, well under 40.
            Assert.True(group.Height < 40);

            group.expand();
            Assert.False(group.Collapsed);
            Assert.Equal(120, group.Height);
        }
    }

    [Fact]
    public void TextBoxButtonControlRaisesItsEventsAndSwapsItsColours()
    {
        var control = new CyvivikUiTextBoxButtonControl { Size = new Size(200, 24) };
        using (GridTests.Host(control))
        {
            // Host docks the control to fill its form; undocking keeps the 200 × 24 size.
            control.Dock = DockStyle.None;
            var raised = new System.Collections.Generic.List<string>();
            control.TextBoxTextChanged += (sender, e) => raised.Add("text");
            control.ButtonClicked += (sender, e) => raised.Add("button");
            control.BackColor = Color.White;
            control.BackColorReadOnly = Color.Yellow;
            control.ButtonText = "Pick";
            control.TextBoxValue = "value";
            control.Controls.OfType<Button>().Single().PerformClick();
            // Setting TextBoxValue raises TextBoxTextChanged before the click raises
            // ButtonClicked, so the order is text, then button.
            Assert.Equal(new[] { "text", "button" }, raised);

            // Mono's DrawToBitmap of a user control leaves its children out.
            TextBox textBox = control.Controls.OfType<TextBox>().Single();
            // (5, 5) lies inside the text box, away from its border.
            Func<Color> textBoxColour = () => Shot(textBox).GetPixel(5, 5);
            Assert.Equal(Color.White.ToArgb(), textBoxColour().ToArgb());
            // TextReadOnly must switch the text box to BackColorReadOnly and back again.
            control.TextReadOnly = true;
            Assert.Equal(Color.Yellow.ToArgb(), textBoxColour().ToArgb());
            control.TextReadOnly = false;
            Assert.Equal(Color.White.ToArgb(), textBoxColour().ToArgb());
        }
    }

    [Fact]
    public void ButtonWidthIsKeptClampedOrMeasured()
    {
        using (var control = new CyvivikUiTextBoxButtonControl { Size = new Size(200, 24), ButtonText = "Browse" })
        {
            Button button = control.Controls.OfType<Button>().Single();
            TextBox textBox = control.Controls.OfType<TextBox>().Single();

            // setButtonWidth returns the width it used; 50 fits, so the button sits at the right
            // edge, x = 200 - 50 = 150, and the text box gets the remaining 150.
            Assert.Equal(50, control.setButtonWidth(50));
            Assert.Equal(new Rectangle(150, 0, 50, 22), button.Bounds);
            Assert.Equal(150, textBox.Width);

            // A request wider than the control comes back clamped to 198 for this 200-pixel
            // control.
            Assert.Equal(198, control.setButtonWidth(500));
            // -1 asks for the caption's measured width plus 6.
            Assert.Equal(TextRenderer.MeasureText("Browse", button.Font).Width + 6, control.setButtonWidth(-1));
        }
    }
}

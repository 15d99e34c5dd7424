using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalranix.CyvivikUi;
using Xunit;

public class ControlTests
{
    internal static Bitmap Shot(Control control)
    {
        Application.DoEvents();
        var shot = new Bitmap(control.Width, control.Height);
        control.DrawToBitmap(shot, new Rectangle(Point.Empty, control.Size));
        return shot;
    }

    internal static int CountPixels(Bitmap shot, Rectangle area, Color color)
    {
        int count = 0;
        for (int x = area.Left; x < area.Right; x++)
        {
            for (int y = area.Top; y < area.Bottom; y++)
            {
                if (shot.GetPixel(x, y).ToArgb() == color.ToArgb())
                {
                    count++;
                }
            }
        }
        return count;
    }

    class DrawnCombo : CyvivikUiComboBoxExtended
    {
        public void DrawItem(Graphics graphics, int index)
        {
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
            combo.setImageIndexToItem("outside", 1);
            form.Controls.Add(combo);
            form.Show();

            var redPixels = new int[3];
            for (int i = 0; i < 3; i++)
            {
                combo.SelectedIndex = i;
                redPixels[i] = CountPixels(Shot(combo), new Rectangle(0, 0, 30, combo.Height), Color.Red);
            }
            Assert.True(redPixels[0] > 50);
            Assert.Equal(0, redPixels[1]);
            Assert.Equal(0, redPixels[2]);

            using (var bitmap = new Bitmap(100, 20))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                combo.DrawItem(graphics, combo.Items.Count);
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
            Assert.Equal(60, combo.DropDownWidth);
            combo.addItem(longItem);
            Assert.True(combo.DropDownWidth >= TextRenderer.MeasureText(longItem, combo.Font).Width);

            combo.removeItem(longItem);
            Assert.Equal(60, combo.DropDownWidth);

            combo.insertItem(0, longItem);
            Assert.True(combo.DropDownWidth > 60);
            combo.clear();
            Assert.Equal(60, combo.DropDownWidth);
        }
    }

    [Fact]
    public void CollapsibleDialogSwitchesAndRecordsItsWidths()
    {
        using (var dialog = new CyvivikUiDialog { Collapsible = true, ExpandedWidth = 400, CollapsedWidth = 200 })
        {
            dialog.Expanded = false;
            Assert.Equal(200, dialog.Width);
            dialog.Expanded = true;
            Assert.Equal(400, dialog.Width);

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
            group.collapse();
            Assert.True(group.Collapsed);
            Assert.True(group.Height < 40);

            group.expand();
            Assert.False(group.Collapsed);
            Assert.Equal(120, group.Height);
        }
    }
}

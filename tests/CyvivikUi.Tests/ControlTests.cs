using System.Windows.Forms;
using Jalranix.CyvivikUi;
using Xunit;

public class ControlTests
{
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

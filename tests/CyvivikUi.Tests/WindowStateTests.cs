using System.Windows.Forms;
using Jalranix.CyvivikData.CyvivikProperties;
using Jalranix.CyvivikUi;
using Jalranix.CyvivikUtils;
using Xunit;

public class WindowStateTests
{
    [Fact]
    public void IntArrayLoadsTheStoredValueTheDefaultOrNothing()
    {
        using (var reg = new TestRegistryKey())
        using (var dialog = new CyvivikUiDialog())
        {
            var state = new CyvivikWindowState(dialog, reg.Path);
            var saved = new CyvivikIntArray();
            saved.add(5);
            saved.add(-7);
            state.saveIntArrToReg("Arr", "Stored", saved);
            state.saveIntArrToReg("Arr", "Empty", new CyvivikIntArray());

            CyvivikIntArray arr = null;
            state.loadIntArrFromReg("Arr", "Stored", ref arr, "1");
            Assert.Equal(new[] { 5, -7 }, new[] { arr[0], arr[1] });
            Assert.Equal(2, arr.Count);

            state.loadIntArrFromReg("Arr", "Missing", ref arr, "1,2,3");
            Assert.Equal(new[] { 1, 2, 3 }, new[] { arr[0], arr[1], arr[2] });

            state.loadIntArrFromReg("Arr", "Empty", ref arr, "1,2,3");
            Assert.Equal(0, arr.Count);
        }
    }

    internal static DataGridView NewGrid(params CyvivikPropertyBase[] tags)
    {
        var grid = new DataGridView { Name = "grid" };
        foreach (CyvivikPropertyBase tag in tags)
        {
            grid.Columns.Add(new DataGridViewTextBoxColumn { Width = 50, Tag = tag });
        }
        return grid;
    }

    [Fact]
    public void GridColumnsComeBackAsSaved()
    {
        using (var reg = new TestRegistryKey())
        using (var dialog = new CyvivikUiDialog())
        {
            var state = new CyvivikWindowState(dialog, reg.Path);
            DataGridView saved = NewGrid(null, new CyvivikPropertyBase { Index = 3 }, new CyvivikPropertyBase { Index = 7 });
            Assert.False(state.loadControl(saved));

            saved.Columns[0].Width = 80;
            saved.Columns[1].Width = 120;
            saved.Columns[2].Width = 60;
            saved.Columns[2].Visible = false;
            Assert.True(state.saveControl(saved));

            // Mono's DisplayIndex setter reaches only some orders, so the saved order is the
            // first one and the loaded grid starts from another.
            DataGridView loaded = NewGrid(null, new CyvivikPropertyBase { Index = 3 }, new CyvivikPropertyBase { Index = 7 });
            loaded.Columns[2].DisplayIndex = 0;
            Assert.NotEqual(2, loaded.Columns[2].DisplayIndex);
            loaded.Columns[1].Visible = false;
            Assert.True(state.loadControl(loaded));

            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(saved.Columns[i].Width, loaded.Columns[i].Width);
                Assert.Equal(saved.Columns[i].DisplayIndex, loaded.Columns[i].DisplayIndex);
            }
            Assert.True(loaded.Columns[1].Visible);
            Assert.False(loaded.Columns[2].Visible);
        }
    }
}

/*
 * Tests for CyvivikWindowState, which saves dialog layout and control settings to a registry path
 * and loads them back. Each test makes a TestRegistryKey under HKEY_CURRENT_USER so that every run
 * has its own path, then saves state either through direct calls or by closing a shown dialog. It
 * then loads that state into freshly built objects and compares them with the saved ones. The
 * shared helpers NewGrid, NewDialog, Close, NewControls and ShowWithControls build identical
 * objects for the saving side and the loading side.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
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

            // arr starts null, and the loader fills it through the ref parameter; the "1" default
            // is ignored because a value is stored.
            CyvivikIntArray arr = null;
            state.loadIntArrFromReg("Arr", "Stored", ref arr, "1");
            Assert.Equal(new[] { 5, -7 }, new[] { arr[0], arr[1] });
            Assert.Equal(2, arr.Count);

            // A missing value falls back to the default string, which is read as comma-separated
            // integers.
            state.loadIntArrFromReg("Arr", "Missing", ref arr, "1,2,3");
            Assert.Equal(new[] { 1, 2, 3 }, new[] { arr[0], arr[1], arr[2] });

            // An empty array that was saved wins over the default, so a stored empty value counts
            // as present, not missing.
            state.loadIntArrFromReg("Arr", "Empty", ref arr, "1,2,3");
            Assert.Equal(0, arr.Count);
        }
    }

    /// <summary>
    /// Every column starts 50 wide and carries the given tag, and a null tag is allowed. The grid
    /// is named because settings are stored per control name, as the PropertyGrid test shows when
    /// it writes under the "props" subkey.
    /// </summary>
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
            // Nothing has been stored yet, so loading reports false.
            Assert.False(state.loadControl(saved));

            saved.Columns[0].Width = 80;
            saved.Columns[1].Width = 120;
            saved.Columns[2].Width = 60;
            saved.Columns[2].Visible = false;
            Assert.True(state.saveControl(saved));

            // Mono's DisplayIndex setter reaches only some orders, so the saved order is the one
            // the columns were added in, and the loaded grid starts from another.
            DataGridView loaded = NewGrid(null, new CyvivikPropertyBase { Index = 3 }, new CyvivikPropertyBase { Index = 7 });
            // Moving column 2 to the front gives the load a different order to undo, and the next
            // assert confirms that the move took effect.
            loaded.Columns[2].DisplayIndex = 0;
            Assert.NotEqual(2, loaded.Columns[2].DisplayIndex);
            // Column 1 was visible when saved, so the load has to make it visible again.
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

    /// <summary>
    /// A manual start position keeps the Location a test sets. The collapsed and expanded widths of
    /// 250 and 400 act as defaults that saved values are expected to override.
    /// </summary>
    static CyvivikUiDialog NewDialog()
    {
        return new CyvivikUiDialog
        {
            StartPosition = FormStartPosition.Manual,
            Collapsible = true,
            ExpandedWidth = 400,
            CollapsedWidth = 250,
            Size = new Size(400, 300)
        };
    }

    /// <summary>
    /// DialogResult is set before Close because only an OK close saves, unless the state was
    /// created with alwaysSave.
    /// </summary>
    static void Close(CyvivikUiDialog dialog, DialogResult result)
    {
        dialog.DialogResult = result;
        dialog.Close();
    }

    [Fact]
    public void DialogClosedWithOkReopensWithItsLayout()
    {
        using (var reg = new TestRegistryKey())
        {
            RegistryKey savedKey = null;
            RegistryKey loadedKey = null;
            CyvivikUiDialog dialog = NewDialog();
            var state = new CyvivikWindowState(dialog, reg.Path);
            state.SaveState += (sender, key) => savedKey = key;
            dialog.Show();
            // The dialog is moved and resized to 420x330 while expanded, then collapsed with its
            // width set to 260.
            dialog.Location = new Point(150, 160);
            dialog.Size = new Size(420, 330);
            dialog.Expanded = false;
            dialog.Width = 260;
            Close(dialog, DialogResult.OK);
            // RegistryKey.Name holds the full path starting with the hive name, so the check uses
            // EndsWith and ignores case.
            Assert.EndsWith(reg.Path, savedKey.Name, StringComparison.OrdinalIgnoreCase);

            dialog = NewDialog();
            state = new CyvivikWindowState(dialog, reg.Path);
            state.LoadState += (sender, key) => loadedKey = key;
            dialog.Show();
            Assert.Equal(savedKey.Name, loadedKey.Name);
            // The bounds come back with the collapsed width of 260 and the height of 330.
            Assert.Equal(new Rectangle(150, 160, 260, 330), dialog.Bounds);
            Assert.False(dialog.Expanded);
            // Expanding restores the saved expanded width of 420 rather than the 400 that
            // NewDialog sets.
            dialog.Expanded = true;
            Assert.Equal(420, dialog.Width);
            Close(dialog, DialogResult.Cancel);
        }
    }

    [Fact]
    public void MinimizedDialogIsSavedAsNormalUnlessAllowed()
    {
        using (var reg = new TestRegistryKey())
        {
            foreach (bool allowed in new[] { false, true })
            {
                // bool.ToString gives "False" and "True", so each pass writes under its own
                // subkey.
                string path = reg.Path + "\\" + allowed;
                CyvivikUiDialog dialog = NewDialog();
                var state = new CyvivikWindowState(dialog, path);
                state.AllowSaveMinimized = allowed;
                dialog.WindowState = FormWindowState.Minimized;
                dialog.Show();
                Close(dialog, DialogResult.OK);
                // FormWindowState.Normal is 0 and Minimized is 1, so a minimized dialog is stored
                // as normal unless AllowSaveMinimized is set.
                Assert.Equal(allowed ? 1 : 0, Registry.CurrentUser.OpenSubKey(path).GetValue("WindowState"));
            }
        }
    }

    [Fact]
    public void ControlsRegisteredForAutoSaveComeBackAfterCloseAndLoad()
    {
        using (var reg = new TestRegistryKey())
        {
            Control[] saved = NewControls();
            CyvivikUiDialog dialog = ShowWithControls(reg, saved);
            DataGridView grid = (DataGridView)saved[1];
            grid.Columns[0].Width = 90;
            grid.Columns[2].Visible = false;
            // A descending sort on column 1, whose values are a, c and b, puts "c" in the first
            // row, and the reload must reproduce this.
            grid.Sort(grid.Columns[1], System.ComponentModel.ListSortDirection.Descending);
            ((SplitContainer)saved[2]).SplitterDistance = 70;
            ((ComboBox)saved[3]).SelectedIndex = 2;
            ((CheckBox)saved[4]).Checked = true;
            saved[5].Text = "typed";
            ((CyvivikUiExpandableGroupBox)saved[6]).collapse();
            ((TrackBar)saved[7]).Value = 7;
            Close(dialog, DialogResult.OK);
            // A position written on .NET Framework, where the splitter can be read.
            Registry.CurrentUser.CreateSubKey(reg.Path + "\\props").SetValue("PropGridSplitter", 120);

            // Column 1 is moved to the front before the dialog is shown, and the automatic load
            // must restore the order 0, 1, 2.
            Control[] loaded = NewControls();
            ((DataGridView)loaded[1]).Columns[1].DisplayIndex = 0;
            dialog = ShowWithControls(reg, loaded);
            DataGridView loadedGrid = (DataGridView)loaded[1];
            // Only column 0 was widened to 90, so the other columns keep the default width of 50
            // from NewGrid.
            Assert.Equal(new[] { 90, 50, 50 }, new[] { loadedGrid.Columns[0].Width, loadedGrid.Columns[1].Width, loadedGrid.Columns[2].Width });
            Assert.Equal(new[] { 0, 1, 2 }, new[] { loadedGrid.Columns[0].DisplayIndex, loadedGrid.Columns[1].DisplayIndex, loadedGrid.Columns[2].DisplayIndex });
            Assert.False(loadedGrid.Columns[2].Visible);
            Assert.Equal(loadedGrid.Columns[1], loadedGrid.SortedColumn);
            Assert.Equal(SortOrder.Descending, loadedGrid.SortOrder);
            Assert.Equal("c", loadedGrid.Rows[0].Cells[1].Value);
            Assert.Equal(70, ((SplitContainer)loaded[2]).SplitterDistance);
            Assert.Equal(2, ((ComboBox)loaded[3]).SelectedIndex);
            Assert.True(((CheckBox)loaded[4]).Checked);
            Assert.Equal("typed", loaded[5].Text);
            Assert.True(((CyvivikUiExpandableGroupBox)loaded[6]).Collapsed);
            Assert.Equal(7, ((TrackBar)loaded[7]).Value);
            Close(dialog, DialogResult.Cancel);
        }
    }

    /// <summary>
    /// Returns eight named controls in a fixed order, because the tests index into the array by
    /// position. AllowUserToAddRows is off, so the grid holds only its three data rows.
    /// </summary>
    static Control[] NewControls()
    {
        DataGridView grid = NewGrid(null, new CyvivikPropertyBase { Index = 3 }, new CyvivikPropertyBase { Index = 7 });
        foreach (DataGridViewColumn column in grid.Columns)
        {
            column.SortMode = DataGridViewColumnSortMode.Automatic;
        }
        grid.AllowUserToAddRows = false;
        grid.Rows.Add("1", "a", "x");
        grid.Rows.Add("2", "c", "y");
        grid.Rows.Add("3", "b", "z");
        var combo = new ComboBox { Name = "combo", DropDownStyle = ComboBoxStyle.DropDownList };
        combo.Items.AddRange(new object[] { "zero", "one", "two" });
        return new Control[]
        {
            new PropertyGrid { Name = "props" },
            grid,
            new SplitContainer { Name = "split", Size = new Size(200, 100) },
            combo,
            new CheckBox { Name = "check" },
            new TextBox { Name = "text" },
            new CyvivikUiExpandableGroupBox { Name = "group", Height = 80 },
            new TrackBar { Name = "track", Maximum = 10 }
        };
    }

    /// <summary>
    /// Adds each control to the dialog and registers it for auto-save. Loading happens when the
    /// dialog is shown, as the layout test observes through LoadState.
    /// </summary>
    static CyvivikUiDialog ShowWithControls(TestRegistryKey reg, Control[] controls)
    {
        CyvivikUiDialog dialog = NewDialog();
        var state = new CyvivikWindowState(dialog, reg.Path);
        foreach (Control control in controls)
        {
            dialog.Controls.Add(control);
            state.AddControlForAutoSave(control);
        }
        dialog.Show();
        return dialog;
    }

    [Fact]
    public void RegistryHelpersRoundTripUnderTheRegistryPath()
    {
        using (var reg = new TestRegistryKey())
        {
            // This state has no dialog, only a registry path, which is enough for the value
            // helpers.
            var state = new CyvivikWindowState { RegistryPath = reg.Path };
            string text = "";
            // A missing value returns false and sets text to null, replacing the initial empty
            // string.
            Assert.False(state.loadString("missing", ref text));
            Assert.Null(text);
            state.saveString("name", "value");
            Assert.True(state.loadString("name", ref text));
            Assert.Equal("value", text);

            int number = 42;
            state.saveInt("number", ref number);
            number = 0;
            state.loadInt("number", ref number);
            Assert.Equal(42, number);

            var gridState = new CyvivikDataGridViewState { mSortColumn = 1, mSortOrder = 2 };
            gridState.mColWidths.add(80);
            gridState.mColWidths.add(120);
            state.saveGridStateToReg("grid", gridState);
            var loaded = new CyvivikDataGridViewState();
            // The stored widths and sort settings override the empty and -1 defaults. The column
            // order stays empty because none was saved.
            state.loadGridStateFromReg("grid", ref loaded, "", "", "", -1, -1);
            Assert.Equal(new[] { 80, 120 }, new[] { loaded.mColWidths[0], loaded.mColWidths[1] });
            Assert.Equal(0, loaded.mColOrder.Count);
            Assert.Equal(1, loaded.mSortColumn);
            Assert.Equal(2, loaded.mSortOrder);
        }
    }

    [Fact]
    public void DialogSavesOnAnAcceptedCloseOrWithAlwaysSaveAndNotWhileSuspended()
    {
        using (var reg = new TestRegistryKey())
        {
            // Shows a dialog under a fresh subkey, runs beforeClose, closes with the given result,
            // and reports whether anything was written to that subkey.
            Func<DialogResult, bool, Action<CyvivikWindowState>, bool> closeSaves = (result, alwaysSave, beforeClose) =>
            {
                string path = reg.Path + "\\" + Guid.NewGuid().ToString("N");
                CyvivikUiDialog dialog = NewDialog();
                var state = new CyvivikWindowState(dialog, path, alwaysSave);
                dialog.Show();
                beforeClose(state);
                Close(dialog, result);
                return Registry.CurrentUser.OpenSubKey(path) != null;
            };
            Action<CyvivikWindowState> nothing = state => { };

            // Cancel writes nothing, alwaysSave writes even on Cancel, suspendSave blocks an OK
            // close, and restartSave lifts the suspension.
            Assert.False(closeSaves(DialogResult.Cancel, false, nothing));
            Assert.True(closeSaves(DialogResult.Cancel, true, nothing));
            Assert.False(closeSaves(DialogResult.OK, false, state => state.suspendSave()));
            Assert.True(closeSaves(DialogResult.OK, false, state => { state.suspendSave(); state.restartSave(); }));
        }
    }

    [Fact]
    public void SplitCollapseComboSelectionAndTrackBarRangeFollowTheirRules()
    {
        using (var reg = new TestRegistryKey())
        using (var dialog = new CyvivikUiDialog())
        {
            var state = new CyvivikWindowState(dialog, reg.Path);
            // A Label is not a supported control, so saveControl reports false.
            Assert.False(state.saveControl(new Label { Name = "label" }));

            // The collapse state is saved and loaded only while setSaveCollapseState is on. With
            // it off, loading uncollapses the panel even though the stored value says collapsed.
            state.setSaveCollapseState(true);
            state.saveControl(new SplitContainer { Name = "split", Panel1Collapsed = true });
            var split = new SplitContainer { Name = "split" };
            state.loadControl(split);
            Assert.True(split.Panel1Collapsed);
            state.setSaveCollapseState(false);
            state.loadControl(split);
            Assert.False(split.Panel1Collapsed);

            var combo = new ComboBox { Name = "combo" };
            combo.Items.AddRange(new object[] { "zero", "one", "two" });
            combo.SelectedIndex = 2;
            state.saveControl(combo);
            Func<object[], int> loadedIndex = items =>
            {
                var loaded = new ComboBox { Name = "combo" };
                loaded.Items.AddRange(items);
                state.loadControl(loaded);
                return loaded.SelectedIndex;
            };
            // The saved selection "two" now sits at index 0 and is found by its text.
            Assert.Equal(0, loadedIndex(new object[] { "two", "zero", "one" }));
            // No item matches the text "two", so the saved index 2 is used instead.
            Assert.Equal(2, loadedIndex(new object[] { "0", "1", "2" }));

            state.saveControl(new TrackBar { Name = "track", Maximum = 10, Value = 7 });
            var track = new TrackBar { Name = "track", Maximum = 5 };
            Assert.True(state.loadControl(track));
            // The saved value of 7 exceeds the new Maximum of 5, so it is clamped to 5.
            Assert.Equal(5, track.Value);
        }
    }
}

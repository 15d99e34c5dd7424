using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using Jalranix.CyvivikEnums;
using Jalranix.CyvivikUtils;
using Jalranix.CyvivikData.CyvivikProperties;
using System.Runtime.InteropServices;

namespace Jalranix.CyvivikUi
{
    /// <summary>
    /// The CyvivikWindowState class supports the saving and restoring of window, dialog,
    /// and control size, position, and states, from and to the Windows Registry.
    /// Which state to save/restore can be limited by using the
    /// constructor that accepts a parameter.
    /// </summary>
    public partial class CyvivikWindowState
	{
		public delegate void WindowStateDelegate(object sender, RegistryKey key);
		private WindowStateDelegate LoadStateEvent;
		private WindowStateDelegate SaveStateEvent;

		public event WindowStateDelegate LoadState
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				LoadStateEvent = (WindowStateDelegate)Delegate.Combine(LoadStateEvent, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				LoadStateEvent = (WindowStateDelegate)Delegate.Remove(LoadStateEvent, value);
			}
		}

		public event WindowStateDelegate SaveState
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				SaveStateEvent = (WindowStateDelegate)Delegate.Combine(SaveStateEvent, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				SaveStateEvent = (WindowStateDelegate)Delegate.Remove(SaveStateEvent, value);
			}
		}

		public bool AllowSaveMinimized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_allowSaveMinimized; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_allowSaveMinimized = value; }
		}

		public CyvivikUiDialog Parent
		{
			get { return m_parent; }
			set { m_parent = value; }
		}

		public string RegistryPath
		{
			get { return m_regPath; }
			set { m_regPath = value; }
		}

		private bool m_allowSaveMinimized = false;
		private int m_normalHeight;
		private int m_normalLeft;
		private int m_normalTop;
		private int m_normalWidth;
		private bool m_alwaysSave;
		private bool mSaveCollapsedState = false;

		private CyvivikUiDialog m_parent;
		private string m_regPath;
		private FormWindowState m_windowState;
		private readonly List<Control> m_Controls = new List<Control>();
		private bool m_bSuspended;

		/// <summary>
		/// This constructor sets the parent dialog for the CyvivikWindowState
		/// object and optionally instructs the object to save the dialog
		/// state when the dialog is closed even if the dialog does not
		/// have an OK DialogResult.  If you instantiate a CyvivikWindowState
		/// object on a dialog without setting the alwaysSave parameter
		/// to true, the dialog needs have a DialogResult of OK in order
		/// for the size and position state to be saved.
		/// </summary>
		/// <param name="parent">The CyvivikUiDialog owner of the CyvivikWindowState object.</param>
		/// <param name="registryPath">Registry path for saving and restoring window state information.</param>
		/// <param name="alwaysSave">A bool flag indicating if dialog size and position should be saved even
		/// when the dialog DialogResult is not OK.</param>
		public CyvivikWindowState(CyvivikUiDialog parent, string registryPath, [MarshalAs(UnmanagedType.U1)] bool alwaysSave)
		{
            mSaveCollapsedState = false;
            init(parent, registryPath);
			m_alwaysSave = alwaysSave;
		}

        public CyvivikWindowState(CyvivikUiDialog parent, string registryPath)
        {
            mSaveCollapsedState = false;
            init(parent, registryPath);
        }

		/// <summary>
        /// This constructor does not set the parent dialog for the CyvivikWindowState
		/// object.
		/// </summary>
        public CyvivikWindowState()
        {
            m_allowSaveMinimized = false;
            m_bSuspended = false;
            m_alwaysSave = false;
            mSaveCollapsedState = false;
        }

		public void AddControlForAutoSave(Control ctrl)
		{
			if (null != ctrl)
			{
				m_Controls.Add(ctrl);
			}
		}

		/// <summary>
		/// Instructs the CyvivikWindowState object to stop saving the parent dialog's size and position information.
		/// </summary>
		public void suspendSave() { m_bSuspended = true;}
		/// <summary>
		/// Instructs the CyvivikWindowState object to again save the parent dialog's size and position information.
		/// </summary>
		public void restartSave() { m_bSuspended = false;}
		/// <summary>
		///This method saves the current position and status of a control.  Control states that
		/// are saved include:
		/// <para>Grid col width, order, and visibility.</para>
		/// <para>Property Grid splitter position.</para>
		/// <para>SplitContainer - SplitterDistance and Panel1.Collapsed.</para>
		/// <para>TrackBar - position.</para>
		/// </summary>
		/// <param name="ctrl">The control who's state is being saved.</param>
		/// <returns><c><b>true</b></c> if the control state information was successfully saved in the registry,<br/>
		///       otherwise <c><b>false</b></c>.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveControl(Control ctrl)
		{
			if (null == ctrl) { return false; }
			
			string newKeyPath;
			RegistryKey theKey;
			// The subkey is the control's Name, followed by "_" and the Tag when the Tag is a
			// string. Controls that share a Name therefore need distinct string Tags, or they
			// overwrite each other.
			newKeyPath = m_regPath + "\\" + ctrl.Name;
			if (ctrl.Tag != null && ctrl.Tag.GetType() == typeof(string))
			{
				newKeyPath += "_" + (string)ctrl.Tag;
			}
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);

			// The helpers are tried in order, and the first one that matches the control's type
			// handles it. The method returns false only when no helper recognises the control.
			if (false == saveGridCtrl(ctrl, theKey)
				&& false == savePropGridCtrl(ctrl, theKey)
				&& false == saveSplitCtrl(ctrl, theKey)
				&& false == saveComboboxCtrl(ctrl, theKey)
				&& false == saveCheckboxCtrl(ctrl, theKey)
                && false == saveTextBoxCtrl(ctrl, theKey)
				&& false == saveExpandableGroupCtrl(ctrl, theKey)
				&& false == saveTrackbarCtrl(ctrl, theKey)
				)
			{
				theKey.Close();
				return false;
			}

			theKey.Close();
			return true;
		}

		/// <summary>
		/// This method restores the saved position and status of a control.  Control states that
		/// are restored include:
		/// <para>Grid col width, order, and visibility.</para>
		/// <para>Property Grid splitter position.</para>
		/// <para>SplitContainer - SplitterDistance and Panel1.Collapsed.</para>
		/// <para>TrackBar - position.</para>
		/// </summary>
		/// <param name="ctrl">The control who's state is being restored.</param>
		/// <returns><c><b>true</b></c> if the control state information was successfully 
		/// restored from the registry, otherwise <c><b>false</b></c>.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool loadControl(Control ctrl)
		{
			if (null == ctrl) { return false; }

			string newKeyPath;
			RegistryKey theKey;
			newKeyPath = m_regPath + "\\" + ctrl.Name;
			if (ctrl.Tag != null && ctrl.Tag.GetType() == typeof(string))
			{
				newKeyPath += "_" + (string)ctrl.Tag;
			}
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);

			// Loading uses the same order as saving. A helper also reports false when its value is
			// missing, so the chain then goes on to the later helpers, which just reject the
			// control by type.
			if (false == loadGridCtrl(ctrl, theKey) 
                && false == loadPropGridCtrl(ctrl, theKey)
				&& false == loadSplitCtrl(ctrl, theKey)
				&& false == loadComboboxCtrl(ctrl, theKey)
				&& false == loadCheckboxCtrl(ctrl, theKey)
                && false == loadTextBoxCtrl(ctrl, theKey)
                && false == loadExpandableGroupCtrl(ctrl, theKey)
				&& false == loadTrackbarCtrl(ctrl, theKey)
				)
			{
				theKey.Close();
				return false;
			}

			theKey.Close();
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveIntArrToReg(string regPath, string regSubKey, CyvivikIntArray arr)
		{
			if (null == arr) { return false; }

			RegistryKey theKey;
			String newKeyPath;
			// regPath is always taken as relative to m_regPath. An empty array writes an empty
			// string.
			newKeyPath = m_regPath + "\\" + regPath;
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);
			string strVals;
			strVals = "";
			for (int i=0; i < arr.Count; i++)
			{
				if (!string.IsNullOrEmpty(strVals))
				{
					strVals += ",";
				}
				strVals += arr[i].ToString();
			}
			theKey.SetValue(regSubKey, strVals);
			theKey.Close();

			return true;
		}

		/// <summary>
		/// The mirror of saveIntArrToReg: arr (a new one when null) is refilled with the numbers of
		/// the comma-separated value, or of def when the value is missing.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadIntArrFromReg(string regPath, string regSubKey, ref CyvivikIntArray arr, string def)
		{
			RegistryKey theKey;
			String newKeyPath;
			newKeyPath = m_regPath + "\\" + regPath;
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);
			if (null == arr)
			{
				arr = new CyvivikIntArray();
			}
			arr.clear();
			foreach (int val in parseIntList(Convert.ToString(theKey.GetValue(regSubKey, def))))
			{
				arr.add(val);
			}
			theKey.Close();

			return true;
		}

		private static List<int> parseIntList(string strVals)
		{
			List<int> vals = new List<int>();
			foreach (string strVal in strVals.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				vals.Add(Convert.ToInt32(strVal));
			}
			return vals;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveGridStateToReg(string regPath, CyvivikDataGridViewState state)
		{
			if (null == state) { return false; }

			this.saveIntArrToReg(regPath, "ColumnWidths", state.mColWidths);
			this.saveIntArrToReg(regPath, "ColumnOrder", state.mColOrder);
			this.saveIntArrToReg(regPath, "ColumnVisibility", state.mColVisibility);

			RegistryKey theKey;
			String newKeyPath;
			newKeyPath = m_regPath + "\\" + regPath;
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);
			theKey.SetValue("SortedColumn", state.mSortColumn);
			theKey.SetValue("SortedOrder", state.mSortOrder);
			theKey.Close();

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadGridStateFromReg(string regPath, ref CyvivikDataGridViewState state, string defColWidths, string defColOrder, string defColVisibility, int defSortColumn, int defSortOrder)
		{
			if (null == state) { return false; }
			
			// The three arrays are loaded into the caller's state object. A missing value uses the
			// matching default string.
			this.loadIntArrFromReg(regPath, "ColumnWidths", ref state.mColWidths, defColWidths);
			this.loadIntArrFromReg(regPath, "ColumnOrder", ref state.mColOrder, defColOrder);
			this.loadIntArrFromReg(regPath, "ColumnVisibility", ref state.mColVisibility, defColVisibility);
						
			RegistryKey theKey;
			String newKeyPath;
			newKeyPath = m_regPath + "\\" + regPath;
			theKey = Registry.CurrentUser.CreateSubKey(newKeyPath);
			state.mSortColumn = Convert.ToInt32(theKey.GetValue("SortedColumn", defSortColumn));
			state.mSortOrder = Convert.ToInt32(theKey.GetValue("SortedOrder", defSortOrder));
			theKey.Close();
			
			return true;
		}

		public void setSaveCollapseState([MarshalAs(UnmanagedType.U1)] bool bSave)
		{
			mSaveCollapsedState = bSave;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getSaveCollapseState()
		{
			return mSaveCollapsedState;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveString(string objName, string val)
		{
			if (null == objName) { return false; }

			RegistryKey theKey = Registry.CurrentUser.CreateSubKey(m_regPath);
			theKey.SetValue(objName, val);
			theKey.Close();
			return true;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadString(string objName, ref string val)
		{
			if (null == objName) { return false; }
			RegistryKey theKey = Registry.CurrentUser.CreateSubKey(m_regPath);
			// The default -1 is not a string, so a missing value sets val to null and returns
			// false.
			string strValue = theKey.GetValue(objName, -1) as string;
			theKey.Close();
			val = strValue;
			if (null == strValue) { return false; }
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadInt(string objName, ref int val)
		{
            RegistryKey theKey;
			theKey = Registry.CurrentUser.CreateSubKey(m_regPath);
			// A missing value yields -1, and the method reports true whether or not a value was
			// found.
			val = Convert.ToInt32(theKey.GetValue(objName, -1));
			theKey.Close();
			
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveInt(string objName, ref int val)
		{
			RegistryKey theKey = Registry.CurrentUser.CreateSubKey(m_regPath);
			theKey.SetValue(objName, val);
			theKey.Close();
			return true;
		}
		
		private void init(CyvivikUiDialog parent, string registryPath)
		{
			m_allowSaveMinimized = false;
			m_parent = parent;

			// Check to see if this looks like an absolute path.  If so do nothing.
			// If this looks like a relative path, add the appropriate preamble.
			if (registryPath.IndexOf("\\") >= 0)
			{
				m_regPath = registryPath;
			}
			else
			{
				m_regPath = "SOFTWARE\\Fabrikam\\BuildingbookRevit\\3.0" + "\\" + registryPath;
			}

			m_bSuspended = false;

			// The handlers are attached before the first Load, so the saved layout is applied when
			// the dialog opens and the normal bounds are tracked from then on.
			parent.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
			parent.Resize += new EventHandler(this.OnResize);
			parent.Move += new EventHandler(this.OnMove);
			parent.Load += new EventHandler(this.OnLoad);
			// The normal bounds start from the current size so that a dialog closed before any
			// Resize event still writes a usable Width and Height. Left and Top stay 0 until the
			// first Move in the Normal state.
			m_normalWidth = parent.Width;
			m_normalHeight = parent.Height;
		}

		private void OnFormClosing(Object sender, FormClosingEventArgs e)
		{
			// A suspended object writes nothing. A cancelled close is skipped as well, so a dialog
			// that stays open keeps its last saved layout.
			if (m_bSuspended) { return; }
			if (true == e.Cancel) { return; }
			// Only OK, Yes and No count as an accepted close. Cancel, Abort and similar results
			// save nothing unless the object was built with alwaysSave set to true.
			if (m_parent.DialogResult != DialogResult.OK
				&& m_parent.DialogResult != DialogResult.Yes
				&& m_parent.DialogResult != DialogResult.No
				&& false == m_alwaysSave)
			{
				return;
			}

			// The values written are the last Normal-state bounds, not the current ones. A dialog
			// closed while maximized therefore reopens at its earlier restored size, with
			// WindowState set to Maximized.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath);
					key.SetValue("Left", m_normalLeft);
					key.SetValue("Top", m_normalTop);
					key.SetValue("Width", m_normalWidth);
					key.SetValue("Height", m_normalHeight);
                    if (null != m_parent && m_parent.Collapsible)
                    {
                        key.SetValue("Expanded", m_parent.Expanded ? 1 : 0);
                        key.SetValue("ExpandedWidth", m_parent.ExpandedWidth);
                        key.SetValue("CollapsedWidth", m_parent.CollapsedWidth);
                    }

					// A minimized state is stored as Normal, so the dialog never reopens minimized
					// unless m_allowSaveMinimized is set.
					if (!m_allowSaveMinimized && m_windowState == FormWindowState.Minimized)
					{
						m_windowState = FormWindowState.Normal;
					}
					key.SetValue("WindowState", (int)m_windowState);

					if (SaveStateEvent != null)
					{
						SaveStateEvent(this, key);
					}

					// Every registered control is saved under its own subkey of m_regPath. The
					// return value is ignored, so a control of an unsupported type simply writes
					// nothing.
					foreach (Control ctrl in m_Controls)
					{
						this.saveControl(ctrl); 
					}
					key.Close();
				}

				private void OnLoad(Object sender, EventArgs e)
				{
					// A suspend that is active at Load skips one restore and then clears itself,
					// so saving on close is enabled again.
					if (m_bSuspended)
					{
						m_bSuspended = false;
			return;
		}
		// OpenSubKey returns null on the first run, when nothing has been saved yet. The dialog
		// then keeps its designer bounds, but the registered controls are still loaded and their
		// subkeys are created empty.
		RegistryKey key = Registry.CurrentUser.OpenSubKey(m_regPath);
		if (null != key)
		{
			int left;
					int top;
			int width;
					int height;
					FormWindowState showState;
					// Each missing value falls back to the dialog's current value, so a key that
					// was only partly written still loads.
					left = Convert.ToInt32(key.GetValue("Left", m_parent.Left));

			top = Convert.ToInt32(key.GetValue("Top", m_parent.Top));
					width = Convert.ToInt32(key.GetValue("Width", m_parent.Width));
					height = Convert.ToInt32(key.GetValue("Height", m_parent.Height));
                    if (m_parent.Collapsible)
                    {
                        m_parent.ExpandedWidth = Convert.ToInt32(key.GetValue("ExpandedWidth", m_parent.ExpandedWidth));
                        m_parent.CollapsedWidth = Convert.ToInt32(key.GetValue("CollapsedWidth", m_parent.CollapsedWidth));
                        // Expanded is stored as 0 or 1. Convert.ToBoolean turns any nonzero value
                        // into true.
                        m_parent.Expanded = Convert.ToBoolean(key.GetValue("Expanded", m_parent.Expanded));
                    }
					// This is a direct unbox to the enum, so a stored REG_DWORD holding an int is
					// needed. When the value is missing, the fallback is the parent's own
					// WindowState.
					showState = (FormWindowState)key.GetValue("WindowState", m_parent.WindowState);

                    // Location and Size are set before WindowState, so the restored Normal bounds
                    // become the bounds the window returns to after a saved Maximized state.
                    m_parent.Location = new Point(left, top);

					m_parent.Size = new Size(width, height);
					m_parent.WindowState = showState;

			if (LoadStateEvent != null)
			{
				LoadStateEvent(this, key);
			}
			key.Close();
		}

				foreach (Control ctrl in m_Controls)
				{
					this.loadControl(ctrl);
				}
			}

			private void OnMove(Object sender, EventArgs e)
			{
				// The Normal bounds are recorded only while the window is in the Normal state.
				// This keeps the Left and Top written on close from being the minimized or
				// maximized coordinates.
				if (m_parent.WindowState == FormWindowState.Normal)
				{
					if (m_bSuspended == false)
			{
				m_normalLeft = m_parent.Left;
				m_normalTop = m_parent.Top;
			}
					else
					{
						m_parent.Left = m_normalLeft;
						m_parent.Top = m_normalTop;
			}
		}
				// The window state is tracked on Move, not on Resize, so the value saved on close
				// is the state seen at the last Move.
				m_windowState = m_parent.WindowState;
			}

			private void OnResize(Object sender, EventArgs e)
			{
				if (m_parent.WindowState == FormWindowState.Normal)
				{
					m_normalWidth = m_parent.Width;
					m_normalHeight = m_parent.Height;
				}
			}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveGridCtrl(Control ctrl, RegistryKey key)
		{
			DataGridView gridCtrl;

			gridCtrl = ctrl as DataGridView;
			if (null == gridCtrl)
			{
				return false;
			}

			DataGridViewColumnCollection cols;

			cols = gridCtrl.Columns;
			// When no column is sorted, -1 is written for both the column and the order.
			if (null != gridCtrl.SortedColumn)
			{
				key.SetValue("SortedColumn", gridCtrl.SortedColumn.Index);
				key.SetValue("SortedOrder", (int)gridCtrl.SortOrder);
			}
			else
			{
				key.SetValue("SortedColumn", -1);
				key.SetValue("SortedOrder", -1);
			}

			if (cols == null)
			{
				return true;
			}

			{
				string strWidths;
				strWidths = "";
				foreach (DataGridViewColumn column in cols)
				{
					if (null == column) { continue; }
					if (!string.IsNullOrEmpty(strWidths))
					{
						strWidths += ",";
					}
					// Widths and display indexes are written in column-collection order, one
					// comma-separated entry per non-null column. For example, three columns 80,
					// 120, 60 give "80,120,60".
					strWidths += column.Width;
				}
				key.SetValue("ColumnWidths", strWidths);
			}
			{
				string strOrder;
				strOrder = "";
				foreach (DataGridViewColumn column in cols)
				{
					if (null == column) { continue; }
					if (!string.IsNullOrEmpty(strOrder))
					{
						strOrder += ",";
					}
					strOrder += column.DisplayIndex;
				}
				key.SetValue("ColumnOrder", strOrder);
			}
			{
				string savevals;
				// The list always starts with the -123 marker, so it is never empty even when
				// every column is visible. Only hidden columns whose Tag is a CyvivikPropertyBase add
				// their Index after it. A hidden column without such a Tag still adds a comma,
				// which leaves an empty entry.
				savevals = "-123";
				foreach (DataGridViewColumn column in cols)
				{
					if (null == column) { continue; }
					if (false == column.Visible)
					{
						if (!string.IsNullOrEmpty(savevals))
						{
							savevals += ",";
						}
						CyvivikPropertyBase pm;
						pm = column.Tag as CyvivikPropertyBase;
						if (null != pm)
						{
							savevals += pm.Index;
						}
					}
				}
				key.SetValue("ColumnVisibility", savevals);
			}
			return true;
		}
		/// <summary>
		/// The mirror of saveGridCtrl. The stored entries are matched to the columns in
		/// column-collection order; entries past the column count are ignored.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadGridCtrl(Control ctrl, RegistryKey key)
		{
			DataGridView gridCtrl;

			gridCtrl = ctrl as DataGridView;
			if (null == gridCtrl)
			{
				return false;
			}

			string strWidths = key.GetValue("ColumnWidths") as string;
			if (null == strWidths)
			{
				return false;
			}

			DataGridViewColumnCollection cols = gridCtrl.Columns;
			List<int> widths = parseIntList(strWidths);
			for (int i = 0; i < widths.Count && i < cols.Count; i++)
			{
				cols[i].Width = widths[i];
			}

			// Display indexes are set from the lowest up, so that each move leaves the columns
			// already placed where they are.
			List<int> order = parseIntList(Convert.ToString(key.GetValue("ColumnOrder", "")));
			for (int displayIndex = 0; displayIndex < cols.Count; displayIndex++)
			{
				int i = order.IndexOf(displayIndex);
				if (i >= 0 && i < cols.Count)
				{
					cols[i].DisplayIndex = displayIndex;
				}
			}

			// The indexes of the hidden properties follow the -123 marker.
			List<int> visibility = parseIntList(Convert.ToString(key.GetValue("ColumnVisibility", "")));
			int marker = visibility.IndexOf(-123);
			foreach (DataGridViewColumn column in cols)
			{
				CyvivikPropertyBase pm = column.Tag as CyvivikPropertyBase;
				if (null != pm)
				{
					column.Visible = visibility.IndexOf(pm.Index, marker + 1) < 0;
				}
			}

			int sortedColumn = Convert.ToInt32(key.GetValue("SortedColumn", -1));
			int sortedOrder = Convert.ToInt32(key.GetValue("SortedOrder", -1));
			if (sortedColumn >= 0 && sortedColumn < cols.Count)
			{
				gridCtrl.Sort(cols[sortedColumn], sortedOrder == (int)SortOrder.Descending
					? System.ComponentModel.ListSortDirection.Descending
					: System.ComponentModel.ListSortDirection.Ascending);
			}
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private bool savePropGridCtrl(Control ctrl, RegistryKey key)
		{
			System.Windows.Forms.PropertyGrid propGrid;

			propGrid = ctrl as System.Windows.Forms.PropertyGrid;
			if (null == propGrid)
			{
				return false;
			}

			int pos;
			pos = getPropertyGridSplitterPos(propGrid);
			key.SetValue("PropGridSplitter", pos);


			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadPropGridCtrl(Control ctrl, RegistryKey key)
		{
			System.Windows.Forms.PropertyGrid propGrid;

			propGrid = ctrl as System.Windows.Forms.PropertyGrid;
			if (null == propGrid)
			{
				return false;
			}

			object storedPos = key.GetValue("PropGridSplitter");
			if (null == storedPos)
			{
				return false;
			}
			int pos = Convert.ToInt32(storedPos);
			if (pos > 0)
			{
				setPropertyGridSplitterPos(propGrid, pos);
			}

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadTextBoxCtrl(Control ctrl, RegistryKey key)
		{
			TextBox textCtrl;

			textCtrl = ctrl as TextBox;
			if (null == textCtrl)
			{
				return false;
			}

			// The default -1 is not a string, so a missing Text value yields null and the box is
			// left unchanged. An empty string that was saved does clear the box.
			string newValue = key.GetValue("Text", -1) as string;

            if (null != newValue)
			{
				textCtrl.Text = newValue;
			}


			return true;
		}


		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveSplitCtrl(Control ctrl, RegistryKey key)
		{
			SplitContainer splitCtrl;

			splitCtrl = ctrl as SplitContainer;
			if (null == splitCtrl)
			{
				return false;
			}

			key.SetValue("Splitter Distance", splitCtrl.SplitterDistance);
			if (mSaveCollapsedState)
			{
				key.SetValue("Panel1 Collapsed", splitCtrl.Panel1Collapsed ? 1 : 0);
			}

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadSplitCtrl(Control ctrl, RegistryKey key)
		{
			SplitContainer splitCtrl;
			splitCtrl = ctrl as SplitContainer;
			if (null == splitCtrl)
			{
				return false;
			}

			// A missing value gives -1, and only a positive distance is applied. A stored 0 is
			// therefore ignored.
			int distance = Convert.ToInt32(key.GetValue("Splitter Distance", -1));
			if (distance > 0)
			{
				splitCtrl.SplitterDistance = distance;
			}
			if (mSaveCollapsedState)
			{
				// Panel1 is collapsed only when the stored value is nonzero. When saving of the
				// collapsed state is off, the other branch always forces the panel open.
				splitCtrl.Panel1Collapsed = Convert.ToInt32(key.GetValue("Panel1 Collapsed", 0)) != 0;
			}
			else
			{
				// We don't know if the vertical space is needed, so make sure it is available.
				// This means it is not collapsed.
				splitCtrl.Panel1Collapsed = false;
			}

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveComboboxCtrl(Control ctrl, RegistryKey key)
		{
			ComboBox comboCtrl;
			comboCtrl = ctrl as ComboBox;
			if (null == comboCtrl)
			{
				return false;
			}
			key.SetValue("Selected Index", comboCtrl.SelectedIndex);
			key.SetValue("Selected Item", comboCtrl.Text);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadComboboxCtrl(Control ctrl, RegistryKey key)
		{
			ComboBox comboCtrl;

			comboCtrl = ctrl as ComboBox;
			if (null == comboCtrl)
			{
				return false;
			}

			// The stored text is matched first. The index is used only when that text is no longer
			// in the list, which keeps the selection right even after items are reordered.
			int newSelIndex = Convert.ToInt32(key.GetValue("Selected Index", -1));
			string newSelText = key.GetValue("Selected Item", comboCtrl.Text) as string;
			if (newSelText != null)
			{
				int foundNdx = comboCtrl.FindStringExact(newSelText);
				if (foundNdx >= 0)
				{
					comboCtrl.SelectedIndex = foundNdx;
					return true;
				}
			}
			if (comboCtrl.Items.Count > 0)
			{
				// A stored index of 0 or an out-of-range index falls back to item 0, so a combo
				// box with items always ends up with a selection after loading.
				if (newSelIndex > 0 && newSelIndex < comboCtrl.Items.Count)
				{
					comboCtrl.SelectedIndex = newSelIndex;
				}
				else
				{
					comboCtrl.SelectedIndex = 0;
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveCheckboxCtrl(Control ctrl, RegistryKey key)
		{
			CheckBox checkCtrl;

			checkCtrl = ctrl as CheckBox;
			if (null == checkCtrl)
			{
				return false;
			}
			key.SetValue("Checked", checkCtrl.Checked ? 1 : 0);

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadCheckboxCtrl(Control ctrl, RegistryKey key)
		{
			CheckBox checkCtrl;

			checkCtrl = ctrl as CheckBox;
			if (null == checkCtrl)
			{
				return false;
			}

			{
				// The value -1 means nothing is stored, and then the method returns false. Checked
				// is assigned only when it changes, so CheckedChanged does not fire for a value
				// that is already correct.
				var loadflag = Convert.ToInt32(key.GetValue("Checked", -1));
				if (loadflag >= 0)
				{
					bool newchecked = loadflag != 0;

					if (checkCtrl.Checked != newchecked)
					{
						checkCtrl.Checked = newchecked;
					}
			return true;
		}
	}
			return false;
}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveTextBoxCtrl(Control ctrl, RegistryKey key)
		{
			TextBox textCtrl;

			textCtrl = ctrl as TextBox;
			if (null == textCtrl)
			{
				return false;
			}
			key.SetValue("Text", textCtrl.Text);

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveExpandableGroupCtrl(Control ctrl, RegistryKey key)
		{
			CyvivikUiExpandableGroupBox groupCtrl;

			groupCtrl = ctrl as CyvivikUiExpandableGroupBox;
			if (null == groupCtrl)
			{
				return false;
			}
			key.SetValue("Collapsed", groupCtrl.Collapsed ? 1 : 0);

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadExpandableGroupCtrl(Control ctrl, RegistryKey key)
		{
			CyvivikUiExpandableGroupBox groupCtrl;

			groupCtrl = ctrl as CyvivikUiExpandableGroupBox;
			if (null == groupCtrl)
			{
				return false;
			}

			{
				// The value -1 means nothing is stored, and then the group box is left as it is
				// and false is returned.
				var loadflag = Convert.ToInt32(key.GetValue("Collapsed", -1));
				if (loadflag >= 0)
				{
					bool newcollapse = loadflag != 0;

					if (newcollapse)
					{
						groupCtrl.collapse();
					}
					else
					{
						groupCtrl.expand();
			}
			return true;
		}
	}
			return false;
}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveTrackbarCtrl(Control ctrl, RegistryKey key)
		{
			TrackBar trackCtrl;

			trackCtrl = ctrl as TrackBar;
			if (null == trackCtrl)
			{
				return false;
			}
			key.SetValue("Position", trackCtrl.Value);

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadTrackbarCtrl(Control ctrl, RegistryKey key)
		{
			TrackBar trackCtrl;

			trackCtrl = ctrl as TrackBar;
			if (null == trackCtrl)
			{
				return false;
			}

			// Any negative or missing value is skipped. A stored value outside the bar's current
			// Minimum and Maximum is moved to the nearer end.
			int newPos = Convert.ToInt32(key.GetValue("Position", -1));
			if (newPos >= 0)
			{
				trackCtrl.Value = Math.Max(trackCtrl.Minimum, Math.Min(newPos, trackCtrl.Maximum));
				return true;
			}
			return false;
		}

		/// <summary>
		/// This reads the splitter position from the PropertyGrid's private gridView field and its
		/// InternalLabelWidth property through reflection. If either is not found, -1 is returned
		/// instead of throwing.
		/// </summary>
		private static int getPropertyGridSplitterPos(PropertyGrid propGrid)
		{
			Type t;
			FieldInfo f;
			object gridViewholder;
			PropertyInfo p;

			t = propGrid.GetType();
			f = t.GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance);
			if (f == null)
			{
				return -1;
			}
			gridViewholder = f.GetValue(propGrid);
			if (gridViewholder == null)
			{
				return -1;
			}
			p = gridViewholder.GetType().GetProperty("InternalLabelWidth", BindingFlags.NonPublic | BindingFlags.Instance);
			if (p == null)
			{
				return -1;
			}

			return Convert.ToInt32(p.GetValue(gridViewholder, null));
		}

		/// <summary>
		/// This reaches the PropertyGrid's private gridView field and its MoveSplitterTo method
		/// through reflection. If either is not found, eUnableToLoadControl is returned instead of
		/// throwing.
		/// </summary>
		private static ResultStatus setPropertyGridSplitterPos(PropertyGrid propGrid, int newPos)
		{
			Type t;
			FieldInfo f;
			object gridViewholder;
			Type gridView;
			MethodInfo m;
			object[] parms;

			t = propGrid.GetType();
			if (t == null)
			{
				return ResultStatus.eUnableToLoadControl;
			}
			f = t.GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance);
			if (f == null)
			{
				return ResultStatus.eUnableToLoadControl;
			}
			gridViewholder = f.GetValue(propGrid);
			if (gridViewholder == null)
			{
				return ResultStatus.eUnableToLoadControl;
			}
			gridView = gridViewholder.GetType();
			if (gridView == null)
			{
				return ResultStatus.eUnableToLoadControl;
			}
			m = gridView.GetMethod("MoveSplitterTo", BindingFlags.NonPublic | BindingFlags.Instance);
			if (m == null)
			{
				return ResultStatus.eUnableToLoadControl;
			}

			parms = new object[1];
			parms[0] = newPos;
			m.Invoke(gridViewholder, parms);

			return ResultStatus.eOk;
		}
	}
}

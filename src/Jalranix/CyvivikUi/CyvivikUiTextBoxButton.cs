/*
 * Hosts the text-box-plus-button control as the in-place editor of a DataGridView cell by
 * implementing IDataGridViewEditingControl. The formatted value maps straight onto the base
 * control's TextBoxValue. The grid hands in itself and the row being edited through the interface
 * properties. When the text box is validated, the control flags itself as changed and tells the
 * grid that the current cell is dirty; a button press is passed on to the grid if the grid
 * implements CyvivikIPropertyGrid. A second, separate type holds a saved grid layout: column
 * widths, column order, column visibility, the sort column and the sort order.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalranix.CyvivikEnums;
using Jalranix.CyvivikUtils;
using Jalranix.CyvivikData;
using Jalranix.CyvivikData.CyvivikProperties;

namespace Jalranix.CyvivikUi
{
    public class CyvivikUiTextBoxButtonEditingControl : CyvivikUiTextBoxButtonControl, IDataGridViewEditingControl
    {
        #region private members
        // ====================================================================
        private DataGridView dataGridView;
        /// <summary>
        /// Set to true on every text box validation, and read or reset by the grid through
        /// EditingControlValueChanged.
        /// </summary>
        private bool valueChanged;
        /// <summary>
        /// Stays -1 until the grid assigns the row being edited.
        /// </summary>
        private int rowIndex;
        #endregion

        #region class constructors
        // ====================================================================
        public CyvivikUiTextBoxButtonEditingControl()
            : base()
        {
            // bOk turns true only after both handlers are attached; if anything before that
            // throws, the finally block disposes the half-built control and the exception still
            // reaches the caller.
            bool bOk = false;

            try
            {
                // init member variables
                dataGridView = null;
                valueChanged = false;
                rowIndex = -1;

                // add our special handlers
                // Validated will be raised after edit over
                TextBoxValidated += new System.EventHandler(mTextBoxValidated);

                // Clicked will happen at anytime the button is pressed
                ButtonClicked += new EventHandler(mTextBoxClicked);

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

        #region overrides for DataGridView IDataGridViewEditingControl
        // ====================================================================
        public virtual object EditingControlFormattedValue
        {
            get
            {
                // The formatted value is the raw text; no conversion through the cell style takes
                // place.
                return TextBoxValue;
            }

            set
            {
                // The cast throws InvalidCastException when the grid passes something other than a
                // string, while null passes through as null.
                TextBoxValue = (string)value;
            }
        }

        // ====================================================================
        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // The context is ignored, so display, parsing and clipboard requests all get the same
            // text.
            return EditingControlFormattedValue;
        }

        // ====================================================================
        public virtual void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // nothing to do
        }

        // ====================================================================
        public virtual int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }

            set
            {
                rowIndex = value;
            }
        }

        // ====================================================================
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool EditingControlWantsInputKey(Keys key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dataGridViewWantsInputKey)
        {
            // Let the DataGridView handle the keys listed.
            switch (key & Keys.KeyCode)
            {
                // These navigation keys return true, so the editing control keeps Up, Down, Left,
                // Right, PageUp, PageDown, Home and End for itself.
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Left:
                case Keys.PageDown:
                case Keys.PageUp:
                case Keys.Home:
                case Keys.End:
                    return true;

                default:
                    // For any other key, the control claims it only when the grid does not want
                    // it.
                    return !dataGridViewWantsInputKey;
            }
        }

        // ====================================================================
        public virtual void PrepareEditingControlForEdit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool selectAll)
        {
            // Nothing to do
        }

        // ====================================================================
        public virtual bool RepositionEditingControlOnValueChange
        {
            // Nothing to do
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Returning false means the grid does not move the editor when the value changes.
                return false;
            }
        }

        // ====================================================================
        public virtual DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridView;
            }

            set
            {
                dataGridView = value;
            }
        }

        // ====================================================================
        public virtual bool EditingControlValueChanged
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return valueChanged;
            }

            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                valueChanged = value;
            }
        }

        // ====================================================================
        public virtual Cursor EditingPanelCursor
        {
            get
            {
                // The panel around the editor uses the control's own cursor.
                return this.Cursor;
            }
        }
        #endregion

        #region TextBox overrides
        // ====================================================================
        // Handle the edit control's ValueChanged event by setting a member variable
        // to true to flag that the value has changed. This will cause the value
        // to be committed when the cell is exited.
        // ====================================================================
        protected virtual void OnValueChanged(EventArgs eventargs)
        {
            // EditingControlDataGridView must already be set, because it is used here without a
            // null check. Marking the cell dirty lets the grid commit the value when the cell is
            // left.
            valueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);

            // Put the text in the text box as the value
            EditingControlFormattedValue = TextBoxValue;
        }

        // ====================================================================
        protected void mTextBoxValidated(object sender, System.EventArgs e)
        {
            // Runs on every validation of the text box, whether or not the text changed, so each
            // validation marks the cell dirty.
            OnValueChanged(e);
        }

        // ====================================================================
        protected void mTextBoxClicked(object sender, EventArgs e)
        {
            // if we are a control then raise editing event
            CyvivikIPropertyGrid iPropGrid = dataGridView as CyvivikIPropertyGrid;
            // If the grid does not implement CyvivikIPropertyGrid, the button press has no effect.
            if (iPropGrid != null)
            {
                iPropGrid.eventTextButtonClicked(this, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a grid's view layout in public fields; a new instance has empty arrays and -1 sort
    /// values.
    /// </summary>
    public class CyvivikDataGridViewState
    {
        // save current properties
        public CyvivikIntArray mColWidths;
        public CyvivikIntArray mColOrder;
        public CyvivikIntArray mColVisibility;
        public int mSortColumn;
        public int mSortOrder;

        // ========================================================================
        public CyvivikDataGridViewState()
        {
            mColWidths = new CyvivikIntArray();
            mColOrder = new CyvivikIntArray();
            mColVisibility = new CyvivikIntArray();

            // -1 means no column is sorted and no sort order is set.
            mSortColumn = -1;
            mSortOrder = -1;
        }
    }
}

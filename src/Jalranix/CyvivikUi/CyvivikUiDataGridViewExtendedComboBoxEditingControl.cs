/*
 * Supplies a DataGridView column whose cells paint their own combo-box look and, while being
 * edited, host a CyvivikUiDataGridViewExtendedComboBoxEditingControl. The column installs the cell
 * as its template, and the cell's EditType tells the grid which editing control type to create.
 * The grid then drives that control through the IDataGridViewEditingControl members. When the
 * selection changes, the control flags itself as changed and marks the grid's current cell dirty,
 * so the grid commits the new Text as the cell's string value. New rows start with an empty
 * string.
 */
namespace Jalranix
{
	namespace CyvivikUi
	{
		using System;
		using System.Drawing;
		using System.Windows.Forms;

		public class CyvivikUiDataGridViewExtendedComboBoxEditingControl : CyvivikUiComboBoxExtended, IDataGridViewEditingControl
		{
			// Constructor
			public CyvivikUiDataGridViewExtendedComboBoxEditingControl()
			{
				// The flag stays false only if the try block throws; base.Dispose(true) then runs
				// before the exception propagates, so a half-built control is not left undisposed.
				bool constructed = false;
				try {
					dataGridView = null;
					valueChanged = false;
					rowIndex = -1;
					// Every selection change, whether made by the user or by code, goes through
					// the handler below and marks the cell dirty.
					SelectedIndexChanged +=
						new EventHandler(ExtCombo_SelectedIndexChanged);
					constructed = true;
				} finally {
					if (!constructed) {
						base.Dispose(true);
					}
				}
			}

			// Change the EditingControlValueChanged property when the value
			// of the list changes.
			public void ExtCombo_SelectedIndexChanged(object sender, EventArgs e)
			{
				EditingControlValueChanged = true;
				// dataGridView is null until the grid assigns EditingControlDataGridView, so
				// selection changes made before that only set the flag.
				if (dataGridView != null) {
					// Tells the grid that the current cell holds an uncommitted change, so it will
					// later read EditingControlFormattedValue and store it.
					dataGridView.NotifyCurrentCellDirty(true);
				}
			}


			#region IDataGridViewEditingControl Members

			public virtual Object EditingControlFormattedValue
			{

				get {
					return Text;
				}

				set {
					// Hard cast: a value that is not a string throws InvalidCastException.
					Text = (String)value;
				}
			}

			public virtual Object GetEditingControlFormattedValue(
				DataGridViewDataErrorContexts context)
			{
				return EditingControlFormattedValue;
			}

			/// <summary>
			/// The body is empty, so the cell style is never applied; the control keeps its own
			/// font and colors while editing.
			/// </summary>
			public virtual void ApplyCellStyleToEditingControl(
				DataGridViewCellStyle dataGridViewCellStyle)
			{ }

			public virtual int EditingControlRowIndex
			{
				get {
					return rowIndex;
				}

				set {
					rowIndex = value;
				}
			}

			public virtual bool EditingControlWantsInputKey(
				Keys key, bool dataGridViewWantsInputKey)
			{
				// Masking with Keys.KeyCode drops the modifier bits, so Shift+Down counts as Down.
				// The combo box keeps these navigation keys for moving through its list instead of
				// the grid moving to another cell.
				if (((key & Keys.KeyCode) == Keys.Up ||
					 (key & Keys.KeyCode) == Keys.Down ||
				    (key & Keys.KeyCode) == Keys.Left ||
				    (key & Keys.KeyCode) == Keys.Right ||
				    (key & Keys.KeyCode) == Keys.Home ||
					 (key & Keys.KeyCode) == Keys.End ||
					 (key & Keys.KeyCode) == Keys.PageUp ||
					 (key & Keys.KeyCode) == Keys.PageDown)) {
					return true;
				}
				// For any other key, the control takes it only when the grid does not want it.
				return !dataGridViewWantsInputKey;
			}

			public virtual void PrepareEditingControlForEdit(bool selectAll)
			{ }

			public virtual bool RepositionEditingControlOnValueChange
			{
				get {
					// A value change never makes the grid move or resize the editing control.
					return false;
				}
			}

			public virtual DataGridView EditingControlDataGridView
			{
				get {
					return dataGridView;
				}
				set {
					dataGridView = value;
				}
			}

			public virtual bool EditingControlValueChanged
			{
				get {
					return valueChanged;
				}
				set {
					valueChanged = value;
				}
			}

			public virtual Cursor EditingPanelCursor
			{
				get {
					return base.Cursor;
				}
			}
			#endregion

			#region Fields
			// The grid that the control lives in
			DataGridView dataGridView;
			// If the value of the control has been changed by the user
			bool valueChanged;
			// The coordinates of the cell being edited
			int rowIndex;
			#endregion
		} // CyvivikUiDataGridViewExtendedComboBoxEditingControl

		public class CyvivikUiDataGridViewExtendedComboBoxColumn : DataGridViewComboBoxColumn
		{
			public CyvivikUiDataGridViewExtendedComboBoxColumn()
			{
				bool constructed = false;
				try {
					CellTemplate = new CyvivikUiDataGridViewExtendedComboBoxCell();
					constructed = true;
				} finally {
					if (!constructed) {
						base.Dispose(true);
					}
				}
			}
		} // CyvivikUiDataGridViewExtendedComboBoxColumn

		public class CyvivikUiDataGridViewExtendedComboBoxCell : DataGridViewComboBoxCell
		{
			public CyvivikUiDataGridViewExtendedComboBoxCell()
				: base()
			{
			}

			public override Object Clone()
			{
				return base.Clone();
			}

			// Define the type of the editing control
			public override Type EditType
			{
				get {
					return typeof(CyvivikUiDataGridViewExtendedComboBoxEditingControl);
				}
			}

			// Define the type of the cell's value
			public override Type ValueType
			{
				get {
					return typeof(System.String);
				}
			}

			// Define the value, that will be used with cell is not initialized
			public override Object DefaultNewRowValue
			{
				get {
					return "";
				}
			}


			/// <summary>
			/// Paints the cell background, border, the cell text and the combobox button.
			/// </summary>
			protected override void Paint(Graphics graphics,
									  Rectangle clipBounds,
									  Rectangle cellBounds,
									  int rowIndex,
									  DataGridViewElementStates elementState,
									  Object value,
									  Object formattedValue,
									  string errorText,
									  DataGridViewCellStyle cellStyle,
									  DataGridViewAdvancedBorderStyle advancedBorderStyle,
									  DataGridViewPaintParts paintParts)
			{
				// The selection state drives both the background color and, under visual styles,
				// the Hot button state.
				bool isCellSelected = (elementState & DataGridViewElementStates.Selected) != 0;

				if ((paintParts & DataGridViewPaintParts.Background) != 0) {
					SolidBrush cellBackground;
					if (isCellSelected) {
						cellBackground = new SolidBrush(cellStyle.SelectionBackColor);
					} else {
						cellBackground = new SolidBrush(cellStyle.BackColor);
					}
					graphics.FillRectangle(cellBackground, cellBounds);
					cellBackground.Dispose();
				}

				if ((paintParts & DataGridViewPaintParts.Border) != 0) {
					PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
				}

				ButtonState ComboButtonState = new ButtonState();
				Rectangle textBoundary;
				Rectangle buttonBoundary;
				// RectangleF is used here, because DrawString uses a RectangleF.
				RectangleF textBoxRec;
				Color foreColor;

				int ExtraComboButtonSpace;
				int DeltaX;

				// Places a button as wide as a scroll bar flush with the cell's right edge, one
				// pixel in. Example: X=100, Width=80, scroll bar width 17 gives DeltaX=82, so the
				// button spans 162..179 in a cell ending at 180.
				ExtraComboButtonSpace=-1-SystemInformation.VerticalScrollBarWidth;
				DeltaX=cellBounds.X+ExtraComboButtonSpace;

				buttonBoundary = new Rectangle(cellBounds.Width + DeltaX,
														cellBounds.Y + 1,
														SystemInformation.VerticalScrollBarWidth,
														cellBounds.Height - 2);

				// The text rectangle covers the whole cell, including the button area; the button
				// is drawn after the text in both branches, so it covers any text running under
				// it.
				textBoundary = new Rectangle(cellBounds.X,
															cellBounds.Y,
															cellBounds.Width,
															cellBounds.Height);

				string text = "";

				// The formattedValue passed in is drawn, so formatting applied by the grid appears.
				if (formattedValue != null) {
					text = formattedValue.ToString();
				}

				if (Application.RenderWithVisualStyles) {
					System.Windows.Forms.VisualStyles.ComboBoxState comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;

					comboBoxState=(!ReadOnly ? System.Windows.Forms.VisualStyles.ComboBoxState.Normal :
													System.Windows.Forms.VisualStyles.ComboBoxState.Disabled);

					// Selection overrides ReadOnly, so a selected read-only cell is drawn with the
					// Hot state rather than Disabled.
					comboBoxState=(!isCellSelected? comboBoxState: System.Windows.Forms.VisualStyles.ComboBoxState.Hot);

					foreColor=cellStyle.ForeColor;

					// The grid's Font is used, not cellStyle.Font.
					TextRenderer.DrawText(graphics, text,
							  this.DataGridView.Font, textBoundary, foreColor,
							  TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);

					ComboBoxRenderer.DrawDropDownButton(graphics, buttonBoundary, comboBoxState);
				} else {
					StringFormat sf = new StringFormat();

					sf.FormatFlags = StringFormatFlags.FitBlackBox |
										  StringFormatFlags.DisplayFormatControl |
										  StringFormatFlags.MeasureTrailingSpaces;

					sf.Trimming = StringTrimming.EllipsisCharacter;

					// The text color starts as White, becomes Gray when the cell is read-only, and
					// is then overridden by Highlight whenever the cell is selected.
					foreColor = Color.White;
					ComboButtonState = ButtonState.Normal;

					if (ReadOnly) {
						foreColor = Color.Gray;
						ComboButtonState = ButtonState.Inactive;
					}

					if (isCellSelected) {
						foreColor = SystemColors.Highlight;
					}

					textBoxRec = textBoundary;

					// DrawStringDisabled draws every cell in this branch in the disabled text
					// style, using foreColor as the base color.
					ControlPaint.DrawStringDisabled(graphics, text,
						this.DataGridView.Font, foreColor, textBoxRec, sf);
					sf.Dispose();

					ControlPaint.DrawComboButton(graphics, buttonBoundary, ComboButtonState);
				}
			}
		} // CyvivikUiDataGridViewExtendedComboBoxCell

	} // namespace CyvivikUi
} // namespace Jalranix

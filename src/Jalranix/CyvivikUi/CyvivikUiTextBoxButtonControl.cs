/*
 * Combines a text box and a button in one user control, and provides a DataGridView column that
 * accepts only CyvivikUiTextBoxButtonCell templates. The control re-raises the inner text box's
 * TextChanged and Validated events and the button's Click event as its own events, passing the
 * inner control as the sender. It stores two color pairs, one for normal and one for read-only
 * text. TextReadOnly chooses which pair the text box shows, and each color setter updates the text
 * box only while its matching mode is active. The tooltips on both inner controls follow their
 * current text.
 */
namespace Jalranix
{
	namespace CyvivikUi
	{
		using System;
		using System.ComponentModel;
		using System.Windows.Forms;
		using System.Drawing;

		public class CyvivikUiTextBoxButtonControl : UserControl
		{
			public CyvivikUiTextBoxButtonControl()
			{
				// If anything here throws, base.Dispose(true) releases the partly built control
				// before the exception leaves.
				bool constructed = false;
				try {
					InitializeComponent();
					// These lines only store the color pairs; the text box shows them once
					// TextReadOnly or one of the color setters is applied.
					mBackColor = SystemColors.Window;
					mForeColor = SystemColors.WindowText;
					mBackColorRO = SystemColors.Window;
					mForeColorRO = SystemColors.GrayText;
					constructed = true;
				} finally {
					if (!constructed) {
						base.Dispose(true);
					}
				}
			}

			private void DisposeComponents()
			{
				if (components != null) {
					// components owns the ToolTip, which was created with it, so disposing the
					// container also disposes the tooltip.
					components.Dispose();
				}
			}

			public event EventHandler TextBoxTextChanged
			{
				// Synchronized locks the instance around add and remove, so two concurrent
				// subscriptions cannot lose a handler between the Combine and the assignment.
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add {
					mTextBoxTextChangedHandler = (EventHandler)Delegate.Combine(mTextBoxTextChangedHandler, value);
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove {
					mTextBoxTextChangedHandler = (EventHandler)Delegate.Remove(mTextBoxTextChangedHandler, value);
				}
			}

			protected void raise_TextBoxTextChanged(object sender, EventArgs e)
			{
				// Copying the delegate to a local first means a handler removed between the null
				// check and the call cannot cause a null invocation.
				EventHandler textBoxTextChanged = mTextBoxTextChangedHandler;
				if (textBoxTextChanged != null) {
					textBoxTextChanged(sender, e);
				}
			}

			public event EventHandler TextBoxValidated
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add {
					mTextBoxValidatedHandler = (EventHandler)Delegate.Combine(mTextBoxValidatedHandler, value);
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove {
					mTextBoxValidatedHandler = (EventHandler)Delegate.Remove(mTextBoxValidatedHandler, value);
				}
			}

			protected void raise_TextBoxValidated(object sender, EventArgs e)
			{
				EventHandler textBoxValidated = mTextBoxValidatedHandler;
				if (textBoxValidated != null) {
					textBoxValidated(sender, e);
				}
			}

			public event EventHandler ButtonClicked
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add {
					mButtonClickedHandler = (EventHandler)Delegate.Combine(mButtonClickedHandler, value);
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove {
					mButtonClickedHandler = (EventHandler)Delegate.Remove(mButtonClickedHandler, value);
				}
			}

			protected void raise_ButtonClicked(object sender, EventArgs e)
			{
				EventHandler buttonClicked = mButtonClickedHandler;
				if (buttonClicked != null) {
					buttonClicked(sender, e);
				}
			}

			public string TextBoxValue
			{
				get {
					return mTextBox.Text;
				}
				set {
					mTextBox.Text = value;
					mToolTip.SetToolTip(mTextBox, value);
				}
			}

			public string ButtonText
			{
				get {
					return mButton.Text;
				}
				set {
					mButton.Text = value;
					mToolTip.SetToolTip(mButton, value);
				}
			}

			public Font TextFont
			{
				get {
					return mTextBox.Font;
				}
				set {
					mTextBox.Font = value;
				}
			}

			public bool TextReadOnly
			{
				get {
					return mTextBox.ReadOnly;
				}
				set {
					mTextBox.ReadOnly = value;
					// Switching modes swaps the whole color pair, so colors set while in the other
					// mode take effect here.
					if (value) {
						mTextBox.BackColor = mBackColorRO;
						mTextBox.ForeColor = mForeColorRO;
					} else {
						mTextBox.BackColor = mBackColor;
						mTextBox.ForeColor = mForeColor;
					}
				}
			}

			public bool ButtonEnabled
			{
				get {
					return mButton.Enabled;
				}
				set {
					mButton.Enabled = value;
				}
			}

			public override Color BackColor
			{
				get {
					return mBackColor;
				}
				set {
					mBackColor = value;
					// While the box is read-only the color is only stored, and it is applied when
					// TextReadOnly becomes false.
					if (!mTextBox.ReadOnly) {
						mTextBox.BackColor = value;
						mTextBox.Invalidate();
					}
				}
			}

			public override Color ForeColor
			{
				get {
					return mForeColor;
				}
				set {
					mForeColor = value;
					if (!mTextBox.ReadOnly) {
						mTextBox.ForeColor = value;
						mTextBox.Invalidate();
					}
				}
			}

			public Color BackColorReadOnly
			{
				get {
					return mBackColorRO;
				}
				set {
					mBackColorRO = value;
					// The mirror of BackColor: the stored value reaches the text box only while it
					// is read-only.
					if (mTextBox.ReadOnly) {
						mTextBox.BackColor = value;
						mTextBox.Invalidate();
					}
				}
			}

			public Color ForeColorReadOnly
			{
				get {
					return mForeColorRO;
				}
				set {
					mForeColorRO = value;
					if (mTextBox.ReadOnly) {
						mTextBox.ForeColor = value;
						mTextBox.Invalidate();
					}
				}
			}

			/// <summary>
			/// Lays out the box and the button side by side and returns the button width it used. A
			/// negative width sizes the button to its text. Example: with a control 70 wide, a
			/// request of 100 becomes 68; a request of -1 with text measuring 20 gives min(20, 62)
			/// + 6 = 26.
			/// </summary>
			public int setButtonWidth(int width)
			{
				if (width > this.Size.Width) {
					width = this.Size.Width - 2;
				}
				if (width < 0) {
					Size size = TextRenderer.MeasureText(mButton.Text, mButton.Font);
					// Text too wide for the control gives a button 2 pixels narrower than the
					// control, as a too-large width does.
					width = Math.Min(size.Width, this.Size.Width - 8);
					width += 6;
				}
				// The text box takes whatever width remains; a width exactly equal to the
				// control's width passes unchanged and leaves the text box 0 wide.
				int textBoxWidth = this.Size.Width - width;
				mTextBox.Size = new Size(textBoxWidth, this.Size.Height - 2);
				mButton.Size = new Size(width, this.Size.Height - 2);
				// Setting MinimumSize to the same width keeps layout from making the button
				// narrower than the chosen width.
				mButton.MinimumSize = new Size(width, this.Size.Height - 2);
				mButton.Location = new Point(textBoxWidth, 0);
				mTextBox.Location = new Point(0, 0);
				return width;
			}

			private void InitializeComponent()
			{
				components = new System.ComponentModel.Container();
				mButton = new Button();
				mTextBox = new TextBox();
				mToolTip = new ToolTip(components);
				SuspendLayout();
				mButton.Anchor = AnchorStyles.Right;
				mButton.Location = new Point(45, 0);
				mButton.MinimumSize = new Size(5, 5);
				mButton.Name = "mButton";
				mButton.Size = new Size(26, 20);
				mButton.TabIndex = 0;
				mButton.Text = "...";
				mButton.UseVisualStyleBackColor = true;
				mButton.Click += mButton_Click;
				mTextBox.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
				mTextBox.Location = new Point(0, 0);
				mTextBox.Name = "mTextBox";
				mTextBox.Size = new Size(46, 20);
				mTextBox.TabIndex = 1;
				mTextBox.TextChanged += mTextBox_TextChanged;
				mTextBox.Validated += mTextBox_Validated;
				AutoScaleDimensions = new SizeF(6f, 13f);
				AutoScaleMode = AutoScaleMode.Font;
				Controls.Add(mTextBox);
				Controls.Add(mButton);
				MinimumSize = new Size(70, 21);
				Name = "CyvivikUiTextBoxButtonControl";
				Size = new Size(70, 21);
				ResumeLayout(false);
				PerformLayout();
			}

			private void mTextBox_TextChanged(object sender, EventArgs e)
			{
				// Subscribers are called before the tooltip is updated to the new text.
				raise_TextBoxTextChanged(sender, e);
				mToolTip.SetToolTip(mTextBox, mTextBox.Text);
			}

			private void mTextBox_Validated(object sender, EventArgs e)
			{
				raise_TextBoxValidated(sender, e);
			}

			private void mButton_Click(object sender, EventArgs e)
			{
				raise_ButtonClicked(sender, e);
			}

			protected override void Dispose(bool disposing)
			{
				// On explicit disposal, the components are released first, and the finally block
				// makes sure the base disposal still runs if that throws.
				if (disposing) {
					try {
						DisposeComponents();
					} finally {
						base.Dispose(true);
					}
				} else {
					base.Dispose(false);
				}
			}

			private EventHandler mTextBoxTextChangedHandler;
			private EventHandler mTextBoxValidatedHandler;
			private EventHandler mButtonClickedHandler;

			private Button mButton;
			private TextBox mTextBox;
			private ToolTip mToolTip;
			private System.ComponentModel.IContainer components;
			private System.Drawing.Color mBackColor;
			private System.Drawing.Color mForeColor;
			private System.Drawing.Color mBackColorRO;
			private System.Drawing.Color mForeColorRO;
		} // CyvivikUiTextBoxButtonControl

		public class CyvivikUiTextBoxButtonColumn : DataGridViewColumn
		{
			/// <summary>
			/// Every column starts with a CyvivikUiTextBoxButtonCell template, so the setter check
			/// below never sees a foreign type from the constructor.
			/// </summary>
			public CyvivikUiTextBoxButtonColumn()
				: base(new CyvivikUiTextBoxButtonCell())
			{
			}

			public override DataGridViewCell CellTemplate
			{
				get {
					return base.CellTemplate;
				}
				set {
					// Rejects any template that is not a CyvivikUiTextBoxButtonCell or derived from
					// it; null is let through to the base setter.
					if (value != null && !typeof(CyvivikUiTextBoxButtonCell).IsAssignableFrom(value.GetType())) {
						throw new InvalidCastException("Must be a CyvivikUiTextBoxButtonCell");
					}
					base.CellTemplate = value;
				}
			}
		} // CyvivikUiTextBoxButtonColumn

	} // namespace CyvivikUi
} // namespace Jalranix

/*
 * Extends a combo box so that its drop-down list stays at least as wide as its widest item text,
 * and so that string items can be drawn with an image from an image list while owner drawing is
 * on. The item methods and OnResize keep DropDownWidth current through updateDropDownListWidth.
 * OnDrawItem uses the same 4 and 8 pixel spacing that the width measurement reserves. WndProc
 * moves the drop-down window when the widened list would run past the primary screen's right edge,
 * and clears the text selection when the control is resized without focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.CyvivikUtils;

namespace Jalranix.CyvivikUi
{
    public partial class CyvivikUiComboBoxExtended : ComboBox
    {
        public int addItem(object item)
        {
            // Adding an item can only make the list wider, so only the new item is measured. The
            // flag then lets OnDropDown skip a full remeasure.
            int ret = Items.Add(item);
            updateDropDownListWidth(item);
            mbResized = true;
            return ret;
        }

        public void insertItem(int index, object item)
        {
            Items.Insert(index, item);
            updateDropDownListWidth(item);
            mbResized = true;
        }

        public void removeItem(object item)
        {
            Items.Remove(item);
            // The removed item may have been the widest, so null forces every remaining item to be
            // measured again, which can also shrink the width.
            updateDropDownListWidth(null);
        }

        public void removeItemAt(int index)
        {
            Items.RemoveAt(index);
            updateDropDownListWidth(null);
        }

        public void clear()
        {
            Items.Clear();
            // With no items left, the list width falls back to the control width with a floor of
            // 10, the same floor updateDropDownListWidth uses.
            DropDownWidth = (Width > 10 ? Width : 10);
        }

        public void setImageIndexToItem(object item, int idx)
        {
            // Any earlier entry for the item is removed first, so the map keeps one image index
            // per item, keyed by the item as a string as OnDrawItem looks it up.
            if (mImgIndex.find(item))
                mImgIndex.remove(item);

            mImgIndex.add(item as string, idx);
        }

        public ImageList ImgList
        {
            get { return mImgList; }
            set { mImgList = value; }
        }

        public bool OwnerDraw
        {
            set
            {
                mbOwnerDraw = value;
                // OwnerDrawFixed sends item painting to OnDrawItem, and Normal gives it back to
                // the default drawing, so images appear only while this is true.
                DrawMode = value ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
            }
            get { return mbOwnerDraw; }
        }

        protected override void WndProc(ref Message m)
        {
            // To fix the bug that if the DropDownWidth property is set but the drop-down control cannot be shown as the expanded width,
            // adjust the position of the drop-down control according to the expanded width.
            if (m.Msg == 0x134)
            {
                var locMainWindow = PointToScreen(new Point(0, 0));
                int maxWidthOfDropDownControl = Screen.PrimaryScreen.WorkingArea.Width - locMainWindow.X;
                // The list is moved only when it is wider than the room from the control's left
                // edge to the primary screen's right edge. For example, a working width of 1920
                // and a control at X 1700 leave 220 pixels, so a 400 pixel list is moved.
                if (DropDownWidth > maxWidthOfDropDownControl)
                {
                    var rectComboBox = RectangleToScreen(ClientRectangle);
                    int height;
                    // The height is the visible row count times ItemHeight, where the row count is
                    // Items.Count capped at MaxDropDownItems. For example, 12 items with a cap of
                    // 8 and an item height of 15 give 120.
                    if (Items.Count < MaxDropDownItems)
                    {
                        height = Items.Count * ItemHeight;
                    }
                    else
                    {
                        height = MaxDropDownItems * ItemHeight;
                    }
                    int topLimit = Screen.PrimaryScreen.WorkingArea.Height -
                                   PointToScreen(new Point(0, 0)).Y;
                    int adjustY;
                    // If that height exceeds the room below the control's top, the list opens
                    // above the control, 2 pixels clear of its top; otherwise it opens at the
                    // control's bottom.
                    if (height > topLimit)
                    {
                        adjustY = rectComboBox.Top - 2 - height;
                    }
                    else
                    {
                        adjustY = rectComboBox.Bottom;
                    }
                    // The client rectangle starts at the same screen point as locMainWindow, so
                    // adjustX is normally minus DropDownWidth and the list is right-aligned to the
                    // screen edge: 1920 - 400 gives X 1520. Both coordinates are clamped at 0.
                    int adjustX = rectComboBox.Left - locMainWindow.X - DropDownWidth;
                    int maxX = Screen.PrimaryScreen.WorkingArea.Width +
                               adjustX;
                    int dropDownWindowPositionX = maxX < 0 ? 0 : maxX;
                    int y = adjustY < 0 ? 0 : adjustY;

                    NativeMethods.SetWindowPos(m.LParam, IntPtr.Zero, dropDownWindowPositionX, y, 0, 0, 0x0001);
                }
            }
            // When resized without focus, the combo box selects its text;
            // clear that selection and keep the text.
            else if (m.Msg == 5)
            {
                if (!Focused)
                {
                    // The text is saved before the default handling so it can be restored after
                    // the selection is cleared. The early return keeps base.WndProc from running a
                    // second time for this message.
                    string selValue = Text;
                    base.WndProc(ref m);
                    if (!string.IsNullOrEmpty(selValue))
                    {
                        Select(0, 0);
                        Text = selValue;
                    }
                    return;
                }
            }

            base.WndProc(ref m);
        }

        protected override void OnDropDown(System.EventArgs e)
        {
            // Once addItem or insertItem has set mbResized, which nothing here clears, opening the
            // list skips the full remeasure and relies on the widths kept by the item methods and
            // OnResize.
            if (!mbResized)
            {
                updateDropDownListWidth(null);
            }
            // Autocomplete is switched off every time the list opens, whatever it was set to
            // before.
            AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs ea)
        {
            bool bHasImgIdx = false;

            // Indexes outside the item range, such as -1, are passed to the default drawing.
            if (ea.Index >= 0 && ea.Index < Items.Count)
            {
                string item = Items[ea.Index] as string;
                Rectangle r = ea.Bounds;

                try
                {
                    ea.DrawBackground();
                    ea.DrawFocusRectangle();

                    // Only string items can get an image, because the lookup key is the item as a
                    // string. An index outside the image list falls back to plain text.
                    if (item != null && mImgIndex.find(item))
                    {
                        int idx = (int)mImgIndex.getValue(item);
                        if (0 <= idx && idx < ImgList.Images.Count)
                        {
                            // The image sits 4 pixels in, and the text starts 8 pixels past the
                            // image width, which matches the ImageSize.Width + 8 that
                            // updateDropDownListWidth reserves.
                            ImgList.Draw(ea.Graphics, r.Left + 4, r.Top, idx);

                            SolidBrush brush = new SolidBrush(ea.ForeColor);
                            ea.Graphics.DrawString(item, ea.Font, brush, ImgList.ImageSize.Width + r.Left + 8, r.Top);
                            brush.Dispose();
                            bHasImgIdx = true;
                        }
                    }
                }
                finally
                {
                    // This is in finally so the plain text is drawn at the left edge whenever the
                    // image path did not complete, even if drawing the image threw.
                    if (!bHasImgIdx)
                    {
                        SolidBrush brush = new SolidBrush(ea.ForeColor);
                        ea.Graphics.DrawString(item, ea.Font, brush, r.Left, r.Top);
                        brush.Dispose();
                    }
                }
            }
            else
            {
                base.OnDrawItem(ea);
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize (e);
            // A resize changes the control width, which is the width floor, so every item is
            // measured again.
            updateDropDownListWidth (null);
        }

        /// <summary>
        /// Measures the item's text, with the room OnDrawItem gives an image and a scroll bar's
        /// width when the list scrolls. One item only widens the drop-down; null measures every
        /// item and sets the width anew, never below the control width or 10.
        /// </summary>
        private void updateDropDownListWidth(object item)
        {
            int extra = 0;
            if (mbOwnerDraw && mImgList != null)
            {
                // For example, a 16 pixel image adds 24. With 12 items and MaxDropDownItems at 8,
                // a scroll bar width of 17 is also added, for 41, so a 120 pixel text needs 161.
                extra += mImgList.ImageSize.Width + 8;
            }
            if (Items.Count > MaxDropDownItems)
            {
                extra += SystemInformation.VerticalScrollBarWidth;
            }

            if (item != null)
            {
                int width = TextRenderer.MeasureText(GetItemText(item), Font).Width + extra;
                if (width > DropDownWidth)
                {
                    // A single item only ever raises DropDownWidth and never lowers it.
                    DropDownWidth = width;
                }
                return;
            }

            int maxWidth = (Width > 10 ? Width : 10);
            foreach (object obj in Items)
            {
                maxWidth = Math.Max(maxWidth, TextRenderer.MeasureText(GetItemText(obj), Font).Width + extra);
            }
            DropDownWidth = maxWidth;
        }

        public void destruct()
        {
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                // The nested finally blocks make the base disposal and the map disposal run even
                // if an earlier step throws.
                try
                {
                    destruct();
                }
                finally
                {
                    try
                    {
                        base.Dispose(bDisposing);
                    }
                    finally
                    {
                        mImgIndex.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Set by addItem and insertItem, and read by OnDropDown to skip a full remeasure.
        /// </summary>
        private bool mbResized = false;
        private bool mbOwnerDraw = false;

        ImageList mImgList = null;
        /// <summary>
        /// Holds the image index for each item's text; it is created with the control and disposed
        /// in Dispose.
        /// </summary>
        readonly CyvivikMap mImgIndex = new CyvivikMap ();
    }

}

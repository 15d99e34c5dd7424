using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.CyvivikUi
{
    /// <summary>
    /// A dialog that can be collapsible: then it has an expanded and a collapsed width, and
    /// Expanded switches between them. A resize in the normal state is kept as the width of the
    /// current mode.
    /// </summary>
    public class CyvivikUiDialog : Form
    {
        public bool Collapsible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbCollapsible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbCollapsible = value; }
        }

        public int ExpandedWidth
        {
            get { return mExpandedWidth; }
            set { mExpandedWidth = value; }
        }

        public int CollapsedWidth
        {
            get { return mCollapsedWidth; }
            set { mCollapsedWidth = value; }
        }

        public bool Expanded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbExpanded; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbExpanded = value;
                if (mbCollapsible)
                {
                    Width = mbExpanded ? mExpandedWidth : mCollapsedWidth;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (mbCollapsible && WindowState == FormWindowState.Normal)
            {
                if (mbExpanded)
                {
                    mExpandedWidth = Width;
                }
                else
                {
                    mCollapsedWidth = Width;
                }
            }
        }

        private bool mbCollapsible = false;
        private bool mbExpanded = true;
        private int mExpandedWidth;
        private int mCollapsedWidth;
    }
}

using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.CyvivikUi
{
    /// <summary>
    /// A group box that collapses to its caption line and expands back to the height it had.
    /// </summary>
    public class CyvivikUiExpandableGroupBox : GroupBox
    {
        public bool Collapsed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbCollapsed; }
        }

        public void collapse()
        {
            if (!mbCollapsed)
            {
                mExpandedHeight = Height;
                mbCollapsed = true;
                Height = Font.Height + 2;
            }
        }

        public void expand()
        {
            if (mbCollapsed)
            {
                mbCollapsed = false;
                Height = mExpandedHeight;
            }
        }

        private bool mbCollapsed = false;
        private int mExpandedHeight;
    }
}

namespace Jalranix.CyvivikData.CyvivikProperties
{
    public class CyvivikPropertyBase
    {
        /// <summary>
        /// The property's index; CyvivikWindowState stores it for a hidden grid column.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        private int mIndex;
    }
}

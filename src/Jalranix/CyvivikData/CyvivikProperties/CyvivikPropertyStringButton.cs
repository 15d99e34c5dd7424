namespace Jalranix.CyvivikData.CyvivikProperties
{
    /// <summary>
    /// A string property edited in a text box with a button beside it.
    /// </summary>
    public class CyvivikPropertyStringButton : CyvivikPropertyBase
    {
        public string ButtonText
        {
            get { return mButtonText; }
            set { mButtonText = value; }
        }

        public int ButtonWidth
        {
            get { return mButtonWidth; }
            set { mButtonWidth = value; }
        }

        public CyvivikData Value
        {
            get { return mValue; }
        }

        private string mButtonText;
        private int mButtonWidth;
        private readonly CyvivikData mValue = new CyvivikData();
    }
}

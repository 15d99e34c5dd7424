namespace Jalranix.CyvivikData.CyvivikProperties
{
    /// <summary>
    /// A property that stands for several; CurrentProperty is the one shown now.
    /// </summary>
    public class CyvivikPropertyMultiple : CyvivikPropertyBase
    {
        public CyvivikPropertyBase CurrentProperty
        {
            get { return mCurrentProperty; }
            set { mCurrentProperty = value; }
        }

        private CyvivikPropertyBase mCurrentProperty;
    }
}

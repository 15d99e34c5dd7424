namespace Jalranix.CyvivikEnums
{
    /// <summary>
    /// The outcome of an operation that reports failure instead of throwing.
    /// </summary>
    public enum ResultStatus
    {
        eOk,
        eUnableToLoadControl
    }
}

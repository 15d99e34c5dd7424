using System;

namespace Jalranix.CyvivikEnums
{
    /// <summary>
    /// Flags of a property's value; several can be set at once.
    /// </summary>
    [Flags]
    public enum PropertyStatus
    {
        ReadOnly = 1,
        ButtonEnabled = 2,
        Uninitialized = 4,
        Invalid = 8
    }
}

using System.Runtime.InteropServices;
using Jalranix.CyvivikEnums;

namespace Jalranix.CyvivikData
{
    /// <summary>
    /// A property's value, with its PropertyStatus flags. A new value has none set.
    /// </summary>
    public class CyvivikData
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool get_Status(PropertyStatus status)
        {
            return (mStatus & status) == status;
        }

        public void set_Status(PropertyStatus status, [MarshalAs(UnmanagedType.U1)] bool bSet)
        {
            if (bSet)
            {
                mStatus |= status;
            }
            else
            {
                mStatus &= ~status;
            }
        }

        private PropertyStatus mStatus = 0;
    }
}

using System;

namespace Photomatix.Utils
{
    public static class MemoryUtils
    {
        /// <summary>The process can address only 4 GB or less.</summary>
        public static bool ProcessHas32BitAddressSpace
        {
            get { return IntPtr.Size == 4; }
        }
    }
}

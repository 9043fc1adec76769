using System;
using System.Diagnostics;

namespace Photomatix.Misc
{
    /// <summary>Information about the process the processing runs in.</summary>
    public class ProcessingServerHandler
    {
        private static readonly ProcessingServerHandler instance = new ProcessingServerHandler();

        private ProcessingServerHandler()
        {
        }

        public static ProcessingServerHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The address space left to the process, in bytes: for a 32-bit process, the 2 GB of
        /// user space minus what the process already uses.
        /// </summary>
        public long GetLargestFreeVirtualBlock()
        {
            long space = IntPtr.Size == 4 ? 2L << 30 : long.MaxValue;
            using (Process p = Process.GetCurrentProcess())
                return Math.Max(0, space - p.VirtualMemorySize64);
        }
    }
}

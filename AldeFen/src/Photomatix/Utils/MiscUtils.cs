using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Photomatix.Misc;

namespace Photomatix.Utils
{
    /// <summary>
    /// Tracing (to Trace and the console, only when TracingEnabled is set: the environment
    /// variable DORVEDEX_TRACE=1 sets it at start), dumps, and small helpers.
    /// </summary>
    public static class MiscUtils
    {
        public static bool TracingEnabled { get; set; } = Environment.GetEnvironmentVariable("DORVEDEX_TRACE") == "1";

        #region Tracing

        private static void Write(string format, object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            Trace.WriteLine(message);
            Console.WriteLine(message);
        }

        public static void TraceMsg(string format, params object[] args)
        {
            if (TracingEnabled) Write(format, args);
        }

        /// <summary>Traces the message, after the time of day when timed is set.</summary>
        public static void TraceMsg(bool timed, string format, params object[] args)
        {
            if (TracingEnabled) Write(timed ? DateTime.Now.ToString("HH:mm:ss.fff ") + format : format, args);
        }

        public static void TracePerf(string format, params object[] args)
        {
            if (TracingEnabled) Write(format, args);
        }

        /// <summary>Traces the label with the managed memory and the process's working set.</summary>
        public static void TraceMemory(string label)
        {
            if (TracingEnabled)
                using (Process p = Process.GetCurrentProcess())
                    Write("{0}: managed {1} bytes, working set {2} bytes",
                        new object[] { label, GC.GetTotalMemory(false), p.WorkingSet64 });
        }

        /// <summary>Traces the label with the memory use and the memory the next step expects, in KB.</summary>
        public static void TraceMemory(string label, long expectedKB)
        {
            TraceMemory(label + " (expects " + expectedKB + " KB)");
        }

        /// <summary>Traces the title with the memory use, after a garbage collection when collect is set.</summary>
        public static void TraceMemoryDump(bool collect, string title)
        {
            if (!TracingEnabled) return;
            if (collect) GC.Collect();
            using (Process p = Process.GetCurrentProcess())
                Write("{0}\n  managed: {1} bytes\n  working set: {2} bytes (peak {3})\n  virtual: {4} bytes",
                    new object[] { title, GC.GetTotalMemory(false), p.WorkingSet64, p.PeakWorkingSet64, p.VirtualMemorySize64 });
        }

        #endregion

        #region Dumps

        public static string DumpArray<T>(T[] array)
        {
            return array == null ? "null" : string.Join(", ", array);
        }

        /// <summary>The values from index start on, count of them at most.</summary>
        public static string DumpArrayRange<T>(T[] array, int start, int count)
        {
            if (array == null) return "null";
            var sb = new StringBuilder();
            for (int i = start; i < start + count && i < array.Length; i++)
                sb.Append(i > start ? ", " : "").Append(array[i]);
            return sb.ToString();
        }

        public static string DumpArrayRange(PBuffer buffer, int start, int count)
        {
            if (buffer == null) return "null";
            var sb = new StringBuilder();
            for (long i = start; i < start + count && i < buffer.Length; i++)
                sb.Append(i > start ? ", " : "").Append(buffer[i]);
            return sb.ToString();
        }

        #endregion

        #region Strings and paths

        public static bool StringIsSet(string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>The text of a zero-terminated array of 8-bit characters.</summary>
        public static string GetStringFromArrayOfChar8(byte[] chars)
        {
            if (chars == null) return string.Empty;
            int len = Array.IndexOf(chars, (byte)0);
            return Encoding.Default.GetString(chars, 0, len < 0 ? chars.Length : len);
        }

        /// <summary>A file dialog filter: one "name|*.ext;*.ext" entry per name.</summary>
        public static string GetFilterString(string[][] extensions, string[] names)
        {
            var parts = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
                parts[i] = names[i] + "|*." + string.Join(";*.", extensions[i]);
            return string.Join("|", parts);
        }

        public static string PathToUrl(string path)
        {
            return new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri;
        }

        /// <summary>The URL as a reader sees it, with its escaped characters decoded.</summary>
        public static string UrlToFormattedUrl(string url)
        {
            return Uri.UnescapeDataString(url);
        }

        /// <summary>
        /// Opens the address or file with the program the desktop associates with it; where none
        /// opens it, a message names it.
        /// </summary>
        public static void OpenUrlInBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception e)
            {
                MessageBox.Show(string.Format("{0} could not be opened: {1}", url, e.Message));
            }
        }

        #endregion

        #region Memory

        /// <summary>Copies count bytes; the blocks must not overlap.</summary>
        public static unsafe IntPtr memcpy(IntPtr destination, IntPtr source, UIntPtr count)
        {
            Buffer.MemoryCopy(source.ToPointer(), destination.ToPointer(), (long)count.ToUInt64(), (long)count.ToUInt64());
            return destination;
        }

        private static Process process2Monitor;

        /// <summary>Peak working set of the last monitored process, in bytes.</summary>
        public static long maxProcessMemory;

        /// <summary>A child process whose peak memory is followed into maxProcessMemory while it is set.</summary>
        public static Process Process2Monitor
        {
            get { return process2Monitor; }
            set
            {
                process2Monitor = value;
                if (value == null) return;
                maxProcessMemory = 0;
                new Thread(() => MonitorProcess(value)) { IsBackground = true }.Start();
            }
        }

        private static void MonitorProcess(Process p)
        {
            try
            {
                while (process2Monitor == p && !p.HasExited)
                {
                    p.Refresh();
                    maxProcessMemory = Math.Max(maxProcessMemory, p.PeakWorkingSet64);
                    Thread.Sleep(200);
                }
            }
            catch (InvalidOperationException)
            {
                // The process ended between two readings.
            }
        }

        #endregion
    }
}

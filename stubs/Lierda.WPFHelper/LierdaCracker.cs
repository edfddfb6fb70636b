// Stand-in for Lierda.WPFHelper's LierdaCracker (a memory-trimming helper for WPF apps).
// Cracker starts a timer that collects garbage and trims the working set.

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lierda.WPFHelper
{
    public class LierdaCracker
    {
        // Static, so the timer lives on after the caller drops its LierdaCracker.
        private static Timer timer;

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

        /// <summary>
        /// Trims the process's memory every sleepSpan seconds until the process ends.
        /// </summary>
        public void Cracker(int sleepSpan)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(1, sleepSpan));
            timer?.Dispose();
            timer = new Timer(_ => Trim(), null, span, span);
        }

        private static void Trim()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (OperatingSystem.IsWindows())
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
                }
            }
        }
    }
}

/*
 * Keeps one process-wide click time, in milliseconds, to decide whether a call counts as a repeat
 * click.
 */
using System;

namespace LorroRix.Utils {
    public class DoubleClickUtils {
        private static long lastClickTime = 0;
        private static readonly object _lockObj = new object();


        /// <summary>
        ///     是否双击
        /// </summary>
        /// <returns></returns>
        public static bool IsDoubleClick() {
            var curTime = DateTime.Now.Ticks / 10000;
            lock (_lockObj) {
                var span = curTime - lastClickTime;
                // The first call, or the first call after InitClickTime, records its time and
                // returns true.
                if (lastClickTime == 0) {
                    lastClickTime = curTime;
                    return true;
                }

                // Returns true within 3000 ms without moving the recorded time. For example, with
                // a record at 0 ms, calls at 1000 and 2900 return true, and a call at 3500 returns
                // false and becomes the new record.
                if (span > 0 && span < 3000) {
                    return true;
                }

                lastClickTime = curTime;
            }

            return false;
        }

        public static void InitClickTime() {
            lastClickTime = 0;
        }
    }
}

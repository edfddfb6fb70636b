/*
 * Turns color strings into frozen SolidColorBrush objects and keeps them in a process-wide cache
 * keyed by the exact input text, so repeated lookups return the same brush instance. One lock
 * guards both reading and filling the cache, and ClearCache empties it under the same lock.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace LorroRix.Common
{
    /// <summary>
    /// 颜色处理帮助类 - 提供画刷缓存以提升性能
    /// </summary>
    public static class ColorHelper
    {
        private static readonly Dictionary<string, SolidColorBrush> _brushCache = new Dictionary<string, SolidColorBrush>();
        private static readonly object _lock = new object();

        /// <summary>
        /// 根据颜色字符串获取缓存的画刷，避免重复创建
        /// </summary>
        public static SolidColorBrush GetBrush(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                return null;
            }

            lock (_lock)
            {
                // The key is the exact text, so "#FF0000", "Red" and "red" each get their own
                // entry even when they give the same color.
                if (_brushCache.TryGetValue(colorString, out SolidColorBrush cachedBrush))
                {
                    return cachedBrush;
                }

                try
                {
                    Color color = (Color)ColorConverter.ConvertFromString(colorString);
                    SolidColorBrush brush = new SolidColorBrush(color);
                    // A frozen brush cannot be modified and can be used from any thread, which is
                    // what lets one cached instance be shared.
                    brush.Freeze(); // 冻结画刷提升性能
                    _brushCache[colorString] = brush;
                    return brush;
                }
                catch
                {
                    // A string that fails to parse is not cached, so it is parsed again and fails
                    // again on every call.
                    return null;
                }
            }
        }

        /// <summary>
        /// 清空画刷缓存
        /// </summary>
        public static void ClearCache()
        {
            lock (_lock)
            {
                // Brushes already handed out stay valid, because callers hold their own
                // references. Later calls simply create new instances.
                _brushCache.Clear();
            }
        }
    }
}

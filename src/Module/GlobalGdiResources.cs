/*
 * Caches WPF brushes built from bitmaps in the assembly's embedded resources, keyed by resource
 * name, so each image is loaded and converted once per key. A 180-degree rotated variant is cached
 * under the name plus "_Rotate". Cleanup freezes every cached brush and empties the cache, so
 * later requests rebuild their brushes. LogResourceUsage writes the process handle count to the
 * log.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Windows.Controls;
using LorroRix.Common;

namespace LorroRix.Module
{
    /// <summary>
    /// 系统GDI资源全局缓存，用于复用图片资源，减少图片加载所占用的GDI句柄资源
    /// Key:图片名后边+上_Rotate表示旋转180度的图片名
    /// Value:系统图片资源，不需要处理资源句有效期,
    /// 因为句柄个数小于65,535时，资源根本不会回收，但使用完必须要释放，否则会泄露GDI
    /// 可以使用Cleanup去主动释放，也可以在形态回收时去主动释放
    /// </summary>
    public class GlobalGdiResources
    {
        private static readonly ConcurrentDictionary<string, System.Windows.Media.Brush> _brushCache = new ConcurrentDictionary<string, System.Windows.Media.Brush>();
        public static System.Windows.Media.Brush GetBrush(string key)
        {
            // ConcurrentDictionary.GetOrAdd may run the factory more than once for one key under
            // concurrency, but only one result is stored and returned.
            return _brushCache.GetOrAdd(key, c => CMethod.CvtBmpToBsh(getByKey(key)));
        }
        public static System.Windows.Media.Brush GetRotateBrush(string key)
        {
            //以_Rotate做标识符后缀标识某张图片的180度翻转
            string rotateKey = key + @"_Rotate";
            // The rotated brush has its own key, so the plain and rotated brushes for one image
            // are cached side by side.
            return _brushCache.GetOrAdd(rotateKey, c => CMethod.CvtBmpToBsh(getRotateByKey(key)));
        }
        private static System.Drawing.Bitmap getByKey(string key)
        {
            // A new ResourceManager is created on each call; this only happens on a cache miss.
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("LorroRix.Properties.Resources", typeof(MainWindow).Assembly);
            return (System.Drawing.Bitmap)rm.GetObject(key);
        }
        private static System.Drawing.Bitmap getRotateByKey(string key)
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("LorroRix.Properties.Resources", typeof(MainWindow).Assembly);
            var bitmap = (System.Drawing.Bitmap)rm.GetObject(key);
            // RotateFlip changes the bitmap returned by GetObject in place before it is converted.
            bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            return bitmap;
        }
        //释放不常用的系统全局GDI资源
        public static void Cleanup()
        {
            foreach (var brush in _brushCache.Values)
            {
                brush.Freeze();
            }
            _brushCache.Clear();
        }
        public static void LogResourceUsage()
        {
            var proc = Process.GetCurrentProcess();
            WriteLog.WriteOneDay("进程GDI句柄个数", proc.HandleCount.ToString(), 4);
        }
    }
}

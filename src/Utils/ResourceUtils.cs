/*
 * Reads application-level WPF resources as strings, and binds dependency properties to resources
 * by key.
 */
using System.Windows;

namespace LorroRix.Utils {
    public static class ResourceUtils {
        /// <summary>
        ///     获取资源
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetResource(string key) {
            // FindResource searches the application's resources and throws if the key is not
            // found.
            var res = Application.Current.FindResource(key);
            if (res != null) {
                return res.ToString();
            }

            return string.Empty;
        }

        public static void SetDynamicResourceKey(this DependencyObject obj,
            DependencyProperty prop, object resourceKey) {
            // ProvideValue yields a resource reference rather than the current value, so the
            // property follows later changes to the resource, as DynamicResource does in XAML.
            object res = new DynamicResourceExtension(resourceKey).ProvideValue(null);
            obj.SetValue(prop, res);
        }
    }
}

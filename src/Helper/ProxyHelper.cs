/*
 * Applies one proxy string to both WinINet and .NET web requests, and reads the per-user Internet
 * Options proxy from the registry. InternetSetOption copies an INTERNET_PROXY_INFO into unmanaged
 * memory, hands it to wininet with a zero handle and then sets WebRequest.DefaultWebProxy.
 * GetIERegeditProxy returns an (enabled, server) pair and falls back to (false, "") when the key
 * or values are missing or reading fails. Neither method keeps state between calls.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LorroRix.Module;

namespace LorroRix.Helper
{
    /// <summary>
    /// Proxy of this process: "" means a direct connection, otherwise "host[:port]". It is set
    /// for WinINet (the embedded browsers) and for the app's own web requests.
    /// </summary>
    public static class ProxyHelper
    {
        private const int INTERNET_OPTION_PROXY = 38;
        private const int INTERNET_OPEN_TYPE_DIRECT = 1;
        private const int INTERNET_OPEN_TYPE_PROXY = 3;

        /// <summary>
        /// Sequential layout keeps the fields in the order of the native struct, since
        /// StructureToPtr copies them in that order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_PROXY_INFO
        {
            public int dwAccessType;
            public IntPtr proxy;
            public IntPtr proxyBypass;
        }

        [DllImport("wininet.dll", EntryPoint = "InternetSetOption", SetLastError = true)]
        private static extern bool WinInetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        public static bool InternetSetOption(string proxy)
        {
            // A null, empty or whitespace-only string means a direct connection, and the proxy
            // field then carries an empty string.
            bool direct = string.IsNullOrWhiteSpace(proxy);
            INTERNET_PROXY_INFO info = new INTERNET_PROXY_INFO
            {
                dwAccessType = direct ? INTERNET_OPEN_TYPE_DIRECT : INTERNET_OPEN_TYPE_PROXY,
                proxy = Marshal.StringToHGlobalAnsi(direct ? string.Empty : proxy),
                proxyBypass = Marshal.StringToHGlobalAnsi("local"),
            };
            // The buffer is newly allocated, so StructureToPtr is called with fDeleteOld false and
            // nothing old is freed.
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            try
            {
                Marshal.StructureToPtr(info, buffer, false);
                bool ok = WinInetSetOption(IntPtr.Zero, INTERNET_OPTION_PROXY, buffer, Marshal.SizeOf(info));
                WebRequest.DefaultWebProxy = direct ? null : new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy);
                return ok;
            }
            catch (Exception ex)
            {
                // The exception is logged and false is returned; a plain failure of the wininet
                // call returns false without a log entry.
                WriteLog.Write("ProxyHelper.InternetSetOption", ex);
                return false;
            }
            finally
            {
                // The frees in finally run on success and on exception, so the two ANSI strings
                // and the struct buffer are always released.
                Marshal.FreeHGlobal(info.proxy);
                Marshal.FreeHGlobal(info.proxyBypass);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The proxy set in the Internet Options (IE) registry keys: Item1 whether one is enabled,
        /// Item2 its "host:port".
        /// </summary>
        public static Tuple<bool, string> GetIERegeditProxy()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    if (key != null)
                    {
                        object enable = key.GetValue("ProxyEnable");
                        string server = string.Format("{0}", key.GetValue("ProxyServer"));
                        // ProxyEnable is a DWORD and arrives as int; any other type, a 0, or a
                        // blank ProxyServer counts as no proxy. string.Format turns a missing
                        // ProxyServer into "".
                        if (enable is int && (int)enable == 1 && !string.IsNullOrWhiteSpace(server))
                        {
                            return new Tuple<bool, string>(true, server);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("ProxyHelper.GetIERegeditProxy", ex);
            }
            return new Tuple<bool, string>(false, string.Empty);
        }
    }
}

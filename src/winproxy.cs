/*
 * Writes the current user's Internet Settings proxy values to the registry, then tells WinINet the
 * settings changed so running applications reload them.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace SSLSpeedy
{
    class winproxy
    {
        public const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
        public const int INTERNET_OPTION_REFRESH = 37;

        //导入wininet.dll
        [DllImport("wininet.dll")]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// 导入注册表，完成对IE代理的设置
        /// </summary>
        /// <param name="proxyhost">代理地址</param>
        /// <param name="proxyEnabled">是否启动代理</param>
        internal void setProxy(string proxyhost, bool proxyEnabled)
        {
            // The address is written even when disabling, so only ProxyEnable toggles between 1
            // and 0.
            Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer", proxyhost);
            Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable", proxyEnabled ? 1 : 0);

            //刷新IE浏览器选项
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
            // SETTINGS_CHANGED must come before REFRESH, and the null handle applies both to the
            // whole process.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
        }

    }
}

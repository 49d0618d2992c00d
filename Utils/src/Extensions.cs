/*
 * Extension helpers that copy a SecureString into a plain string, join a relative suffix onto a
 * base Uri, and bring a WPF window to the front.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

namespace Utils
{
    public static class Extensions
    {
        public static string ToPlainString(this SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            // The characters are copied into unmanaged memory, and the finally block zeroes that
            // copy before freeing it, even when building the managed string throws.
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Appends the suffix to the path of the base address; a query in the suffix is kept.
        /// </summary>
        public static Uri Combine(this Uri baseUri, string suffix)
        {
            return new Uri(baseUri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/" + suffix.TrimStart('/'));
        }

        public static void BringToForeground(this Window window)
        {
            // Show comes first so a hidden window becomes visible. A minimized window is restored
            // before Activate gives it focus.
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
        }
    }
}

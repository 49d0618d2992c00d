/*
 * One key-value pair of user input passed with a toast activation, marshalled as two
 * wide-character strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Toast.Internal
{
    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}

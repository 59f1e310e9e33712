/*
 * Reads the last write time of a registry key through P/Invoke into advapi32.
 * GetRegKeyLastWriteTime splits a path such as "HKEY_LOCAL_MACHINE\SOFTWARE\X" into its hive name
 * and subkey, wraps the predefined hive value in a SafeRegistryHandle, opens the subkey for
 * reading, asks RegQueryInfoKey for the key's FILETIME and converts that to a local DateTime. Both
 * handles are closed in a finally block. SafeRegistryHandle frees its handle through RegCloseKey.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System;
using USBFT.ViewModel;

namespace USBFT.Model
{
    class Reg : ViewModelBase
    {
        /// <summary>
        /// The hive constants are cast with unchecked because 0x80000000 exceeds int.MaxValue. new
        /// IntPtr(int) then sign-extends, so on 64-bit the value becomes 0xFFFFFFFF80000000, which
        /// is the form Windows uses for predefined keys.
        /// </summary>
        static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_SET_VALUE = 0x0002;
        private const int KEY_CREATE_SUB_KEY = 0x0004;
        private const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        private const int KEY_NOTIFY = 0x0010;
        private const int KEY_CREATE_LINK = 0x0020;
        private const int KEY_WRITE = 0x00020000 | KEY_SET_VALUE | KEY_CREATE_SUB_KEY;
        /// <summary>
        /// Evaluates to 0x20000 | 0x1 | 0x8 | 0x10 = 0x20019, which is enough to query the key's
        /// info.
        /// </summary>
        private const int KEY_READ = 0x00020000 | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY;
        private const int KEY_ALL_ACCESS = 0x000F0000 | KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY | KEY_CREATE_LINK;

        /// <summary>
        /// CharSet.Auto selects the Unicode entry point on NT-based Windows.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegOpenKeyEx(SafeRegistryHandle hKey, string lpSubKey, uint ulOptions, uint samDesired, out SafeRegistryHandle hkResult);

        /// <summary>
        /// Output arrays that are passed as null are not filled. The two-element lpftLastWriteTime
        /// receives the FILETIME with the low half first and the high half second.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryInfoKey(SafeRegistryHandle hKey,
                   [Out] StringBuilder lpClass, uint[] lpcbClass, IntPtr lpReserved_MustBeZero, ref uint lpcSubKeys,
                   uint[] lpcbMaxSubKeyLen, uint[] lpcbMaxClassLen, ref uint lpcValues, uint[] lpcbMaxValueNameLen,
                   uint[] lpcbMaxValueLen, uint[] lpcbSecurityDescriptor, uint[] lpftLastWriteTime);


        public static DateTime GetRegKeyLastWriteTime(string regkeyname)
        {
            // "HKEY_CURRENT_USER\Software\A" splits into the root "HKEY_CURRENT_USER" and the
            // subkey "Software\A". A path with no backslash gives an empty subkey, which makes
            // RegOpenKeyEx open the hive itself.
            string[] keyarr = regkeyname.Split('\\');
            string root = keyarr[0];
            string[] subkeyarr = new string[keyarr.Length - 1];
            Array.Copy(keyarr, 1, subkeyarr, 0, subkeyarr.Length);
            string subkeyname = String.Join("\\", subkeyarr);

            SafeRegistryHandle hkr = null;

            // The match is case-sensitive; a root that matches no case leaves hkr null.
            switch(root)
            {
                case "HKEY_CLASSES_ROOT":
                    // With ownsHandle set to true, closing hkr in the finally block calls
                    // RegCloseKey on the predefined hive value.
                    hkr = new SafeRegistryHandle(HKEY_CLASSES_ROOT, true);
                    break;
                case "HKEY_CURRENT_USER":
                    hkr = new SafeRegistryHandle(HKEY_CURRENT_USER, true);
                    break;
                case "HKEY_LOCAL_MACHINE":
                    hkr = new SafeRegistryHandle(HKEY_LOCAL_MACHINE, true);
                    break;
                case "HKEY_USERS":
                    hkr = new SafeRegistryHandle(HKEY_USERS, true);
                    break;
                case "HKEY_PERFORMANCE_DATA":
                    hkr = new SafeRegistryHandle(HKEY_PERFORMANCE_DATA, true);
                    break;
                case "HKEY_CURRENT_CONFIG":
                    hkr = new SafeRegistryHandle(HKEY_CURRENT_CONFIG, true);
                    break;
                case "HKEY_DYN_DATA":
                    hkr = new SafeRegistryHandle(HKEY_DYN_DATA, true);
                    break;
            }

            SafeRegistryHandle hkresult = null;

            try
            {
                // The first argument, 0, is the reserved options value; KEY_READ supplies the
                // access RegQueryInfoKey needs.
                RegOpenKeyEx(hkr, subkeyname, 0, KEY_READ, out hkresult);

                uint subkeycount = 0, valuecount = 0;
                uint[] lastwritetime = new uint[2];

                RegQueryInfoKey(hkresult, null, null, IntPtr.Zero, ref subkeycount,
                               null, null, ref valuecount, null, null, null, lastwritetime);

                // A FILETIME counts 100-nanosecond intervals since 1601 UTC. The high half is
                // shifted left by 32 and the low half added, so high 1 and low 0 give 4294967296.
                // FromFileTime then converts that count to local time.
                return DateTime.FromFileTime(((long)lastwritetime[1] << 32) + lastwritetime[0]);
            }
            finally
            {
                // Closing happens even when a call throws, for the opened key and the hive handle.
                if (hkresult != null && !hkresult.IsClosed)
                    hkresult.Close();
                if (hkr != null && !hkr.IsClosed)
                    hkr.Close();
            }
        }
    }

    /// <summary>
    /// Represents a wrapper class for a registry handle.
    /// </summary>
    public sealed class SafeRegistryHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SafeRegistryHandle"/> class.         
        /// </summary>
        public SafeRegistryHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SafeRegistryHandle"/> class.
        /// </summary>
        /// <param name="preexistingHandle">Object that represents the pre-existing handle to use.</param>
        /// <param name="ownsHandle"> 
        /// <c>true</c> to reliably let <see cref="SafeHandle"/> release the handle during the 
        /// finalization phase; otherwise, <c>false</c> (not recommended).
        /// </param>
        public SafeRegistryHandle(IntPtr preexistingHandle, bool ownsHandle)
            : base(ownsHandle)
        {
            // Stores the raw value as is; when the handle is owned, ReleaseHandle frees it later.
            SetHandle(preexistingHandle);
        }

        [DllImport("advapi32.dll")]
        private static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Executes the code required to free the handle.
        /// </summary>
        /// <returns><c>true</c> if the handle is released successfully; Otherwise, returns <c>false</c>.</returns>
        protected override bool ReleaseHandle()
        {
            // RegCloseKey returns 0 (ERROR_SUCCESS) on success, and that is reported as true.
            return (RegCloseKey(handle) == 0);
        }
    }
}

/*
 * Writes, reads and enumerates registry values under a hive chosen by RegutilKeys and a
 * backslash-separated path. Each method opens the path one segment at a time, keeping each opened
 * key in an array. It then closes them from the deepest upward, leaving the root hive open.
 */
namespace OptimaSDKLib.Utils
{
    using System;
    using System.Collections;
    using Microsoft.Win32;

    /// <summary>
    /// Summary description for RegUtil.
    /// </summary>
    public class RegUtil
    {
        public const int REG_ERR_NULL_REFERENCE = 12;
        public const int REG_ERR_SECURITY = 13;
        public const int REG_ERR_UNKNOWN = 14;

        private readonly char[] delimit = { '\\' };

        /// <summary>
        /// Returns 0 on success, REG_ERR_NULL_REFERENCE or REG_ERR_SECURITY for those two failures;
        /// other exceptions propagate.
        /// </summary>
        public int WriteToReg(RegutilKeys Key, string RegPath, string KeyName, object KeyValue)
        {
            string[] reg_dirs = RegPath.Split(delimit);
            RegistryKey[] key = new RegistryKey[RegPath.Length + 1];
            key[0] = SelectKey(Key);
            for (int i = 0; i < reg_dirs.Length; i++)
            {
                // Each segment is opened writable and created when missing, so writing can build
                // the whole path, e.g. "Software\\A\\B".
                key[i + 1] = key[i].OpenSubKey(reg_dirs[i], true); // key Writing is true
                if (key[i + 1] == null) // Tworzymy rejestr, jeśli ścieżka jest niepoprawna.
                    key[i + 1] = key[i].CreateSubKey(reg_dirs[i]);
            }
            try
            {
                key[reg_dirs.Length].SetValue(KeyName, KeyValue);
            }
            catch (NullReferenceException)
            {
                return (REG_ERR_NULL_REFERENCE);
            }
            catch (UnauthorizedAccessException)
            {
                return (REG_ERR_SECURITY);
            }
            finally
            {
                // Only opened subkeys are closed; index 0 is the shared root hive.
                for (int i = reg_dirs.Length; i > 0; i--)
                    key[i]?.Close();
            }
            return (0);
        }
        /// <summary>
        /// A missing segment stops the walk, so the value is read only when the full path exists;
        /// otherwise DefaultValue is returned.
        /// </summary>
        public object ReadFromRegistry(RegutilKeys Key, string RegPath, string KeyName, object DefaultValue)
        {
            object result = null;
            string[] reg_dirs = RegPath.Split(delimit);
            RegistryKey[] key = new RegistryKey[RegPath.Length + 1];
            key[0] = SelectKey(Key);
            for (int i = 0; i < reg_dirs.Length; i++)
            {
                key[i + 1] = key[i].OpenSubKey(reg_dirs[i]);
                if (key[i + 1] == null)
                    break;
                if (i == reg_dirs.Length - 1)
                    result = key[i + 1].GetValue(KeyName, DefaultValue);
            }
            for (int i = reg_dirs.Length; i > 0; i--)
                key[i]?.Close();
            // Also covers a value that exists but reads as null.
            if (result == null)
                result = DefaultValue;
            return (result);
        }
        /// <summary>
        /// Returns the values (not the names) of the final key, or an empty list when any segment
        /// is missing.
        /// </summary>
        public ArrayList GetEnumValFromRegistry(RegutilKeys Key, string RegPath)
        {
            string[] reg_dirs = RegPath.Split(delimit);
            ArrayList result = new ArrayList();

            RegistryKey[] key = new RegistryKey[RegPath.Length + 1];
            key[0] = SelectKey(Key);
            for (int i = 0; i < reg_dirs.Length; i++)
            {
                key[i + 1] = key[i].OpenSubKey(reg_dirs[i]);
                if (key[i + 1] == null)
                    break;

                if (i == reg_dirs.Length - 1)
                {
                    string[] val_names = key[i + 1].GetValueNames();
                    for (int j = 0; j < val_names.Length; j++)
                        result.Add(key[i + 1].GetValue(val_names[j]));
                }
            }
            for (int i = reg_dirs.Length; i > 0; i--)
                key[i]?.Close();

            return (result);
        }
        /// <summary>
        /// Any unlisted enum value falls back to HKEY_CURRENT_USER.
        /// </summary>
        private RegistryKey SelectKey(RegutilKeys Key)
        {
            switch (Key)
            {
                case RegutilKeys.HKCR:
                    return (Registry.ClassesRoot);
                case RegutilKeys.HKCU:
                    return (Registry.CurrentUser);
                case RegutilKeys.HKLM:
                    return (Registry.LocalMachine);
                case RegutilKeys.HKU:
                    return (Registry.Users);
                case RegutilKeys.HKCC:
                    return (Registry.CurrentConfig);
            }
            return (Registry.CurrentUser);
        }
    }
}

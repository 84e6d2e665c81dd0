/*
 * Registry helpers that walk a path of subkey names below a root key supplied by the caller.
 * SetValue opens or creates each level writable and then writes one value. GetValue reads one
 * value and reports whether it was found. Handles opened along the way are closed, while the
 * caller's root key is left open. Both methods return false when the final write or read fails.
 */
using System;
using Microsoft.Win32;

namespace DoPatch.Tools
{
    /// <summary>
    /// 登錄檔工具類
    /// </summary>
    public static class RegistTool
    {
        /// <summary>
        /// 判斷登錄檔path結尾檔名是否存在
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static bool IsRegeditExist(RegistryKey key, string pathName)
        {
            bool exist = false;
            // The comparison is ordinal, so a name that differs only in case is not found here.
            // The caller then uses CreateSubKey, which opens the existing key.
            string[] subkeyNames = key.GetSubKeyNames();
            foreach (String keyName in subkeyNames)
            {
                if (keyName == pathName)
                {
                    exist = true;
                    return exist;
                }
            }
            return exist;
        }

        public static RegistryKey SafeOpenRegedit(RegistryKey key, string pathName)
        {
            RegistryKey procKey = null;
            if (IsRegeditExist(key, pathName))
            {
                // Opened writable so that SetValue can write to it.
                procKey = key.OpenSubKey(pathName, true);
            }
            else
            {
                procKey = key.CreateSubKey(pathName);
            }

            return procKey;
        }

        public static bool SetValue(RegistryKey headKey, string path, string Key, object Value)
        {
            bool success = false;

            // PathTool.PathSplit yields the subkey names; an empty result writes the value
            // straight onto headKey.
            string[] tokens = PathTool.PathSplit(path);

            RegistryKey procKey = headKey;

            for (int i = 0; i < tokens.Length; i++)
            {
                RegistryKey subKey = SafeOpenRegedit(procKey,tokens[i]);
                // Each handle opened on the way is closed once its subkey is open.
                if (procKey != headKey)
                {
                    procKey.Close();
                }
                procKey = subKey;
            }
            try
            {
                procKey.SetValue(Key, Value);
                success = true;
            }
            catch
            { 
            }
            finally
            {
                if (procKey != headKey)
                {
                    procKey.Close();
                }
            }
            return success;
        }

        public static bool GetValue(RegistryKey headKey, string path, string Key , out Object Value)
        {
            bool success = false;
            Value = null;
            string[] tokens = PathTool.PathSplit(path);

            RegistryKey procKey = headKey;

            try
            {
                // Reading opens each key read-only and creates none; a missing key reads as not
                // found.
                for (int i = 0; i < tokens.Length && procKey != null; i++)
                {
                    RegistryKey subKey = procKey.OpenSubKey(tokens[i]);
                    if (procKey != headKey)
                    {
                        procKey.Close();
                    }
                    procKey = subKey;
                }
                // The default argument acts as a marker for absence, so a missing value returns
                // false. A stored string equal to the marker also reads as not found.
                Value = procKey == null ? "_NotFind" : procKey.GetValue(Key,"_NotFind");
                if (Value is string && (string)Value == "_NotFind")
                {
                    success = false;
                }else
                {
                    success = true;
                }
            }
            catch
            { 
            }
            finally
            {
                if (procKey != null && procKey != headKey)
                {
                    procKey.Close();
                }
            }
            
            return success;
        }

    }
}

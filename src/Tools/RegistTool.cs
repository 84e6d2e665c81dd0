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
        public static bool IsRegeditExit(RegistryKey key, string pathName)
        {
            bool exit = false;
            string[] subkeyNames;
            subkeyNames = key.GetSubKeyNames();
            foreach (String keyName in subkeyNames)
            {
                if (keyName == pathName)
                {
                    exit = true;
                    return exit;
                }
            }
            return exit;
        }

        public static RegistryKey SafeOpenRegedit(RegistryKey key, string pathName)
        {
            RegistryKey procKey = null;
            if (IsRegeditExit(key, pathName))
            {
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

            string[] tokens = PathTool.PathSplit(path);

            RegistryKey procKey = headKey;

            for (int i = 0; i < tokens.Length; i++)
            {
                procKey = SafeOpenRegedit(procKey,tokens[i]);
            }
            try
            {
                procKey.SetValue(Key, Value);
                success = true;
            }
            catch
            { 
            }
            return success;
        }

        public static bool GetValue(RegistryKey headKey, string path, string Key , out Object Value)
        {
            bool success = false;
            Value = null;
            string[] tokens = PathTool.PathSplit(path);

            RegistryKey procKey = headKey;

            for (int i = 0; i < tokens.Length; i++)
            {
                procKey = SafeOpenRegedit(procKey,tokens[i]);
            }
            try
            {
                Value = procKey.GetValue(Key,"_NotFind");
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
            
            return success;
        }

    }
}

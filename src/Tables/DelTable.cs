using System;
using System.Collections.Generic;
using System.IO;
using DoPatch.Tools;

namespace DoPatch.Tables
{
    /// <summary>
    /// Parses the settings file line by line into web addresses, download limits and a list of
    /// paths to delete.
    /// </summary>
    public class DelTable
    {
        /// <summary>
        /// Each prefix includes its trailing " : ", so a value is everything after it and a line
        /// without the space is ignored.
        /// </summary>
        const string str_WEB_ADDRESS = "WEB_ADDRESS : ";
        const string str_SEMI_WEB_ADDRESS = ";WEB_ADDRESS : ";

        const string str_WEB_ADDRESS_2 = "WEB_ADDRESS_2 : ";

        const string str_WEB_ADDRESS_PATCH = "WEB_ADDRESS_PATCH : ";

        const string str_WEB_ADDRESS_SECOND = "WEB_ADDRESS_SECOND : ";
        const string str_SEMI_WEB_ADDRESS_SECOND = ";WEB_ADDRESS_SECOND : ";

        const string str_WEB_ADDRESS_REGISTER = "WEB_ADDRESS_REGISTER : ";

        const string str_MAX_DOWNLOAD_MB ="MAX_DOWNLOAD_MB : ";

        const string str_MAX_DOWNLOAD_LARGE_MB = "MAX_DOWNLOAD_LARGE_MB : ";

        const string str_DOWNLOAD_LARGE_STARTPATCH_MB = "DOWNLOAD_LARGE_STARTPATCH_MB : ";

        const string str_DOWNLOAD_EMPTY = "DOWNLOAD_EMPTY : ";
        const string str_DOWNLOAD_FORCE = "DOWNLOAD_FORCE : ";

        const string str_DelPath = ".\\";

        public DelTable(string delPath)
        {
            StreamReader streamReader = null;
            System.IO.Stream compressed = null;

            // A file name ending in Z or z is LZSS-compressed and is decoded to a stream first. An
            // empty path throws here.
            bool isCompressd = delPath.Substring(delPath.Length - 1).ToUpper() == "Z";

            try
            {
                if (isCompressd)
                {
                    // If decoding fails, streamReader stays null and the ReadLine below throws
                    // NullReferenceException, which is logged and rethrown.
                    if (LZSS.Instance.DecodeToStream(delPath, out compressed))
                    {
                        streamReader = new StreamReader(compressed);
                    }
                    else
                    {
                        PatchDebug.LogWarning("於讀取CRC表格時解壓失敗");
                    }
                }
                else
                {
                    streamReader = new StreamReader(delPath);
                }
                string tempData = "";
                while ((tempData = streamReader.ReadLine()) != null)
                {
                    if (tempData == "")
                    {
                        continue;
                    }

                    //刪除檔案清單
                    if (tempData.Length >= str_DelPath.Length && tempData.Substring(0, str_DelPath.Length) == str_DelPath)
                    {
                        string tempStr = tempData.Substring(str_DelPath.Length);

                        // DelectList stays null when the file has no delete lines, so callers must
                        // check for null and not just for an empty list.
                        if (_DelectList == null)
                        {
                            _DelectList = new List<string>();
                        }

                        _DelectList.Add(tempStr);
                        continue;
                    }

                    //設定WEB位置
                    if (tempData.Length >= str_WEB_ADDRESS.Length && tempData.Substring(0, str_WEB_ADDRESS.Length) == str_WEB_ADDRESS)
                    {
                        _WEB_ADDRESS = tempData.Substring(str_WEB_ADDRESS.Length);
                        continue;
                    }

                    // Lines starting with ";" are their own keys, kept apart from the plain
                    // address, not dropped as comments.
                    if (tempData.Length >= str_SEMI_WEB_ADDRESS.Length && tempData.Substring(0, str_SEMI_WEB_ADDRESS.Length) == str_SEMI_WEB_ADDRESS)
                    {
                        _SEMI_WEB_ADDRESS = tempData.Substring(str_SEMI_WEB_ADDRESS.Length);
                        continue;
                    }

                    if (tempData.Length >= str_WEB_ADDRESS_2.Length && tempData.Substring(0, str_WEB_ADDRESS_2.Length) == str_WEB_ADDRESS_2)
                    {
                        _WEB_ADDRESS_2 = tempData.Substring(str_WEB_ADDRESS_2.Length);
                        continue;
                    }

                    if (tempData.Length >= str_WEB_ADDRESS_PATCH.Length && tempData.Substring(0, str_WEB_ADDRESS_PATCH.Length) == str_WEB_ADDRESS_PATCH)
                    {
                        _WEB_ADDRESS_PATCH = tempData.Substring(str_WEB_ADDRESS_PATCH.Length);
                        continue;
                    }

                    //設定WEB位置(第2伺服器)
                    if (tempData.Length >= str_WEB_ADDRESS_SECOND.Length && tempData.Substring(0, str_WEB_ADDRESS_SECOND.Length) == str_WEB_ADDRESS_SECOND)
                    {
                        _WEB_ADDRESS_SECOND = tempData.Substring(str_WEB_ADDRESS_SECOND.Length);
                        continue;
                    }

                    if (tempData.Length >= str_SEMI_WEB_ADDRESS_SECOND.Length && tempData.Substring(0, str_SEMI_WEB_ADDRESS_SECOND.Length) == str_SEMI_WEB_ADDRESS_SECOND)
                    {
                        _SEMI_WEB_ADDRESS_SECOND = tempData.Substring(str_SEMI_WEB_ADDRESS_SECOND.Length);
                        continue;
                    }

                    //設定WEB位置(帳號申請)
                    if (tempData.Length >= str_WEB_ADDRESS_REGISTER.Length && tempData.Substring(0, str_WEB_ADDRESS_REGISTER.Length) == str_WEB_ADDRESS_REGISTER)
                    {
                        _WEB_ADDRESS_REGISTER = tempData.Substring(str_WEB_ADDRESS_REGISTER.Length);
                        continue;
                    }

                    //設定下載最大MB數(必須大於此值)
                    if (tempData.Length >= str_MAX_DOWNLOAD_MB.Length && tempData.Substring(0, str_MAX_DOWNLOAD_MB.Length) == str_MAX_DOWNLOAD_MB)
                    {
                        // The value must be a plain integer. Any other text throws FormatException
                        // and the whole table fails.
                        _MAX_DOWNLOAD_MB = Convert.ToInt32( tempData.Substring(str_MAX_DOWNLOAD_MB.Length));
                        continue;
                    }

                    //設定下載最大MB數(必須大於此值)
                    if (tempData.Length >= str_MAX_DOWNLOAD_LARGE_MB.Length && tempData.Substring(0, str_MAX_DOWNLOAD_LARGE_MB.Length) == str_MAX_DOWNLOAD_LARGE_MB)
                    {
                        _MAX_DOWNLOAD_LARGE_MB = Convert.ToInt32(tempData.Substring(str_MAX_DOWNLOAD_LARGE_MB.Length));
                        continue;
                    }

                    if (tempData.Length >= str_DOWNLOAD_LARGE_STARTPATCH_MB.Length && tempData.Substring(0, str_DOWNLOAD_LARGE_STARTPATCH_MB.Length) == str_DOWNLOAD_LARGE_STARTPATCH_MB)
                    {
                        _DOWNLOAD_LARGE_STARTPATCH_MB = Convert.ToInt32(tempData.Substring(str_DOWNLOAD_LARGE_STARTPATCH_MB.Length));
                        continue;
                    }


                    //設定下載時若大於3G的檔案則改為1
                    if (tempData.Length >= str_DOWNLOAD_EMPTY.Length && tempData.Substring(0, str_DOWNLOAD_EMPTY.Length) == str_DOWNLOAD_EMPTY)
                    {
                        // DOWNLOAD_EMPTY and DOWNLOAD_FORCE are kept as raw strings. Keys that
                        // never appear stay null, and missing integers stay 0.
                        _DOWNLOAD_EMPTY = tempData.Substring(str_DOWNLOAD_EMPTY.Length);
                        continue;
                    }

                    //設定下載時強制全部下載
                    if (tempData.Length >= str_DOWNLOAD_FORCE.Length && tempData.Substring(0, str_DOWNLOAD_FORCE.Length) == str_DOWNLOAD_FORCE)
                    {
                        _DOWNLOAD_FORCE = tempData.Substring(str_DOWNLOAD_FORCE.Length);
                        continue;
                    }
                }
            }
            catch (Exception excp)
            {
                PatchDebug.LogWarning(excp.Message);
                throw excp;
            }
            finally
            {
                // The reader is closed before the decoded stream, since the reader sits on top of
                // it.
                if (streamReader != null)
                {
                    streamReader.Close();
                }

                if (compressed != null)
                {
                    compressed.Close();
                }
            }
        }

        string _WEB_ADDRESS;
        public string WEB_ADDRESS
        { get { return _WEB_ADDRESS; } }

        string _SEMI_WEB_ADDRESS;
        public string SEMI_WEB_ADDRESS
        { get { return _SEMI_WEB_ADDRESS; } }

        string _WEB_ADDRESS_2;
        public string WEB_ADDRESS_2
        { get { return _WEB_ADDRESS_2; } }

        string _WEB_ADDRESS_PATCH;
        public string WEB_ADDRESS_PATCH
        { get { return _WEB_ADDRESS_PATCH; } }

        string _WEB_ADDRESS_SECOND;
        public string WEB_ADDRESS_SECOND
        { get { return _WEB_ADDRESS_SECOND; } }

        string _SEMI_WEB_ADDRESS_SECOND;
        public string SEMI_WEB_ADDRESS_SECOND
        { get { return _SEMI_WEB_ADDRESS_SECOND; } }

        string _WEB_ADDRESS_REGISTER;
        public string WEB_ADDRESS_REGISTER
        { get { return _WEB_ADDRESS_REGISTER; } }

        int _MAX_DOWNLOAD_MB;
        public int MAX_DOWNLOAD_MB
        { get { return _MAX_DOWNLOAD_MB; } }

        int _MAX_DOWNLOAD_LARGE_MB;
        public int MAX_DOWNLOAD_LARGE_MB
        { get { return _MAX_DOWNLOAD_LARGE_MB; } }

        int _DOWNLOAD_LARGE_STARTPATCH_MB;
        public int DOWNLOAD_LARGE_STARTPATCH_MB
        { get { return _DOWNLOAD_LARGE_STARTPATCH_MB; } }

        string _DOWNLOAD_EMPTY;
        public string DOWNLOAD_EMPTY
        { get { return _DOWNLOAD_EMPTY; } }

        string _DOWNLOAD_FORCE;
        public string DOWNLOAD_FORCE
        { get { return _DOWNLOAD_FORCE; } }

        List<string> _DelectList;
        public List<string> DelectList
        { get { return _DelectList; } }
    }
}

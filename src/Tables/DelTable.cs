/*
 * Reads a line-based settings file into read-only properties and a list of files to delete,
 * decoding it first through LZSS.Instance when its path ends in z or Z. The constructor does all
 * the work: it opens a reader over either the decoded stream or the plain file, then tests each
 * non-empty line against a fixed set of prefixes. For the first prefix that matches, it stores the
 * text after it. A repeated key overwrites the earlier value, while delete lines accumulate in
 * order; lines matching no prefix are ignored. Any exception is logged and rethrown after both
 * streams are closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DoPatch.Tools;

namespace DoPatch.Tables
{
    public class DelTable
    {
        /// <summary>
        /// Each key ends in a space, colon and space right after its name, so no key is the start
        /// of another: "WEB_ADDRESS : " and "WEB_ADDRESS_2 : " differ at the twelfth character. The
        /// if chain below therefore gives the same result in any order.
        /// </summary>
        const string str_WEB_ADDRESS = "WEB_ADDRESS : ";
        /// <summary>
        /// Lines that begin with a semicolon before the key are not skipped as comments; they fill
        /// separate SEMI_ properties of their own.
        /// </summary>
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

        /// <summary>
        /// Lines starting with a dot and a backslash are delete entries; the two characters are cut
        /// off, so a line .\data\a.bin is stored as data\a.bin.
        /// </summary>
        const string str_DelPath = ".\\";

        public DelTable(string delPath)
        {
            StreamReader streamReader = null;
            System.IO.Stream decoded = null;

            // Only the last character decides the format, compared case-insensitively. An empty
            // path makes Substring throw here, before the try, so that failure is not logged.
            bool isCompressed = delPath.Substring(delPath.Length - 1).ToUpper() == "Z";

            try
            {
                if (isCompressed)
                {
                    // DecodeToStream reports success by its return value and hands back the
                    // decoded stream through decoded, which the finally block closes.
                    if (LZSS.Instance.DecodeToStream(delPath, out decoded))
                    {
                        streamReader = new StreamReader(decoded);
                    }
                    else
                    {
                        PatchDebug.LogWarning("於讀取CRC表格時解壓失敗");
                    }
                }
                else
                {
                    // The plain file is opened with StreamReader's default UTF-8 decoding and
                    // byte-order-mark detection.
                    streamReader = new StreamReader(delPath);
                }
                string line = "";
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Only fully empty lines are skipped here; a line of spaces matches no prefix
                    // below and is dropped by falling through.
                    if (line == "")
                    {
                        continue;
                    }

                    //刪除檔案清單
                    if (line.Length >= str_DelPath.Length && line.Substring(0, str_DelPath.Length) == str_DelPath)
                    {
                        string delFile = line.Substring(str_DelPath.Length);

                        // DeleteList stays null when the file has no delete lines, so callers must
                        // check for null and not just for an empty list.
                        if (_DeleteList == null)
                        {
                            _DeleteList = new List<string>();
                        }

                        // Delete entries keep file order and duplicates, since each matching line
                        // is appended.
                        _DeleteList.Add(delFile);
                        continue;
                    }

                    //設定WEB位置
                    if (line.Length >= str_WEB_ADDRESS.Length && line.Substring(0, str_WEB_ADDRESS.Length) == str_WEB_ADDRESS)
                    {
                        // The value is the rest of the line after the prefix, untrimmed; a
                        // repeated key overwrites the earlier value, so the last occurrence wins.
                        _WEB_ADDRESS = line.Substring(str_WEB_ADDRESS.Length);
                        continue;
                    }

                    if (line.Length >= str_SEMI_WEB_ADDRESS.Length && line.Substring(0, str_SEMI_WEB_ADDRESS.Length) == str_SEMI_WEB_ADDRESS)
                    {
                        _SEMI_WEB_ADDRESS = line.Substring(str_SEMI_WEB_ADDRESS.Length);
                        continue;
                    }

                    if (line.Length >= str_WEB_ADDRESS_2.Length && line.Substring(0, str_WEB_ADDRESS_2.Length) == str_WEB_ADDRESS_2)
                    {
                        _WEB_ADDRESS_2 = line.Substring(str_WEB_ADDRESS_2.Length);
                        continue;
                    }

                    if (line.Length >= str_WEB_ADDRESS_PATCH.Length && line.Substring(0, str_WEB_ADDRESS_PATCH.Length) == str_WEB_ADDRESS_PATCH)
                    {
                        _WEB_ADDRESS_PATCH = line.Substring(str_WEB_ADDRESS_PATCH.Length);
                        continue;
                    }

                    //設定WEB位置(第2伺服器)
                    if (line.Length >= str_WEB_ADDRESS_SECOND.Length && line.Substring(0, str_WEB_ADDRESS_SECOND.Length) == str_WEB_ADDRESS_SECOND)
                    {
                        _WEB_ADDRESS_SECOND = line.Substring(str_WEB_ADDRESS_SECOND.Length);
                        continue;
                    }

                    if (line.Length >= str_SEMI_WEB_ADDRESS_SECOND.Length && line.Substring(0, str_SEMI_WEB_ADDRESS_SECOND.Length) == str_SEMI_WEB_ADDRESS_SECOND)
                    {
                        _SEMI_WEB_ADDRESS_SECOND = line.Substring(str_SEMI_WEB_ADDRESS_SECOND.Length);
                        continue;
                    }

                    //設定WEB位置(帳號申請)
                    if (line.Length >= str_WEB_ADDRESS_REGISTER.Length && line.Substring(0, str_WEB_ADDRESS_REGISTER.Length) == str_WEB_ADDRESS_REGISTER)
                    {
                        _WEB_ADDRESS_REGISTER = line.Substring(str_WEB_ADDRESS_REGISTER.Length);
                        continue;
                    }

                    //設定下載最大MB數(必須大於此值)
                    if (line.Length >= str_MAX_DOWNLOAD_MB.Length && line.Substring(0, str_MAX_DOWNLOAD_MB.Length) == str_MAX_DOWNLOAD_MB)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text and
                        // OverflowException outside the int range; either one reaches the catch
                        // below and aborts the whole table.
                        _MAX_DOWNLOAD_MB = Convert.ToInt32( line.Substring(str_MAX_DOWNLOAD_MB.Length));
                        continue;
                    }

                    //設定下載最大MB數(必須大於此值)
                    if (line.Length >= str_MAX_DOWNLOAD_LARGE_MB.Length && line.Substring(0, str_MAX_DOWNLOAD_LARGE_MB.Length) == str_MAX_DOWNLOAD_LARGE_MB)
                    {
                        _MAX_DOWNLOAD_LARGE_MB = Convert.ToInt32(line.Substring(str_MAX_DOWNLOAD_LARGE_MB.Length));
                        continue;
                    }

                    if (line.Length >= str_DOWNLOAD_LARGE_STARTPATCH_MB.Length && line.Substring(0, str_DOWNLOAD_LARGE_STARTPATCH_MB.Length) == str_DOWNLOAD_LARGE_STARTPATCH_MB)
                    {
                        _DOWNLOAD_LARGE_STARTPATCH_MB = Convert.ToInt32(line.Substring(str_DOWNLOAD_LARGE_STARTPATCH_MB.Length));
                        continue;
                    }


                    //設定下載時若大於3G的檔案則改為1
                    if (line.Length >= str_DOWNLOAD_EMPTY.Length && line.Substring(0, str_DOWNLOAD_EMPTY.Length) == str_DOWNLOAD_EMPTY)
                    {
                        // DOWNLOAD_EMPTY and DOWNLOAD_FORCE are kept as raw text; interpreting
                        // them is up to the caller.
                        _DOWNLOAD_EMPTY = line.Substring(str_DOWNLOAD_EMPTY.Length);
                        continue;
                    }

                    //設定下載時強制全部下載
                    if (line.Length >= str_DOWNLOAD_FORCE.Length && line.Substring(0, str_DOWNLOAD_FORCE.Length) == str_DOWNLOAD_FORCE)
                    {
                        _DOWNLOAD_FORCE = line.Substring(str_DOWNLOAD_FORCE.Length);
                        continue;
                    }
                }
            }
            catch (Exception excp)
            {
                PatchDebug.LogWarning(excp.Message);
                // Because the exception is rethrown, a caller never receives a half-filled table;
                // the finally block still closes the streams first.
                throw excp;
            }
            finally
            {
                // The reader is closed before the decoded stream it wraps; closing the reader
                // already closes that stream, and a second Close on a Stream raises no error.
                if (streamReader != null)
                {
                    streamReader.Close();
                }

                if (decoded != null)
                {
                    decoded.Close();
                }
            }
        }

        /// <summary>
        /// Every string property is null when its key never appears in the file, and every int
        /// property is then 0.
        /// </summary>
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

        List<string> _DeleteList;
        /// <summary>
        /// The getter hands out the table's own list, so changes a caller makes to it are seen by
        /// every other user of this DelTable.
        /// </summary>
        public List<string> DeleteList
        { get { return _DeleteList; } }
    }
}

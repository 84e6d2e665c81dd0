/*
 * Loads login-server settings from a CSV table through CSVTool.OpenReadCSV and answers which
 * address, Unity address and Unity port the client should use. The constructor scans every row by
 * its first cell. A BoolSelectGroup row sets the selection mode, a LoginServer row gives a count
 * and the server rows that follow it, and LoginServer1 or LoginServer2 rows are rejected. A
 * failure while parsing is logged and turned into a CSVException naming the file. The three
 * getters share one switch on the mode. They read entry 0 or the entry at Program.selectedServer,
 * and reset that shared selection to 0 when it is out of range.
 */
using System;
using System.IO;
using DoPatch.Tools;
using DoPatch.PatchException;

namespace DoPatch.Tables
{
    public class LoginServer
    {
        public LoginServer(string loginServerFilePath)
        {
            // OpenReadCSV is called outside the try, so a failure to open or parse the file
            // reaches the caller unchanged rather than as a CSVException.
            string[][] CSVTable = CSVTool.OpenReadCSV(loginServerFilePath);

            try
            {
                _LoginServerTableName = Path.GetFileName(loginServerFilePath);
                // Row 0 is read as a header whose cells 1 to 3 go into Version, StartRow and
                // LastChangeDate; a row with fewer cells, or a StartRow cell that is not an
                // integer, fails here and becomes a CSVException.
                Version = CSVTable[0][1]; //Version目前讀取但沒用到
                StartRow = Convert.ToInt32(CSVTable[0][2]);

                LastChangeDate = CSVTable[0][3]; //LastChangeDate目前讀取但沒用到

                // Every row, header included, is matched on its first cell only; rows whose first
                // cell is no known key, such as the server rows themselves, are passed over.
                for (int i = 0; i < CSVTable.GetLength(0); i++)
                {
                    if (CSVTable[i][0] == "BoolSelectGroup")
                    {
                        // The cast does not check the number: 3 becomes NeedSelectGroup and 7 an
                        // unnamed value, and the getters reject both. With no BoolSelectGroup row
                        // the mode stays SelectFirstServer, the enum's 0.
                        _BoolSelectGroup = (BoolSelectGroupType)Convert.ToInt32(CSVTable[i][1]);
                    }
                    else if (CSVTable[i][0] == "LoginServer")
                    {
                        // Cell 1 is the number of server rows that directly follow this row; for
                        // example a LoginServer row at index 4 with count 2 makes SetLoginServerIP
                        // read rows 5 and 6. A later LoginServer row replaces the array.
                        _LoginServerNum = Convert.ToInt32(CSVTable[i][1]);
                        SetLoginServerIP(CSVTable, i + 1);
                    }
                    else if(CSVTable[i][0] == "LoginServer1")
                    {
                        // These row kinds are rejected outright; the exception is caught below and
                        // reported as an unreadable table.
                        throw new NotSupportedException("LoginServer1");
                    }
                    else if (CSVTable[i][0] == "LoginServer2")
                    {
                        throw new NotSupportedException("LoginServer2");
                    }
                }
            }
            catch (Exception excp)
            {
                PatchDebug.LogWarning("設定LoginServer發生錯誤,錯誤原因:" + excp.Message);
                // The original message goes only to the log; the caller sees a CSVException whose
                // text names the file and asks about a full update.
                throw new CSVException("無法讀取" + loginServerFilePath + "表格，是否嘗試完整更新來修正問題?");
            }
        }

        #region PropertiesFields

        /// <summary>
        /// The getters handle only SelectFirstServer and NeedSelectServer; SelectGroupable,
        /// NeedSelectGroup and any out-of-range value end in NotSupportedException.
        /// </summary>
        public enum BoolSelectGroupType
        {
            SelectFirstServer = 0,
            NeedSelectServer,
            SelectGroupable,
            NeedSelectGroup
        }

        string _LoginServerTableName;
        public string LoginServerTableName
        {
            get { return _LoginServerTableName; }
        }

        string Version;
        int StartRow;
        string LastChangeDate;
        BoolSelectGroupType _BoolSelectGroup;
        public BoolSelectGroupType BoolSelectGroup
        {
            get { return _BoolSelectGroup; }
        }

        int _LoginServerNum;
        public int LoginServerNum
        { get { return _LoginServerNum; } }

        LoginServerInfo[] _LoginServerInfos;
        public LoginServerInfo[] LoginServerInfos
        { get { return _LoginServerInfos; } }
        #endregion

        /// <summary>
        /// Holds one server row: the name from cell 1 and the whole address text from cell 2, plus
        /// two pieces split out of that text.
        /// </summary>
        public struct LoginServerInfo
        {
            public LoginServerInfo(string ServerName, string ServerIP)
            {
                _ServerName = ServerName;
                _ServerIP = ServerIP;

                // The text is split on single spaces, and the zero-based pieces 2 and 3 become the
                // Unity address and port: "p0 p1 p2 p3" gives p2 and p3. Two spaces in a row yield
                // an empty piece and shift the positions. Fewer than four pieces throw
                // IndexOutOfRangeException, which the table constructor turns into a CSVException.
                string[] splitByIP = ServerIP.Split(' ');

                _UnityServerIP = splitByIP[2];
                _UnityServerPort = splitByIP[3];
            }

            string _ServerName;
            string _ServerIP;
            string _UnityServerIP;
            string _UnityServerPort;

            public string ServerName
            { get { return _ServerName; } }

            public string ServerIP
            { get { return _ServerIP; } }

            public string UnityServerIP
            { get { return _UnityServerIP; } }

            public string UnityServerPort
            { get { return _UnityServerPort; } }
        }

        void SetLoginServerIP(string[][] CSVTable, int startRow)
        {

            // The array length comes straight from the count. A count of 0 leaves an empty array
            // that the getters cannot index, a negative count throws OverflowException, and a
            // count larger than the rows left in the table throws while reading.
            _LoginServerInfos = new LoginServerInfo[_LoginServerNum];

            for (int i = 0; i < _LoginServerNum; i++)
            {
                // Row startRow + i supplies cell 1 as the server name and cell 2 as the address
                // text.
                _LoginServerInfos[i] = new LoginServerInfo(CSVTable[startRow + i][1], CSVTable[startRow + i][2]);
            }
        }

        //當ServerGroup為...使0號為預設連線ip
        public string GetLoginServerIP()
        {
            string result = string.Empty;
            // The mode decides which entry is used: SelectFirstServer takes entry 0,
            // NeedSelectServer takes the entry at the shared Program.selectedServer.
            switch (BoolSelectGroup)
            {
                case BoolSelectGroupType.SelectFirstServer:
                    try
                    {
                        // With an empty array the index throws; the catch logs the array length
                        // and rethrows.
                        result = LoginServerInfos[0].ServerIP;
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:"  + excp.Message 
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + "0");
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectServer:
                    try
                    {
                        // An out-of-range selection is not an error. With 3 entries and
                        // selectedServer 5, the test 3 > 5 fails, so the shared selection is reset
                        // to 0 and entry 0 is returned. The reset also affects later calls to the
                        // other two getters.
                        if (LoginServerInfos.Length > Program.selectedServer)
                        {
                            result = LoginServerInfos[Program.selectedServer].ServerIP;
                        }
                        else
                        {
                            PatchDebug.LogWarning("GetLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" 
                                + "LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                                + "，指定位置為 " + Program.selectedServer.ToString()
                                + "因此改為預設0號");
                            Program.SetSelectedServer(0);
                            result = LoginServerInfos[0].ServerIP;
                        }
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" + excp.Message
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + Program.selectedServer.ToString());
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectGroup:
                default:
                    PatchDebug.LogWarning("GetLoginServerIP發生錯誤，BoolSelectGroup的模式不正確或尚未實作，目前模式為:" + BoolSelectGroup.ToString());
                    throw new NotSupportedException(BoolSelectGroup.ToString());
            }

            return result;
        }

        /// <summary>
        /// Same selection rules as GetLoginServerIP, including the reset of Program.selectedServer,
        /// but returns the third space-separated piece of the address text.
        /// </summary>
        public string GetUnityLoginServerIP()
        {
            string result = string.Empty;
            switch (BoolSelectGroup)
            {
                case BoolSelectGroupType.SelectFirstServer:
                    try
                    {
                        result = LoginServerInfos[0].UnityServerIP;
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetUnityLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" + excp.Message
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + "0");
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectServer:
                    try
                    {
                        if (LoginServerInfos.Length > Program.selectedServer)
                        {
                            result = LoginServerInfos[Program.selectedServer].UnityServerIP;
                        }
                        else
                        {
                            PatchDebug.LogWarning("GetUnityLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:"
                                + "LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                                + "，指定位置為 " + Program.selectedServer.ToString()
                                + "因此改為預設0號");
                            Program.SetSelectedServer(0);
                            result = LoginServerInfos[0].UnityServerIP;
                        }
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetUnityLoginServerIP模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" + excp.Message
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + Program.selectedServer.ToString());
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectGroup:
                default:
                    PatchDebug.LogWarning("GetUnityLoginServerIP發生錯誤，BoolSelectGroup的模式不正確或尚未實作，目前模式為: " + BoolSelectGroup.ToString());
                    throw new NotSupportedException(BoolSelectGroup.ToString());
            }

            return result;
        }

        /// <summary>
        /// Same selection rules again, returning the fourth space-separated piece as text; the port
        /// is not parsed to a number here.
        /// </summary>
        public string GetUnityLoginServerPort()
        {
            string result = string.Empty;
            switch (BoolSelectGroup)
            {
                case BoolSelectGroupType.SelectFirstServer:
                    try
                    {
                        result = LoginServerInfos[0].UnityServerPort;
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetUnityLoginServerPort模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" + excp.Message
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + "0");
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectServer:
                    try
                    {
                        if (LoginServerInfos.Length > Program.selectedServer)
                        {
                            result = LoginServerInfos[Program.selectedServer].UnityServerPort;
                        }
                        else
                        {
                            PatchDebug.LogWarning("GetUnityLoginServerPort模式為" + BoolSelectGroup.ToString() + "時發生錯誤:"
                                + "LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                                + "，指定位置為 " + Program.selectedServer.ToString()
                                + "因此改為預設0號");
                            Program.SetSelectedServer(0);
                            result = LoginServerInfos[0].UnityServerPort;
                        }
                    }
                    catch (Exception excp)
                    {
                        PatchDebug.LogWarning("GetUnityLoginServerPort模式為" + BoolSelectGroup.ToString() + "時發生錯誤:" + excp.Message
                            + "，LoginServerInfos長度為" + LoginServerInfos.Length.ToString()
                            + "，指定位置為 " + Program.selectedServer.ToString());
                        throw excp;
                    }
                    break;
                case BoolSelectGroupType.NeedSelectGroup:
                default:
                    PatchDebug.LogWarning("GetUnityLoginServerPort發生錯誤，BoolSelectGroup的模式不正確或尚未實作，目前模式為: " + BoolSelectGroup.ToString());
                    throw new NotSupportedException(BoolSelectGroup.ToString());
            }

            return result;
        }
    }
}

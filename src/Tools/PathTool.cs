/*
 * Builds and trims paths and URLs from string parts. URLCombine and PathCombine walk the parts in
 * order and strip one leading separator from each. They add a separator after each non-last part
 * that lacks one ('/' for URLs, '\' for paths) and drop a trailing separator from the last part.
 * URLCombine also percent-encodes characters that IsBig5Code accepts, and PathCombine passes the
 * joined result through PathFix. PortCombine, PathSplit and IsBig5Code also work on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace DoPatch.Tools
{
    /// <summary>
    /// 路徑相關工具
    /// </summary>
    public static class PathTool
    {
        /// <summary>
        /// 轉換成Http的URL
        /// </summary>
        /// <param name="pathArray"></param>
        /// <returns></returns>
        public static string URLCombine(params string[] pathArray)
        {
            // A null array gives an empty string, while a null element throws at ToCharArray.
            if (pathArray == null)
            {
                return string.Empty;
            }

            System.Text.StringBuilder resultPath = new System.Text.StringBuilder();
            // For example, ("files", "./data", "x.txt") gives "files/" + "data/" + "x.txt", which
            // is "files/data/x.txt".
            for (int i = 0; i < pathArray.Length; i++)
            {
                bool endPathIfNeedAdd = false;

                bool IsEndPath = false;

                int pathStartIndex = 0;

                char[] newPath = pathArray[i].ToCharArray();

                // Start Path
                if (newPath.Length > 0 && newPath[0] == '.' && newPath.Length > 1)
                {
                    // Only a "./" or ".\" prefix is removed here, so "../" passes through
                    // unchanged.
                    if (newPath[1] == '\\' || newPath[1] == '/')
                    {
                        pathStartIndex = 2;
                    }
                }

                // A single leading slash or backslash is dropped only when no "./" prefix was
                // found, so "//a" becomes "/a".
                if (pathStartIndex == 0 && newPath.Length > 0)
                {
                    if (newPath[0] == '\\' || newPath[0] == '/')
                    {
                        pathStartIndex = 1;
                    }
                }

                // End Path
                if (i == pathArray.Length - 1)
                {
                    if (newPath.Length >= 1)
                    {
                        if (newPath[newPath.Length - 1] == '\\' || newPath[newPath.Length - 1] == '/')
                        {
                            IsEndPath = true;
                        }
                    }
                }
                else
                {
                    // A non-last part gets '/' unless it already ends in either separator, so a
                    // part ending in '\' keeps its backslash. An empty part adds nothing.
                    if (newPath.Length >= 1)
                    {
                        if (newPath[newPath.Length - 1] != '\\' && newPath[newPath.Length - 1] != '/')
                        {
                            endPathIfNeedAdd = true;
                        }
                    }
                }

                // 選取字串
                int startIndex = pathStartIndex;
                // "./ab/" as last part gives Substring(2, 2), which is "ab"; a lone "/" or "./"
                // gives none.
                int length = Math.Max(0, pathArray[i].Length - startIndex - (IsEndPath ? 1 : 0));
                string pathString = pathArray[i].Substring(startIndex, length) + (endPathIfNeedAdd ? "/" : string.Empty);

                // 轉換中文字
                List<string> tempString = new List<string>();
                // Each character IsBig5Code accepts is collected, while ASCII characters, spaces
                // included, are left unencoded.
                for (int j = 0; j < pathString.Length; j++)
                {
                    string word = pathString.Substring(j, 1);
                    if (IsBig5Code(word) == true)
                    {
                        tempString.Add(word);
                    }
                }

                for (int j = 0; j < tempString.Count; j++)
                {
                    // A repeated character shows up more than once in the list, but the first
                    // Replace already covers every copy and its percent output is ASCII, so later
                    // passes change nothing.
                    pathString = pathString.Replace(tempString[j], System.Web.HttpUtility.UrlEncode(tempString[j], Encoding.GetEncoding("big5")));
                }
                resultPath.Append(pathString);
            }
            return resultPath.ToString();
        }

        /// <summary>
        /// Joins the two parts as "host:port", so ("host", 8080) gives "host:8080". Neither part is
        /// checked.
        /// </summary>
        public static string PortCombine(string ip, string port)
        {
            return string.Format("{0}:{1}", ip, port);
        }

        public static string PortCombine(string ip, int port)
        {
            return PortCombine(ip, port.ToString());
        }

        /// <summary>
        /// Trims one leading separator, and one trailing separator when the character before it is
        /// not '.'. So "\dir\" gives "dir", while "dir\.\" keeps its end. Null gives an empty
        /// string, and one-character input comes back unchanged because both checks need a length
        /// over 1.
        /// </summary>
        public static string PathFix(string path)
        {
            if (path == null)
            {
                return string.Empty;
            }

            bool havePathStart = false;
            bool IsEndPathArr = false;


            char[] newPath = path.ToCharArray();

            // Start Path '\' or '/'
            if( newPath.Length > 1 )
            {
                if (newPath[0] == '\\' || newPath[0] == '/')
                {
                    havePathStart = true;
                }
            }

            // End Path '\' or '/'
            if (newPath.Length > 1)
            {
                if (newPath[newPath.Length - 1] == '\\' || newPath[newPath.Length - 1] == '/')
                {
                    if (newPath[newPath.Length - 2] != '.')
                    {
                        IsEndPathArr = true;
                    }
                }
            }

            // 選取字串
            int startIndex = havePathStart ? 1 : 0;
            int length = path.Length - startIndex - (IsEndPathArr ? 1 : 0);

            return path.Substring(startIndex, length);

        }

        /// <summary>
        /// 路徑合併 . 開頭代表相對路徑
        /// </summary>
        /// <param name="pathArray"></param>
        /// <returns></returns>
        public static string PathCombine(params string[] pathArray)
        {
            if (pathArray == null)
            {
                return string.Empty;
            }

            System.Text.StringBuilder resultPath = new System.Text.StringBuilder();
            // For example, ("C:\Game", "data", "a.txt") gives "C:\Game\" + "data\" + "a.txt",
            // which is "C:\Game\data\a.txt".
            for (int i = 0; i < pathArray.Length; i++)
            {
                bool havePathStart = false;
                bool IsEndPathArr = false;
                bool endPathIfNeedAdd = false;

                char[] newPath = pathArray[i].ToCharArray();
                if (newPath.Length >= 1)
                {
                    // The first part loses its leading separator as well, so "/usr" as the first
                    // part becomes "usr".
                    if (newPath[0] == '\\' || newPath[0] == '/')
                    {
                        havePathStart = true;
                    }
                }

                if (i == pathArray.Length - 1)
                {
                    if (newPath.Length >= 1)
                    {
                        if (newPath[newPath.Length - 1] == '\\' || newPath[newPath.Length - 1] == '/')
                        {
                            if (newPath.Length >= 2)
                            {
                                // A last part ending in "./" or ".\" keeps its separator, while
                                // any other single trailing separator is dropped.
                                if (newPath[newPath.Length - 2] != '.')
                                {
                                    IsEndPathArr = true;
                                }
                                else
                                {
                                    IsEndPathArr = false;
                                }
                            }
                            else
                            {
                                IsEndPathArr = true;
                            }
                        }
                    }
                }
                else
                {
                    // Because && binds tighter than ||, an empty non-last part counts as lacking a
                    // separator and becomes "\". So ("a", "", "b") gives "a\\b".
                    if (newPath.Length == 0 || newPath[newPath.Length - 1] != '\\' && newPath[newPath.Length - 1] != '/')
                    {
                        endPathIfNeedAdd = true;
                    }
                }

                // 選取字串
                int startIndex = havePathStart ? 1 : 0;
                int length = Math.Max(0, pathArray[i].Length - startIndex - (IsEndPathArr ? 1 : 0));
                string pathString = pathArray[i].Substring(startIndex, length) + (endPathIfNeedAdd ? "\\" : string.Empty);

                resultPath.Append(pathString);
            }
            
            // PathFix runs once on the whole joined string.
            return PathFix(resultPath.ToString());

        }

        /// <summary>
        /// Splits on both separators and keeps empty entries, so "\a\b" gives "", "a" and "b".
        /// </summary>
        public static string[] PathSplit(string path)
        {
            char[] separators = new char[]{'\\','/'};
            return path.Split( separators );
        }

        /// <summary>
        /// 是否為中文
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public static bool IsBig5Code(string word)
        {
            // Returns true only when the first two Big5 bytes form a double-byte pair: lead byte
            // 0x81–0xFE with trail byte 0x40–0x7E or 0xA1–0xFE. An ASCII letter encodes to one
            // byte and gives false, and only the first two bytes are ever checked.
            byte[] code = Encoding.GetEncoding("Big5").GetBytes(word);

            if (code.Length <= 1)
                return false;

            byte lByte = code[0];
            byte rByte = code[1];
            if (lByte >= 0x81 && lByte <= 0xFE)
            {
                if ((rByte >= 0x40 && rByte <= 0x7E) || rByte >= 0xA1 && rByte <= 0xFE)
                    return true;
            }
            return false;
        }
    }
}

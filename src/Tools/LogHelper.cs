/*
 * Appends or prepends text to a log file through StreamHelper. All of this runs under
 * Program.locker, so writers on different threads do not interleave. A missing file is created
 * with the content, and a file with more than 30000 lines is recreated holding only the new
 * content.
 */
using System.IO;

namespace DoPatch.Tools
{
    public class LogHelper
    {
        static LogHelper _Instance;

        public static LogHelper Instance
        {
            get {
                if (_Instance == null)
                {
                    lock (Program.locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new LogHelper();
                        }
                    }
                }
                return _Instance; 
            }
            
        }

        /// <summary>
        /// Checked before each write. A count of exactly 30000 still appends; 30001 starts the file
        /// over.
        /// </summary>
        private int maxLine = 30000;


        /// <summary>
        /// 寫log
        /// </summary>
        /// <param name="path">路徑</param>
        /// <param name="content">內容</param>
        /// <param name="writeAtFirst">插入頭端</param>
        public void WriteLog(string path, string content, bool writeAtFirst = false)
        {
            lock (Program.locker)
            {
                if (!File.Exists(path))
                {
                    //如果不存在
                    StreamHelper.Instance.TextCreate(path, content);
                }
                else
                {
                    //如果存在
                    if (StreamHelper.Instance.GetFileLineCount(path) <= maxLine)
                    {
                        //行數在最大行數以內
                        if (writeAtFirst)
                        {
                            //插於頭端
                            string strExisted = File.ReadAllText(path);
                            // Prepending rewrites the whole file: the old text is read, the file
                            // is recreated with the new content, and the old text is then written
                            // after it.
                            StreamHelper.Instance.TextCreate(path, content);
                            StreamHelper.Instance.TextWrite(path, strExisted);
                        }
                        else
                        {
                            //不插於頭端(插於尾端)
                            StreamHelper.Instance.TextWriteLine(path, content);
                        }
                    }
                    else
                    {
                        //行數超過最大行數
                        StreamHelper.Instance.TextCreate(path, content);
                    }
                }
            }
        }


    }
}

/*
 * Fills the JSON record sent for one event: the shared header fields plus up to four event IDs in
 * log1 to log4. Any IDs past the fourth are dropped.
 */
namespace WelviLin
{
    /// <summary>
    /// 要送出去的Log，以tag分段
    /// </summary>
    public class LogJson : LogJsonBase
    {
        protected int logSize = 5;
        public string log1;
        public string log2;
        public string log3;
        public string log4;

        public override void Init(string date, string id, string platform, string version, int roleNo, string[] logIDs, string value)
        {
            this.date = date;
            this.id = id;
            this.platform = platform;
            this.version = version;
            this.roleNo = roleNo;
            // For example, IDs {Patch, Start} set log1 and log2 and leave log3 and log4 null.
            if (logIDs.Length > 0)
                log1 = logIDs[0];

            if (logIDs.Length > 1)
                log2 = logIDs[1];

            if (logIDs.Length > 2)
                log3 = logIDs[2];

            if (logIDs.Length > 3)
                log4 = logIDs[3];

            this.value = value;
        }
    }
}

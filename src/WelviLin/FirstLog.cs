/*
 * Empty marker events; their nesting alone gives the ID path FirstLog, SencondLog, ThirdLog.
 */
namespace WelviLin
{
    /// <summary>
    /// 遊戲端送第一段Event
    /// </summary>
    public class FirstLog : EventLogBase
    {
        public class SencondLog : EventLogBase
        {
            public class ThirdLog : EventLogBase
            {
            }
        }
    }
}

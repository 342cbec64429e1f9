/*
 * Plain record for one captured log entry; Time is already formatted text, and Stats creates and
 * displays these.
 */
using UnityEngine;

namespace Base
{
    public class Log
	{
        public LogLevel Level;
        public string Time;
        public string Region;//标识来源，如果是Unity的Debug.Log 就是"UnityLog"
        public string Info;
        public string StackTrace;

        public Log(LogLevel level, string time, string region, string info, string stackTrace)
        {
            Level = level;
            Time = time;
            Region = region;
            Info = info;
            StackTrace = stackTrace;
        }
	}
}

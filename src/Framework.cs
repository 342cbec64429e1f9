/*
 * Static holder for the Model and View created by Init, plus an error hook; ErrorLogger drops
 * messages when no handler is attached to ErrorLogEvent.
 */
using System;

namespace Base
{
    public class Framework
    {
        public static Action<string> ErrorLogEvent = null;

        public static Model Model = null;
        public static View View = null;
        public static Controller Controller = null;

        public static void Init()
        {
            Model = new Model();
            View = new View();
            new Controller();
        }

		public static void ErrorLogger(string log)
		{
			if(ErrorLogEvent != null)
			{
				ErrorLogEvent(log);
			}
		}
    }
}

/*
 * Debug overlay component. Update keeps a rolling FPS average and the allocated memory,
 * LogCallback copies Unity log messages into a shared queue capped at 999 entries, and OnGUI draws
 * a top button bar or, when opened, a full-screen console or a statistics panel. It also pauses
 * the game through Time.timeScale and steps through screen resolution tiers. The log queue, its
 * per-level counters and the scroll position are static, so all instances share them. Start must
 * run before OnGUI so the quality names, log style and default resolution are set.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections;
using System.Collections.Generic;
using System;

using UObject = UnityEngine.Object;

namespace Base
{
    public class Stats : MonoBehaviour
	{
        /////////////////////////////////////////////////////GAME STATS/////////////////////////////////////////////////////
        public float FPS;
        /// <summary>
        /// Refreshed every Update from Profiler.GetTotalAllocatedMemory, in bytes.
        /// </summary>
        public uint TotalMemory;
        
		/// <summary>
		/// Resolution tier: 0 to 2 select the sizes below, and 3 keeps the resolution seen at
		/// Start. Start applies this value.
		/// </summary>
		int CurrentQuality = 3;
        /// <summary>
        /// Each tier lists a landscape width and height for each aspect table; SwitchResolution
        /// swaps them in portrait.
        /// </summary>
        int quality0_width_16x9 = 1024;
        int quality0_height_16x9 = 576;
        int quality0_width_4x3 = 1024;
        int quality0_height_4x3 = 768;

        int quality1_width_16x9 = 1280;
        int quality1_height_16x9 = 720;
        int quality1_width_4x3 = 1280;
        int quality1_height_4x3 = 1024;

        int quality2_width_16x9 = 1920;
        int quality2_height_16x9 = 1080;
        int quality2_width_4x3 = 1920;
        int quality2_height_4x3 = 1440;

        /// <summary>
        /// Bytes per megabyte (1024 × 1024), used to show memory in MB.
        /// </summary>
        const float MB_SIZE = 1048576;

        /// <summary>
        /// OnGUI draws only one panel per frame, checking the console before the statistics.
        /// </summary>
        bool showStatistics = false;
		bool showConsole = false;

		/// <summary>
		/// When false, OnGUI draws nothing, while Update and log capture keep running.
		/// </summary>
		public bool ShowGUI = false;

        /// <summary>
        /// Tracks whether this component has set Time.timeScale to 0.
        /// </summary>
        bool _pause = false;
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////GAME LOG/////////////////////////////////////////////////////
        bool showLog = true;
        /// <summary>
        /// Per-level console filters; they only hide entries and do not change the queue or the
        /// counters.
        /// </summary>
        bool showWarning = true;
        bool showError = true;
		bool showStackTrace = false;

        /// <summary>
        /// AddLog drops the oldest entries so the queue never exceeds this count.
        /// </summary>
        const int LOG_MAX_COUNT = 999;
        const int WND_ID = 4096;
        /// <summary>
        /// Pixel margins from the screen edges, used in all layout math.
        /// </summary>
        const float EDGE_X = 10;
        const float EDGE_Y = 10;

        /// <summary>
        /// AddLog sets y to a large value so the next draw scrolls to the newest entry.
        /// </summary>
        static Vector2 scrollPos;

        /// <summary>
        /// Number of entries of each level currently in logQueue; AddLog and the Clear button keep
        /// them in step with the queue.
        /// </summary>
        private static int logCount = 0;
        private static int warningCount = 0;
        private static int errorCount = 0;
        static Queue<Log> logQueue = new Queue<Log>();
        /// <summary>
        /// AddLog changes the queue and counters only while holding this lock.
        /// </summary>
        static readonly object _syncRoot = new object();
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        GUIStyle _logFontStyle = new GUIStyle();

        /// <summary>
        /// Applied to GUI.skin at the start of OnGUI when assigned.
        /// </summary>
        public GUISkin Skin;

        /// <summary>
        /// Builds one text block from the screen size, the FPS string from Update and memory
        /// figures, then draws it in a box with a Hide button. Memory is divided by MB_SIZE as a
        /// float, so 52428800 bytes shows as 50 MB. In the Windows editor four profiler figures are
        /// shown and the box is 250 pixels tall instead of 200.
        /// </summary>
        public void ShowStatistics()
        {
            string statistics = " Screen : " + Screen.width + " x " + Screen.height + "\n FPS : " + framerate + "\n";
            
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                statistics += "\n Total Reserved Memory : " + Profiler.GetTotalReservedMemoryLong() / MB_SIZE + " MB"
			                + "\n Total Allocated Memory: " + Profiler.GetTotalAllocatedMemoryLong() / MB_SIZE + " MB"
			                + "\n Mono Heap Size : " + Profiler.GetMonoHeapSizeLong() / MB_SIZE + " MB" 
                    		+ "\n Mono Used Size : " + Profiler.GetMonoUsedSizeLong() / MB_SIZE + " MB";
            }
            else
            {
                statistics += "\n Memory : " + Profiler.GetTotalAllocatedMemory() / MB_SIZE + " MB";
            }

            int quality = QualitySettings.GetQualityLevel();
            // _qualityNames comes from QualitySettings.names in Start and is indexed by the
            // current quality level.
            statistics += "\n\n Current Quality : " + quality + " - " + _qualityNames[quality];
            float height = Application.platform == RuntimePlatform.WindowsEditor ? 250 : 200;

            // rightOffset, set in OnGUI, moves the panel left from the right edge.
            GUI.Box(new Rect(Screen.width - EDGE_X - 300 - rightOffset, EDGE_Y, 400, height), "");
            if (GUI.Button(new Rect(Screen.width - EDGE_X * 2 - (_btWidth + EDGE_X) - rightOffset, 15, _btWidth, _btHeight), "Hide"))
            {
                showStatistics = false;
            }

            GUILayout.BeginArea(new Rect(Screen.width - EDGE_X - 280 - rightOffset, EDGE_Y  +80, 400, height));
            GUILayout.Label(statistics);
            GUILayout.EndArea();
        }

        public void TogglePause()
        {
            // A timeScale of 0 stops scaled time, but CountDownTime and CountDownFrame still
            // advance because they use real time and the frame count.
            _pause = !_pause;
            Time.timeScale = _pause ? 0 : 1;
        }

        /// <summary>
        /// Draws a toolbar and a scrolling, colour-coded list of the queued entries. Buttons are
        /// placed right to left in steps of _btWidth + EDGE_X, and toggles in steps of 1.5 ×
        /// _btWidth + EDGE_X. On a 1200 pixel wide screen _btWidth is 100, so Hide starts at x
        /// 1070, Clear at 960 and Pause at 850, and the toggles at 540, 380, 220 and 60.
        /// </summary>
        public void ShowConsole()
        {
            GUI.Box(new Rect(EDGE_X, EDGE_Y, Screen.width - EDGE_X * 2, 70), "");

            if (GUI.Button(new Rect(Screen.width - EDGE_X * 2 - (_btWidth + EDGE_X), 15, _btWidth, _btHeight), "Hide"))
            {
                showConsole = false;
            }

            if (GUI.Button(new Rect(Screen.width - EDGE_X * 2 - 2 * (_btWidth + EDGE_X), 15, _btWidth, _btHeight), "Clear"))
            {
                // The counters are reset along with the queue so the toggle labels read zero.
                logQueue.Clear();

                logCount = 0;
                warningCount = 0;
                errorCount = 0;
            }

            string pauseStr = _pause ? "Continue" : "Pause";
            if (GUI.Button(new Rect(Screen.width - EDGE_X * 2 - 3 * (_btWidth + EDGE_X), 15, _btWidth, _btHeight), pauseStr))
            {
                TogglePause();
            }

            // Each toggle label shows the live count of entries at that level.
            showStackTrace = GUI.Toggle(new Rect(Screen.width - EDGE_X * 2 - 4 * (_btWidth * 1.5f + EDGE_X), 25, _btWidth * 1.5f, _btHeight), showStackTrace, "   <color=lime>StackTrace</color>");

            showError = GUI.Toggle(new Rect(Screen.width - EDGE_X * 2 - 5 * (_btWidth * 1.5f + EDGE_X), 25, _btWidth * 1.5f, _btHeight), showError, "   <color=red>Error</color>  " + errorCount.ToString());

            showWarning = GUI.Toggle(new Rect(Screen.width - EDGE_X * 2 - 6 * (_btWidth * 1.5f + EDGE_X), 25, _btWidth * 1.5f, _btHeight), showWarning, "   <color=yellow>Warning</color>  " + warningCount.ToString());

            showLog = GUI.Toggle(new Rect(Screen.width - EDGE_X * 2 - 7 * (_btWidth * 1.5f + EDGE_X), 25, _btWidth * 1.5f, _btHeight), showLog, "   <color=white>Info</color>  " + logCount.ToString());


            GUI.Box(new Rect(EDGE_X, EDGE_Y+80, Screen.width - EDGE_X * 2 -EDGE_X*2, Screen.height - EDGE_Y * 2-120), "");

            GUILayout.BeginArea(new Rect(EDGE_X + 5, EDGE_Y + 85, Screen.width - EDGE_X * 2 - EDGE_Y, Screen.height - EDGE_Y*2 - 100));
            GUILayout.BeginVertical();

            // With an empty queue no scroll view is opened.
            if (logQueue.Count > 0)
            {
                scrollPos = GUILayout.BeginScrollView(scrollPos);

                foreach (Log log in logQueue)
                {
                    // Entries of hidden levels are skipped but not removed.
                    if (!showError && log.Level == LogLevel.ERROR)
                        continue;
                    if (!showWarning && log.Level == LogLevel.WARNING)
                        continue;
                    if (!showLog && log.Level == LogLevel.INFO)
                        continue;

                    // Builds a rich-text colour tag for the level: white, yellow or red.
                    string color = "<color=";
                    switch (log.Level)
                    {
                        case LogLevel.INFO:
                            color += "white>";
                            break;

                        case LogLevel.WARNING:
                            color += "yellow>";
                            break;

                        case LogLevel.ERROR:
                            color += "red>";
                            break;
                    }
                    string endColor = "</color>";

                    // An entry with empty Info shows no message line but can still show its stack
                    // trace.
                    if (!string.IsNullOrEmpty(log.Info))
                    {
                        // With a region the line reads "(time) [region] message", otherwise
                        // "(time) message".
                        GUILayout.Label(string.IsNullOrEmpty(log.Region) ? color + "(" + log.Time + ") " + log.Info + endColor :
                            color + "(" + log.Time + ") [" + log.Region + "] " + log.Info + endColor, _logFontStyle);
                    }

                    if (showStackTrace && !string.IsNullOrEmpty(log.StackTrace))
                    {
						GUILayout.Label("<color=lime>" + log.StackTrace + "</color>", _logFontStyle);
                    }
                }

                GUILayout.EndScrollView();
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
		/// <summary>
		/// Recomputed every OnGUI as one eighth of the screen height and one twelfth of its width,
		/// so buttons scale with the screen.
		/// </summary>
		float _btHeight;
		float _btWidth;
		string[] _qualityNames;

		/// <summary>
		/// Screen size captured once in Start, before any resolution change. Tier 3 restores it,
		/// and default_ratio chooses the aspect table for every later switch.
		/// </summary>
		int default_width;
		int default_height;
		float default_ratio;
		/// <summary>
		/// Integer result of (Screen.width - 270) / 2. On a 1200 pixel screen it is 465, which
		/// shifts the top bar and statistics panel toward the middle.
		/// </summary>
		int rightOffset;

        /// <summary>
        /// Picks the 4:3 table when the startup ratio is within 0.1 of 1.333, otherwise the 16:9
        /// table. It then picks the tier, swaps width and height in either portrait orientation,
        /// and always requests fullscreen. A 2048 × 1536 start gives ratio 1.333, so quality 1 in
        /// landscape asks for 1280 × 1024. Quality 3 or above, and any negative value, keeps the
        /// startup size.
        /// </summary>
        public void SwitchResolution(int quality)
        {
            int toWidth = default_width;
            int toHeight = default_height;

            if (Mathf.Abs(default_ratio - 1.333f) < 0.1f)
            {
                if (quality == 0)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality0_height_4x3;
                        toHeight = quality0_width_4x3;
                    }
                    else
                    {
                        toWidth = quality0_width_4x3;
                        toHeight = quality0_height_4x3;
                    }
                }
                else if (quality == 1)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality1_height_4x3;
                        toHeight = quality1_width_4x3;
                    }
                    else
                    {
                        toWidth = quality1_width_4x3;
                        toHeight = quality1_height_4x3;
                    }
                }
                else if (quality == 2)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality2_height_4x3;
                        toHeight = quality2_width_4x3;
                    }
                    else
                    {
                        toWidth = quality2_width_4x3;
                        toHeight = quality2_height_4x3;
                    }
                }
                else if (quality >= 3)
                {
                    toWidth = default_width;
                    toHeight = default_height;
                }
            }
            else
            {
                if (quality == 0)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality0_height_16x9;
                        toHeight = quality0_width_16x9;
                    }
                    else
                    {
                        toWidth = quality0_width_16x9;
                        toHeight = quality0_height_16x9;
                    }
                }
                else if (quality == 1)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality1_height_16x9;
                        toHeight = quality1_width_16x9;
                    }
                    else
                    {
                        toWidth = quality1_width_16x9;
                        toHeight = quality1_height_16x9;
                    }
                }
                else if (quality == 2)
                {
                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        toWidth = quality2_height_16x9;
                        toHeight = quality2_width_16x9;
                    }
                    else
                    {
                        toWidth = quality2_width_16x9;
                        toHeight = quality2_height_16x9;
                    }
                }
                else if (quality >= 3)
                {
                    toWidth = default_width;
                    toHeight = default_height;
                }
            }

            Screen.SetResolution(toWidth, toHeight, true);
        }

		void Start()
		{
			// Starting scroll position; AddLog moves it to the bottom on each new entry.
			scrollPos = new Vector2(0, 1);
			// Subscribes to Unity log messages; OnDestroy removes the handler.
			Application.logMessageReceived += LogCallback;

			_qualityNames = QualitySettings.names;
			_logFontStyle = new GUIStyle();
			_logFontStyle.normal.textColor = new Color(1f,1f,1f);
			_logFontStyle.fontSize = 16;

			// The defaults must be read before SwitchResolution changes the screen size.
			default_width = Screen.width;
			default_height = Screen.height;
			default_ratio = (float)default_width / default_height;
			SwitchResolution(CurrentQuality);
		}

        void OnDestroy()
        {
            // Without this, the static Unity event would keep calling into a destroyed component.
            Application.logMessageReceived -= LogCallback;
        }

        void OnGUI()
        {
            if (!ShowGUI) return;
            if (Skin != null)
            {
                GUI.skin = Skin;
            }

			// Layout sizes are taken from the current screen each frame, so they follow resolution
			// changes.
			_btHeight = Screen.height / 8f;
			_btWidth = Screen.width / 12f;
			rightOffset = (Screen.width - 270) / 2;

            // An open console or statistics panel replaces the top bar until its Hide button is
            // pressed.
            if (showConsole)
            {
                ShowConsole();
                return;
            }
            
            if (showStatistics)
            {
                ShowStatistics();
                return;
            }

            if (GUI.Button(new Rect(Screen.width - EDGE_X - (_btWidth + EDGE_X) - rightOffset, EDGE_Y, _btWidth, _btHeight), "Console"))
            {
                showConsole = true;
            }

            if (GUI.Button(new Rect(Screen.width - EDGE_X - 2 * (_btWidth + EDGE_X) - rightOffset, EDGE_Y, _btWidth, _btHeight), "Statistics"))
            {
                showStatistics = true;
            }

            string pauseStr = _pause ? "Continue" : "Pause";
            if (GUI.Button(new Rect(Screen.width - EDGE_X - 3 * (_btWidth + EDGE_X) - rightOffset, EDGE_Y, _btWidth, _btHeight), pauseStr))
            {
                // Same effect as TogglePause.
                _pause = !_pause;
                Time.timeScale = _pause ? 0 : 1;
            }

			// The label and the button share a rect, so the tier number sits under the button.
			GUI.Label(new Rect(Screen.width - EDGE_X - 4 * (_btWidth + EDGE_X) - rightOffset, EDGE_Y, _btWidth, _btHeight), "" + CurrentQuality);
			if (GUI.Button(new Rect(Screen.width - EDGE_X - 4 * (_btWidth + EDGE_X) - rightOffset, EDGE_Y, _btWidth, _btHeight), "SwitchResolution"))
			{
				// Steps down through the tiers and wraps: 3, 2, 1, 0, then back to 3.
				CurrentQuality--;
				if (CurrentQuality < 0)
					CurrentQuality = 3;
				SwitchResolution(CurrentQuality);
			}
        }

		/// <summary>
		/// FPS is averaged over windows of at least this many scaled seconds.
		/// </summary>
		float updateInterval = 0.2f;

		float accum = 0; 
		int frames = 0; 
		/// <summary>
		/// Starts at 0, so the first Update publishes a value from a single frame.
		/// </summary>
		float timeleft;
		private string framerate;

		void Update () 
		{ 
			timeleft -= Time.deltaTime; 
			// Adds one per-frame rate sample. At a steady 60 fps with timeScale 1 each sample is
			// 60, and a 12 frame window gives 720 / 12 = 60.
			accum += Time.timeScale/Time.deltaTime; 
			++frames; 

			if( timeleft <= 0.0 ) 
			{ 
				// FPS is the mean of the samples in the window; the sums then reset for the next
				// window.
				FPS = accum/frames; 
				framerate = FPS.ToString(); 
				timeleft = updateInterval; 
				accum = 0.0f; 
				frames = 0; 
			} 

			TotalMemory = Profiler.GetTotalAllocatedMemory();
		}

        void LogCallback(string logString, string stackTrace, LogType type)
        {
            // Types not matched below stay OFF and are counted in none of the level counters.
            LogLevel level = LogLevel.OFF;
            switch (type)
            {
                case LogType.Log:
                    level = LogLevel.INFO;
                    break;

                case LogType.Warning:
                    level = LogLevel.WARNING;
                    break;

                // Asserts and exceptions are shown as errors.
                case LogType.Assert:
                case LogType.Exception:
                case LogType.Error:
                    level = LogLevel.ERROR;
                    break;
            }

            // Every message from Unity is tagged with the region "UnityLog".
            AddLog(level, logString, "UnityLog", stackTrace);
        }

        /// <summary>
        /// Timestamps and queues one entry under _syncRoot. It first evicts the oldest entries
        /// until fewer than LOG_MAX_COUNT remain, so the queue holds at most 999 entries
        /// afterwards. Each evicted entry decrements its level counter and the new entry increments
        /// its own, keeping the counters equal to the queue contents.
        /// </summary>
        void AddLog(LogLevel level, string info, string region, string stackTrace = "")
        {
            lock (_syncRoot)
            {
                // Local time as month-day hour:minute:second.millisecond.
                string time = DateTime.Now.ToString("MM-dd HH:mm:ss.fff");
                Log log = new Log(level, time, region, info, stackTrace);

                while (logQueue.Count >= LOG_MAX_COUNT)
                {
                    Log removed = logQueue.Dequeue();

                    if (removed.Level == LogLevel.INFO) logCount--;
                    else if (removed.Level == LogLevel.WARNING) warningCount--;
                    else if (removed.Level == LogLevel.ERROR) errorCount--;
                }

                logQueue.Enqueue(log);

                if (log.Level == LogLevel.INFO) logCount++;
                else if (log.Level == LogLevel.WARNING) warningCount++;
                else if (log.Level == LogLevel.ERROR) errorCount++;

                // Forces the console to scroll to the end on the next draw.
                scrollPos = new Vector2(0, 100000);
            }
        }
    }
}

/*
 * Tests the Stats overlay and BatchingCombine by stepping frames with Engine.RunFrame and using
 * the test GUI, which records drawn text in GUI.Drawn and clicks a labelled button through
 * GUI.Press. Overlay adds a Stats with its GUI shown and runs one frame, so the buttons exist
 * before any click. Press runs a frame after each click so the overlay acts on it. Drew looks for
 * a substring in any drawn text. The console test checks per-level counts, filtering, clearing,
 * the log cap and pause. The statistics test checks the Screen and FPS text and the resolution
 * presets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Base;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Base.Tests
{
    public class EngineScriptTests
    {
        static Stats Overlay(GameObject go)
        {
            var stats = go.AddComponent<Stats>();
            stats.ShowGUI = true;
            Engine.RunFrame();
            return stats;
        }

        static void Press(string text)
        {
            GUI.Press(text);
            Engine.RunFrame();
        }

        static bool Drew(string text) => GUI.Drawn.Any(t => t.Contains(text));

        [Fact]
        public void StatsConsoleCountsFiltersClearsAndCapsTheLog()
        {
            var go = new GameObject("Overlay");
            Overlay(go);
            Press("Console");
            // Clearing first drops earlier log entries, so each level count starts at 1 below.
            Press("Clear");
            Debug.Log("an info");
            Debug.LogWarning("a warning");
            Debug.LogError("an error");
            Engine.RunFrame();
            Assert.True(Drew("Info</color>  1") && Drew("Warning</color>  1") && Drew("Error</color>  1"));
            Assert.True(Drew("<color=white>(") && Drew("[UnityLog] an info</color>"));
            Assert.True(Drew("[UnityLog] a warning") && Drew("[UnityLog] an error"));

            // Pressing a level's button hides that level's lines; pressing Info again at the end
            // turns info lines back on.
            Press("Error");
            Engine.RunFrame();
            Assert.False(Drew("an error"));
            Assert.True(Drew("a warning"));
            Press("Warning");
            Press("Info");
            Engine.RunFrame();
            Assert.False(Drew("an info") || Drew("a warning"));
            Press("Info");

            Press("Clear");
            for (int i = 0; i < 1000; i++)
                Debug.Log("line " + i);
            Engine.RunFrame();
            Assert.True(Drew("Info</color>  999"));
            Assert.False(Drew("line 0<"));
            Assert.True(Drew("line 999<"));

            // Pause sets Time.timeScale to 0 and Continue sets it back to 1.
            Press("Pause");
            Assert.Equal(0f, Time.timeScale);
            Press("Continue");
            Assert.Equal(1f, Time.timeScale);
            Object.Destroy(go);
        }

        [Fact]
        public void StatsShowsStatisticsAndSwitchesResolution()
        {
            Screen.SetResolution(1024, 768, true);
            var go = new GameObject("Overlay");
            var stats = Overlay(go);
            Press("Statistics");
            Engine.RunFrame();
            string shown = GUI.Drawn.First(t => t.StartsWith(" Screen :"));
            Assert.StartsWith(" Screen : 1024 x 768\n FPS : ", shown);
            // The FPS value is the second line of the statistics text, after the " FPS : " prefix.
            Assert.True(float.Parse(shown.Split('\n')[1].Substring(" FPS : ".Length)) > 0);
            Press("Hide");

            // From 1024x768, the button switches to 1920x1440. Index 0 gives 1024x768 back, index
            // 1 in portrait gives 1024x1280, and index 3 in landscape gives 1024x768.
            Press("SwitchResolution");
            Assert.Equal((1920, 1440), (Screen.width, Screen.height));
            stats.SwitchResolution(0);
            Assert.Equal((1024, 768), (Screen.width, Screen.height));
            Screen.orientation = ScreenOrientation.Portrait;
            stats.SwitchResolution(1);
            Assert.Equal((1024, 1280), (Screen.width, Screen.height));
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            stats.SwitchResolution(3);
            Assert.Equal((1024, 768), (Screen.width, Screen.height));
            Object.Destroy(go);

            Screen.SetResolution(1280, 720, true);
            go = new GameObject("Overlay");
            // 1280x720 is 16:9, and the result 1024x576 keeps that ratio at width 1024.
            Overlay(go).SwitchResolution(0);
            Assert.Equal((1024, 576), (Screen.width, Screen.height));
            Object.Destroy(go);
            // The resolution is reset so later tests see the same screen.
            Screen.SetResolution(1280, 720, true);
        }

        [Fact]
        public void BatchingCombineCombinesItsGameObjectOnStart()
        {
            var messages = new List<string>();
            // Every log message is collected over two frames, and exactly one of them must name
            // the object, so the combine logs once rather than on every frame.
            Application.LogCallback hook = (message, stack, type) => messages.Add(message);
            Application.logMessageReceived += hook;
            var level = new GameObject("Level");
            level.AddComponent<BatchingCombine>();
            Engine.RunFrame();
            Engine.RunFrame();
            Application.logMessageReceived -= hook;
            Object.Destroy(level);
            Assert.Single(messages, m => m.Contains("Level"));
        }
    }
}

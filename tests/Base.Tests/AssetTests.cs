/*
 * These tests drive AssetManager through Core.AssetMgr on the sample files that Sample.Start
 * writes. Each test queues loads with a callback that collects the results, then calls Sample.Pump
 * to run frames until the expected count has arrived. The checks cover ids, ResponseCode, the
 * loaded object and the async state passed back. ResponseCode is 0 on success, -1 for a failed
 * download, and 1 for a missing bundle, while a missing resource answers 0 with no object.
 */
using System.Collections.Generic;
using System.IO;
using Base;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Base.Tests
{
    public class AssetTests
    {
        [Fact]
        public void LoadWWWAsyncDownloadsAFileOrAnswersMinusOne()
        {
            Sample.Start();
            var results = new List<LoadWWWResult>();
            byte[] bytes = null;
            // The returned request is kept to check IsDone once the callbacks have run.
            var found = Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "cfg", Utility.AppDataUrl + "datacfg.csv", r =>
            {
                results.Add(r);
                bytes = r.Www.bytes;
            }, "state");
            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "none", Utility.AppDataUrl + "none.csv", r => results.Add(r), null);
            Sample.Pump(() => results.Count == 2);

            Assert.True(found.IsDone);
            Assert.Equal(("cfg", 0, "state"), (results[0].Id, results[0].ResponseCode, results[0].AsyncState));
            // The downloaded bytes must equal the file exactly as stored on disk.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Sample.Streaming, "datacfg.csv")), bytes);
            Assert.Equal(-1, results[1].ResponseCode);
            Assert.Null(results[1].Www);
        }

        [Fact]
        public void LoadResourcesAsyncGivesTheAssetOrNull()
        {
            Sample.Start();
            var results = new List<LoadObjectResult>();
            // The stub matches a resource by name without extension. An AudioClip back for
            // "sounds/click" therefore comes from a .wav or .ogg file.
            foreach (string path in new[] { "sounds/click", "enemy", "missing" })
                Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.High, path, r => results.Add(r), null);
            Sample.Pump(() => results.Count == 3);

            Assert.IsType<AudioClip>(results[0].Obj);
            Assert.Equal("enemy", Assert.IsType<GameObject>(results[1].Obj).name);
            // A missing resource still answers 0, only with a null Obj, unlike a missing bundle,
            // which answers 1.
            Assert.Equal(("missing", 0), (results[2].Id, results[2].ResponseCode));
            Assert.Null(results[2].Obj);
        }

        [Fact]
        public void LoadBundleAsyncLoadsAnAssetWithItsDependenciesOrAnswersOne()
        {
            Sample.Start();
            var results = new List<LoadObjectResult>();
            // The state 7 must come back unchanged as AsyncState.
            var request = Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.High, "ui/hero/hero", r => results.Add(r), 7);
            // This path names another asset in the same "ui/hero" bundle.
            Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.High, "ui/hero/hero_icon", r => results.Add(r), null);
            Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.High, "ui/gone/thing", r => results.Add(r), null);
            Sample.Pump(() => results.Count == 3);

            Assert.Equal(1f, request.Progress);
            Assert.Equal(("ui/hero/hero", 0, 7), (results[0].Id, results[0].ResponseCode, results[0].AsyncState));
            Assert.Equal("hero", Assert.IsType<GameObject>(results[0].Obj).name);
            Assert.Equal("icon", Assert.IsType<TextAsset>(results[1].Obj).text);
            Assert.Equal(1, results[2].ResponseCode);
            Assert.Null(results[2].Obj);

            // After the dependency bundle's file is deleted, the test still expects the hero load
            // to succeed.
            File.Delete(Path.Combine(Sample.Streaming, "asset", "shared"));
            Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.High, "ui/hero/hero", r => results.Add(r), null);
            Sample.Pump(() => results.Count == 4);
            Assert.Equal("hero", Assert.IsType<GameObject>(results[3].Obj).name);
        }

        [Fact]
        public void ScenesLoadFromBundlesSingleOrAdditiveAndByName()
        {
            Sample.Start();
            var results = new List<LoadSceneResult>();
            // false loads the scene singly and true loads it additively. That is why town stays
            // the active scene beside cave, and why the later single load of menu leaves one
            // scene.
            Core.AssetMgr.LoadSceneAsync("scenes/town/town", false, r => results.Add(r), null);
            Core.AssetMgr.LoadSceneAsync("scenes/cave/cave", true, r => results.Add(r), null);
            Core.AssetMgr.LoadSceneAsync("scenes/gone/gone", true, r => results.Add(r), null);
            Sample.Pump(() => results.Count == 3);
            // The scene name is the last segment of the path.
            Assert.Equal(("gone", 1), (results[2].SceneName, results[2].ResponseCode));

            Assert.Equal(("town", 0), (results[0].SceneName, results[0].ResponseCode));
            Assert.Equal("cave", results[1].SceneName);
            Assert.Equal(2, SceneManager.sceneCount);
            Assert.Equal("town", SceneManager.GetActiveScene().name);

            Assert.True(Core.AssetMgr.LoadScene("levels/menu", false));
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void QueueRunsHighBeforeLowAndObeysStopStartAndClear()
        {
            // A manager with no manifest loaded gives null dependencies. After start-up, a bundle
            // listed with none gives an empty array.
            Assert.Null(new AssetManager().GetAssetDependencies("ui/hero"));
            Sample.Start();
            Assert.Empty(Core.AssetMgr.GetAssetDependencies("base"));
            var order = new List<string>();
            string url = Utility.AppDataUrl + "datacfg.csv";
            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "low", url, r => order.Add(r.Id), null);
            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.High, "high", url, r => order.Add(r.Id), null);
            Sample.Pump(() => order.Count == 2);
            // The High task was queued second but reports first.
            Assert.Equal(new[] { "high", "low" }, order);

            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "stopped", url, r => order.Add(r.Id), null);
            Core.AssetMgr.Stop();
            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "cleared", url, r => order.Add(r.Id), null);
            Core.AssetMgr.ClearTasks();
            Sample.Frames(5);
            // Neither "stopped" nor "cleared" ever reports: nothing arrives within five frames,
            // and below, order[2] is "started".
            Assert.Equal(2, order.Count);

            Core.AssetMgr.LoadWWWAsync(AssetPriorityLevel.Low, "started", url, r => order.Add(r.Id), null);
            Core.AssetMgr.Start();
            // One Update after Start is enough to finish a queued download.
            Core.AssetMgr.Update();
            Assert.Equal("started", order[2]);
        }
    }
}

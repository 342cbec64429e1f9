/*
 * Loads one asset out of an encrypted AssetBundle, along with the bundles it depends on. Start
 * queues, on a private TaskManager, one download per dependency listed in the manifest and one for
 * the main bundle. Each finished download queues a decrypt-and-create task, and that task's
 * callback reports the new bundle back through the state object. Once the main bundle exists, an
 * asynchronous asset load starts from it. Update drives both the sub-tasks and that load until the
 * asset reaches the callback. Afterwards the bundles are unloaded with Unload(false), which keeps
 * the loaded asset usable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// 异步加载AssetBundle资源
    /// </summary>
    internal class LoadBundleTask : Task
    {
        public string AssetPath = "";                                                   //Asset名字
        private Action<LoadObjectResult> _callback;                                     //回调
        private string _bundleName = "";                                                //AB包名
        private string _assetName = "";                                                 //ab包下的asset名
        /// <summary>
        /// Null until the main bundle has been created, or when creation failed.
        /// </summary>
        private AssetBundle _mainBundle;												//created Bundle
        /// <summary>
        /// Filled in the order dependency bundles finish creating, not the manifest order.
        /// </summary>
        private List<AssetBundle> _dependBundles = new List<AssetBundle>();				//created dependBundles

        private AssetBundleRequest _request;											//请求
        private float _globalStartTime;
        private LoadObjectResult _result = new LoadObjectResult();						//结果
        /// <summary>
        /// Runs this task's own downloads and bundle creations, separate from AssetManager's
        /// queues; they advance only while this task's Update is called.
        /// </summary>
        private TaskManager _taskMgr = new TaskManager();								//加载依赖包的任务管理器

        public LoadBundleTask(string assetPath, Action<LoadObjectResult> callback, object state)
        {
            AssetPath = assetPath;
            // The bundle name picks the file to download, and the asset name picks the object
            // loaded from it.
            Utility.GetAssetBundleName(AssetPath, out _bundleName, out _assetName);

            _callback = callback;
            _result.AsyncState = state;
            _result.Id = assetPath;
        }

        /// <summary>
        /// Takes the names directly, as the manifest load does; AssetPath stays empty, so its error
        /// message shows no path.
        /// </summary>
        public LoadBundleTask(string assetName, string bundleName, Action<LoadObjectResult> callback, object state)
        {
            _assetName = assetName;
            _bundleName = bundleName;

            _callback = callback;
            _result.AsyncState = state;
            _result.Id = assetName;
        }

        public override void Start()
        {
            // Returns null before the manifest is loaded, which is why the manifest load itself
            // fetches no dependencies.
            string[] depends = Core.AssetMgr.GetAssetDependencies(_bundleName);
            if (depends != null)
            {
                foreach (string depend in depends)
                {
                    // Each dependency is fetched by name under "asset/", e.g. "shared" becomes
                    // AppDataUrl + "asset/shared"; Trim strips whitespace around the joined
                    // string.
                    string url = (Utility.AppDataUrl + "asset/" + depend).Trim();
                    LoadWWWTask loadBundleTask = new LoadWWWTask(depend, url, (LoadWWWResult lwr) =>
                    {
                        // This task was passed as the download's state and is passed on as the
                        // create task's state, so that callback can reach OnDependBundleCreated.
                        var task = lwr.AsyncState as LoadBundleTask;
                        // A failed dependency download is logged and skipped; the main asset still
                        // loads.
                        if (lwr.Www == null)
                        {
                            Debug.LogError("[LoadBundleTask] failed ! \t" + lwr.Id);
                            return;
                        }
                        var encryptedData = lwr.Www.bytes;
                        var createBundleTask = new CreateBundleFromMemoryTask(lwr.Id, encryptedData, (CreateBundleResult cbr) =>
                        {
                            (cbr.AsyncState as LoadBundleTask).OnDependBundleCreated(cbr.Bundle);
                        }, task);
                        // Added to the same private manager from inside the download callback, so
                        // creation follows the download within this task.
                        _taskMgr.AddTask(createBundleTask);

                    }, this);
                    _taskMgr.AddTask(loadBundleTask);
                }
            }

            string mainUrl = (Utility.AppDataUrl + "asset/" + _bundleName).Trim();
            // The asset name serves as this download's id and is carried over to the create task.
            LoadWWWTask loadMainBundleTask = new LoadWWWTask(_assetName, mainUrl, (LoadWWWResult lwr) =>
            {
                var task = lwr.AsyncState as LoadBundleTask;
                // Www is set only on a successful download, so a null here ends the task through
                // OnMainBundleCreated(null).
                if (lwr.Www != null)
                {
                    var encryptedData = lwr.Www.bytes;
                    var createBundleTask = new CreateBundleFromMemoryTask(lwr.Id, encryptedData, (CreateBundleResult cbr) =>
                    {
                        (cbr.AsyncState as LoadBundleTask).OnMainBundleCreated(cbr.Bundle);
                    }, task);
                    _taskMgr.AddTask(createBundleTask);
                }
                else
                {
                    Debug.LogError("[LoadBundleTask] failed ! \t" + _assetName);
                    OnMainBundleCreated(null);
                }

            }, this);
            _taskMgr.AddTask(loadMainBundleTask);
            // The manager starts only after every download is queued, and base.Start runs last.
            _taskMgr.Start();

            base.Start();
        }

        public override void Stop()
        {
            // Stops the pending downloads and creations, then releases any bundles created so far;
            // Unload(false) leaves objects already loaded from them alive.
            _taskMgr.Stop();
            UnloadAllBundles();

            _request = null;
            base.Stop();
        }

        public override void Update()
        {
            if (!_start)
                return;

            // Sub-tasks advance only here, so the asset request appears only after enough Updates
            // for the downloads and bundle creation to finish.
            _taskMgr.Update();

            if (_request != null)
            {
                if (_request.isDone)
                {
                    Request.Progress = 1.0f;
                    Request.IsDone = true;

                    // The asset goes to the callback with ResponseCode 0, and only then are the
                    // bundles unloaded.
                    if (_callback != null)
                    {
                        _result.ResponseCode = 0;
                        _result.Obj = _request.asset;
                        _callback(_result);
                    }

                    UnloadAllBundles();
                }
                else
                {
                    // Example: with the asset request at 0.5, reported progress is 0.9 + 0.5 × 0.1
                    // = 0.95.
                    Request.Progress = 0.9f + _request.progress * 0.1f;
                }
            }
        }

        public void OnDependBundleCreated(AssetBundle ab)
        {
            _dependBundles.Add(ab);
        }

        /// <summary>
        /// 9/10
        /// </summary>
        public void OnMainBundleCreated(AssetBundle ab)
        {
            _mainBundle = ab;
            // Creating the bundle counts as the first 90 percent of progress; the asset load fills
            // the last 10.
            Request.Progress = 0.9f;

            if (_mainBundle != null)
            {
                _request = _mainBundle.LoadAssetAsync(_assetName);
            }
            else
            {
                // A null bundle finishes the task at once with ResponseCode 1 and a null Obj, and
                // it unloads any dependency bundles already created.
                Debug.LogError("AssetPath : " + AssetPath + " \t OnMainBundleCreated ab == nil");
                Request.Progress = 1.0f;
                Request.IsDone = true;

                if (_callback != null)
                {
                    _result.ResponseCode = 1;
                    _result.Obj = null;
                    _callback(_result);
                }

                UnloadAllBundles();
            }
        }

        private void UnloadAllBundles()
        {
            if (_mainBundle != null)
            {
                _mainBundle.Unload(false);
            }

            // Entries are checked one by one because a dependency creation can report a null
            // bundle.
            for (int i = 0; _dependBundles != null && i < _dependBundles.Count; i++)
            {
                if (_dependBundles[i] != null)
                {
                    _dependBundles[i].Unload(false);
                }
            }
        }

        private void StartGlobalTimer()
        {
            _globalStartTime = Time.realtimeSinceStartup;
        }

        private float GetCurrentGlobalDeltaTime()
        {
            return (Time.realtimeSinceStartup - _globalStartTime);
        }
    }
}

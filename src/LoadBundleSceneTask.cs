/*
 * Loads a scene stored in an encrypted AssetBundle. Start queues, on a private TaskManager, one
 * download per dependency bundle named by the manifest and one for the scene's own bundle. Each
 * download queues a decrypt-and-create task whose callback reports back through the state object.
 * Once the scene bundle exists, the scene loads asynchronously by its asset name, either replacing
 * open scenes or adding to them. Update drives the sub-tasks and that load until the callback gets
 * the result. Bundles are then unloaded with Unload(false), which leaves the loaded scene in
 * place.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using Base;
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 异步加载AssetBundle资源
    /// </summary>
    internal class LoadBundleSceneTask : Task
    {
        public string AssetPath = "";
        private string _bundleName = "";
        private string _assetName = "";

        /// <summary>
        /// True adds the scene beside those already open; false replaces them.
        /// </summary>
        private bool _additive = false;                                                 //加载场景参数
        private AssetBundle _mainBundle;												//加载完成的Bundle

        private List<AssetBundle> _dependBundles = new List<AssetBundle>();										//加载完成的Bundle

        private LoadSceneResult _result;												//结果
        private Action<LoadSceneResult> _callback;                                      //回调

        private AsyncOperation _request;												//请求
        private TaskManager _taskMgr = new TaskManager();								//加载依赖包的任务管理器

        public LoadBundleSceneTask(string assetPath, bool additive, Action<LoadSceneResult> callback, object state)
        {
            AssetPath = assetPath;
            // The asset-name part becomes the scene name passed to SceneManager, so it must match
            // the scene's name inside the bundle.
            Utility.GetAssetBundleName(AssetPath, out _bundleName, out _assetName);

            _additive = additive;
            _callback = callback;
            _result = new LoadSceneResult();
            _result.AsyncState = state;
            _result.Id = assetPath;
            // Filled up front so the callback gets the scene name without working it out again.
            _result.SceneName = _assetName;
        }

        public override void Start()
        {
            // Null before the manifest loads, in which case only the scene's own bundle is
            // downloaded.
            string[] depends = Core.AssetMgr.GetAssetDependencies(_bundleName);

            if (depends != null)
            {
                foreach (string depend in depends)
                {
                    // Dependencies are fetched by bundle name under "asset/" below the app data
                    // URL.
                    string url = (Utility.AppDataUrl + "asset/" + depend).Trim();
                    LoadWWWTask loadBundleTask = new LoadWWWTask(depend, url, (LoadWWWResult lwr) =>
                    {
                        // This task was the download's state and is passed on as the create task's
                        // state, so that callback can reach OnDependBundleCreated.
                        var task = lwr.AsyncState as LoadBundleSceneTask;
                        // A failed dependency download is logged and skipped; the scene still loads.
                        if (lwr.Www == null)
                        {
                            Debug.LogError("[LoadBundleSceneTask] failed ! \t" + lwr.Id);
                            return;
                        }
                        var encryptedData = lwr.Www.bytes;
                        CreateBundleFromMemoryTask createBundleTask = new CreateBundleFromMemoryTask(lwr.Id, encryptedData, (CreateBundleResult cbr) =>
                        {
                            (cbr.AsyncState as LoadBundleSceneTask).OnDependBundleCreated(cbr.Bundle);
                        }, task);
                        _taskMgr.AddTask(createBundleTask);

                    }, this);
                    _taskMgr.AddTask(loadBundleTask);
                }
            }

            //load bundle
            string mainUrl = (Utility.AppDataUrl + "asset/" + _bundleName).Trim();
            // The asset name is this download's id and is carried over to the create task.
            LoadWWWTask loadMainBundleTask = new LoadWWWTask(_assetName, mainUrl, (LoadWWWResult lwr) =>
            {
                var task = lwr.AsyncState as LoadBundleSceneTask;
                // A failed download ends the task through OnMainBundleCreated(null).
                if (lwr.Www == null)
                {
                    Debug.LogError("[LoadBundleSceneTask] failed ! \t" + _assetName);
                    OnMainBundleCreated(null);
                    return;
                }
                var encryptedData = lwr.Www.bytes;
                CreateBundleFromMemoryTask createBundleTask = new CreateBundleFromMemoryTask(lwr.Id, encryptedData, (CreateBundleResult cbr) =>
                {
                    (cbr.AsyncState as LoadBundleSceneTask).OnMainBundleCreated(cbr.Bundle);

                }, task);
                _taskMgr.AddTask(createBundleTask);

            }, this);
            _taskMgr.AddTask(loadMainBundleTask);

            _taskMgr.Start();
            // Sub-tasks are started before base.Start.
            base.Start();
        }

        public override void Stop()
        {
            // Stops the pending downloads and creations, then unloads any bundles created so far
            // without destroying what was loaded from them.
            _taskMgr.Stop();
            UnloadAllBundles();

            _request = null;

            base.Stop();
        }

        public override void Update()
        {
            if (!_start)
                return;

            // Downloads and bundle creation advance only through this call.
            _taskMgr.Update();

            if (_request != null)
            {
                if (_request.isDone)
                {
                    Request.Progress = 1.0f;
                    Request.IsDone = true;

                    if (_callback != null)
                    {
                        // ResponseCode stays at its default of 0 in the result passed here.
                        _callback(_result);
                    }

                    // The scene has finished loading by now, so its bundles can be unloaded.
                    UnloadAllBundles();
                }
                else
                {
                    // Example: scene load progress 0.9 is reported as 0.9 + 0.9 × 0.1 = 0.99.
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
            // Creating the bundle counts as the first 90 percent; the scene load fills the rest.
            Request.Progress = 0.9f;

            if (_mainBundle == null)
            {
                // A null bundle finishes the task at once with ResponseCode 1, and it unloads any
                // dependency bundles already created.
                Debug.LogError("AssetPath : " + AssetPath + " \t OnMainBundleCreated ab == nil");
                Request.Progress = 1.0f;
                Request.IsDone = true;

                if (_callback != null)
                {
                    _result.ResponseCode = 1;
                    _callback(_result);
                }

                UnloadAllBundles();
                return;
            }

            LoadSceneMode sceneMode = _additive ? LoadSceneMode.Additive : LoadSceneMode.Single;
            // Loading by name works here because the bundle holding the scene is already loaded.
            _request = SceneManager.LoadSceneAsync(_assetName, sceneMode);
        }

        private void UnloadAllBundles()
        {
            if (_mainBundle != null)
            {
                _mainBundle.Unload(false);
            }
            // Null entries from failed dependency creations are skipped.
            for (int i = 0; i < _dependBundles.Count; i++)
            {
                if (_dependBundles[i] != null)
                {
                    _dependBundles[i].Unload(false);
                }
            }
        }
    }
}

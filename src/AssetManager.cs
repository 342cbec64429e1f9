/*
 * Runs asset loads one at a time from two FIFO queues and always drains the high-priority queue
 * before the low one. Callers queue work through the Load*Async methods. They get back the task's
 * AsyncRequest to poll and receive results through callbacks. The owner must call Update every
 * frame, because that is the only place a finished task is released and the next one started.
 * InitAsync has to finish before bundle loads, since it fills the manifest that
 * GetAssetDependencies reads. Stop empties both queues, and Start resumes an unfinished task or
 * begins the next queued one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Object = UnityEngine.Object;
using Base;

namespace Base
{
    /// <summary>
    /// Asset管理器
    /// </summary>
    public class AssetManager
    {
        /// <summary>
        /// The single task in flight; null lets the next Update dequeue another.
        /// </summary>
        private Task _curTask;                                                          //当前任务
        /// <summary>
        /// Stays null until the manifest load finishes; until then dependency lookups return null,
        /// and bundle tasks fetch no dependencies.
        /// </summary>
        private AssetBundleManifest _abManifest;                                        //AssetBundle清单
        /// <summary>
        /// Used as the bundle name when the manifest is loaded, so the manifest is read from the
        /// bundle file with this name.
        /// </summary>
        public string AssetDir = "asset";                                               //AssetBundle目录
        private Queue<Task> _highTasks = new Queue<Task>();                             //高优先级任务
        private Queue<Task> _lowTasks = new Queue<Task>();                              //低优先级任务

        /// <summary>
        /// 初始化AssetBundle资源管理器
        /// </summary>
        public void InitAsync(Action onReady)
        {
            //load bundle manifest
            LoadBundleTask loadManifestTask = new LoadBundleTask("AssetBundleManifest", AssetDir, (LoadObjectResult lor) =>
            {
                // onReady runs on both success and failure, so being ready does not prove the
                // manifest loaded; GetAssetDependencies returning null shows it did not.
                if (lor.Obj != null)
                {
                    _abManifest = lor.Obj as AssetBundleManifest;
                    if (onReady != null)
                        onReady();
                }
                else
                {
                    Debug.LogError("BundleManager.Init failed! Can't load Object.");
                    if (onReady != null)
                        onReady();
                }
            }, null
            );

            // Queued high so it runs before waiting low-priority work; it does not move ahead of
            // high tasks queued earlier.
            AddTask(AssetPriorityLevel.High, loadManifestTask);
        }

        /// <summary>
        /// 初始化Resources资源管理器
        /// </summary>
        public void Init(Action onReady)
        {
            if (onReady != null)
            {
                // Resources-only setup loads nothing, so the callback runs synchronously before
                // Init returns.
                onReady();
            }
        }

        /// <summary>
        /// Each call takes one step. Example: at frame K the current task's own Update sets IsDone,
        /// at K+1 the finished task is cleared, and at K+2 the next task is dequeued and started,
        /// so consecutive tasks are at least two frames apart.
        /// </summary>
        public void Update()
        {
            //Update Task
            if (_curTask == null && _highTasks.Count == 0 && _lowTasks.Count == 0)
                return;

            if (_curTask != null)
            {
                // The done check comes before Update, so a task reported complete is never updated
                // again here.
                if (_curTask.Request.IsDone)
                {
                    _curTask = null;
                }
                else
                {
                    _curTask.Update();
                }
            }
            else
            {
                if (_highTasks.Count > 0)
                {
                    // The high queue always wins, so a low task waits while any high task is
                    // queued, even if it was added first.
                    _curTask = _highTasks.Dequeue();
                    _curTask.Start();
                }
                else if (_lowTasks.Count > 0)
                {
                    _curTask = _lowTasks.Dequeue();
                    _curTask.Start();
                }
            }
        }

        /// <summary>
        /// 以www方式加载
        /// </summary>
        public AsyncRequest LoadWWWAsync(AssetPriorityLevel level, string id, string url, Action<LoadWWWResult> callback, object state)
        {
            // The id is copied into the result so one callback can tell several downloads apart.
            LoadWWWTask task = new LoadWWWTask(id, url, callback, state);
            AddTask(level, task);

            return task.Request;
        }

        /// <summary>
        /// 通过Resources加载
        /// </summary>
        public AsyncRequest LoadResourcesAsync(AssetPriorityLevel level, string resourcesPath, Action<LoadObjectResult> callback, object state)
        {
            LoadResourcesTask task = new LoadResourcesTask(resourcesPath, callback, state);
            AddTask(level, task);

            return task.Request;
        }

        /// <summary>
        /// 异步加载AssetBundle 资源
        /// </summary>
        public AsyncRequest LoadBundleAsync(AssetPriorityLevel level, string assetPath, Action<LoadObjectResult> callback, object state)
        {
            LoadBundleTask task = new LoadBundleTask(assetPath, callback, state);
            AddTask(level, task);

            return task.Request;
        }

        /// <summary>
        /// 加载关卡场景
        /// </summary>
        public AsyncRequest LoadSceneAsync(string assetPath, bool additive, Action<LoadSceneResult> callback, object state)
        {
            //load bundle
            LoadBundleSceneTask task = new LoadBundleSceneTask(assetPath, additive, callback, state);
            // Scene loads always go into the high queue; the caller cannot choose a level.
            AddTask(AssetPriorityLevel.High, task);

            return task.Request;
        }

        /// <summary>
        /// 加载关卡场景
        /// </summary>
        public bool LoadScene(string assetPath, bool additive)
        {
            // Keeps only the text after the last '/', e.g. "levels/town" becomes "town". The scene
            // is then loaded synchronously by that name, and the method always returns true.
            string sceneName = (assetPath.LastIndexOf('/') == -1) ? assetPath : assetPath.Substring(assetPath.LastIndexOf('/') + 1);
            LoadSceneMode sceneMode = additive ? LoadSceneMode.Additive : LoadSceneMode.Single;
            SceneManager.LoadScene(sceneName, sceneMode);

            return true;
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            StartTasks();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            ClearTasks();
            // Runs after the queues are emptied.
            Resources.UnloadUnusedAssets();
        }

        public string[] GetAssetDependencies(string bundleName)
        {
            if (_abManifest == null)
                return null;

            // Returns both the direct and the indirect dependencies of the named bundle.
            return _abManifest.GetAllDependencies(bundleName);
        }

        ///////////////////////////////////////////////////////////////////
        /// Private Area
        ///////////////////////////////////////////////////////////////////
        private void AddTask(AssetPriorityLevel level, Task task)
        {
            // A level that matches neither case is not queued at all.
            switch (level)
            {
                case AssetPriorityLevel.High:
                    _highTasks.Enqueue(task);
                    break;
                case AssetPriorityLevel.Low:
                    _lowTasks.Enqueue(task);
                    break;
            }
        }

        private void StartTasks()
        {
            // An unfinished current task gets Start called on it again instead of being replaced
            // by a queued one.
            if (_curTask != null && !_curTask.Request.IsDone)
            {
                _curTask.Start();
            }
            else
            {
                if (_highTasks.Count > 0)
                {
                    _curTask = _highTasks.Dequeue();
                    _curTask.Start();
                }
                else if (_lowTasks.Count > 0)
                {
                    _curTask = _lowTasks.Dequeue();
                    _curTask.Start();
                }
            }
        }

        /// <summary>
        /// Queued tasks are stopped before their queues are emptied; clearing _curTask lets the
        /// next Update or Start pick new work.
        /// </summary>
        public void ClearTasks()
        {
            foreach (Task task in _highTasks)
            {
                task.Stop();
            }
            _highTasks.Clear();

            foreach (Task task in _lowTasks)
            {
                task.Stop();
            }
            _lowTasks.Clear();

            _curTask = null;

        }
    }
}

/*
 * Loads one asset from the built-in Resources folders in the background. Start issues
 * Resources.LoadAsync for the path. Each Update copies the request's progress into Request until
 * it finishes, then marks Request done and hands the asset to the callback with ResponseCode 0.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;
using Base;

namespace Base
{
    /// <summary>
    /// 异步加载Resources资源
    /// </summary>
    internal class LoadResourcesTask : Task
    {
        public string ResourcesPath = "";                               //Asset名字
        private LoadObjectResult _result;                               //结果
        private Action<LoadObjectResult> _callback;                     //回调

        private ResourceRequest _request;								//请求

        public LoadResourcesTask(string resourcesPath, Action<LoadObjectResult> callback, object state)
        {
            ResourcesPath = resourcesPath;
            _callback = callback;
            _result = new LoadObjectResult();
            _result.AsyncState = state;
            _result.Id = ResourcesPath;
        }

        public override void Start()
        {
            // The path is relative to a Resources folder and has no file extension, as
            // Resources.LoadAsync expects.
            _request = Resources.LoadAsync(ResourcesPath);
            base.Start();
        }

        public override void Stop()
        {
            // With the request dropped, Update no longer reports on it.
            _request = null;
            base.Stop();
        }

        public override void Update()
        {
            if (!_start)
                return;

            if (_request != null)
            {
                if (_request.isDone)
                {
                    Request.Progress = 1.0f;
                    Request.IsDone = true;

                    if (_callback != null)
                    {
                        _result.ResponseCode = 0;
                        // A path that is not found gives a null asset with ResponseCode still 0,
                        // so callers must test Obj.
                        _result.Obj = _request.asset;
                        _callback(_result);
                    }
                }
                else
                {
                    Request.Progress = _request.progress;
                }
            }
        }
    }
}

/*
 * Downloads one URL with Unity's WWW class, polling it on each Update and copying its progress
 * into Request. On completion it marks Request done and calls back once. After an error it uses
 * ResponseCode -1 and leaves Www unset; after success it uses ResponseCode 0 and passes the WWW
 * object.
 */
using System;

using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// 以WWW方式异步下载
    /// </summary>
    internal class LoadWWWTask : Task
    {
        public string Url = "";															//URL地址
        private System.Action<LoadWWWResult> _callback;									//回调
        private LoadWWWResult _result;													//结果
        private WWW _www;																//WWW对象

        public LoadWWWTask(string id, string url, Action<LoadWWWResult> callback, object state)
        {
            Url = url;
            _callback = callback;
            _result = new LoadWWWResult();
            _result.AsyncState = state;
            _result.Id = id;
        }

        public override void Start()
        {
            // Creating the WWW object begins the download, so nothing is fetched before Start.
            _www = new WWW(Url);
            base.Start();
        }

        public override void Stop()
        {
            // Disposes an unfinished download so its resources are released.
            if (_www != null)
            {
                _www.Dispose();
                _www = null;
            }

            base.Stop();
        }

        public override void Update()
        {
            if (!_start)
                return;

            if (_www != null)
            {
                if (_www.isDone == true)
                {
                    // A null or empty error string counts as success.
                    if (!string.IsNullOrEmpty(_www.error))
                    {
                        Debug.LogError("Download : [" + Url + "] failed！  \nError : " + _www.error);

                        Request.Progress = 1.0f;
                        Request.IsDone = true;

                        if (_callback != null)
                        {
                            // Www is left unset on this path, which the bundle tasks use to detect
                            // a failed download.
                            _result.ResponseCode = -1;
                            _callback(_result);
                        }

                        _www.Dispose();
                        _www = null;
                    }
                    else
                    {
                        Request.Progress = 1.0f;
                        Request.IsDone = true;

                        if (_callback != null)
                        {
                            _result.ResponseCode = 0;
                            // The WWW object is disposed as soon as the callback returns, so
                            // callbacks must copy its bytes before then, as the bundle tasks do.
                            _result.Www = _www;
                            _callback(_result);
                        }

                        _www.Dispose();
                        _www = null;
                    }
                }
                else
                {
                    Request.Progress = _www.progress;
                }
            }
        }
    }
}

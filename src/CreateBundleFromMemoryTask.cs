/*
 * Turns an encrypted byte array into a loaded AssetBundle in the background. The bytes are
 * decrypted once in the constructor, and Start hands the plain bytes to Unity's asynchronous
 * in-memory bundle load. Each Update then copies that load's progress into Request until it
 * finishes. At that point it sets IsDone and passes the bundle to the callback.
 */
using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// 从内存异步创建AssetBundle
    /// </summary>
    internal class CreateBundleFromMemoryTask : Task
    {
        public string ID = "";															//AB包ID
        private CreateBundleResult _result;                                             //结果
        private System.Action<CreateBundleResult> _callback;                            //回调
        private byte[] _decryptedData = null;
        private AssetBundleCreateRequest _request = null;                               //请求

        public CreateBundleFromMemoryTask(string id, byte[] encryptedData, System.Action<CreateBundleResult> callback, object state)
        {
            ID = id;
            _callback = callback;
            _result = new CreateBundleResult();
            _result.AsyncState = state;
            _result.Id = id;
            // Decryption runs when the task is built, not when it starts, so its cost falls on
            // whoever creates the task.
            _decryptedData = Utility.Decrypt(encryptedData);
        }

        public override void Start()
        {
            _request = AssetBundle.LoadFromMemoryAsync(_decryptedData);
            base.Start();
        }

        public override void Stop()
        {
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
                    // Progress is pinned to 1 and IsDone set before the callback runs, so a
                    // callback that reads Request sees it complete.
                    Request.Progress = 1.0f;
                    Request.IsDone = true;

                    if (_callback != null)
                    {
                        // Every completion reports ResponseCode 0, so callers test Bundle for null
                        // to detect a failed load.
                        _result.ResponseCode = 0;
                        _result.Bundle = _request.assetBundle;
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

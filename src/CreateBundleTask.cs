/*
 * Follows the same flow as the in-memory bundle task. It decrypts the given bytes on construction,
 * starts Unity's asynchronous LoadFromMemoryAsync in Start and mirrors its progress in Update. On
 * completion it marks Request done and passes the bundle to the callback with ResponseCode 0.
 */
using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// 从内存异步创建AssetBundle
    /// </summary>
    internal class CreateBundleTask : Task
    {
        public string ID = "";															//Bundle 名字
        private System.Action<CreateBundleResult> _callback;							//回调
        private CreateBundleResult _result;												//结果
        private byte[] _decryptedData = null;
        private AssetBundleCreateRequest _request = null;								//请求

        public CreateBundleTask(string id, byte[] encryptedData, System.Action<CreateBundleResult> callback, object state)
        {
            ID = id;
            _callback = callback;
            _result = new CreateBundleResult();
            _result.AsyncState = state;
            _result.Id = id;
            // Decrypted immediately so Start only has to hand the plain bytes to Unity.
            _decryptedData = Utility.Decrypt(encryptedData);
        }

        public override void Start()
        {
            _request = AssetBundle.LoadFromMemoryAsync(_decryptedData);
            base.Start();
        }

        public override void Stop()
        {
            // Only the reference is dropped; the Unity load is not cancelled, but with _request
            // null, Update reports nothing more.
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
                    // Request is marked complete before the callback, so the callback sees IsDone
                    // true.
                    Request.IsDone = true;

                    if (_callback != null)
                    {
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

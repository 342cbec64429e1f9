/*
 * Wraps one sound. The constructor adds an AudioSource to the bind object and queues the clip
 * through the asset manager's Resources loader. When the clip arrives, it is assigned to the
 * source and stopped, and then the creator's callback runs. If the clip is missing, the callback
 * never runs.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Base;

namespace Base
{
    /// <summary>
    /// 音效创建结果
    /// </summary>
    public class CreateAudioResult : AsyncResult
    {
        public string AssetPath = "";
    }

    /// <summary>
    /// 音效
    /// </summary>
    public class Audio
    {
        private CreateAudioResult _result = new CreateAudioResult();
        private System.Action<CreateAudioResult> _callback;								//回调

        public AudioSource Source;
        public GameObject BindGo;
        public string AssetPath = "";

        public Audio(AssetPriorityLevel level, string assetPath, GameObject bindGo, System.Action<CreateAudioResult> callback, object state)
        {
            // With an empty path or no bind object, the constructor returns early, leaving Source
            // null and queuing no load; AudioManager checks Source before playing.
            if (string.IsNullOrEmpty(assetPath) || bindGo == null)
            {
                Debug.LogError("Create Audio failed ! dataName :" + assetPath + " bindGo : " + bindGo);
                return;
            }

            AssetPath = assetPath;
            BindGo = bindGo;
            _callback = callback;
            _result.AsyncState = state;
            _result.AssetPath = assetPath;

            string assetName = "";
            string bundleName = "";
            Utility.GetAssetBundleName(AssetPath, out bundleName, out assetName);

            Source = bindGo.AddComponent<AudioSource>();
            // The asset path is used unchanged as the Resources path.
            Core.AssetMgr.LoadResourcesAsync(level, assetPath, (LoadObjectResult lor) =>
            {
                // The Audio comes back through AsyncState, because this instance was passed as the
                // state.
                var audio = lor.AsyncState as Audio;
                audio.Source.clip = lor.Obj as AudioClip;
                if (audio.Source.clip != null)
                {
                    audio.Source.playOnAwake = false;
                    audio.Source.Stop();

                    audio.OnCreateCompleted();
                }
            }, this);
        }

        public void OnCreateCompleted()
        {
            if (_callback != null)
            {
                _callback(_result);
            }
        }
    }
}

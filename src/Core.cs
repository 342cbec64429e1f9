/*
 * Static entry point that wires the framework's managers to a root GameObject and runs startup in
 * a fixed chain. It sets up the pool and audio holders and Utility, initialises the AssetManager,
 * then runs ScriptImpl.Init, then the caller's callback. InitAsync and Init differ only in calling
 * AssetMgr.InitAsync or Init and in recording the start time. Update must be called every frame,
 * because asset loading, the ad and purchase providers and the task queue advance only through it.
 */
using System;
using UnityEngine;

namespace Base
{
    public class CoreSetting
    {
        /// <summary>
        /// Must be set before Init or InitAsync, since both read its transform at once.
        /// </summary>
        public GameObject RootObject = null;
        public ScriptImpl ScriptMgrImpl = null;
        public bool ExecuteLua = true;
    }
	public class Core
	{
        public static GameObject RootObject = null;

        public static string AudioHolderName = "Audio";
		public static string PoolHolderName = "Pool";
		
		public static AssetManager AssetMgr = null;
		public static PoolManager PoolMgr = null;
		public static AudioManager AudioMgr = null;

        public static ScriptImpl ScriptImpl = new ScriptImpl();
        public static TaskManager TaskMgr = new TaskManager();

        public static ADSManager ADSMgr = new ADSManager();
        public static IAPManager IAPMgr = new IAPManager();

        /// <summary>
        /// Realtime start of InitAsync; Init does not set it.
        /// </summary>
        public static float _time = 0.0f;

        /// <summary>
        /// Only one completion callback is kept; a second init call replaces it.
        /// </summary>
        private static Action _onCompleted;

        public static void InitAsync(CoreSetting setting, Action onCompleted)
        {
            _time = Time.realtimeSinceStartup;
            RootObject = setting.RootObject;
            // A null ScriptMgrImpl keeps the current ScriptImpl, which starts as a plain
            // ScriptImpl.
            if (setting.ScriptMgrImpl != null)
            {
                Core.ScriptImpl = setting.ScriptMgrImpl;
            }
            _onCompleted = onCompleted;

            // Reuses an existing "Pool" child of the root and creates it only if absent, so
            // repeated init does not add duplicates.
            Transform poolHolder = RootObject.transform.Find(PoolHolderName);
            if(poolHolder==null){
                poolHolder = Utility.CreateGameObject(RootObject.transform, PoolHolderName).transform;
            }
			PoolMgr = new PoolManager(poolHolder.gameObject);

            Transform audioHolder = RootObject.transform.Find(AudioHolderName);
            if(audioHolder==null){
                audioHolder = Utility.CreateGameObject(RootObject.transform, AudioHolderName).transform;
            }
			AudioMgr = new AudioManager(audioHolder.gameObject);

            Utility.Init(RootObject.transform);

			AssetMgr = new AssetManager();
			AssetMgr.InitAsync(()=>{
                OnAssetMgrInitCompleted();
            });

            // Started after the asset manager's init is requested; tasks queued later are still
            // picked up by TaskMgr.Update, which dequeues whenever nothing is running.
            TaskMgr.Start();
        }

        public static void Init(CoreSetting setting, Action onCompleted)
        {
            RootObject = setting.RootObject;
            if (setting.ScriptMgrImpl != null)
            {
                Core.ScriptImpl = setting.ScriptMgrImpl;
            }
            _onCompleted = onCompleted;

            Transform poolHolder = RootObject.transform.Find(PoolHolderName);
            if(poolHolder==null){
                poolHolder = Utility.CreateGameObject(RootObject.transform, PoolHolderName).transform;
            }
			PoolMgr = new PoolManager(poolHolder.gameObject);

            Transform audioHolder = RootObject.transform.Find(AudioHolderName);
            if(audioHolder==null){
                audioHolder = Utility.CreateGameObject(RootObject.transform, AudioHolderName).transform;
            }
			AudioMgr = new AudioManager(audioHolder.gameObject);

            Utility.Init(RootObject.transform);

			AssetMgr = new AssetManager();
			AssetMgr.Init(()=>{
                OnAssetMgrInitCompleted();
            });

            TaskMgr.Start();
        }

        public static void Update()
        {
            if(AssetMgr != null)
            {
                AssetMgr.Update();
            }

            ADSMgr.Update();

            IAPMgr.Update();
            
            TaskMgr.Update();
        }

        private static void OnAssetMgrInitCompleted()
        {
            // With no ScriptImpl the script stage is skipped and the completion callback runs
            // straight away.
            if(ScriptImpl != null)
            {
                ScriptImpl.Init(()=>{
                    OnScriptMgrInitCompleted();
                });
            } else {
                OnScriptMgrInitCompleted();
            }
        }

        private static void OnScriptMgrInitCompleted()
        {
            if (_onCompleted != null)
            {
                _onCompleted();
            }
        }
    }
}

/*
 * One pool of copies of one prefab, kept inactive under Core.PoolMgr.PoolHolder. The prefab is
 * loaded through Core.AssetMgr or given; copies asked for before it arrives are made when it does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Base
{
    /// <summary>
    /// The prefab may arrive later than the copies are asked for. Requests made while it loads are
    /// kept and met together once it arrives.
    /// </summary>
    public class PoolData
    {
        private GameObject _prefab;
        /// <summary>
        /// While _loading is true, AppendObject only adds to _waitingAmount and chains onto
        /// _waitingCallbacks. The load callback then fulfils them all in one call.
        /// </summary>
        private bool _loading;
        private int _waitingAmount;
        private Action _waitingCallbacks;
        /// <summary>
        /// _objects holds every copy ever made, so Destroy can reach copies still handed out. _free
        /// holds only the copies currently returned, and each of those is also in _objects.
        /// </summary>
        private List<GameObject> _objects = new List<GameObject>();
        private Stack<GameObject> _free = new Stack<GameObject>();

        public void Initialize(string name, AssetPriorityLevel level, AssetType type, int amount, Action onCompleted)
        {
            _loading = true;
            _waitingAmount = amount;
            _waitingCallbacks = onCompleted;
            Action<LoadObjectResult> onLoaded = (LoadObjectResult lor) =>
            {
                // _loading is cleared before AppendObject runs, or the waiting amount would just
                // be queued again. For example, Initialize with amount 2 followed by
                // AppendObject(3, cb) before the load gives 5 copies and runs both callbacks.
                _loading = false;
                _prefab = lor.Obj as GameObject;
                if (_prefab == null)
                {
                    Debug.LogError("[PoolData] Can't load prefab : " + name);
                }
                // This runs even when the prefab failed to load, so the callbacks still fire, but
                // no copies are made.
                AppendObject(_waitingAmount, _waitingCallbacks);
            };

            if (type == AssetType.Resources)
            {
                // The pool itself is passed as the load's async state.
                Core.AssetMgr.LoadResourcesAsync(level, name, onLoaded, this);
            }
            else
            {
                Core.AssetMgr.LoadBundleAsync(level, name, onLoaded, this);
            }
        }

        /// <summary>
        /// This overload never sets _loading, so copies are made at once.
        /// </summary>
        public void Initialize(string name, GameObject go, int amount, Action onCompleted)
        {
            _prefab = go;
            AppendObject(amount, onCompleted);
        }

        public void AppendObject(int amount, Action onCompleted)
        {
            if (_loading)
            {
                _waitingAmount += amount;
                _waitingCallbacks += onCompleted;
                return;
            }

            for (int i = 0; i < amount && _prefab != null; i++)
            {
                // Each new copy goes straight through ReturnObject, so it starts inactive under
                // PoolHolder and ready in _free.
                ReturnObject(CreateObject());
            }
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        public GameObject GetObject()
        {
            // An empty free stack makes a new copy. The result is null while the prefab is missing
            // or still loading.
            GameObject obj = _free.Count > 0 ? _free.Pop() : CreateObject();
            if (obj != null)
            {
                obj.SetActive(true);
            }
            return obj;
        }

        public void ReturnObject(GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.parent = Core.PoolMgr.PoolHolder.transform;
            // The Contains check stops a second return of the same copy from pushing it twice,
            // which would hand it out twice. It is a linear scan of the stack.
            if (!_free.Contains(obj))
            {
                _free.Push(obj);
            }
        }

        public void Destroy()
        {
            foreach (GameObject obj in _objects)
            {
                Object.Destroy(obj);
            }
            _objects.Clear();
            _free.Clear();
        }

        private GameObject CreateObject()
        {
            if (_prefab == null)
            {
                return null;
            }
            GameObject obj = Object.Instantiate(_prefab, Core.PoolMgr.PoolHolder.transform);
            _objects.Add(obj);
            return obj;
        }
    }
}

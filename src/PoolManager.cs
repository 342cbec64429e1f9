/*
 * Holds one PoolData per name and routes the creation, lending, return and teardown of pooled
 * GameObjects to it. Creating a pool under an existing name grows that pool instead of replacing
 * it. Destroying or resetting calls each PoolData's Destroy before dropping it. Core builds this
 * manager with a "Pool" child of its root object as the holder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class PoolManager
	{
		public Dictionary<string, PoolData> _availablePools = new Dictionary<string, PoolData>();
		public GameObject PoolHolder;
		
		public bool debug;

		public PoolManager(GameObject poolHolder)
		{
			PoolHolder = poolHolder;
		}

		public PoolData CreatePool(string dataName, AssetPriorityLevel level, AssetType type, int amount, Action onCompleted)
		{
			PoolData poolData = null;

			// Example: CreatePool("bullet", ..., 10, a) followed by CreatePool("bullet", ..., 5,
			// b) makes one pool and calls AppendObject(5, b) on it; the level and type of the
			// second call are not used.
			if (_availablePools.ContainsKey(dataName))
			{
				poolData = _availablePools[dataName];
				poolData.AppendObject(amount,onCompleted);
			}
			else
			{
				poolData = new PoolData();
				poolData.Initialize(dataName,level,type,amount,onCompleted);
				_availablePools[dataName] = poolData;
			}

			return poolData;
		}

		public PoolData CreatePoolFromObj(string dataName, GameObject go, int amount, Action onCompleted)
		{
			PoolData poolData =  null;
			
			if (_availablePools.ContainsKey(dataName))
			{
				poolData = _availablePools[dataName];
				poolData.AppendObject(amount,onCompleted);
			}
			else
			{
				poolData = new PoolData();
				poolData.Initialize(dataName,go,amount,onCompleted);
				_availablePools[dataName] = poolData;
			}
			
			return poolData;
		}

		public void DestoryPool(string dataName)
		{
			if(_availablePools.ContainsKey(dataName))
			{
				if (_availablePools[dataName] != null)
				{
					_availablePools[dataName].Destroy();
				}
				_availablePools.Remove(dataName);
			}
		}

		public bool DoesPoolExist(string dataName)
		{
			return _availablePools.ContainsKey(dataName);
		}

		public GameObject GetObjectFromPool(string dataName)
		{
			// Unknown names return null; the log line is written only when debug is set.
			if (!_availablePools.ContainsKey(dataName))
			{
				if (debug)
				{
					Debug.Log("[PoolManager] GetObjectFromPool. This is a last resort fallback! There is no pool with this name: " + dataName);
				}
				return null;
			}

			return _availablePools[dataName].GetObject();
		}

		public void ReturnObjectToPool(string dataName, GameObject obj)
		{
			if (_availablePools == null || !_availablePools.ContainsKey(dataName))
			{
				if (debug)
				{
					Debug.Log("[PoolManager] ReturnObjectToPool. This is a last resort fallback! There is no pool with this name: " + dataName + ". This object will be destroyed instead.");
				}
				// An object whose pool is missing is destroyed at once instead of being left in
				// the scene.
				GameObject.DestroyImmediate(obj);
				return;
			}
			
			_availablePools[dataName].ReturnObject(obj);
		}

		public void Reset()
		{
			// Destroys each pool from a copy of the values, then swaps in a fresh dictionary
			// instead of clearing the old one.
			List<PoolData> list = new List<PoolData>();
			list.AddRange(_availablePools.Values);
			
			PoolData poolData;
            for(int i=list.Count-1;i>=0;i--){
				poolData = list[i];
                list.RemoveAt(i);
                poolData.Destroy();
            }

			_availablePools = new Dictionary<string, PoolData>();
		}
	}
}

/*
 * Registers in-app purchase providers by integer id and routes product lookups, purchases and
 * restores to them. RegisterIAP hands the sku id and type lists to the provider's OnRegister, and
 * Update forwards the frame tick to every provider. Unknown ids are logged. For purchase and
 * restore the caller's callback still fires with code 4, so every request gets an answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{  
    public class IAPManager
    {
        /// <summary>
        /// Plain product record; Price is held as a string, so it is passed through exactly as it
        /// was filled in.
        /// </summary>
        public class Product
        {
            public string SkuID;
            public string Title;
            public string Description;
            public string Price;
        }

        protected IDictionary<int, IAP> _iapMap = new Dictionary<int, IAP>();
        protected readonly object _syncRoot = new object();

        public void RegisterIAP(IAP iap, List<string> skuIDs, List<int> skuTypes)
        {
            // Duplicates are logged and ignored, so the sku lists passed with the second
            // registration never reach any provider.
            if (_iapMap.ContainsKey(iap.Id)) {
                Framework.ErrorLogger(
                    "[Model] There is already has the iap : " + iap.Id
                    );
                return;
            }

		    lock (_syncRoot) {
			    _iapMap[ iap.Id ] = iap;
            }

            iap.OnRegister(skuIDs,skuTypes);
        }

        public void UnregisterIAP( int iapID ){
            IAP iap = null;
            lock (_syncRoot) {
                if (_iapMap.ContainsKey(iapID)) {
                    iap = _iapMap[iapID];
                    _iapMap.Remove(iapID);
                }
            }
            if (iap != null) {
                iap.OnUnregister();
            }
        }

        public IAP GetIAP(int iapID)
        {
            if(_iapMap.ContainsKey(iapID)){
                return _iapMap[iapID];
            }
            return null;
        }

		public void Update()
		{
            // Iterates the live map directly, so every provider registered at the time of the call
            // gets its Update.
            foreach(KeyValuePair<int, IAP> kvp in _iapMap){
                kvp.Value.Update();
            }
		}

        public IAPManager.Product GetInfo(int iapID, string skuID)
        {
            IAPManager.Product product = null;
            if(_iapMap.ContainsKey(iapID) && _iapMap[iapID] != null) {
                product = _iapMap[iapID].GetInfo(skuID);
			}else{
                Debug.LogError("There is no IAP : " + iapID);
            }
            return product;
        }

        public void Purchase(int iapID, string skuID, Action<int, string> callback) {
            
            if(_iapMap.ContainsKey(iapID) && _iapMap[iapID] != null) {
                _iapMap[iapID].Purchase(skuID, callback);
			}else{
                Debug.LogError("There is no IAP : " + iapID);
                // The callback receives code 4 and the requested sku; a null callback is skipped.
                if(callback != null){
                    callback(4,skuID);
                }
            }
        }

        public void Restore(int iapID, Action<int> callback) {
            
            if(_iapMap.ContainsKey(iapID) && _iapMap[iapID] != null) {
                _iapMap[iapID].Restore(callback);
			}else{
                Debug.LogError("There is no IAP : " + iapID);
                if(callback != null){
                    callback(4);
                }
            }
        }
    }
}

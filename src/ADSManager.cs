/*
 * Keeps a registry of ad providers keyed by integer id and forwards banner, interstitial, video
 * and rewarded-video calls to the provider with that id. Registering or removing a provider
 * updates both the map and a key snapshot under a shared lock. The per-frame Update and
 * StartRequest walk that snapshot rather than the live map. Providers receive this manager in
 * OnRegister and are told of removal through OnUnregister. Every forwarding method logs an error
 * instead of throwing when the id is unknown or maps to null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Base{
    public class ADSManager
    {
        public enum BannerAdPosition
        {
	        Top,  
	        Bottom,
	        TopLeft,  
	        TopRight,  
	        BottomLeft,  
	        BottomRight,
            Center
        }

        protected IDictionary<int, ADS> _adsMap = new Dictionary<int, ADS>();
        protected readonly object _syncRoot = new object();

        /// <summary>
        /// Copy of the map's keys, rebuilt on every register and unregister; it stays null until
        /// the first registration, which is why Update and StartRequest check it.
        /// </summary>
        private List<int> _adsMapKeys;

        /// <summary>
        /// No method here reads these settings; providers get this manager in OnRegister and can
        /// read them from it.
        /// </summary>
        public float RequestCD = 5.0f;
        public ADSManager.BannerAdPosition BannerPos;

        public int BannerWidth=400; 

        public int BannerHeight=40;

        public bool RequestBannerOn = true;
        public bool RequestInterstitialOn = true;
        public bool RequestRewardedVideoOn = true;

        public void RegisterADS(ADS ads)
        {
            // A duplicate id is reported through Framework.ErrorLogger and ignored, so the first
            // provider stays and the second provider's OnRegister never runs.
            if (_adsMap.ContainsKey(ads.Id)) {
                Framework.ErrorLogger(
                    "[Model] There is already has the ads : " + ads.Id
                    );
                return;
            }

		    lock (_syncRoot) {
			    _adsMap[ ads.Id ] = ads;
			    _adsMapKeys = new List<int>(_adsMap.Keys);
		    }

            // Runs after the lock is released, so the provider is already in the map when its
            // OnRegister runs.
            ads.OnRegister(this);
        }

        public void UnregisterADS( int adsID ){
            ADS ads = null;
            lock (_syncRoot) {
                if (_adsMap.ContainsKey(adsID)) {
                    ads = _adsMap[adsID];
                    _adsMap.Remove(adsID);
                    _adsMapKeys = new List<int>(_adsMap.Keys);
                }
            }
            // The provider is taken out under the lock but notified outside it; an unknown id does
            // nothing.
            if (ads != null) {
                ads.OnUnregister();
            }
        }

        public void StartRequest(){
            // Walks the key snapshot, calling StartRequest on every registered provider in the
            // order the keys were copied.
            for(int i=0;_adsMapKeys!=null && i<_adsMapKeys.Count;i++){
                _adsMap[_adsMapKeys[i]].StartRequest();
            }
        }

        public ADS GetADS(int adsID){
            if(_adsMap.ContainsKey(adsID)){
                return _adsMap[adsID];
            }
            return null;
        }

        public void Update(){
            
            if(_adsMapKeys!=null){
                for(int i=0;i<_adsMapKeys.Count;i++){
                    _adsMap[_adsMapKeys[i]].Update();
                }
            }
        }

        public bool IsBannerAdReady(int adsID) {
            
            // Readiness queries return false both when the provider is not ready and when the id
            // is unknown; only the unknown case logs an error.
            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                return _adsMap[adsID].IsBannerAdReady;
			}
            Debug.LogError("There is no ADS : " + adsID);
		    return false;
        }

        public void PlayBannerAd(int adsID) {
            
            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                _adsMap[adsID].PlayBannerAd();
			}else{
                Debug.LogError("There is no ADS : " + adsID);
            }
        }

        public void StopBannerAd(int adsID) {

            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                _adsMap[adsID].StopBannerAd();
			}else{
                Debug.LogError("There is no ADS : " + adsID);
            }
        }

        public bool IsInterstitialAdReady(int adsID) {
           
            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                return _adsMap[adsID].IsInterstitialAdReady;
			}
            Debug.LogError("There is no ADS : " + adsID);
		    return false;
        }

        public void PlayInterstitialAd(int adsID) {

            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                _adsMap[adsID].PlayInterstitialAd();
			}else{
                Debug.LogError("There is no ADS : " + adsID);
            }
        }

        public bool IsVideoAdReady(int adsID) {
            
            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                return _adsMap[adsID].IsVideoAdReady;
			}
            Debug.LogError("There is no ADS : " + adsID);
		    return false;
        }

        public virtual void PlayVideoAd(int adsID) {

            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                 _adsMap[adsID].PlayVideoAd();
			}else{
                Debug.LogError("There is no ADS : " + adsID);
            }
        }

        public virtual bool IsRewardedVideoAdReady(int adsID) {

            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                return _adsMap[adsID].IsRewardedVideoAdReady;
            }
            Debug.LogError("There is no ADS : " + adsID);
            return false;
        }

        /// <summary>
        /// An unknown id only logs and the callback is never invoked, unlike IAPManager.Purchase
        /// and Restore, which still report code 4.
        /// </summary>
        public virtual void PlayRewardedVideoAd(int adsID, Action<int> callback) {

            if(_adsMap.ContainsKey(adsID) && _adsMap[adsID] != null) {
                _adsMap[adsID].PlayRewardedVideoAd(callback);
            }else{
                Debug.LogError("There is no ADS : " + adsID);
            }
        }
    }
}

/*
 * Base class for an advertising provider, identified by an integer id. OnRegister stores the
 * managing ADSManager so subclasses can report back to it. Subclasses override the request, update
 * and play methods and the readiness properties for banner, interstitial, video and rewarded video
 * ads. Every base member is an empty default.
 */
using System;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 一个广告资源基类
    /// </summary>
    public class ADS
    {
        protected int _id;
        public ADS(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Virtual so a subclass can report an id other than the one given at construction.
        /// </summary>
        public virtual int Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// 广告回掉接口
        /// </summary>
        protected ADSManager _adsMgr;
        /// <summary>
        /// Stores the manager in _adsMgr for subclasses to call back.
        /// </summary>
        public virtual void OnRegister(ADSManager adsMgr)
        {
            _adsMgr = adsMgr;
        }

        public virtual void OnUnregister()
        {

        }

        /// <summary>
        /// 开启广告
        /// </summary>
        public virtual void StartRequest()
        {
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// 横幅广告
        /// </summary>
        /// <value>true if this instance is banner ad ready; otherwise, false.</value>
        public virtual bool IsBannerAdReady
        {
            // The setter is private to this class and never used, so the property reads false
            // unless a subclass overrides it; the same holds for the other readiness properties.
            get;
            private set;
        }

        /// <summary>
        /// 展示横幅广告
        /// </summary>
        public virtual void PlayBannerAd()
        {

        }

        public virtual void StopBannerAd()
        {

        }

        /// <summary>
        /// 插播广告
        /// </summary>
        /// <value>true if this instance is interstitial ad ready; otherwise, false.</value>
        public virtual bool IsInterstitialAdReady
        {
            // False in the base class; only an override can report an interstitial as ready.
            get;
            private set;
        }

        /// <summary>
        /// 展示插播广告
        /// </summary>
        public virtual void PlayInterstitialAd()
        {

        }

        /// <summary>
        /// 视频广告 带跳过
        /// </summary>
        /// <value>true if this instance is video ad ready; otherwise, false.</value>
        public virtual bool IsVideoAdReady
        {
            // False in the base class; only an override can report a video as ready.
            get;
            private set;
        }

        /// <summary>
        /// 展示视频广告
        /// </summary>
        public virtual void PlayVideoAd()
        {

        }

        /// <summary>
        /// 视频广告 当前有效果的为激励
        /// </summary>
        /// <value>true if this instance is rewarded video ad ready; otherwise, false.</value>
        public virtual bool IsRewardedVideoAdReady
        {
            // False in the base class; only an override can report a rewarded video as ready.
            get;
            private set;
        }

        /// <summary>
        /// 展示视频广告
        /// </summary>
        protected Action<int> _rewardedVideoAdPlayCallback;

        /// <summary>
        /// The base plays nothing and only keeps the callback, which a subclass can invoke later
        /// with an int result.
        /// </summary>
        public virtual void PlayRewardedVideoAd(Action<int> callback)
        {
            _rewardedVideoAdPlayCallback = callback;
        }
    }
}

/*
 * Tests ADSManager and IAPManager, which route calls to a provider by its id. TestAds records
 * every call that reaches it in Calls. TestIap makes a product for each sku it is registered with
 * and answers each purchase or restore at once with code 0. Unknown ids get no ad and no reward;
 * for purchases and restores they get code 4.
 */
using System;
using System.Collections.Generic;
using Base;
using Xunit;

namespace Base.Tests
{
    /// <summary>An ad provider as a game hands one in, recording what reaches it.</summary>
    class TestAds : ADS
    {
        public List<string> Calls = new List<string>();

        public TestAds(int id) : base(id)
        {
        }

        public override void OnRegister(ADSManager adsMgr)
        {
            // IsRewardedVideoAdReady reads _adsMgr, which this override never sets itself.
            base.OnRegister(adsMgr);
            Calls.Add("register");
        }

        public override void OnUnregister() => Calls.Add("unregister");
        public override void StartRequest() => Calls.Add("request");
        public override void Update() => Calls.Add("update");
        public override bool IsBannerAdReady => true;
        public override bool IsInterstitialAdReady => true;
        public override bool IsVideoAdReady => true;
        /// <summary>
        /// The answer follows the manager's RequestRewardedVideoOn; the test expects true after
        /// StartRequest.
        /// </summary>
        public override bool IsRewardedVideoAdReady => _adsMgr.RequestRewardedVideoOn;
        public override void PlayBannerAd() => Calls.Add("banner");
        public override void StopBannerAd() => Calls.Add("stop banner");
        public override void PlayInterstitialAd() => Calls.Add("interstitial");
        public override void PlayVideoAd() => Calls.Add("video");

        public override void PlayRewardedVideoAd(Action<int> callback)
        {
            base.PlayRewardedVideoAd(callback);
            // The stored callback is called at once with this provider's id, so the reward list
            // holds 1 as soon as the call returns.
            _rewardedVideoAdPlayCallback(_id);
        }
    }

    /// <summary>A purchase provider that knows the skus it is registered with and answers code 0.</summary>
    class TestIap : IAP
    {
        public TestIap(int id) : base(id)
        {
        }

        public override void OnRegister(List<string> skuIDs, List<int> skuTypes)
        {
            base.OnRegister(skuIDs, skuTypes);
            // Products are made only for skus in _skuIDs, so "coins", from a rejected second
            // registration, has no info.
            foreach (string sku in _skuIDs)
                _products[sku] = new IAPManager.Product { SkuID = sku, Price = "0.99" };
        }

        public override void Purchase(string skuID, Action<int, string> callback)
        {
            base.Purchase(skuID, callback);
            // Code 0 with the sku being bought; the unknown-id test shows the manager itself
            // answers 4.
            _onPurchaseCallback(0, _purchaseSkuID);
        }

        public override void Restore(Action<int> callback)
        {
            base.Restore(callback);
            _onRestoreCallback(0);
        }
    }

    public class ProviderTests
    {
        [Fact]
        public void ADSManagerRoutesCallsToTheRegisteredProvider()
        {
            // A fresh manager with no providers must accept StartRequest without failing.
            new ADSManager().StartRequest();
            var errors = new List<string>();
            Framework.ErrorLogEvent = errors.Add;
            var ads = new TestAds(1);
            Core.ADSMgr.RegisterADS(ads);
            // A second provider with the same id logs one error, and the first one stays
            // registered.
            Core.ADSMgr.RegisterADS(new TestAds(1));
            Assert.Single(errors);
            Assert.Same(ads, Core.ADSMgr.GetADS(1));

            Core.ADSMgr.StartRequest();
            // Core.Update reaches the provider's Update, recorded once as "update".
            Core.Update();
            Assert.True(Core.ADSMgr.IsBannerAdReady(1) && Core.ADSMgr.IsInterstitialAdReady(1) && Core.ADSMgr.IsVideoAdReady(1));
            Assert.True(Core.ADSMgr.IsRewardedVideoAdReady(1));
            Core.ADSMgr.PlayBannerAd(1);
            Core.ADSMgr.StopBannerAd(1);
            Core.ADSMgr.PlayInterstitialAd(1);
            Core.ADSMgr.PlayVideoAd(1);
            var rewards = new List<int>();
            Core.ADSMgr.PlayRewardedVideoAd(1, rewards.Add);
            // Id 2 is unknown, so no reward is added and none of the readiness checks or calls
            // reach a provider.
            Core.ADSMgr.PlayRewardedVideoAd(2, rewards.Add);
            Assert.Equal(new[] { 1 }, rewards);
            Assert.False(Core.ADSMgr.IsBannerAdReady(2));
            Assert.Null(Core.ADSMgr.GetADS(2));

            Core.ADSMgr.UnregisterADS(1);
            // After unregistering, this Update no longer reaches the provider, which is why Calls
            // holds only one "update" and ends with "unregister".
            Core.Update();
            Assert.Equal(new[] { "register", "request", "update", "banner", "stop banner", "interstitial", "video", "unregister" }, ads.Calls);
            Framework.ErrorLogEvent = null;
        }

        [Fact]
        public void IAPManagerRoutesToTheProviderAndAnswersFourForAnUnknownId()
        {
            var errors = new List<string>();
            Framework.ErrorLogEvent = errors.Add;
            Core.IAPMgr.RegisterIAP(new TestIap(1), new List<string> { "gems" }, new List<int> { 0 });
            // Same id 1 again, with null sku types: rejected with one error.
            Core.IAPMgr.RegisterIAP(new TestIap(1), new List<string> { "coins" }, null);
            Assert.Single(errors);

            Assert.Equal("0.99", Core.IAPMgr.GetInfo(1, "gems").Price);
            Assert.Null(Core.IAPMgr.GetInfo(1, "coins"));
            Assert.Null(Core.IAPMgr.GetInfo(2, "gems"));
            var answers = new List<string>();
            Core.IAPMgr.Purchase(1, "gems", (code, sku) => answers.Add(code + " " + sku));
            // Unknown id 2 answers code 4, still with the sku; Restore on id 2 answers 4 as well.
            Core.IAPMgr.Purchase(2, "gems", (code, sku) => answers.Add(code + " " + sku));
            Core.IAPMgr.Restore(1, code => answers.Add("restore " + code));
            Core.IAPMgr.Restore(2, code => answers.Add("restore " + code));
            Assert.Equal(new[] { "0 gems", "4 gems", "restore 0", "restore 4" }, answers);

            Core.IAPMgr.UnregisterIAP(1);
            Assert.Null(Core.IAPMgr.GetIAP(1));
            Framework.ErrorLogEvent = null;
        }
    }
}

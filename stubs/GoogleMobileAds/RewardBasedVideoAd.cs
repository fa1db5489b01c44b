// Stand-in for the rewarded video ad service: a requested video loads at once; showing it rewards and closes.
using System;
using StandIn;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd _instance;
        static RewardBasedVideoAd() => Engine.Resetting += () => _instance = null;
        public static RewardBasedVideoAd Instance => _instance ?? (_instance = new RewardBasedVideoAd());

        bool _loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>
        /// The ad counts as loaded at once and OnAdLoaded fires before LoadAd returns, unlike the
        /// Google Mobile Ads plugin, which loads over the network and raises it later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Engine.Output("[Ads] rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace GoogleMobileAds.Common { internal static class Namespace { } }

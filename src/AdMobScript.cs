/*
 * Shows rewarded video ads through a singleton. Start loads the first ad and subscribes to the
 * reward, load-failure and close events. ShowRewardVideo stores callbacks that those events invoke
 * later.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class AdMobScript : DGSingleton<AdMobScript>
{
    #region PRIVATE MEMBER VARIABLES
    /// <summary>
    /// Each ShowRewardVideo call sets these and nothing clears them, so later reward or
    /// load-failure events still invoke the last pair.
    /// </summary>
    private System.Action m_done;
    private System.Action m_error;
    #endregion

    #region UNITY MONOBEHAVIOUR METHODS
    void Start()
    {
        this.LoadAd();
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Closing an ad requests the next one right away, so a later show can find it loaded.
        RewardBasedVideoAd.Instance.OnAdClosed += (sender, e) =>
        {
            LoadAd();
        };
    }
    #endregion

    #region HELPER METHODS

    private void LoadAd()
    {
        AdRequest request = new AdRequest.Builder().Build();
        RewardBasedVideoAd.Instance.LoadAd(request, Define.AdMobVideoKey);
    }

    public void ShowRewardVideo(System.Action done, System.Action error)
    {
        this.m_done = done;
        this.m_error = error;

        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            // When nothing is loaded, the error is reported at once and an ad is requested for the
            // next attempt.
            if (m_error != null)
                m_error();
            LoadAd();
        }
    }
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (m_done != null)
            m_done();
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        if (m_error != null)
            m_error();
    }
    #endregion
}

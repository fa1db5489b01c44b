// Stand-in for the banner ad service: banners keep their shown or hidden state; no ad is shown.
using System.Collections.Generic;

public class BannerAds
{
    public enum BannerType { Small, Medium, Large }

    static BannerAds _instance;
    static BannerAds() => StandIn.Engine.Resetting += () => _instance = null;
    public static BannerAds Instance => _instance ?? (_instance = new BannerAds());

    /// <summary>Each banner made by Init, and whether it is shown.</summary>
    public readonly Dictionary<BannerType, bool> Shown = new Dictionary<BannerType, bool>();

    public void Init(BannerType type)
    {
        Shown[type] = true;
        StandIn.Engine.Output("[Ads] banner " + type + " loaded");
    }

    public void Show(BannerType type) => Set(type, true);
    public void Hide(BannerType type) => Set(type, false);

    void Set(BannerType type, bool shown)
    {
        if (!Shown.ContainsKey(type)) return;
        Shown[type] = shown;
        StandIn.Engine.Output("[Ads] banner " + type + (shown ? " shown" : " hidden"));
    }
}

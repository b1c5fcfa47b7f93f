// Stands in for the mobile ads SDK (GoogleMobileAds.Api): an offline ad console, ads load at once and show at once, no network.
using System;
using System.Collections.Generic;

#pragma warning disable CS0067 // failure and leaving events are hooked by the scripts but never happen offline

namespace GoogleMobileAds.Api
{
    // The host's side of the stand-in: rewards per ad unit id (as set in an ad console), the ads
    // shown and the banners made.
    public static class AdConsole
    {
        public static readonly Dictionary<string, Reward> Rewards = new Dictionary<string, Reward>();
        public static readonly List<string> Shown = new List<string>();   // ad unit ids of shown interstitials and videos
        public static readonly List<BannerView> Banners = new List<BannerView>();

        public static void SetReward(string adUnitId, string type, double amount)
        {
            Rewards[adUnitId] = new Reward { Type = type, Amount = amount };
        }

        // Forgets rewards, shown ads and banners, and gives RewardBasedVideoAd a fresh Instance.
        public static void Clear()
        {
            Rewards.Clear();
            Shown.Clear();
            Banners.Clear();
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize(-1, -1);
        public AdSize(int width, int height) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public string AdUnitId { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsVisible { get; private set; }
        public bool IsDestroyed { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            AdConsole.Banners.Add(this);
        }

        // A banner shows itself once loaded.
        public void LoadAd(AdRequest request)
        {
            if (IsDestroyed) return;
            IsLoaded = IsVisible = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() { IsVisible = IsLoaded && !IsDestroyed; }
        public void Hide() { IsVisible = false; }
        public void Destroy() { IsDestroyed = true; IsLoaded = IsVisible = false; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;

        public string AdUnitId { get; private set; }
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (destroyed) return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        // Opens and, the viewer having watched it, closes at once; it must be loaded again.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdConsole.Shown.Add(AdUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { destroyed = true; loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public string AdUnitId { get; private set; }
        bool loaded;

        internal RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdUnitId = adUnitId;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        // Plays to the end: opened, started, rewarded with the reward set for its ad unit id
        // (none set, no reward), closed. It must be loaded again.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            string unit = AdUnitId;
            AdConsole.Shown.Add(unit);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Reward reward;
            if (unit != null && AdConsole.Rewards.TryGetValue(unit, out reward))
                OnAdRewarded?.Invoke(this, new Reward { Type = reward.Type, Amount = reward.Amount });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

/*
 * Wraps the Google Mobile Ads plugin for the game. It handles a gameplay banner, a shop banner,
 * one interstitial and two rewarded videos. Awake publishes the component as Instance for callers
 * such as RewardRequester. Start loads the interstitial, or destroys any existing ad objects when
 * PlayerData marks ads removed. Banners are built only by ShowBanner or ShowShopBanner; after that
 * the Display and Hide methods only show or hide them. Both rewarded kinds run through one shared
 * RewardBasedVideoAd, so each Show method records in _crystalShown which kind played, and the
 * reward callback grants Credits or Crystals, reloads that kind and saves PlayerData.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;

namespace Assets.OffenseTD.Core.Ads
{
    public class AdsManager : MonoBehaviour
    {
        ///<summary>
        ///To be set in the inspector, these are the banner ad ids
        ///</summary>
        public string GameplayBannerId;
        public string ShopBannerId;

        ///<summary>
        ///To be set in the inspector, this is the video ad id
        ///</summary>
        public string VideoId;

        /// <summary>
        /// To be set in inspector, these are for rewarded videos
        /// </summary>
        public string CashRewardId;
        public string CrystalRewardId;
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened AdsManager, and a later
        /// one replaces an earlier one.
        /// </summary>
        public static AdsManager Instance { get; set; }

        ///<summary>
        /// Ad holders per object
        ///</summary>
        private BannerView _gpBannerView;
        private BannerView _shopBannerView;
        private InterstitialAd _videoAd;

        /// <summary>
        /// Reward holders
        /// </summary>
        private RewardBasedVideoAd _cashReward;
        private RewardBasedVideoAd _crystalReward;
        /// <summary>
        /// Both reward fields hold the same RewardBasedVideoAd.Instance, so the handlers are hooked
        /// once for both. Hooking them twice would run OnAdRewarded twice and grant the reward
        /// twice; the instance outlives this component, so OnDestroy unhooks them again.
        /// </summary>
        private bool _rewardEventsHooked;
        /// <summary>
        /// Which video was shown last, so the same ad unit is loaded again after it.
        /// </summary>
        private bool _crystalShown;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Removes exactly the seven handlers that InitializeCashVideo or InitializeCrystalVideo
        /// added, and only when one of them added them.
        /// </summary>
        private void OnDestroy()
        {
            if (!_rewardEventsHooked) { return; }
            RewardBasedVideoAd reward = RewardBasedVideoAd.Instance;
            reward.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            reward.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            reward.OnAdOpening -= HandleRewardBasedVideoOpened;
            reward.OnAdStarted -= HandleRewardBasedVideoStarted;
            reward.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            reward.OnAdClosed -= HandleRewardBasedVideoClosed;
            reward.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        }

        private void Start()
        {
            // Running this early means DestroyAds only meets ad objects that already exist; later
            // banners are not built either, because ShowBanner and ShowShopBanner check the same
            // flag.
            if(!PlayerData.Data.AdsRemoved) { InitializeVideo(); }
            else { DestroyAds(); }
        }

        #region Banner And Intersititals

        public void ShowBanner()
        {
            if (!PlayerData.Data.AdsRemoved)
            {
                // The gameplay banner uses a fixed 320 by 50 size at the top, while the shop
                // banner uses SmartBanner at the bottom.
                AdSize customAdSize = new AdSize(320, 50);
                // Each call builds a new BannerView and overwrites the field, so GpDisplay and
                // GpHide act on the latest one.
                _gpBannerView = new BannerView(GameplayBannerId, customAdSize, AdPosition.Top);
                _gpBannerView.OnAdLoaded += HandleOnAdLoaded;
                _gpBannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
                _gpBannerView.OnAdOpening += HandleOnAdOpened;
                _gpBannerView.OnAdClosed += HandleOnAdClosed;
                _gpBannerView.OnAdLeavingApplication += HandleOnAdLeftApplication;
                // The banner appears once LoadAd completes; the handlers hooked above only print
                // to the console.
                AdRequest request = new AdRequest.Builder().Build();
                _gpBannerView.LoadAd(request);
            }
        }

        public void ShowShopBanner()
        {
            if (!PlayerData.Data.AdsRemoved)
            {
                // Like ShowBanner, every call replaces the field with a new view, and ShopDisplay
                // and ShopHide then act on that one.
                _shopBannerView = new BannerView(ShopBannerId, AdSize.SmartBanner, AdPosition.Bottom);
                _shopBannerView.OnAdLoaded += HandleOnAdLoaded;
                _shopBannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
                _shopBannerView.OnAdOpening += HandleOnAdOpened;
                _shopBannerView.OnAdClosed += HandleOnAdClosed;
                _shopBannerView.OnAdLeavingApplication += HandleOnAdLeftApplication;
                AdRequest request = new AdRequest.Builder().Build();
                _shopBannerView.LoadAd(request);
            }
        }

        public void InitializeVideo()
        {
            if (!PlayerData.Data.AdsRemoved)
            {
                // Requests the interstitial ahead of time, because ShowVideo shows it only once
                // IsLoaded reports that the request has finished.
                _videoAd = new InterstitialAd(VideoId);
                AdRequest request = new AdRequest.Builder().Build();
                _videoAd.LoadAd(request);
            }
        }

        public void ShowVideo()
        {
            // If loading has not finished, nothing is shown and no new request is made here.
            if (_videoAd.IsLoaded()) { _videoAd.Show(); }
        }

        #endregion

        #region Reward Based Ads

        /// <summary>
        /// Reward based methods
        /// </summary>
        public void InitializeCashVideo()
        {
            // Takes the shared singleton, so after both Initialize methods have run, both reward
            // fields refer to the same object.
            _cashReward = RewardBasedVideoAd.Instance;

            // The flag lets the handlers be added by whichever of the two Initialize methods runs
            // first, and by neither one again.
            if (!_rewardEventsHooked)
            {
                _cashReward.OnAdLoaded += HandleRewardBasedVideoLoaded;
                _cashReward.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                _cashReward.OnAdOpening += HandleRewardBasedVideoOpened;
                _cashReward.OnAdStarted += HandleRewardBasedVideoStarted;
                _cashReward.OnAdRewarded += HandleRewardBasedVideoRewarded;
                _cashReward.OnAdClosed += HandleRewardBasedVideoClosed;
                _cashReward.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
                _rewardEventsHooked = true;
            }

            AdRequest request = new AdRequest.Builder().Build();

            // The ad unit id passed here is what separates the cash video from the crystal video
            // on the shared object.
            _cashReward.LoadAd(request, CashRewardId);
        }

        public void ShowCashVideo()
        {
            // The flag is cleared before Show, so the closed and rewarded callbacks reload the
            // cash unit. InitializeCashVideo must run first, because _cashReward is set only
            // there.
            if (_cashReward.IsLoaded()) { _crystalShown = false; _cashReward.Show(); }
        }

        public void InitializeCrystalVideo()
        {
            _crystalReward = RewardBasedVideoAd.Instance;

            if (!_rewardEventsHooked)
            {
                _crystalReward.OnAdLoaded += HandleRewardBasedVideoLoaded;
                _crystalReward.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                _crystalReward.OnAdOpening += HandleRewardBasedVideoOpened;
                _crystalReward.OnAdStarted += HandleRewardBasedVideoStarted;
                _crystalReward.OnAdRewarded += HandleRewardBasedVideoRewarded;
                _crystalReward.OnAdClosed += HandleRewardBasedVideoClosed;
                _crystalReward.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
                _rewardEventsHooked = true;
            }

            AdRequest request = new AdRequest.Builder().Build();

            _crystalReward.LoadAd(request, CrystalRewardId);
        }

        public void ShowCrystalVideo()
        {
            // The flag is set before Show, so the callbacks reload the crystal unit;
            // InitializeCrystalVideo must run first.
            if (_crystalReward.IsLoaded()) { _crystalShown = true; _crystalReward.Show(); }
        }
        #endregion

        #region Display and Hide

        //These are used just to hide or show ads without the possibility
        //of recreating them.

        public void GpDisplay()
        {
            // Display and Hide only toggle an existing banner; they never create one, and they do
            // nothing before ShowBanner or ShowShopBanner. With ads removed, a banner is still hidden.
            if (_gpBannerView != null)
            {
                if (!PlayerData.Data.AdsRemoved) { _gpBannerView.Show(); }
            }
        }

        public void ShopDisplay()
        {
            if (_shopBannerView != null)
            {
                if (!PlayerData.Data.AdsRemoved) { _shopBannerView.Show(); }
            }
        }

        public void ShopHide()
        {
            if (_shopBannerView != null)
            {
                _shopBannerView.Hide();
            }
        }

        public void GpHide()
        {
            if (_gpBannerView != null)
            {
                _gpBannerView.Hide();
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Both banners share this and the following banner handlers, and they only log.
        /// </summary>
        private void HandleOnAdLoaded(object sender, EventArgs args)
        {
            MonoBehaviour.print("Ad request successfully loaded");
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            MonoBehaviour.print("Ad request event failed with message: " + args.Message);
        }

        private void HandleOnAdOpened(object sender, EventArgs args)
        {
            MonoBehaviour.print("Ad has been opened");
        }

        private void HandleOnAdClosed(object sender, EventArgs args)
        {
            MonoBehaviour.print("Ad has been closed");
        }

        private void HandleOnAdLeftApplication(object sender, EventArgs args)
        {
            MonoBehaviour.print("Application was closed due to ad");
        }

        /// <summary>
        /// Reward Ads Callbacks
        /// </summary>

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            MonoBehaviour.print("Reward video ad request received");
        }
        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            // No retry happens here; a new load happens only on close, on reward or through an
            // explicit Initialize call.
            MonoBehaviour.print("Reward video has failed to load: " + args.Message);        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            MonoBehaviour.print("Reward video has been opened");
        }

        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            MonoBehaviour.print("Reward video has started");
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            MonoBehaviour.print("Reward video has been closed");
            //Init another video of the kind just shown; both kinds share one object
            if (_crystalShown) { InitializeCrystalVideo(); } else { InitializeCashVideo(); }
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            // Type and Amount come from the reward the ad reports. Only the strings Credits and
            // Crystals add anything; any other type is logged and then ignored.
            string type = args.Type;
            double amount = args.Amount;
            MonoBehaviour.print(
                                "Reward video has given the user: " + amount.ToString() + " " + type);
            // Amount is a double that the cast truncates, for example 2.9 adds 2.
            if (type == "Credits") { PlayerData.Data.Credits += (int)amount; }
            else if (type == "Crystals") { PlayerData.Data.Crystals += (int)amount; }

            // Reloads the kind that was just watched, using the flag set in ShowCashVideo or
            // ShowCrystalVideo.
            if (_crystalShown) { InitializeCrystalVideo(); } else { InitializeCashVideo(); }
            // Refreshes the resource display on the LevelSelectUI attached to the UIManager
            // object, so the new totals show before saving.
            LevelSelectUI reference = UIManager.instance.gameObject.GetComponent<LevelSelectUI>();
            reference.SetResourceValues();

            PlayerData.Data.Save();
        }

        private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            MonoBehaviour.print("Reward video has closed the application");
        }

        private void DestroyAds()
        {
            // Each ad is destroyed only if it was created; banners that were never shown are
            // skipped.
            if (_gpBannerView != null) { _gpBannerView.Destroy(); }

            if (_shopBannerView != null) { _shopBannerView.Destroy();}

            if (_videoAd != null) { _videoAd.Destroy(); }
        }

#endregion
    }
}

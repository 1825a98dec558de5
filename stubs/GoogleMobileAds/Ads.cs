// Stand-in for Google Mobile Ads (AdMob, GoogleMobileAds.Api) and its AppLovin mediation adapter.
// A plain stand-in: no ad network is reached. A load answers on the next frame: failed when the
// device has no network, else loaded. Showing a loaded ad puts it on the device's screen
// (AdScreen): it opens on the next frame and closes after it has run (interstitial 1 s, rewarded
// video 2 s, by the frames' Time, counted by a hidden "[GoogleMobileAds]" object; a video that ran
// to its end rewards before it closes), or when the player closes it early (AdScreen.Close; an
// early-closed video gives no reward).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        AdSize() { }
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class Reward : EventArgs { }

    /// <summary>Setup member for the host: what is on the device's screen, and the player's close
    /// button.</summary>
    public static class AdScreen
    {
        internal static FullScreenAd current;
        internal static readonly List<BannerView> banners = new List<BannerView>();

        /// <summary>null, "interstitial" or "rewarded video".</summary>
        public static string Showing => current?.Kind;

        /// <summary>Whether a loaded banner is shown at the bottom of the screen.</summary>
        public static bool BannerShown => banners.Any(b => b.loaded && b.visible);

        /// <summary>The player closes the ad on screen at once (a video closed early gives no reward).</summary>
        public static void Close()
        {
            if (current == null) return;
            Debug.Log($"Ads: the player closes the {current.Kind} early");
            current.Finish(false);
        }

        /// <summary>LoadAd's answer on the next frame: loaded, or failed without network.</summary>
        internal static void Load(string what, Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            Engine.Post(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log($"Ads: {what} failed to load (no network)");
                    failed(new AdFailedToLoadEventArgs { Message = "Network Error" });
                }
                else
                {
                    Debug.Log($"Ads: {what} loaded");
                    loaded();
                }
            });
        }
    }

    /// <summary>What an interstitial and a rewarded video share: load state and their time on
    /// screen, counted by a hidden "[GoogleMobileAds]" object's Update.</summary>
    internal abstract class FullScreenAd
    {
        internal abstract string Kind { get; }
        internal abstract float RunSeconds { get; }
        internal bool loaded;
        bool opened;
        float endTime;

        /// <summary>Puts a loaded ad on screen; opening is announced on the next frame.</summary>
        internal void Show()
        {
            if (!loaded) { Debug.LogWarning($"Ads: {Kind} is not loaded, nothing shown"); return; }
            if (AdScreen.current != null) { Debug.LogWarning($"Ads: {Kind} not shown, the screen already shows the {AdScreen.current.Kind}"); return; }
            loaded = false;
            opened = false;
            AdScreen.current = this;
            AdClock.Ensure();
            Debug.Log($"Ads: {Kind} on screen");
            Engine.Post(() => { if (AdScreen.current == this) Open(); });
        }

        void Open()
        {
            opened = true;
            endTime = Time.time + RunSeconds;
            Opened();
        }

        internal void Tick()
        {
            if (opened && Time.time >= endTime) Finish(true);
        }

        internal void Finish(bool ranToEnd)
        {
            if (AdScreen.current != this) return;
            if (!opened) Open();
            AdScreen.current = null;
            Debug.Log($"Ads: {Kind} closed{(ranToEnd ? "" : " early")}");
            Closed(ranToEnd);
        }

        protected abstract void Opened();
        protected abstract void Closed(bool ranToEnd);
    }

    /// <summary>The hidden object whose Update lets the ad on screen run out.</summary>
    internal sealed class AdClock : MonoBehaviour
    {
        static AdClock instance;
        internal static void Ensure()
        {
            if (instance == null) instance = new GameObject("[GoogleMobileAds]").AddComponent<AdClock>();
        }

        void Update() => AdScreen.current?.Tick();
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        internal bool loaded, visible = true;
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            AdScreen.banners.Add(this);
        }

        public void LoadAd(AdRequest request) => AdScreen.Load("banner " + adUnitId,
            () => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
            e => OnAdFailedToLoad?.Invoke(this, e));

        public void Show() { visible = true; Debug.Log("Ads: banner shown"); }
        public void Hide() { visible = false; Debug.Log("Ads: banner hidden"); }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // the player never leaves the app from a stand-in ad
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067
        readonly Ad ad;
        readonly string adUnitId;
        bool destroyed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            ad = new Ad(this);
        }

        public void LoadAd(AdRequest request) => AdScreen.Load("interstitial " + adUnitId,
            () => { if (destroyed) return; ad.loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
            e => { if (!destroyed) OnAdFailedToLoad?.Invoke(this, e); });

        public bool IsLoaded() => !destroyed && ad.loaded;
        public void Show() { if (!destroyed) ad.Show(); }

        public void Destroy()
        {
            destroyed = true;
            ad.loaded = false;
        }

        sealed class Ad : FullScreenAd
        {
            readonly InterstitialAd owner;
            public Ad(InterstitialAd owner) { this.owner = owner; }
            internal override string Kind => "interstitial";
            internal override float RunSeconds => 1;
            protected override void Opened() => owner.OnAdOpening?.Invoke(owner, EventArgs.Empty);
            protected override void Closed(bool ranToEnd) => owner.OnAdClosed?.Invoke(owner, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // the player never leaves the app from a stand-in ad
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067
        readonly Ad ad;

        RewardBasedVideoAd() { ad = new Ad(this); }

        public void LoadAd(AdRequest request, string adUnitId) => AdScreen.Load("rewarded video " + adUnitId,
            () => { ad.loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
            e => OnAdFailedToLoad?.Invoke(this, e));

        public bool IsLoaded() => ad.loaded;
        public void Show() => ad.Show();

        sealed class Ad : FullScreenAd
        {
            readonly RewardBasedVideoAd owner;
            public Ad(RewardBasedVideoAd owner) { this.owner = owner; }
            internal override string Kind => "rewarded video";
            internal override float RunSeconds => 2;

            protected override void Opened()
            {
                owner.OnAdOpening?.Invoke(owner, EventArgs.Empty);
                owner.OnAdStarted?.Invoke(owner, EventArgs.Empty);
            }

            protected override void Closed(bool ranToEnd)
            {
                if (ranToEnd)
                {
                    Debug.Log("Ads: rewarded video rewards the player");
                    owner.OnAdRewarded?.Invoke(owner, new Reward());
                }
                owner.OnAdClosed?.Invoke(owner, EventArgs.Empty);
            }
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void Initialize() => Debug.Log("Ads: AppLovin mediation initialized");
    }
}

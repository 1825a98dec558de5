using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using Model;
using UnityEngine;

/// <summary>
/// Wraps banner, interstitial and rewarded-video ads. SDK event handlers only enqueue commands, and
/// Update applies them, so music, reload coroutines and the done callback run from Unity's update
/// loop rather than inside the SDK callback.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public enum Command
	{
		FailedLoadBanner,
		FailedLoadInterstitial,
		FailedLoadReward,
		OpenInterstitial,
		CloseInterstitial,
		OpenReward,
		CloseReward
	}

	[SerializeField]
	private MainController mainController;

	private InterstitialAd interstitial;

	private RewardBasedVideoAd rewardBasedVideo;

	private Action<bool> _onAdsDone;

	private bool _success;

	private BannerView _bannerView;

	/// <summary>
	/// Update dequeues at most one command per frame, so a burst of events is handled over several
	/// frames in arrival order.
	/// </summary>
	private Queue<Command> commandQueue = new Queue<Command>();

	private string[] TestDeviceIDs = new string[2]
	{
		"TEST_DEVICE_ID_1",
		"TEST_DEVICE_ID_2"
	};

	private void Start()
	{
		_bannerView = new BannerView(Const.GetBannerID(), AdSize.Banner, AdPosition.Bottom);
		_bannerView.OnAdFailedToLoad += HandleBannerFailedToLoad;
		_bannerView.OnAdLoaded += HandleBannerLoaded;
		// The rewarded video is requested even when ads are blocked. Only the banner and
		// interstitial requests depend on the block flag.
		StartCoroutine(RequestRewardBasedVideo(0f));
		UserModel data = ModelManager.GetData<UserModel>();
		data.AdsBlockStateChanged.AddListener(onAdsBlockStateChanged);
		// The banner starts hidden. StartGame or a change to the ads-block flag shows it.
		SetBannerViewVisible(false);
		if (!data.IsAdsBlockEnabled())
		{
			StartCoroutine(RequestBanner(0f));
			StartCoroutine(RequestInterstitial(0f));
		}
	}

	private void Update()
	{
		if (commandQueue.Count > 0)
		{
			switch (commandQueue.Dequeue())
			{
			case Command.FailedLoadBanner:
				// Retry delays after a failed load are 15 s for the banner and 30 s for the
				// interstitial and rewarded video.
				StartCoroutine(RequestBanner(15f));
				break;
			case Command.FailedLoadInterstitial:
				StartCoroutine(RequestInterstitial(30f));
				break;
			case Command.FailedLoadReward:
				StartCoroutine(RequestRewardBasedVideo(30f));
				break;
			case Command.OpenInterstitial:
				mainController.PauseBGM();
				// For an interstitial, reaching open counts as success. ShowInterstitial reset the
				// flag to false.
				_success = true;
				break;
			case Command.CloseInterstitial:
				mainController.ResumeBGM();
				// Each interstitial object is used only once. It is destroyed and nulled here so
				// that RequestInterstitial builds a fresh one without logging the warning.
				interstitial.Destroy();
				interstitial = null;
				StartCoroutine(RequestInterstitial(0f));
				if (_onAdsDone != null)
				{
					_onAdsDone(_success);
				}
				break;
			case Command.OpenReward:
				mainController.PauseBGM();
				break;
			case Command.CloseReward:
				// _success is true only if HandleRewardBasedVideoRewarded ran before the close was
				// processed.
				if (_onAdsDone != null)
				{
					_onAdsDone(_success);
				}
				mainController.ResumeBGM();
				StartCoroutine(RequestRewardBasedVideo(0f));
				break;
			}
		}
	}

	public void StartGame()
	{
		UserModel data = ModelManager.GetData<UserModel>();
		if (!data.IsAdsBlockEnabled())
		{
			SetBannerViewVisible(true);
		}
	}

	public void SetBannerViewVisible(bool visible)
	{
		if (visible)
		{
			_bannerView.Show();
		}
		else
		{
			_bannerView.Hide();
		}
	}

	private void onAdsBlockStateChanged(bool adsBlockEnabled)
	{
		SetBannerViewVisible(!adsBlockEnabled);
	}

	private AdRequest BuildAdRequest()
	{
		AdRequest.Builder builder = new AdRequest.Builder();
		foreach (string deviceId in TestDeviceIDs)
		{
			builder.AddTestDevice(deviceId);
		}
		return builder.Build();
	}

	private IEnumerator RequestBanner(float delay)
	{
		yield return new WaitForSeconds(delay);
		_bannerView.LoadAd(BuildAdRequest());
	}

	private IEnumerator RequestInterstitial(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (interstitial != null)
		{
			Debug.LogWarning("Inerstitial was not destroyed");
		}
		interstitial = new InterstitialAd(Const.GetInterstitialID());
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeavingApplication;
		interstitial.LoadAd(BuildAdRequest());
	}

	private IEnumerator RequestRewardBasedVideo(float delay)
	{
		yield return new WaitForSeconds(delay);
		// RewardBasedVideoAd.Instance is a shared instance, so handlers are attached on the first
		// call only and later calls just reload.
		if (rewardBasedVideo == null)
		{
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
		}
		rewardBasedVideo.LoadAd(BuildAdRequest(), Const.GetRewardedVideoID());
	}

	public bool IsInterstitialLoaded()
	{
		return interstitial != null && interstitial.IsLoaded();
	}

	public bool IsRewardedVideoLoaded()
	{
		return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
	}

	/// <summary>
	/// doneCb receives true once the ad has opened. If nothing is loaded, it is called with false
	/// straight away and no ad is shown.
	/// </summary>
	public void ShowInterstitial(Action<bool> doneCb)
	{
		if (IsInterstitialLoaded())
		{
			_onAdsDone = doneCb;
			_success = false;
			interstitial.Show();
		}
		else if (doneCb != null)
		{
			doneCb(false);
		}
	}

	public void ShowRewardedVideo(Action<bool> doneCb)
	{
		if (IsRewardedVideoLoaded())
		{
			rewardBasedVideo.Show();
		}
		else
		{
			if (doneCb != null)
			{
				doneCb(false);
			}
			return;
		}
		// Assigning after Show still comes before the close is handled, because the close goes
		// through the queue and runs in a later Update.
		_onAdsDone = doneCb;
		_success = false;
	}

	public void HandleBannerLoaded(object sender, EventArgs args)
	{
		print("HandleBannerLoaded event received");
	}

	public void HandleBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleBannerFailedToLoad event received with message: " + args.Message);
		commandQueue.Enqueue(Command.FailedLoadBanner);
	}

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		print("HandleAdLoaded event received");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
		commandQueue.Enqueue(Command.FailedLoadInterstitial);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		print("HandleAdOpened event received");
		commandQueue.Enqueue(Command.OpenInterstitial);
	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		print("HandleAdClosed event received");
		commandQueue.Enqueue(Command.CloseInterstitial);
	}

	public void HandleInterstitialLeavingApplication(object sender, EventArgs args)
	{
		print("HandleAdLeavingApplication event received");
	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		print("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
		commandQueue.Enqueue(Command.FailedLoadReward);
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		print("HandleRewardBasedVideoOpened event received");
		commandQueue.Enqueue(Command.OpenReward);
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		print("HandleRewardBasedVideoStarted event received");
	}

	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		print("HandleRewardBasedVideoClosed event received");
		commandQueue.Enqueue(Command.CloseReward);
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		// The SDK calls this directly, not through the queue. It only sets the flag that
		// CloseReward reports.
		_success = true;
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
		print("HandleRewardBasedVideoLeftApplication event received");
	}
}

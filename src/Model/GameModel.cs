/*
 * Runs the main game state. Each frame it batches due server syncs, counts down boost mode and
 * steps the AI. It keeps pending letters, the cigarette pool count and read news in GameData, and
 * unclaimed rewards and daily news in memory. It also wraps the server requests the screens send.
 * Changes to GameData only set a dirty flag; Save later writes them through LocalStorage. Sync
 * responses fill MatchModel and the pending letter slots. ClaimLetter, ClaimRewards and
 * ClaimDailyNews then hand each result out once.
 */
using System;
using System.Collections.Generic;
using Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Amazon.CognitoIdentity;

namespace Model
{
  public class ExecuteActionEvent : UnityEvent<OjisanAction> { }
  public class RewardsPrepared : UnityEvent { }
  public class BoostModeActivated : UnityEvent<bool> { }

  /// <summary>
  /// Throttles one kind of sync. It is due once ServerTime.Now() reaches the last Reset time plus
  /// the interval, unless the optional canSync gate returns false. _syncedAt starts at 0, so the
  /// first check compares the current time with the interval alone.
  /// </summary>
  public class SyncObject
  {
    long _syncedAt;
    float _interval;
    Func<bool> _canSync;

    public SyncObject(float interval, Func<bool> canSync = null)
    {
      _interval = interval;
      _syncedAt = 0;
      _canSync = canSync;
    }

    public virtual bool RequireSync()
    {
      if (_canSync != null && !_canSync())
      {
        return false;
      }

      // The long cast drops the fraction, so an interval of 5.9 acts as 5.
      return ServerTime.Now() >= _syncedAt + (long)_interval;
    }

    /// <summary>
    /// Sync calls this for each kind it requests before the request is sent. A failed request
    /// therefore still waits a full interval before that kind is due again.
    /// </summary>
    public void Reset()
    {
      _syncedAt = ServerTime.Now();
    }
  }

  public class GameModel
  {
    public ExecuteActionEvent ExecuteActionEvent = new ExecuteActionEvent();
    public RewardsPrepared RewardsPrepared = new RewardsPrepared();
    public BoostModeActivated BoostModeActivated = new BoostModeActivated();

    /// <summary>
    /// Holds one entry per SyncType, all added in the constructor. Update and Sync index this
    /// dictionary directly with those five keys.
    /// </summary>
    Dictionary<SyncType, SyncObject> _syncObjects = new Dictionary<SyncType, SyncObject>();

    AdsManager _adsManager;
    public const float SyncInterval = 5;
    OjisanAI _ojisanAI;
    /// <summary>
    /// Starting at SyncInterval means the first Update with a positive deltaTime exceeds it and
    /// checks syncs at once.
    /// </summary>
    float _syncCounter = SyncInterval;
    Letter _readingLetter;
    public Letter ReadingLetter { get { return _readingLetter; } }

    List<Cigarette> _groundCigarettes = new List<Cigarette>();
    GameData _data;
    Rewards _rewards;
    LocalStorage<GameData> _storage;
    Rect _throwRect;
    bool _isDirty;
    bool _skipWelcomeMessage;
    long _launchTime;
    long _suspendTime;
    bool _rewardsWaiting;
    /// <summary>
    /// Seconds of boost left. Any positive value means boost is on, and Update counts it down by
    /// Time.deltaTime.
    /// </summary>
    float _boostTimer;

    float _tickTimer;
    bool _shouldClaimRewardsFirst;
    DailyNews _dailyNews;

    public long ElapsedTimeSinceLaunch()
    {
      return ServerTime.Now() - _launchTime;
    }

    public long ElapsedTimeSinceSuspend()
    {
      return ServerTime.Now() - _suspendTime;
    }

    public void Suspend()
    {
      _suspendTime = ServerTime.Now();
    }

    /// <summary>
    /// Picks a random point inside _throwRect. When ads block is off, the upper y bound rises by 1,
    /// so a rect spanning y 0 to 2 gives y anywhere from 0 to 3.
    /// </summary>
    public Vector2 CalcGroundPos()
    {
      float x = UnityEngine.Random.Range(_throwRect.xMin, _throwRect.xMax);
      float yMin = _throwRect.yMin;
      float yMax = _throwRect.yMax;
      UserModel user = ModelManager.GetData<UserModel>();
      if (!user.IsAdsBlockEnabled())
      {
        yMax += 1f;
      }
      float y = UnityEngine.Random.Range(yMin, yMax);
      return new Vector2(x, y);
    }

    public GameModel(AdsManager adsManager, Rect throwRect)
    {
      _adsManager = adsManager;
      _storage = new LocalStorage<GameData>("game.dat");
      _ojisanAI = new OjisanAI(this);
      _throwRect = throwRect;
      // Intervals are in ServerTime units: 300 for both ID lists and 600 for daily news.
      // Notifications use 60, but only while no Replied letter is pending. The match lecture uses
      // 5, but only while no Matched letter is pending.
      _syncObjects[SyncType.LectureIDList] = new SyncObject(60 * 5);
      _syncObjects[SyncType.LetterIDList] = new SyncObject(60 * 5);
      _syncObjects[SyncType.DailyNews] = new SyncObject(60 * 10);
      _syncObjects[SyncType.Notification] = new SyncObject(
        60, () => {return !HasLetter(LetterType.Replied);}
      );
      _syncObjects[SyncType.MatchLecture] = new SyncObject(5, () => {return !HasLetter(LetterType.Matched);});
      // The gates above call HasLetter, which reads _data, but they only run later when
      // RequireSync is called. Loading here therefore still happens before any gate reads the
      // data.
      loadData();
      _launchTime = ServerTime.Now();
    }

    void loadData()
    {
      // ReadNewsIDs is created when the loaded data lacks it, so MarkNewsRead and
      // GetActiveNewsItem can call Contains directly.
      _data = _storage.LoadData();
      if (_data.ReadNewsIDs == null)
      {
        _data.ReadNewsIDs = new List<int>();
      }
    }

    void markDirty()
    {
      _isDirty = true;
    }

    public bool CanAddCigarettes()
    {
      var config = ModelManager.GetData<ConfigModel>();
      return _data.PoolCigarettesCount < config.PoolCap;
    }

    public int GetPoolCigaretteCount()
    {
      return _data.PoolCigarettesCount;
    }

    /// <summary>
    /// Credits cigarettes for time spent away and returns how many were added.
    /// </summary>
    public int ApplyOfflineCigarettes(long time)
    {
      var config = ModelManager.GetData<ConfigModel>();
      // Offline seconds divided by fill interval, e.g. 3000 s / 600 gives 5. A zero interval
      // throws.
      var count = (int)(time / config.PoolFillInterval);
      // The total is capped: a pool already at 20 with a cap of 25 gains at most 5.
      var update = Mathf.Min(config.PoolCap - _data.PoolCigarettesCount, count);
      // If the saved count is already above PoolCap, update is negative and this lowers the count
      // to the cap.
      _data.PoolCigarettesCount += update;
      return update;
    }

    /// <summary>
    /// Assigning rather than adding means a repeat call restarts the boost at BoostDuration seconds
    /// instead of extending it.
    /// </summary>
    public void ActivateBoostMode()
    {
      var config = ModelManager.GetData<ConfigModel>();
      _boostTimer = config.BoostDuration;
      BoostModeActivated.Invoke(true);
    }

    /// <summary>
    /// Sets a one-second boost, replacing any longer boost still running.
    /// </summary>
    public void ActivateMiniBoostMode()
    {
      _boostTimer = 1f;
      BoostModeActivated.Invoke(true);
    }

    public bool IsBoostActivated()
    {
      return _boostTimer > 0;
    }

    /// <summary>
    /// With boost on, the interval is 0, so OjisanTick acts on every call. Otherwise it acts once
    /// per accumulated second.
    /// </summary>
    public float TickInterval()
    {
      if (IsBoostActivated())
      {
        return 0f;
      }
      return 1f;
    }

    /// <summary>
    /// Sync is checked at most once per SyncInterval seconds of frame time. The boost end fires
    /// BoostModeActivated(false) once, on the frame the timer drops to zero or below.
    /// </summary>
    public void Update()
    {
      _syncCounter += Time.deltaTime;
      if (_syncCounter > SyncInterval)
      {
        // Arguments are positional: the LectureIDList due flag goes in as checkMatchedLetter, and
        // the LetterIDList flag as checkMatchingLetter.
        Sync(
          _syncObjects[SyncType.LectureIDList].RequireSync(),
          _syncObjects[SyncType.LetterIDList].RequireSync (),
          _syncObjects[SyncType.Notification].RequireSync (),
          _syncObjects[SyncType.DailyNews].RequireSync(),
          _syncObjects[SyncType.MatchLecture].RequireSync()
        );
        _syncCounter = 0;
      }

      if (_boostTimer > 0)
      {
        _boostTimer -= Time.deltaTime;
        if (_boostTimer <= 0)
        {
          BoostModeActivated.Invoke(false);
        }
      }
      _ojisanAI.Update();
    }

    public void OjisanTick()
    {
      _tickTimer += Time.deltaTime;
      // The timer is reset to 0 rather than reduced, so time beyond the interval is not carried
      // over to the next tick.
      if (_tickTimer < TickInterval())
      {
        return;
      }
      _tickTimer = 0;

      // A new plan is made only when the AI has none. An action is then decided and broadcast on
      // every tick.
      if (!_ojisanAI.HasPlan())
      {
        _ojisanAI.PlanAction();
      }

      OjisanAction action = _ojisanAI.DecideAction();
      ExecuteActionEvent.Invoke(action);
    }

    public void ConsumeHC(int quantity, Action<ConsumeHCResponseData> successAction, Action<long> errorAction)
    {
      // Like the other plain request wrappers here, this builds a new request object per call and
      // passes both callbacks straight through.
      var requester = new ConsumeHCRequest();
      requester.Send(quantity, successAction, errorAction);
    }

    public void ReportContents(string type, string id, Action<ReportContentsResponseData> successAction, Action<long> errorAction)
    {
      var requester = new ReportContentsRequest();
      requester.Send(type, id, successAction, errorAction);
    }

    public void QueueMatchingBird()
    {
      // Queues an action on the AI instead of sending a request; the bird is handled by the AI's
      // own update.
      _ojisanAI.SetAction(ActionType.MatchingLetterBird);
    }

    /// <summary>
    /// On success the returned letter replaces whatever sits in the Matching slot, and only then
    /// does the caller's callback run. Both callbacks are optional.
    /// </summary>
    public void CallBird(string letterID, Action<CallBirdResponseData> successCb = null, Action<long> errorCb = null)
    {
      var requester = new CallBirdRequest();
      requester.Send(letterID, (CallBirdResponseData res) => {
        setLetter(new Letter(LetterType.Matching, res.Letter));
        if (successCb != null)
        {
          successCb(res);
        }
      }, (long code) => {
        if (errorCb != null)
        {
          errorCb(code);
        }
      });
    }


    public void SkipWelcomeMessage()
    {
      _skipWelcomeMessage = true;
    }

    public bool HasWelcomeMessage()
    {
      return !_skipWelcomeMessage;
    }

    public void ForceSetLetter(string letterID)
    {
      Analytics.LogEvent("forceSetLetter", new Dictionary<string,string> {
        {"letterID", letterID}
      });
      var matchModel = ModelManager.GetData<MatchModel>();
      // The ID is marked seen before the fetch, so it stays marked even if GetLetter fails.
      matchModel.MarkLetterIDSeen(letterID);

      GetLetter(letterID);
    }

    public void GetLetter(string letterID, Action successCb = null, Action<long> errorCb = null)
    {
      var requester = new GetLetterRequest();
      requester.Send(letterID, (GetLetterResponseData res) =>
      {
        setLetter(new Letter(LetterType.Matching, res.Letter));
        if (successCb != null)
        {
          successCb();
        }
      }, (long code) => {
        if (errorCb != null)
        {
          errorCb(code);
        }
      });
    }

    /// <summary>
    /// Each flag selects one part of a single request, and the flagged SyncObjects are reset before
    /// sending. The match lecture flag sends an ID taken from MatchModel.PopID; without that flag
    /// an empty string is sent. doneCb runs on both success and failure.
    /// </summary>
    public void Sync(bool checkMatchedLetter, bool checkMatchingLetter, bool checkNotification, bool checkDailyNews, bool matchLecture, Action doneCb = null)
    {
      // checkDailyNews is not part of this test. When only DailyNews is due, no request is sent
      // and its SyncObject is not reset, so it stays due at the next check.
      if (!checkMatchedLetter && !checkMatchingLetter && !checkNotification && !matchLecture)
      {
        return;
      }

      if (checkMatchedLetter)
      {
        _syncObjects[SyncType.LectureIDList].Reset();
      }
      if (checkMatchingLetter)
      {
        _syncObjects[SyncType.LetterIDList].Reset();
      }
      if (checkNotification)
      {
        _syncObjects[SyncType.Notification].Reset();
      }
      if (checkDailyNews)
      {
        _syncObjects[SyncType.DailyNews].Reset();
      }

      string matchLectureID = string.Empty;
      if (matchLecture)
      {
        _syncObjects[SyncType.MatchLecture].Reset();
        matchLectureID = ModelManager.GetData<MatchModel>().PopID(MatchingType.Lecture);
      }

      var requester = new SyncRequest();
      requester.Send(checkMatchedLetter, checkMatchingLetter, checkNotification, checkDailyNews, matchLectureID, (SyncResponseData res) =>
      {
        var matchModel = ModelManager.GetData<MatchModel>();
        // Only non-null parts of the response are applied, so lists the server omits keep their
        // previous values in MatchModel.
        if (res.LetterIDs != null)
        {
          matchModel.SetLetterIDs(res.LetterIDs);
        }
        if (res.LectureIDs != null)
        {
          matchModel.SetLectureIDs(res.LectureIDs);
        }
        if (res.RepliedLetter != null)
        {
          setLetter(new Letter(LetterType.Replied, res.RepliedLetter));
        }
        if (res.MatchedLetter != null)
        {
          setLetter(new Letter(LetterType.Matched, res.MatchedLetter));
        }

        if (res.dailyNews != null)
        {
          setDailyNews(res.dailyNews);
        }

        // doneCb runs before SetRewards, so HasRewards does not yet reflect this response inside
        // that callback.
        if (doneCb != null)
        {
          doneCb();
        }
        SetRewards(res.Rewards);
      }, (long code) =>
      {
        if (doneCb != null)
        {
          doneCb();
        }
      });
    }

    /// <summary>
    /// After success the letter ID is recorded as the player's own in MatchModel and UserModel is
    /// updated, then the response is passed on. successAction is called without a null check here.
    /// </summary>
    public void SendLetter(string message, string nickname, Action<SendLetterResponseData> successAction, Action<long> errorAction)
    {
      Analytics.LogEvent("sendLetter");
      var userModel = ModelManager.GetData<UserModel>();
      var requester = new SendLetterRequest();
      requester.Send(nickname, message, userModel.CurrentLetterPaper, (SendLetterResponseData res) =>
      {
        ModelManager.GetData<MatchModel>().AddOwnLetterID(res.Letter.LetterID);
        userModel.SentLetter();
        successAction(res);
      }, errorAction);
    }

    public void Lecture(string letterID, string[] comments, Action<ReplyLetterResponseData> successAction, Action<long> errorAction)
    {
      Analytics.LogEvent("sendLecture");
      var userModel = ModelManager.GetData<UserModel>();
      var requester = new ReplyLetterRequest();
      requester.Send(letterID, userModel.CurrentBG, userModel.CurrentAvatar, comments, (ReplyLetterResponseData data) => {
        // The seen key has the form letterID:ownUserID, built from the current UserModel.
        ModelManager.GetData<MatchModel>().MarkLectureIDSeen(string.Format("{0}:{1}", letterID, userModel.GetUserID()));
        userModel.SentLecture(new Letter(LetterType.None, data.Letter));
        successAction(data);
      }, errorAction);
    }

    public void GiveFeedback(string letterUserID, string lecturerUserID, string letterID, FeedbackType feedbackType, Action<GiveFeedbackResponseData> successAction, Action<long> errorAction)
    {
      Analytics.LogEvent("sendFeedback", new Dictionary<string,string> {
        {"type", feedbackType.ToString()}
      });
      var requester = new GiveFeedbackRequest();
      requester.Send(letterUserID, lecturerUserID, letterID, feedbackType, (GiveFeedbackResponseData res) =>
      {
        // The seen key here has the form letterUserID:lecturerUserID.
        ModelManager.GetData<MatchModel>().MarkLectureIDSeen(string.Format("{0}:{1}", letterUserID, lecturerUserID));
        successAction(res);
      }, errorAction);
    }

    public void PurchaseGameProduct(int productID, Action<PurchaseGameProductResponseData> successAction, Action<long> errorAction)
    {
      Analytics.LogEvent("purchaseGameProduct", new Dictionary<string,string> {
        {"productID", productID.ToString()},
      });
      // Cost type and amount come from local master data. GetShopItem returns null when no entry
      // has this productID.
      var shopItem = ModelManager.GetData<MasterData>().GetShopItem(productID);
      var requester = new PurchaseGameProductRequest();
      requester.Send(productID, shopItem.CostType, shopItem.Cost, successAction, errorAction);
    }

    public void SetNickname(string nickname, Action<SetNicknameResponseData> successAction, Action<long> errorAction)
    {
      var requester = new SetNicknameRequest();
      requester.Send(nickname, successAction, errorAction);
    }

    public void ClaimLectureResult(string letterID, Action<ClaimLectureResultResponseData> successAction, Action<long> errorAction)
    {
      Analytics.LogEvent("claimLectureResult");
      var requester = new ClaimLectureResultRequest();
      requester.Send(letterID, (ClaimLectureResultResponseData res) =>
      {
        // The claim-first flag and the rewards are stored before the caller's callback sees the
        // response.
        SetShouldClaimRewardsFirst();
        SetRewards(res.Rewards);
        successAction(res);
      }, errorAction);
    }

    public void Login(Action successCb = null, Action<long> errorCb = null)
    {
      Analytics.LogEvent("login");
      var requester = new LoginRequest();
      requester.Send((LoginResponseData res) =>
      {
        if (successCb != null)
        {
          successCb();
        }
      }, errorCb);
    }

    public void StartDataTransfer(Action<StartDataTransferResponseData> successCb, Action<long> errorCb = null)
    {
      Analytics.LogEvent("startDataTransfer");
      var requester = new StartDataTransferRequest();
      requester.Send(successCb, errorCb);
    }

    public void FinishDataTransfer(string code, Action<FinishDataTransferResponseData> successCb, Action<long> errorCb = null)
    {
      Analytics.LogEvent("finishDataTransfer");
      var requester = new FinishDataTransferRequest();
      requester.Send(code, successCb, errorCb);
    }

    public bool HasLetter(LetterType letterType)
    {
      // A slot is set to null when claimed, so a non-null value means a letter is waiting.
      return (_data.PendingLetters[letterType] != null);
    }

    public void SetRewards(Rewards rewards)
    {
      // Rewards with neither HC nor XP above zero are ignored and leave any earlier unclaimed
      // rewards in place.
      if (rewards.HC > 0 || rewards.XP > 0)
      {
        _rewards = rewards;
      }
    }

    public bool HasRewards()
    {
      return _rewards != null;
    }

    public void SetShouldClaimRewardsFirst()
    {
      _shouldClaimRewardsFirst = true;
    }

    public bool ShouldClaimRewardsFirst()
    {
      return _shouldClaimRewardsFirst;
    }

    /// <summary>
    /// Hands rewards out once: it clears both the stored rewards and the claim-first flag, so a
    /// second call returns null.
    /// </summary>
    public Rewards ClaimRewards()
    {
      _shouldClaimRewardsFirst = false;
      var rewards = _rewards;
      _rewards = null;
      return rewards;
    }

    void setLetter(Letter letter)
    {
      _data.PendingLetters[letter.LetterType] = letter;
      markDirty();
    }

    void setDailyNews(DailyNews dailyNews)
    {
      // News whose ID equals the last claimed ID is ignored, so a claimed item is not offered
      // again. Any other item replaces an unclaimed one. Nothing is saved until it is claimed.
      if (_data.DailyNewsID != dailyNews.ID)
      {
        _dailyNews = dailyNews;
      }
    }

    public bool HasDailyNews()
    {
      int elapsed = ModelManager.GetData<UserModel>().ElapsedSinceInstall();
      // Daily news stays hidden for the first 300 units of time after install, even if some was
      // received.
      if (elapsed < 300)
      {
        return false;
      }
      return _dailyNews != null;
    }

    public DailyNews ClaimDailyNews()
    {
      if (_dailyNews == null)
      {
        return null;
      }
      // Storing the ID and marking the data dirty lets setDailyNews skip this item after the next
      // save and load.
      _data.DailyNewsID = _dailyNews.ID;
      markDirty();

      var dailyNews = _dailyNews;
      _dailyNews = null;
      return dailyNews;
    }

    /// <summary>
    /// Moves the letter from its slot to ReadingLetter. The slot is cleared at once, so HasLetter
    /// turns false and the matching sync gate opens again.
    /// </summary>
    public void ClaimLetter(LetterType letterType)
    {
      var letter = _data.PendingLetters[letterType];
      _data.PendingLetters[letterType] = null;
      markDirty();
      _readingLetter = letter;
    }

    public void FinishLetterRead()
    {
      // Clears the Replied slot a second time. This also discards a replied letter that Sync
      // stored while this one was open.
      if (_readingLetter != null && _readingLetter.LetterType == LetterType.Replied)
      {
        _data.PendingLetters[LetterType.Replied] = null;
        markDirty();
      }
    }

    /// <summary>
    /// Only tracks the object. It differs from AddCigaretteToPool, which also overwrites the saved
    /// count with the tracked list size.
    /// </summary>
    public void RegisterCigaretteToPool(Cigarette cigarette)
    {
      _groundCigarettes.Add(cigarette);
    }

    public void AddCigaretteToPool(Cigarette cigarette)
    {
      RegisterCigaretteToPool(cigarette);
      _data.PoolCigarettesCount = _groundCigarettes.Count;
      markDirty();
    }

    public void ObtainCigarette(Cigarette cigarette)
    {
      _groundCigarettes.Remove(cigarette);
      // A Bad cigarette gives one SC, and every other type gives one local HC. The saved count is
      // decremented rather than recomputed from the list.
      if (cigarette.Type == CigaretteType.Bad)
      {
        ModelManager.GetData<UserModel>().AddSC(1);
      }
      else
      {
        ModelManager.GetData<UserModel>().AddLocalHC(1);
      }
      _data.PoolCigarettesCount--;
      markDirty();
    }

    public void Save(bool immediate = false)
    {
      // Writes only after a change, unless immediate forces a write. The flag is cleared after the
      // SaveData call returns.
      if (_isDirty || immediate)
      {
        _storage.SaveData(_data);
        _isDirty = false;
      }
    }

    public void MarkNewsRead(int newsItemID)
    {
      // Duplicate IDs are skipped, so the list does not grow and no save is triggered.
      if (!_data.ReadNewsIDs.Contains(newsItemID))
      {
        _data.ReadNewsIDs.Add(newsItemID);
        markDirty();
      }
    }

    /// <summary>
    /// Returns false while a reward is waiting between PrepareRewards and FinishVideoRewards.
    /// Otherwise it needs a loaded video and strictly more than RewardsInterval since the last
    /// finish. With interval 600 and the last check at 1000, it first returns true at 1601.
    /// </summary>
    public bool CanCheckVideoRewards()
    {
      if (_rewardsWaiting)
      {
        return false;
      }
      return IsRewardedVideoLoaded() && (ServerTime.Now() - _data.RewardsCheckedAt > ModelManager.GetData<ConfigModel>().RewardsInterval);
    }

    public void PrepareRewards()
    {
      _rewardsWaiting = true;
      RewardsPrepared.Invoke();
    }

    public void FinishVideoRewards()
    {
      _rewardsWaiting = false;
      _data.RewardsCheckedAt = ServerTime.Now();
      markDirty();
    }

    /// <summary>
    /// Returns the first active item, in master data order, whose ID is not in ReadNewsIDs, or null
    /// when every active item has been read.
    /// </summary>
    public NewsItem GetActiveNewsItem()
    {
      int elapsed = ModelManager.GetData<UserModel>().ElapsedSinceInstall();
      var items = ModelManager.GetData<MasterData>().GetActiveNewsItems(elapsed);
      foreach (var item in items)
      {
        if (!_data.ReadNewsIDs.Contains(item.Id))
        {
          return new NewsItem(item);
        }
      }
      return null;
    }

    public bool IsInterstitialLoaded()
    {
      return _adsManager.IsInterstitialLoaded();
    }

    public bool IsRewardedVideoLoaded()
    {
      return _adsManager.IsRewardedVideoLoaded();
    }
  }
}

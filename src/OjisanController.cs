/*
 * Drives the main character's Spine animation together with a text controller, particles and
 * sounds. Every action clears the idle flag, and most start a one-shot animation on track 0. Spine
 * events and completions are handled only while not idle, and Cancel returns to the looped idle
 * animation and resets all flags. News and rewarded-ad talks first show a phone or book pose, wait
 * 1.5 seconds, then play conversation text whose final completion runs a stored callback.
 */
using Model;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(SkeletonAnimation))]
public class OjisanController : MonoBehaviour
{
    [SerializeField] GameObject _flyingHeartPrefab;
    [SerializeField] GameObject _heartView;
    [SerializeField] TextController _textController;
    [SerializeField] ParticleSystem _smokeIdleParticleSystem;
    [SerializeField] ParticleSystem _smokeBreathParticleSystem;
    [SerializeField] AudioDictionary _audioDictionary;
    [SerializeField] SkeletonAnimation _birdSkeleton;

    public ShowNewsEvent ShowNewsEvent = new ShowNewsEvent();
    public ShowAdsNewsEvent ShowAdsNewsEvent = new ShowAdsNewsEvent();
    public ThrowCigaretteEvent ThrowCigaretteEvent = new ThrowCigaretteEvent();
    public LetterReadEvent LetterReadEvent = new LetterReadEvent();
    public RewardEvent RewardEvent = new RewardEvent();
    public ErohonStartChargeEvent ErohonStartChargeEvent = new ErohonStartChargeEvent();
    public ErohonFinishChargeEvent ErohonFinishChargeEvent = new ErohonFinishChargeEvent();

    SkeletonAnimation _animation;
    Spine.Bone _fingerBone;
    const string throwCigaretteEventName = "throw_cigalette";
    const string rechargeCigaletteEventName = "recharge_cigalette";
    const string breathSmokeEventName = "breath_smoke";
    const string soundEventName = "sound";
    const string erohonChargeStartEventName = "erohon_charge_start";
    const string erohonChargeEndEventName = "erohon_charge_end";

    /// <summary>
    /// _isIdle gates both Spine handlers, so events from the idle loop are ignored.
    /// </summary>
    bool _isIdle = true;
    float _timeScale = 1.0f;
    /// <summary>
    /// Talks, letters, news and rewards clear this flag, but the cigarette, poke and smoke
    /// animations do not; only Cancel sets it back.
    /// </summary>
    bool _canInteract = true;
    /// <summary>
    /// These flags choose the talk and idle poses in the paragraph handlers. The book talk sets
    /// _hasErohon, news sets _hasPhone, and Cancel clears both.
    /// </summary>
    bool _hasPhone;
    bool _hasErohon;

    /// <summary>
    /// Runs once when all text finishes. It is cleared before it is invoked, so a callback that
    /// starts a new talk can store its own.
    /// </summary>
    System.Action _completeCallback;

    void Start()
    {
        _animation = GetComponent<SkeletonAnimation>();
        _animation.state.Event += handleSpineEvent;
        _animation.state.Complete += handleSpineComplete;
        // The finger bone's world position is passed with ThrowCigaretteEvent as the point where
        // the thrown cigarette starts.
        _fingerBone = _animation.Skeleton.FindBone("finger");

        _textController.CompleteParagraphEvent.AddListener(OnCompleteParagraph);
        _textController.CompleteAllEvent.AddListener(OnCompleteAllTexts);
        _textController.StartParagraphEvent.AddListener(OnStartParagraph);
    }

    private void handleSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if(_isIdle)
        {
            return;
        }
        switch (e.Data.Name)
        {
            case throwCigaretteEventName:
                ThrowCigaretteEvent.Invoke(_fingerBone.GetWorldPosition(transform));
                break;
            case breathSmokeEventName:
                _smokeBreathParticleSystem.Play();
                break;
            case rechargeCigaletteEventName:
                break;
            case soundEventName:
                // The sound event's string value names the clip to play from the audio dictionary.
                _audioDictionary.GetAudio(e.stringValue).Play();
                break;
            case erohonChargeStartEventName:
                ErohonStartChargeEvent.Invoke();
                break;
            case erohonChargeEndEventName:
                ErohonFinishChargeEvent.Invoke();
                break;
        }
    }

    private void handleSpineComplete(Spine.TrackEntry trackEntry)
    {
        if(_isIdle)
        {
            return;
        }
        // Only one-shot animations are handled here; completions of looped animations are ignored.
        if(!trackEntry.Loop)
        {
            // The bird animation raises LetterReadEvent and leaves the pose as it is. The phone
            // and book intros move on to their looped forms.
            if (trackEntry.Animation.Name == "letter_bird")
            {
                LetterReadEvent.Invoke();
            }
            else if (trackEntry.Animation.Name == "show_phone")
            {
                _animation.state.SetAnimation(0, "phone_idle_talk", true);
            }
            else if (trackEntry.Animation.Name == "show_erohon")
            {
                _animation.state.SetAnimation(0, "erohon_idle", true);
            }
            else
            {
                // Any other one-shot animation, such as throw, poke, smoke or book hide, restarts
                // the idle smoke and ends in Cancel.
                _smokeIdleParticleSystem.Play();
                Cancel();
            }
        }
    }

    void Update()
    {
    }

    public void ThrowCigarette()
    {
        _isIdle = false;
        _smokeIdleParticleSystem.Stop();
        // The throw animation starts at the current boost speed, while poke and smoke start at
        // normal speed unless SetBoost is called while they play.
        _animation.state.SetAnimation(0, "cigalette_throwaway", false).TimeScale = _timeScale;
    }

    public void PokiPoki()
    {
        _isIdle = false;
        _animation.state.SetAnimation(0, "pokipoki", false);
    }

    public void Smoke()
    {
        _isIdle = false;
        _animation.state.SetAnimation(0, "smoke", false);
    }

    public void Talk(string[] comments, System.Action completeCallback = null)
    {
        _canInteract = false;
        _isIdle = false;
        // Talk leaves the animation unchanged; OnStartParagraph switches to the speaking pose.
        _textController.Scenarios = comments;
        _textController.Play();
        _completeCallback = completeCallback;
    }

    public void ReceiveLetter(LetterType type)
    {
        _canInteract = false;
        _isIdle = false;
        _animation.state.SetAnimation(0, "letter_bird", false);
        // The bird plays the same named animation. Letter types outside the three cases keep the
        // bird's current skin.
        _birdSkeleton.state.SetAnimation(0, "letter_bird", false);

        switch (type)
        {
            case LetterType.Matched:
                _birdSkeleton.skeleton.SetSkin("blue");
                break;
            case LetterType.Matching:
                _birdSkeleton.skeleton.SetSkin("yellow");
                break;
            case LetterType.Replied:
                _birdSkeleton.skeleton.SetSkin("red");
                break;
        }
    }

    public void ReadErohon()
    {
        _hasPhone = false;
        _hasErohon = true;
        _canInteract = false;
        _isIdle = false;
        _animation.state.SetAnimation(0, "show_erohon", false);
        var data = ModelManager.GetData<MasterData>();
        var conversation = data.GetAnyAvailableConversation(
            ConversationType.RewardedAd, ModelManager.GetData<UserModel>());
        // Because OnCompleteAllTexts skips Cancel while the book is held, this hide animation's
        // completion reaches the last branch of handleSpineComplete, which calls Cancel.
        StartCoroutine(startNewsTalk(conversation.ID, () =>{
            _animation.state.SetAnimation(0, "erohon_hide", false);
        }));
    }

    public void ShowNews(NewsItem newsItem)
    {
        _hasPhone = true;
        _hasErohon = false;
        _canInteract = false;
        _isIdle = false;
        _animation.state.SetAnimation(0, "show_phone", false);
        StartCoroutine(startNewsTalk(newsItem.Data.Conversationid, () =>
        {
                ShowNewsEvent.Invoke(newsItem);
        }));
    }

    IEnumerator startNewsTalk(int id, System.Action callback)
    {
        // The 1.5-second wait lets the intro pose play before the text starts. The callback is
        // stored only after the wait, so text finishing before then has no callback to run.
        yield return new WaitForSeconds(1.5f);

        _textController.Scenarios = ModelManager.GetData<UserModel>()
            .GetConversationMessages(id);
        _textController.Play();
        _completeCallback = callback;
    }

    public void ShowAdsNews()
    {
        _hasPhone = true;
        _hasErohon = false;
        _canInteract = false;
        _isIdle = false;
        _animation.state.SetAnimation(0, "show_phone", false);
        var data = ModelManager.GetData<MasterData>();
        var conversation = data.GetAnyAvailableConversation(
            ConversationType.ForceAds, ModelManager.GetData<UserModel>());
        StartCoroutine(startNewsTalk(conversation.ID, () =>
        {
            ShowAdsNewsEvent.Invoke();
        }));
    }

    public void ShowRewards(Rewards rewards)
    {
        _canInteract = false;
        _isIdle = false;
        // receiving_love loops until the Cancel at the end of playRewardsAnimation.
        _animation.state.SetAnimation(0, "receiving_love", true);
        StartCoroutine(playRewardsAnimation(rewards));
    }

    IEnumerator playRewardsAnimation(Rewards rewards)
    {
        _audioDictionary.GetAudio("love_get").Play();
        yield return new WaitForSeconds(0.5f);
        // One heart is spawned per XP point, 0.3 s apart. For example, 4 XP take 0.5 + 4×0.3 + 1.5
        // = 3.2 s before Cancel and RewardEvent.
        for (int i = 0; i < rewards.XP; i++)
        {
            spawnFlyingHeart();
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(1.5f);
        Cancel();
        RewardEvent.Invoke(rewards);
    }

    void spawnFlyingHeart()
    {
        var flyingHeart = Instantiate(_flyingHeartPrefab);
        flyingHeart.transform.SetParent(transform, false);
        flyingHeart.transform.localPosition = new Vector3(0, 3, 0);
        // Each heart starts 3 units above the character. On arrival it plays a sound, pulses the
        // heart view and adds 1 XP to its LevelIcon.
        flyingHeart.GetComponent<FlyingHeart>().PlayAnimation(
            new Vector2(1.5f, 1.5f), 8, 1.5f, 4 * Mathf.PI,
            () => {
                _audioDictionary.GetAudio("claim_cigarette").Play();
                _heartView.GetComponent<Animation>().Play();
                _heartView.GetComponent<LevelIcon>().XP += 1;
            });
    }

    public void OnCompleteParagraph(string text)
    {
        if (_hasErohon)
        {
            _animation.state.SetAnimation(0, "erohon_idle", true);
        }
        else if (_hasPhone)
        {
            _animation.state.SetAnimation(0, "phone_idle", true);
        }
        else
        {
            _animation.state.SetAnimation(0, "idle", true);
        }
    }

    public void OnStartParagraph()
    {
        if (_hasErohon)
        {
            _animation.state.SetAnimation(0, "erohon_idle_talk", true);
        }
        else if (_hasPhone)
        {
            _animation.state.SetAnimation(0, "phone_idle_talk", true);
        }
        else
        {
            _animation.state.SetAnimation(0, "speak", true);
        }
    }

    public void OnCompleteAllTexts()
    {
        // While the book is held, Cancel is left to the hide animation's completion. Otherwise the
        // talk returns to idle before the callback runs, so news callbacks see the phone flag
        // already cleared.
        if (!_hasErohon)
        { 
            Cancel();
        }
        if(_completeCallback!= null)
        {
            var callback = _completeCallback;
            _completeCallback = null;
            callback();
        }
    }

    public void SetBoost(bool enabled)
    {
        if (enabled)
        {
            _timeScale = 10;
        }
        else
        {
            _timeScale = 1;
        }
        // The new speed applies at once to whatever plays on track 0 and is kept for throw and
        // idle animations started later.
        _animation.state.GetCurrent(0).TimeScale = _timeScale;
    }

    public bool CanInteract() { 
        return _canInteract;
    }

    public void Cancel()
    {
        _hasPhone = false;
        _hasErohon = false;
        _isIdle = true;
        _canInteract = true;
        // Cancel also stops the text controller, so it cuts off any talk in progress.
        _animation.state.SetAnimation(0, "idle", true).TimeScale = _timeScale;
        _textController.Stop();
    }

    public bool IsIdle()
    {
        return _isIdle;
    }

}

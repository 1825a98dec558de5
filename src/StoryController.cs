/*
 * Plays a scripted story on a Spine-animated character. Play starts the background's BlackFadeIn
 * animation and switches the music, then starts a coroutine that loads the story items into a
 * queue and subscribes to Spine and TextController events. Update takes items one at a time, and
 * only while _isQueueItemActive is false. Each item clears that flag when it ends: through the
 * Spine complete handler, the text controller's all-done event, a popup callback, or at once for
 * unhandled types. When the queue is empty, Update starts finish, which restores music and
 * position, raises StoryPlayFinished, advances main-story progress if asked, and unsubscribes.
 * _mode records which prop the character holds, so the talking and idle loops match it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.Events;

[RequireComponent(typeof(SkeletonAnimation))]
public class StoryController : MonoBehaviour
{
    [SerializeField] private TextController _textController;
    [SerializeField] private GameObject objectsRoot;
    [SerializeField] private ParticleSystem _smokeIdleParticleSystem;
    [SerializeField] private ParticleSystem _smokeBreathParticleSystem;
    [SerializeField] private AudioDictionary _audioDictionary;
    [SerializeField] private SkeletonAnimation _birdSkeleton;
    [SerializeField] private GameObject _background;
    [SerializeField] private SecretPopupController _secretPopupController;
    [SerializeField] private LetterReadController _letterReadController;

    /// <summary>
    /// The SkeletonAnimation on this object, fetched in Start; every story animation runs on its
    /// track 0.
    /// </summary>
    private SkeletonAnimation _animation;

    private const string throwCigaretteEventName = "throw_cigalette";
    private const string rechargeCigaletteEventName = "recharge_cigalette";
    private const string breathSmokeEventName = "breath_smoke";
    private const string soundEventName = "sound";
    private const string erohonChargeStartEventName = "erohon_charge_start";
    private const string erohonChargeEndEventName = "erohon_charge_end";

    /// <summary>
    /// Marks a story in progress from Play until finish has ended its wait; Update does nothing
    /// while it is false.
    /// </summary>
    private bool _isPlaying = false;
    /// <summary>
    /// While true, Update waits. It is set when an item starts, and during Play's music fade and
    /// finish's wait. The handler that ends the current item clears it.
    /// </summary>
    private bool _isQueueItemActive = false;
    private System.Action _completeCallback = null;

    /// <summary>
    /// Changed only when a show or hide animation completes; it chooses the idle and talk loops
    /// used around paragraphs.
    /// </summary>
    private IdleMode _mode = IdleMode.Normal;

    /// <summary>
    /// Remembered from Play, so finish knows whether to advance main-story progress.
    /// </summary>
    private bool _isMainStory = false;

    public enum IdleMode
    {
        Normal = 0,
        Phone = 1,
        Erohon = 2,
        Letter = 3,
        Headache = 4,
    }

    /// <summary>
    /// Raised by finish once the music has been swapped back and objectsRoot restored, before the
    /// listeners are removed.
    /// </summary>
    public StoryPlayFinished StoryPlayFinished = new StoryPlayFinished();

    /// <summary>
    /// Items waiting to run, in the order given to Play; cleared and refilled at each play.
    /// </summary>
    private Queue<Model.StoryItem> _storyItemQueue = new Queue<Model.StoryItem>();

    private void Start()
    {
        _animation = GetComponent<SkeletonAnimation>();
    }

    /// <summary>
    /// Handles custom events keyed in the Spine animation: breath_smoke plays the breath particles,
    /// and sound plays the audio whose key is the event's string value. Any other event name is
    /// ignored.
    /// </summary>
    private void handleSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case breathSmokeEventName:
                _smokeBreathParticleSystem.Play();
                break;

            case soundEventName:
                _audioDictionary.GetAudio(e.stringValue).Play();
                break;
        }
    }

    /// <summary>
    /// Looping animations also raise Complete at the end of each cycle, so only non-looping
    /// completions count as an item finishing.
    /// </summary>
    private void handleSpineComplete(TrackEntry trackEntry)
    {
        if (!trackEntry.Loop)
        {
            // Each show or hide clip switches _mode and starts that mode's looping idle. Clips not
            // listed, such as smoke or pokipoki, only end the item.
            switch (trackEntry.animation.name)
            {
                case "show_phone":
                    _mode = IdleMode.Phone;
                    _animation.state.SetAnimation(0, "phone_idle", true);
                    break;
                case "hide_phone":
                    _mode = IdleMode.Normal;
                    _animation.state.SetAnimation(0, "idle", true);
                    break;
                case "show_erohon":
                    _mode = IdleMode.Erohon;
                    _animation.state.SetAnimation(0, "erohon_idle_talk", true);
                    break;
                case "erohon_hide":
                    _mode = IdleMode.Normal;
                    _animation.state.SetAnimation(0, "idle", true);
                    break;
                // The bird's letter delivery ends in the same letter mode as show_letter.
                case "letter_bird":
                    _mode = IdleMode.Letter;
                    _animation.state.SetAnimation(0, "letter_idle", true);
                    break;
                case "show_letter":
                    _mode = IdleMode.Letter;
                    _animation.state.SetAnimation(0, "letter_idle", true);
                    break;
                case "hide_letter":
                    _mode = IdleMode.Normal;
                    _animation.state.SetAnimation(0, "idle", true);
                    break;
                case "show_headache":
                    _mode = IdleMode.Headache;
                    _animation.state.SetAnimation(0, "headache_idle", true);
                    break;
                case "hide_headache":
                    _mode = IdleMode.Normal;
                    _animation.state.SetAnimation(0, "idle", true);
                    break;
            }

            // Clearing the flag lets the next Update dequeue the following item.
            _isQueueItemActive = false;
        }
    }

    /// <summary>
    /// Entry point: items run in list order, and isMainStory decides whether finishing advances
    /// progress.
    /// </summary>
    public void Play(List<Model.StoryItem> items, bool isMainStory)
    {
        _isMainStory = isMainStory;

        // Pushes objectsRoot to z = -10000 for the story; finish puts it back at zero.
        objectsRoot.transform.localPosition = new Vector3(0.0f, 0.0f, -10000.0f);

        var originalBGM = _audioDictionary.GetAudio("bgm");
        var storyBGM = _audioDictionary.GetAudio("story_bgm");

        storyBGM.Play();

        // The story track starts at the current music volume, so the swap keeps the same loudness.
        storyBGM.volume = originalBGM.volume;

        _background.GetComponent<Animation>().Play("BlackFadeIn");

        _isPlaying = true;
        // Set to true so Update does not start taking items during the coroutine's one-second
        // music fade.
        _isQueueItemActive = true;

        StartCoroutine(this.play(items));
    }

    /// <summary>
    /// Fades the regular music over one second, then stops it, fills the queue and starts the first
    /// item.
    /// </summary>
    private IEnumerator play(List<Model.StoryItem> items)
    {
        var originalBGM = _audioDictionary.GetAudio("bgm");

        StartCoroutine(AudioFadeOut.FadeOut(originalBGM, 1.0f));

        yield return new WaitForSeconds(1.0f);

        originalBGM.Stop();

        _storyItemQueue.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            _storyItemQueue.Enqueue(items[i]);
        }

        // The first item is started here directly; later items are taken by Update whenever the
        // flag clears.
        dequeue();

        // These five handlers are attached after the first item has been started, and finish
        // detaches the same five.
        _animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(handleSpineEvent);

        _animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(handleSpineComplete);
        _textController.CompleteParagraphEvent.AddListener(OnCompleteParagraph);
        _textController.CompleteAllEvent.AddListener(OnCompleteAllTexts);
        _textController.StartParagraphEvent.AddListener(OnStartParagraph);
    }

    /// <summary>
    /// Starts the fade-out and waits one second for the story music fade, then restores the scene
    /// and swaps the music back.
    /// </summary>
    private IEnumerator finish()
    {
        _background.GetComponent<Animation>().Play("BlackFadeOut");

        var storyBGM = _audioDictionary.GetAudio("story_bgm");

        StartCoroutine(AudioFadeOut.FadeOut(storyBGM, 1.0f));

        yield return new WaitForSeconds(1.0f);

        objectsRoot.transform.localPosition = Vector3.zero;

        // Cleared before the event fires, so IsPlaying reads false inside StoryPlayFinished
        // listeners.
        _isPlaying = false;

        var originalBGM = _audioDictionary.GetAudio("bgm");

        storyBGM.Stop();

        originalBGM.Play();

        StoryPlayFinished.Invoke();

        _isQueueItemActive = false;

        if (_isMainStory)
        {
            Model.ModelManager.GetData<Model.UserModel>().ProgressMainStory();
        }

        // Removing a new delegate for the same method and target removes the one added in play,
        // since C# delegate equality compares the method and the target.
        _animation.state.Event -= new Spine.AnimationState.TrackEntryEventDelegate(handleSpineEvent);

        _animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(handleSpineComplete);
        _textController.CompleteParagraphEvent.RemoveListener(OnCompleteParagraph);
        _textController.CompleteAllEvent.RemoveListener(OnCompleteAllTexts);
        _textController.StartParagraphEvent.RemoveListener(OnStartParagraph);
    }

    /// <summary>
    /// Starts the next queued item and marks it active; an empty queue leaves the flag as it is.
    /// </summary>
    private void dequeue()
    {      
        if (_storyItemQueue.Count == 0)
        {
            return;
        }

        _isQueueItemActive = true;

        Model.StoryItem item = _storyItemQueue.Dequeue();

        Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();

        switch (item.Type)
        {
            // Talk shows a single paragraph from Args1; OnCompleteAllTexts ends the item once the
            // player clicks past it.
            case Model.StoryActionType.Talk:
                _textController.Scenarios = new string[] { item.Args1 };
                _textController.Play();
                break;
            case Model.StoryActionType.Smoke:
                // Animations start without looping, so their Complete event ends the item in
                // handleSpineComplete.
                _animation.state.SetAnimation(0, "smoke", false);
                break;
            case Model.StoryActionType.Pokipoki:
                _animation.state.SetAnimation(0, "pokipoki", false);
                break;
            case Model.StoryActionType.ShowPhone:
                _animation.state.SetAnimation(0, "show_phone", false);
                break;
            case Model.StoryActionType.HidePhone:
                _animation.state.SetAnimation(0, "hide_phone", false);
                break;
            case Model.StoryActionType.ShowErohon:
                _animation.state.SetAnimation(0, "show_erohon", false);
                break;
            case Model.StoryActionType.HideErohon:
                _animation.state.SetAnimation(0, "erohon_hide", false);
                break;
            case Model.StoryActionType.ShowLetter:
                _animation.state.SetAnimation(0, "show_letter", false);
                break;
            case Model.StoryActionType.HideLetter:
                _animation.state.SetAnimation(0, "hide_letter", false);
                break;
            case Model.StoryActionType.ShowHeadache:
                _animation.state.SetAnimation(0, "show_headache", false);
                break;
            case Model.StoryActionType.HideHeadache:
                _animation.state.SetAnimation(0, "hide_headache", false);
                break;
            case Model.StoryActionType.Bird:
                _animation.state.SetAnimation(0, "letter_bird", false);
                // The bird skeleton plays its own letter_bird clip at the same time; only the main
                // skeleton's completion ends the item.
                _birdSkeleton.state.SetAnimation(0, "letter_bird", false);

                // An empty Args1 gives the blue skin; any other value is used as the skin name as
                // it stands.
                string skinID = item.Args1 == string.Empty ? "blue" : item.Args1;

                _birdSkeleton.skeleton.SetSkin(skinID);

                break;
            case Model.StoryActionType.Letter:

                // Args1 becomes the letter's message and Args2 its nickname.
                Model.Letter letter = new Model.Letter();
                letter.Message = item.Args1;
                letter.Nickname = item.Args2;
                int paperID;
                // An empty or non-numeric Args3 keeps the 201 default.
                if (!int.TryParse(item.Args3, out paperID)) {
                    paperID = 201;
                }
                letter.Paper = paperID;

                // The item ends when the letter reader calls back.
                _letterReadController.Show(letter, ()=> {
                    _isQueueItemActive = false;
                });

                break;
            case Model.StoryActionType.Koukai:

                // Koukai fades the story music, plays the shock sound and shows a popup with title
                // Args1 and message Args2; closing the popup ends the item.
                var storyBGM = _audioDictionary.GetAudio("story_bgm");

                StartCoroutine(AudioFadeOut.FadeOut(storyBGM, 1.0f));

                _audioDictionary.GetAudio("shock").Play();

                string title = item.Args1;
                string message = item.Args2;
                _secretPopupController.Show(title, message, () => {
                    _isQueueItemActive = false;
                });
                break;

            // Unhandled types end at once, so the next Update moves on.
            default:
                _isQueueItemActive = false;
                break;
        }
    }

    /// <summary>
    /// Runs the queue at most one item per frame; nothing happens while not playing or while an
    /// item is active.
    /// </summary>
    private void Update()
    {
        if (!_isPlaying || _isQueueItemActive)
        {
            return;
        }
      

        if (_storyItemQueue.Count == 0)
        {
            // Setting the flag before starting finish stops later frames from starting it again
            // during its one-second wait.
            _isQueueItemActive = true;
            StartCoroutine(this.finish());
            return;
        }
        dequeue();
    }

    /// <summary>
    /// True from Play until finish has faded out and restored the music.
    /// </summary>
    public bool IsPlaying()
    {
        return _isPlaying;
    }

    /// <summary>
    /// Called when a paragraph is fully shown; returns the character to the idle loop of the
    /// current mode.
    /// </summary>
    public void OnCompleteParagraph(string text)
    {
        switch (_mode)
        {
            case IdleMode.Normal:
                _animation.state.SetAnimation(0, "idle", true);
                break;
            case IdleMode.Phone:
                _animation.state.SetAnimation(0, "phone_idle", true);
                break;
            case IdleMode.Erohon:
                _animation.state.SetAnimation(0, "erohon_idle", true);
                break;
            case IdleMode.Letter:
                _animation.state.SetAnimation(0, "letter_idle", true);
                break;
            case IdleMode.Headache:
                _animation.state.SetAnimation(0, "headache_idle", true);
                break;
        }
    }

    /// <summary>
    /// Called as each paragraph begins typing; plays the talking loop that matches _mode.
    /// </summary>
    public void OnStartParagraph()
    {
        switch (_mode)
        {
            case IdleMode.Normal:
                _animation.state.SetAnimation(0, "speak", true);
                break;
            case IdleMode.Phone:
                _animation.state.SetAnimation(0, "phone_idle_talk", true);
                break;
            case IdleMode.Erohon:
                _animation.state.SetAnimation(0, "erohon_idle_talk", true);
                break;
            case IdleMode.Letter:
                _animation.state.SetAnimation(0, "letter_idle_talk", true);
                break;
            case IdleMode.Headache:
                _animation.state.SetAnimation(0, "headache_idle_talk", true);
                break;
        }
    }

    /// <summary>
    /// The text controller raises this after the player clicks past the last paragraph, which ends
    /// a Talk item.
    /// </summary>
    public void OnCompleteAllTexts()
    {
        _isQueueItemActive = false;
    }
}

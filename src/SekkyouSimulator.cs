/*
 * Plays a letter back as a timed sequence. In the Letter phase the letter view slides across
 * preset x positions. In the Talk phase each comment is typed out character by character while the
 * Spine character is stepped by hand. NextFrame advances one step and returns the delay in
 * milliseconds, which Update counts down while playing. NextPhase goes from Letter to Talk and,
 * after the last comment, loops back or stops. Play, Stop and Reset all pass through SetPhase,
 * which zeroes the comment, text and frame indices.
 */
using Model;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SekkyouSimulator : MonoBehaviour
{
    [SerializeField]
    private LetterView _letterView;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Text _ojisanNameText;
    [SerializeField]
    private SkeletonAnimation _ojisanAnimation;
    
    /// <summary>
    /// Whether finishing the last comment restarts the Letter phase instead of stopping.
    /// </summary>
    private bool _loop;
    private bool _isPlaying;

    private Letter _letter;
    private Phase _currentPhase;
    private int _commentIndex;
    private int _textIndex;
    private int _frameIndex;
    /// <summary>
    /// Seconds left before Update calls NextFrame again.
    /// </summary>
    private float _frameTimer;

    private GameSkins _gameSkins;

    public enum Phase
    {
        Letter,
        Talk,
    }

    public struct LetterFrame
    {
        public int PosX;
        public int Delay;
    }

    /// <summary>
    /// Letter phase timeline: x positions for the letter view, with milliseconds to hold each.
    /// Frame 5 at x 0 holds for 3000 ms and is also the frame SetThumbnailFrame uses.
    /// </summary>
    private LetterFrame[] letterFrames = new LetterFrame[] {
        new LetterFrame { PosX = -4000, Delay = 100 },
        new LetterFrame { PosX = -3000, Delay = 100 },
        new LetterFrame { PosX = -2000, Delay = 100 },
        new LetterFrame { PosX = -1000, Delay = 100 },
        new LetterFrame { PosX = -500, Delay = 100 },
        new LetterFrame { PosX = 0, Delay = 3000 },
        new LetterFrame { PosX = 500, Delay = 100 },
        new LetterFrame { PosX = 1000, Delay = 100 },
        new LetterFrame { PosX = 2000, Delay = 100 },
        new LetterFrame { PosX = 3000, Delay = 1000 },
    };

    public LetterView LetterView
    {
        get { return _letterView; }
    }

    private void Start()
    {
        _gameSkins = GetComponent<GameSkins>();
    }

    public void SetLetter(Letter letter)
    {
        _letter = letter;
        _letterView.SetData(_letter);
        _ojisanNameText.text = string.Format("#{0}", letter.OjisanName);
    }

    public void SetSkins(int bg, int skin)
    {
        _gameSkins.SetBackground(bg);
        _gameSkins.SetSkin(skin);
    }

    /// <summary>
    /// Reset shows frame 0 and sets the timer to 0, so the first Update while playing advances
    /// straight to frame 1.
    /// </summary>
    public void Play(bool loop)
    {
        Reset();
        _loop = loop;
        _isPlaying = true;
    }

    public void Pause()
    {
        _isPlaying = false;
    }

    public void Resume()
    {
        _isPlaying = true;
    }

    public void Reset()
    {
        _frameTimer = 0;
        SetPhase(Phase.Letter);
        UpdateState();
    }

    public void Stop()
    {
        _isPlaying = false;
        // The Talk phase leaves timeScale at 0, so it is set back to 1 before resetting.
        _ojisanAnimation.timeScale = 1f;
        Reset();
        _letterView.gameObject.SetActive(false);
    }
    
    public int NextFrame()
    {
        if (_letter == null) {
            return 0;
        }

        int delay = 0;
        // Frames 1 to 9 hold 100+100+100+100+3000+100+100+100+1000 = 4700 ms in total. Stepping
        // past frame 9 switches to Talk.
        if (_currentPhase == Phase.Letter) {
            _frameIndex += 1;
            if (_frameIndex >= letterFrames.Length) {
                return NextPhase();
            }
            delay = UpdateState();
        }
        else {
            // Between steps the animation is frozen at timeScale 0. Each step unfreezes it
            // briefly, advances it by 60% of the current track's animation end, applies the pose,
            // and freezes it again.
            _ojisanAnimation.timeScale = 1;
            _ojisanAnimation.Update(_ojisanAnimation.state.GetCurrent(0).AnimationEnd * 0.6f);
            _ojisanAnimation.LateUpdate();
            _ojisanAnimation.timeScale = 0;

            if (_commentIndex >= _letter.Comments.Length) {
                return NextPhase();
            }
            var comment = _letter.Comments[_commentIndex];
            // Each step reveals one more character. For a comment of length 3, index 1 shows 2
            // characters for 100 ms, index 2 shows all 3 for 1000 ms, and index 3 moves to the
            // next comment.
            _textIndex += 1;
            if (_textIndex >= comment.Length) {
                return NextPhase();
            }
            delay = UpdateState();
        }
        
        return delay;
    }

    public int UpdateState()
    {
        if (_currentPhase == Phase.Letter) {
            var frame = letterFrames[_frameIndex];
            var localPosition = _letterView.transform.localPosition;
            localPosition.x = frame.PosX;
            _letterView.transform.localPosition = localPosition;
            return frame.Delay;
        }
        else {
            string comment = _letter.Comments[_commentIndex];
            _message.text = comment.UnicodeSafeSubstring(0, _textIndex + 1);
            // The last character holds for 1000 ms; every other character holds for 100 ms.
            return _textIndex == comment.Length - 1 ? 1000 : 100;
        }
    }

    /// <summary>
    /// Shows the letter centred (frame 5) and the full text of the current comment, or no text
    /// when there are no comments.
    /// </summary>
    public void SetThumbnailFrame()
    {
        _frameIndex = 5;
        _textIndex = 0;
        if (_letter.Comments != null && _letter.Comments.Length > 0) {
            var comment = _letter.Comments[_commentIndex];
            // UpdateState in the Letter phase only positions the letter, so the full comment text
            // is written here directly.
            _textIndex = comment.Length - 1;
            _message.text = comment;
        }
        UpdateState();
    }

    public int NextPhase()
    {
        if (_letter == null) {
            return 0;
        }
        
        if (_currentPhase == Phase.Letter) {
            SetPhase(Phase.Talk);
        } else {
            // After the last comment, looping restarts the Letter phase; otherwise Stop hides the
            // letter view. Either way the next step comes after 100 ms.
            _commentIndex += 1;
            _textIndex = 0;
            if (_commentIndex >= _letter.Comments.Length) {
                if (_loop) {
                    SetPhase(Phase.Letter);
                } else {
                    Stop();
                }
                return 100;
            }
        }
        return 100;
    }

    public void SetPhase(Phase phase)
    {
        _currentPhase = phase;

        switch (_currentPhase) {
            case Phase.Letter:
                _message.text = string.Empty;
                _ojisanAnimation.AnimationName = "idle";
                _letterView.gameObject.SetActive(true);
                _commentIndex = 0;
                _textIndex = 0;
                _frameIndex = 0;
                break;
            case Phase.Talk:
                _ojisanAnimation.AnimationName = "speak";
                _commentIndex = 0;
                _textIndex = 0;
                _frameIndex = 0;
                _letterView.gameObject.SetActive(false);
                break;
        }
    }

    public bool IsPlaying()
    {
        return _isPlaying;
    }

    private void Update()
    {
        if (_isPlaying) {
            _frameTimer -= Time.deltaTime;
            if (_frameTimer < 0) {
                // NextFrame returns milliseconds, so dividing by 1000 gives seconds for the
                // countdown. Any overshoot below zero is discarded.
                _frameTimer = NextFrame() / 1000f;
            }
        }
    }
}

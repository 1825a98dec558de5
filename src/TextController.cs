/*
 * Types out an array of paragraphs one character at a time into a UI Text. It exposes UnityEvents
 * for the start and end of each paragraph, for each visible change, and for the end of all
 * paragraphs. Play starts from Scenarios[0]. Update reveals characters by elapsed time, and once a
 * line is fully shown, a left click moves to the next line or, after the last one, stops and
 * raises CompleteAllEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CompleteAllEvent : UnityEvent
{
}

public class CompleteParagraphEvent : UnityEvent<string>
{
}

public class StartParagraphEvent : UnityEvent
{
}

public class UpdateTextEvent : UnityEvent<string>
{
}

public class TextController : MonoBehaviour
{
    public string[] Scenarios;

    [SerializeField] private AudioSource _audioSource;
    private Text _uiText;

    public CompleteAllEvent CompleteAllEvent = new CompleteAllEvent();
    public CompleteParagraphEvent CompleteParagraphEvent = new CompleteParagraphEvent();
    public StartParagraphEvent StartParagraphEvent = new StartParagraphEvent();
    public UpdateTextEvent UpdateTextEvent = new UpdateTextEvent();

    /// <summary>
    /// Seconds per character; a line's typing time is its length times this value.
    /// </summary>
    [SerializeField, Range(0.001f, 0.3f)] float intervalForCharacterDisplay = 0.05f;

    private string currentText = string.Empty;
    /// <summary>
    /// Start time of the current line; together with timeUntilDisplay it decides
    /// IsCompleteDisplayText.
    /// </summary>
    private float timeElapsed = 1f;
    private float timeUntilDisplay;
    private int currentLine = 0;
    /// <summary>
    /// -1 forces one text update for a new line even when zero characters show.
    /// </summary>
    private int lastUpdateCharacter = -1;

    /// <summary>
    /// Requires a time strictly later than the line's start plus its typing time, so a zero-length
    /// line counts as done from the next frame.
    /// </summary>
    public bool IsCompleteDisplayText { get { return Time.time > timeElapsed + timeUntilDisplay; } }
    private bool _isStarted = false;

    void Awake()
    {
        _uiText = GetComponent<Text>();
    }

    void Update()
    {
        if (!_isStarted)
        {
            return;
        }

        if (IsCompleteDisplayText)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // currentLine already points past the shown line, so this tests whether another
                // line remains.
                if (currentLine < Scenarios.Length)
                {
                    SetNextLine();
                }
                else
                {
                    // Stop hides the text before listeners hear CompleteAllEvent.
                    Stop();
                    CompleteAllEvent.Invoke();
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // A tap during typing sets the wait to 0, so the whole line shows at once.
            timeUntilDisplay = 0;
        }

        // Example: 20 characters at 0.05 s give a 1 s line; after 0.5 s, 10 characters are shown.
        // A zero wait (an empty line or a tap) shows the whole line rather than dividing by 0.
        int displayCharacterCount = (int)((timeUntilDisplay > 0 ? Mathf.Clamp01((Time.time - timeElapsed) / timeUntilDisplay) : 1) * currentText.Length);
        // Work happens only when the count changes: a typing sound, the new text, UpdateTextEvent,
        // and CompleteParagraphEvent once the full line is shown.
        if (displayCharacterCount != lastUpdateCharacter)
        {
            _audioSource.Play();
            _uiText.text = currentText.UnicodeSafeSubstring(0, displayCharacterCount);
            lastUpdateCharacter = displayCharacterCount;
            UpdateTextEvent.Invoke(_uiText.text);

            if (currentText.Length == displayCharacterCount)
            {
                CompleteParagraphEvent.Invoke(_uiText.text);
            }
        }
    }

    private void SetNextLine()
    {
        currentText = Scenarios[currentLine];
        timeUntilDisplay = currentText.Length * intervalForCharacterDisplay;
        timeElapsed = Time.time;
        currentLine++;
        lastUpdateCharacter = -1;
     
        StartParagraphEvent.Invoke();
    }

    public void Play()
    {
        // An empty array raises CompleteAllEvent at once without showing anything.
        if (Scenarios.Length == 0)
        {
            CompleteAllEvent.Invoke();
            return;
        }

        _isStarted = true;

        currentLine = 0;
        SetNextLine();

        _uiText.gameObject.SetActive(true);
    }

    public void Stop()
    {
        // Resets to the first line and hides the label; Play must be called again to resume.
        _isStarted = false;

        currentLine = 0;
        _uiText.text = string.Empty;
        _uiText.gameObject.SetActive(false);
    }
}

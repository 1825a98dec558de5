/*
 * Edits a lecture as several pages of comments on a letter, one text slot per page. Show sizes
 * _comments to MaxLecturePage and copies in any existing comments. Moving between pages or
 * finishing an edit saves the input into the current slot. Send or Cancel sets _sekkyouSuccess and
 * plays the exit clip. OnExitAnimationFinished returns to Home and passes the flag and the
 * non-empty comments to the callback, then resets the input and page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;

public class SekkyouPostController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;

    [SerializeField]
    LetterView _letterView;
    [SerializeField]
    Button _leftButton;
    [SerializeField]
    Button _rightButton;
    [SerializeField]
    Button _sendButton;
    [SerializeField]
    ui.EmojiTouchScreenInputField _uiInput;
    [SerializeField]
    Text _pagingText;


    /// <summary>
    /// Page index from 0 to MaxLecturePage - 1; reset to 0 only after the exit clip.
    /// </summary>
    int _currentIndex;
    /// <summary>
    /// Unused pages hold string.Empty, never null, once Show has run.
    /// </summary>
    string[] _comments;

    bool _sekkyouSuccess;

    Action<bool, string[]> _callback;

    Letter _letter;

    void Start()
    {
        _uiInput.onEndEdit.AddListener(onEndEdit);
    }

    public void Show(Letter letter, Action<bool, string[]> callback)
    {
        _letter = letter; 

        // For example, max 3 with Comments ["a"] gives ["a", "", ""]; comments past the max are
        // dropped.
        int maxPage = MaxLecturePage();
        _comments = new string[maxPage];
        for(int i = 0; i < maxPage; i++)
        {
            if(letter.Comments != null && i < letter.Comments.Length)
            {
                _comments[i] = letter.Comments[i];
            }
            else
            {
                _comments[i] = string.Empty;
            }
        }

        _callback = callback;
        gameObject.SetActive(true);
        // Must follow filling the array, since updateView loads _comments[_currentIndex] into the
        // input.
        updateView();

        _letterView.SetData(_letter);
    }

    public void CancelButtonClicked()
    {
        // Cancel still passes the comments to the callback; the current page's text is included
        // only if onEndEdit already stored it.
        _sekkyouSuccess = false;
        GetComponent<Animation>().Play("ExitSekkyouPostScene");
    }

    public void OnExitAnimationFinished()
    {
        _mainController.SetCurrentScene(GameScene.Home);
        // The callback receives the compacted comments before the input and index are reset.
        _callback(_sekkyouSuccess, createResultComments());
        _uiInput.text = string.Empty;
        _currentIndex = 0;
        gameObject.SetActive(false);
    }

    public void SekkyouButtonClicked()
    {
        // The current page is stored first, then every page is filtered.
        _comments[_currentIndex] = _uiInput.text;
        for (int i = 0; i < _comments.Length; i++)
        {
            _comments[i] = ProfanityFilter.Filter(_comments[i]);
        }
        // Set after filtering, so the callback sees the filtered text when the exit clip ends.
        _sekkyouSuccess = true;
        GetComponent<Animation>().Play("ExitSekkyouPostScene");
    }

    public void OnLeftButtonClicked()
    {
        if (_currentIndex > 0)
        {
            // Saves the visible page before moving, otherwise its edits would be lost.
            _comments[_currentIndex] = _uiInput.text;
            _currentIndex--;
            updateView();
        }
    }

    public void OnRightButtonClicked()
    {
        // For example, with max 3 the right button stops at index 2.
        if (_currentIndex < MaxLecturePage() - 1)
        {
            _comments[_currentIndex] = _uiInput.text;
            _currentIndex++;
            updateView();
        }
    }

    /// <summary>
    /// Compacts the non-empty comments and keeps their order, e.g. ["a", "", "b"] becomes ["a",
    /// "b"].
    /// </summary>
    string[] createResultComments()
    {
        int validLen = validCommentsCount();
        string[] result = new string[validLen];

        int resultIndex = 0;
        for (int i = 0; i < _comments.Length; i++)
        {
            if (_comments[i] != string.Empty && _comments[i] != null)
            {
                result[resultIndex] = _comments[i];
                resultIndex++;
            }
        }

        return result;
    }

    /// <summary>
    /// Whitespace-only text counts as a comment, because only null and empty are skipped.
    /// </summary>
    int validCommentsCount()
    {
        int count = 0;
        foreach (string comment in _comments)
        {
            if(comment != string.Empty && comment != null)
            {
                count++;
            }
        }
        return count;
    }

    void onEndEdit(string text)
    {
        _comments[_currentIndex] = text;
        // Send is enabled as soon as any page holds text, not only the current one.
        _sendButton.interactable = validCommentsCount() > 0;
    }

    void updateView()
    {
        int maxPage = MaxLecturePage();
        // The arrows are hidden at the ends; on page 3/3 of 3 only the left one shows.
        _leftButton.gameObject.SetActive(_currentIndex > 0);
        _rightButton.gameObject.SetActive(_currentIndex < maxPage - 1);
        // The page shown to the player is 1-based, so index 0 displays "1/3".
        _pagingText.text = string.Format("{0}/{1}", _currentIndex + 1, maxPage);
        _uiInput.text = _comments[_currentIndex];
        _sendButton.interactable = validCommentsCount() > 0;
    }

    int MaxLecturePage()
    {
        return ModelManager.GetData<UserModel>().MaxLecturePage();
    }

    public void OnReportClicked()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // The report is sent only after the player confirms the message popup.
        _mainController.ShowMessagePopup(userModel.GetText("ui_report_message"), () =>
        {
            Analytics.LogEvent("feedback_letter_report_clicked",null);

            _mainController.ShowActivityBlocker();

            _mainController.GameModel.ReportContents("letter", _letter.LetterID, 
            (ReportContentsResponseData res) =>
            {
                _mainController.HideActivityBlocker();
                // A successful report exits the editor as a cancel, so the callback gets false.
                CancelButtonClicked();

            },
            (long code) =>
            {
                _mainController.HideActivityBlocker();
                // On failure the editor stays open.
                _mainController.ShowNetworkErrorPopup(code);
            });

        }, null);
    }
}

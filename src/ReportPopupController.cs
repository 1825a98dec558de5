/*
 * Reports a letter, its lecture, or both, through GameModel.ReportContents with the kinds
 * "letter", "lecture" and "both". A letter report sends only LetterID, while the other two send
 * "LetterID:LecturerUserID". Each option logs an analytics event and shows the blocker. On success
 * it calls the ok callback and hides the popup; on failure it shows the error popup and the popup
 * stays open. Close calls the cancel callback before hiding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;

public class ReportPopupController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;

    /// <summary>
    /// Set in Show, so Show must run before any report option or Close.
    /// </summary>
    Action _okCallback;
    Action _cancelCallback;

    Letter _letter;


    public void Show(Letter letter, Action okCallback, Action cancelCallback)
    {
        _letter = letter;

        _okCallback = okCallback;
        _cancelCallback = cancelCallback;

        gameObject.SetActive(true);
    }

    public void Close()
    {
        // The cancel callback runs before the popup is hidden.
        _cancelCallback();
        gameObject.SetActive(false);
    }

    public void OnLetterClicked()
    {
        Analytics.LogEvent("feedback_letter_report_clicked", null);

        _mainController.ShowActivityBlocker();

        _mainController.GameModel.ReportContents("letter", _letter.LetterID,
        (ReportContentsResponseData res) =>
        {
            _mainController.HideActivityBlocker();

            // The ok callback runs before this popup hides, and callers use it to close their own
            // screen.
            _okCallback();
            gameObject.SetActive(false);
        },
        (long code) =>
        {
            _mainController.HideActivityBlocker();
            _mainController.ShowNetworkErrorPopup(code);
        });
    }

    public void OnLectureClicked()
    {
        Analytics.LogEvent("feedback_lecture_report_clicked", null);

        // For example, LetterID "abc" and lecturer 42 give "abc:42".
        string contentID = string.Format("{0}:{1}", _letter.LetterID, _letter.LecturerUserID);

        _mainController.ShowActivityBlocker();

        _mainController.GameModel.ReportContents("lecture", contentID,
        (ReportContentsResponseData res) =>
        {
            _mainController.HideActivityBlocker();

            _okCallback();
            gameObject.SetActive(false);
        },
        (long code) =>
        {
            _mainController.HideActivityBlocker();
            _mainController.ShowNetworkErrorPopup(code);
        });
    }

    public void OnBothClicked()
    {
        Analytics.LogEvent("feedback_both_report_clicked", null);

        string contentID = string.Format("{0}:{1}", _letter.LetterID, _letter.LecturerUserID);

        _mainController.ShowActivityBlocker();

        _mainController.GameModel.ReportContents("both", contentID,
        (ReportContentsResponseData res) =>
        {
            _mainController.HideActivityBlocker();

            _okCallback();
            gameObject.SetActive(false);
        },
        (long code) =>
        {
            _mainController.HideActivityBlocker();
            _mainController.ShowNetworkErrorPopup(code);
        });
    }
}

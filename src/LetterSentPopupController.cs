/*
 * Shows the letter the player just sent and lets them share it as a screenshot plus a short link.
 * Show stores the letter, clears the screenshot flag and hands the letter to the view and to the
 * screenshot controller. ShareLetter takes the screenshot once per Show, then createURL asks
 * Branch for a short link, and the share sheet opens from that callback. The activity blocker
 * covers the screen while the link request is pending.
 */
using System;
using UnityEngine;
using Model;

public class LetterSentPopupController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;
    [SerializeField]
    LetterView _letterView;
    [SerializeField]
    ScreenshotController _screenshotController;

    /// <summary>
    /// False after each Show and true after the first share, so later shares reuse the file at
    /// Const.ScreenshotFilepath.
    /// </summary>
    bool _screenshotTaken;

    Action _onClose;

    Letter _letter;

    /// <summary>
    /// Must run before ShareLetter, because createURL reads _letter.LetterID.
    /// </summary>
    public void Show(Letter letter, Action onClose)
    {
        _letter = letter;
        _screenshotTaken = false;
        gameObject.SetActive(true);
        _letterView.SetData(letter);
        _screenshotController.SetLetter(letter);

        _onClose = onClose;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _onClose();
    }

    /// <summary>
    /// Builds a Branch object whose canonical identifier and "id" metadata are the letter ID, then
    /// requests a short URL; callback runs whether or not Branch reports an error, with whatever
    /// url it returned.
    /// </summary>
    private void createURL(Action<string> callback)
    {
        BranchUniversalObject buo = new BranchUniversalObject();
        buo.contentIndexMode = ContentIndexMode.PUBLIC;
        buo.canonicalIdentifier = _letter.LetterID;
        buo.metadata.AddCustomMetadata("id" , _letter.LetterID);
        buo.metadata.AddCustomMetadata("type", "letter");

        _mainController.ShowActivityBlocker();
        BranchLinkProperties properties = new BranchLinkProperties();
        properties.controlParams.Add("$uri_redirect_mode", "2");

        Branch.getShortURL(buo, properties, (url, error) =>
        {

            if (error != null)
            {
                Debug.LogError("Branch.getShortURL failed: " + error);
            }

            // Hidden on both outcomes, so a failed request doesn't leave the screen blocked.
            _mainController.HideActivityBlocker();
            callback(url);
        });
    }

    public void ShareLetter()
    {
        if(!_screenshotTaken)
        {
            _screenshotController.TakeScreenshot();
            _screenshotTaken = true;
        }

        UserModel userModel = ModelManager.GetData<UserModel>();
                createURL((url) =>
                {
                    // The "ui_letter_share_body" text is a format template whose {0} receives the
                    // short URL.
                    string text = string.Format(userModel.GetText("ui_letter_share_body"), url);
                    Debug.Log(text);
                    NativeShare.Share(
                        text,
                        Const.ScreenshotFilepath,
                        null,
                        userModel.GetText("ui_letter_share_subject"),
                        "image/png",
                        false,
                        userModel.GetText("ui_share_chooser"),
                        false);
                });
    }
}

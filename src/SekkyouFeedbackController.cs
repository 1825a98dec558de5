/*
 * Shows the feedback screen for a received lecture letter. Feedback, share and report options go
 * through MainController and GameModel. The super-like button is enabled only while SuperLikeCost
 * fits within TotalHC; this is checked on Show and on each UserModel state update. Feedback closes
 * the screen whether the request succeeds or fails. Close also hides the activity blocker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;

public class SekkyouFeedbackController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;

    Action _onClose;

    [SerializeField]
    Button _superLikeButton;
    [SerializeField]
    Text _superLikeCostText;
    [SerializeField]
    Text _ojisanResultText;

    Letter _letter;

    void Start()
    {
        // The subscription lasts for the component's lifetime, so the button stays in step with
        // the currency even while hidden.
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(updateView);
    }

    public void Show(Letter letter, Action onClose)
    {
        _letter = letter;

        gameObject.SetActive(true);

        _onClose = onClose;

        // The cost template's {0} receives SuperLikeCost, and the result title's {0} receives the
        // letter's OjisanName.
        string template = ModelManager.GetData<UserModel>().GetText("ui_consume_cost_template");
        _superLikeCostText.text = string.Format(template, ModelManager.GetData<ConfigModel>().SuperLikeCost);
        _ojisanResultText.text = string.Format(ModelManager.GetData<UserModel>().GetText("ui_ojisan_result_title"), _letter.OjisanName);

        updateView();
    }

    public void Close()
    {
        // Hiding the blocker here is what ends the blocker shown by Feedback.
        _mainController.HideActivityBlocker();
        gameObject.SetActive(false);
        _onClose();
    }

    public void Feedback(int feedbackTypeInt)
    {
        // The int is cast straight to FeedbackType, so callers pass the enum's numeric values.
        FeedbackType feedbackType = (FeedbackType)feedbackTypeInt;

        _mainController.ShowActivityBlocker();

        _mainController.GameModel.GiveFeedback(_letter.UserID, _letter.LecturerUserID, _letter.LetterID, feedbackType,
        (GiveFeedbackResponseData data) =>
        {
            Close();
        },
        (long err) =>
        {
            // A failed request also just closes the screen; no error popup is shown.
            Close();
        });
    }

    public void ShareClicked()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        Analytics.LogEvent("feedback_share_clicked", null);
        // False hides the reaction popup's report button, and no close callback is passed.
        _mainController.ShowSekkyoReactionPopup(false, _letter, userModel.CurrentBG, userModel.CurrentAvatar, null);
    }

    void updateView()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // For example, a cost of 50 with TotalHC 40 disables the button.
        _superLikeButton.interactable = (ModelManager.GetData<ConfigModel>().SuperLikeCost <= userModel.TotalHC);
    }

    public void OnReportClicked()
    {
        _mainController.ShowReportPopup(_letter, () =>
        {
            // Runs only after a successful report, so this screen closes along with the report
            // popup.
            Close();
        });
    }
}

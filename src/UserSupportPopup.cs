/*
 * Shows a support message with the user's ID, and can open a mail draft for support through
 * LinkUtils.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UserSupportPopup : MonoBehaviour
{
    [SerializeField]
    private Text _message;
    [SerializeField]
    private InputField _inputField;

    private Action _closeCallback;

    public void Show(string message, string userID, Action closeCallback)
    {
        _message.text = message;
        // Hyphens are removed, so an ID like ab-12 is shown as ab12; the email subject uses the
        // same form.
        _inputField.text = userID.Replace("-", string.Empty);
        _closeCallback = closeCallback;
        gameObject.SetActive(true);
    }

    public void CloseClicked()
    {
        GetComponent<Animation>().Play("ExitPopup");
    }

    public void onEmailClicked()
    {
        var userModel = Model.ModelManager.GetData<Model.UserModel>();

        var userID = userModel.GetUserID();
        userID = userID.Replace("-", string.Empty);

        var subject = string.Format(userModel.GetText("ui_support_email_subject_template"), userID);
        var body = string.Format(userModel.GetText("ui_support_email_body_template"));
        LinkUtils.OpenMail(subject, body);
    }

    /// <summary>
    /// Runs at the end of the exit animation started by CloseClicked; the close callback is invoked
    /// before the object is hidden.
    /// </summary>
    public void OnExitAnimationFinished()
    {
        _closeCallback.Invoke();
        gameObject.SetActive(false);
    }
}

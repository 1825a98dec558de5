/*
 * Lets the player edit their nickname, with a live preview and a submit button that needs
 * non-empty text. Show loads the current nickname and wires onEndEdit to OnChanged. Submitting
 * filters the text and sends it through GameModel; success closes the popup, and failure closes it
 * and then shows the network error popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;

public class NameChangeController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;
    [SerializeField]
    ui.EmojiTouchScreenInputField _nameInputfield;
    [SerializeField]
    Button _button;
    [SerializeField]
    Text _nameText;

    Action _onClose;

    public void Show(Action onClose)
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // Removed first, so repeated opens call OnChanged once per edit.
        _nameInputfield.onEndEdit.RemoveListener(OnChanged);
        _nameInputfield.onEndEdit.AddListener(OnChanged);
        _nameInputfield.text = userModel.Nickname;

        gameObject.SetActive(true);

        _onClose = onClose;
        // For example, an empty stored nickname starts with the button disabled.
        _button.interactable = validate(_nameInputfield.text);

        // The "nickname_template" text is a format template whose {0} is the name.
        _nameText.text = string.Format(userModel.GetText("nickname_template"), userModel.Nickname);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _onClose();
    }

    bool validate(string text)
    {
        // Only length is checked, so a name of three spaces is valid.
        return text.Length > 0;
    }

    /// <summary>
    /// Runs when editing ends; it refreshes the button and previews the unfiltered text.
    /// </summary>
    public void OnChanged(string text)
    {
        _button.interactable = validate(text);
        UserModel userModel = ModelManager.GetData<UserModel>();
        _nameText.text = string.Format(userModel.GetText("nickname_template"), text);
    }

    public void OnChangeNameClicked()
    {
        string text = _nameInputfield.text;
        _mainController.ShowActivityBlocker();
        // ProfanityFilter is applied only to the value sent, not to the preview.
        _mainController.GameModel.SetNickname(ProfanityFilter.Filter(text), (SetNicknameResponseData res) =>
        {
            _mainController.HideActivityBlocker();
            Close();
        },
        (long code) =>
        {
            // The blocker is hidden and the popup closed before the error popup appears.
            _mainController.HideActivityBlocker();
            Close();
            _mainController.ShowNetworkErrorPopup(code);
        });

    }
}

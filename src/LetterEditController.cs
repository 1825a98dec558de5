/*
 * Screen for writing a letter. The user edits a message and a nickname and cycles through owned
 * letter papers; every user model update or finished edit refreshes the paper image and the arrow
 * buttons. Sending validates both fields, checks the letter cost against the balance, filters both
 * texts and sends them through GameModel. Cancelling and a successful send play the same exit
 * animation. Its finish event opens the sent-letter popup if a letter was sent, then returns to
 * the home scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;
using System;

public class LetterEditController : MonoBehaviour
{
    [SerializeField] MainController _mainController;
    [SerializeField] ui.EmojiTouchScreenInputField _messageInputField;
    [SerializeField] ui.EmojiTouchScreenInputField _nicknameInputField;
    [SerializeField] Image _letterImage;
    [SerializeField] Button _leftButton;
    [SerializeField] Button _rightButton;
    [SerializeField] Button _sendButton;
    bool _letterSent;
    Letter _letter;

    void Start()
    {
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(updateView);
        _messageInputField.onEndEdit.AddListener(onMessageChanged);
        _nicknameInputField.onEndEdit.AddListener(onNicknameChanged);
        var sendButtonTexts = _sendButton.GetComponentsInChildren<Text>();
        // This assumes the send button has at least two Text children; the second shows the cost,
        // for example "x10" for a cost of 10.
        sendButtonTexts[1].text = string.Format("x{0}", ModelManager.GetData<ConfigModel>().WriteLetterCost);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The nickname is prefilled from the saved letter nickname, while the message starts empty
        // on every Show.
        _nicknameInputField.text = ModelManager.GetData<UserModel>().LetterNickname;
        _messageInputField.text = string.Empty;
        updateView();
    }

    public void Cancel()
    {
        // Clearing the flag here means a cancel after a failed send does not open the sent-letter
        // popup.
        _letterSent = false;
        GetComponent<Animation>().Play("CancelLetterWriteScene");
    }

    public void OnCancelAnimationFinished()
    {
        if(_letterSent)
        {
            _mainController.ShowLetterSentPopup(_letter);
        }
        gameObject.SetActive(false);
        _mainController.SetCurrentScene(GameScene.Home);
    }

    public void SendLetter()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // Any exception from the validation checks is logged to analytics as LetterEditError, and
        // the send is dropped.
        try {
            if(string.IsNullOrEmpty(_messageInputField.text)) {
                _mainController.ShowMessagePopup(userModel.GetText("ui_letter_validation_body"));
                return;
            }
            if(string.IsNullOrEmpty(_nicknameInputField.text)){
                _mainController.ShowMessagePopup(userModel.GetText("ui_letter_validation_nickname"));
                return;
            }
        } catch (Exception e) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["error"] = e.ToString();
            Analytics.LogEvent("LetterEditError", parameters);
            return;
        }
        
        // The cost check runs after validation, so the shop opens only for a letter that has both
        // fields filled.
        if(userModel.TotalHC < ModelManager.GetData<ConfigModel>().WriteLetterCost)
        {
            _mainController.ShowShopPopup();
            return;
        }
        _mainController.ShowActivityBlocker();
        _mainController.GameModel.SendLetter(
            ProfanityFilter.Filter(_messageInputField.text),
            ProfanityFilter.Filter(_nicknameInputField.text),
            (SendLetterResponseData res) => {
                _letter = new Letter(LetterType.None, res.Letter);                
                Debug.Log(string.Format("Success = {0}", res));
                // Set before the exit animation starts, because OnCancelAnimationFinished reads it
                // to decide on the sent-letter popup.
                _letterSent = true;
                startSendLetterAnimation();
                _mainController.HideActivityBlocker();
            },
            (long code) => {
                _mainController.HideActivityBlocker();
                // Error code 0 keeps the editor open with a message about needing a network. Any
                // other code closes the editor and shows the network error.
                if(code == 0)
                {
                    _mainController.ShowMessagePopup(userModel.GetText("ui_write_letter_with_network"));
                }
                else
                {
                    Cancel();                    
                    _mainController.ShowNetworkErrorPopup(code);
                }
            });
    }

    public void startSendLetterAnimation()
    {
        GetComponent<Animation>().Play("CancelLetterWriteScene");
    }

    void onNicknameChanged(string text)
    {
        updateView();
        // The nickname is saved after every finished edit, so the next Show prefills it.
        ModelManager.GetData<UserModel>().SetLetterName(text);
    }

    void onMessageChanged(string text)
    {
        updateView();
    }

    void updateView()
    {
        var um = ModelManager.GetData<UserModel>();
        var lettersIds = um.OwnedItemIDs("letter");
        // The arrows appear only when more than one paper is owned.
        if (lettersIds.Count > 1)
        {
            _leftButton.gameObject.SetActive(true);
            _rightButton.gameObject.SetActive(true);
        }
        else
        {
            _leftButton.gameObject.SetActive(false);
            _rightButton.gameObject.SetActive(false);
        }
        var sprite = Resources.Load<Sprite>(
            string.Format("letter/{0}", um.CurrentLetterPaperName));
        _letterImage.sprite = sprite;

    }

    public void OnRightClicked()
    {
        var um = ModelManager.GetData<UserModel>();
        List<int> lettersIds = um.OwnedItemIDs("letter");
        // With three papers and the current one at index 2, the index wraps to 0. A current paper
        // not in the list gives -1 from IndexOf, so it moves to index 0.
        int index = lettersIds.IndexOf(um.CurrentLetterPaper);
        index++;
        if (index >= lettersIds.Count)
        {
            index = 0;
        }
        um.CurrentLetterPaper = lettersIds[index];
    }

    public void OnLeftClicked()
    {
        var um = ModelManager.GetData<UserModel>();
        var lettersIds = um.OwnedItemIDs("letter");
        // Stepping left from index 0 wraps to the last paper. A current paper not in the list
        // becomes -2, which also lands on the last paper.
        int index = lettersIds.IndexOf(um.CurrentLetterPaper);
        index--;
        if (index < 0)
        {
            index = lettersIds.Count - 1;
        }
        um.CurrentLetterPaper = lettersIds[index];
    }
}

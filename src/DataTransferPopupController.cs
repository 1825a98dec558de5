/*
 * Moves an account between devices through a code. The save page confirms, asks GameModel for a
 * code and shows it in a read-only field. The load page takes a 16-character code, confirms, and
 * finishes the transfer. Both network calls show the activity blocker and hide it on success and
 * on error. Close puts the pages back to the start content and runs the callback stored by Show.
 */
using UnityEngine;
using UnityEngine.UI;

using Network;
using Model;
using System;

public class DataTransferPopupController : MonoBehaviour
{
    [SerializeField] GameObject startContent;
    [SerializeField] GameObject saveContent;
    [SerializeField] GameObject loadContent;
    [SerializeField] InputField inputField;
    [SerializeField] InputField readInputField;
    [SerializeField] GameObject generateButton;
    [SerializeField] Button loadButton;
    [SerializeField] MainController _mainController;
    
    Action _closeCallback;

    public void Awake()
    {
        // Registered once in Awake, so the listener stays for the object's lifetime across every
        // Show and Close.
        inputField.onValueChanged.AddListener(onInputFieldChanged);
    }

    public void Show(Action closeCallback)
    {
        _closeCallback = closeCallback;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        // Restoring the start page here means the next Show opens on it, whichever page was left
        // open.
        startContent.SetActive(true);
        saveContent.SetActive(false);
        loadContent.SetActive(false);
    
        gameObject.SetActive(false);
        _closeCallback();
    }

    public void OpenSavePage()
    {
        generateButton.SetActive(true);
        readInputField.gameObject.SetActive(false);

        startContent.SetActive(false);
        saveContent.SetActive(true);
        
    }

    public void OpenLoadPage()
    {
        // Load stays disabled until onInputFieldChanged sees a 16-character code.
        loadButton.interactable = false;
        inputField.text = string.Empty;

        startContent.SetActive(false);
        loadContent.SetActive(true);
    }

    public void GenerateCodeClicked()
    {
        var um = ModelManager.GetData<UserModel>();
        string template = um.GetText("ui_datatransfer_start_confirm");
        // The confirmation template receives level, score and full nickname as placeholders 0, 1
        // and 2, in that order.
        string question = string.Format(template, um.Level, um.Score, um.FullNickname);
        _mainController.ShowMessagePopup(question,() => {
            _mainController.ShowActivityBlocker();
            _mainController.GameModel.StartDataTransfer((StartDataTransferResponseData res) =>{
                _mainController.HideActivityBlocker();
                // The server's code takes the place of the generate button on the save page.
                readInputField.text = res.Code;
                readInputField.gameObject.SetActive(true);
                generateButton.SetActive(false);
            },(long code) => {
                 _mainController.HideActivityBlocker();
                _mainController.ShowNetworkErrorPopup(code);
            });
        });
    }

    public void LoadClicked()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        string template = userModel.GetText("ui_datatransfer_finish_confirm");
        string question = string.Format(template, userModel.Level, userModel.Score, userModel.FullNickname);
        _mainController.ShowMessagePopup(question,() => {
            // The code is read when the user confirms the popup, not when Load was clicked.
            string code = inputField.text;
            _mainController.ShowActivityBlocker();
            _mainController.GameModel.FinishDataTransfer(code,(FinishDataTransferResponseData res) =>{
                _mainController.HideActivityBlocker();
                if(res.Success)
                {
                    // On success the local user data is reset before the success message. The
                    // popup then closes through Close, which also fires the close callback.
                    userModel.ResetLocalData();
                    _mainController.ShowMessagePopup(ModelManager.GetData<UserModel>().GetText("ui_finish_datatransfer_success")); 
                    Close();                 
                } else {
                    string failTemplate = ModelManager.GetData<UserModel>().GetText("ui_finish_datatransfer_fail");
                    // The reason key is built from the server's reason. For example, reason 2
                    // reads ui_finish_datatransfer_fail_reason_2, and that text is inserted into
                    // the fail template.
                    string failReason = ModelManager.GetData<UserModel>().GetText(
                        string.Format("ui_finish_datatransfer_fail_reason_{0}",res.Reason));
                    string failMessage = string.Format(failTemplate, failReason);
                    _mainController.ShowMessagePopup(failMessage); 
                }

            }, (long errorCode) =>{
                _mainController.HideActivityBlocker();
                _mainController.ShowNetworkErrorPopup(errorCode);
            });
        });
    }

    void onInputFieldChanged(string text)
    {
        // Writing the upper-case value back keeps the field in capitals as the user types. The
        // length check below uses the text this call received.
        inputField.text = text.ToUpper();
        // Only exactly 16 characters enable Load; shorter or longer input keeps it disabled.
        loadButton.interactable = text.Length == 16; 
    }
}

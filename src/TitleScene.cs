/*
 * Runs the title screen. Start begins a login while a branch controller separately reports
 * completion. The login button is enabled once the branch has completed, but if login is still
 * connecting at that point, the login callback enables it instead. The player reaches the game
 * when login succeeds and either the button was pressed or the branch asked to move forward.
 * MoveToGameScene fades, sets up notifications, and after half a second hides this object and
 * starts the game. ServerTime.Now returns Unix seconds from the device's UTC clock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;

public class ServerTime
{
    public static long Now()
    {
        // Truncates to whole seconds since 1970-01-01 UTC; for example, 90.7 s past that point
        // gives 90.
        return (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
    }
}

public class TitleScene : MonoBehaviour
{
    [SerializeField] private MainController mainController;
    [SerializeField] private BranchController branchController;
    [SerializeField] private NotificationManager notificationManager;
    [SerializeField] private Button loginButton;
    [SerializeField] private Button settingsButton;
    [SerializeField] private Fader _fader;
    [SerializeField] private GameObject _networkConnectingText;

    [SerializeField] private GameObject _footer;

    public enum LoginState
    {
        NotStarted,
        Connecting,
        Success,
        Failed
    }

    private LoginState _loginState = LoginState.NotStarted;

    private bool _loginButtonClicked = false;

    private bool _branchCompleted = false;

    private bool _forceforward = false;

    /// <summary>
    /// Disabling leaves the connecting text as it is; enabling also hides it.
    /// </summary>
    private void setButtonState(bool isEnabled)
    {
        loginButton.interactable = isEnabled;
        if (isEnabled)
        {
            _networkConnectingText.SetActive(false);
        }
    }

    void Start()
    {
        Rect safeArea = Screen.safeArea;

        Vector3 localPos = _footer.transform.localPosition;

        // Raises the footer by the safe area's bottom inset, safeArea.yMin in screen pixels, added
        // to its local y.
        _footer.transform.localPosition = new Vector3(localPos.x, localPos.y + safeArea.yMin, localPos.z);

        setButtonState(false);

        _loginState = LoginState.Connecting;

        mainController.GameModel.Login(
            () => {
                this.mainController.HideActivityBlocker();
                this._loginState = LoginState.Success;

                // A click made while connecting, or a forced forward from the branch, is carried
                // out as soon as login succeeds.
                if (_loginButtonClicked || _forceforward)
                {
                    MoveToGameScene();
                }

                // The button waits for the branch; if the branch has not completed yet,
                // OnBranchCompleted enables it later.
                if (_branchCompleted)
                {
                    this.setButtonState(true);
                }
            },
            (code) =>
            {
                // On failure the button is still enabled after the branch, so a click can retry
                // the login.
                this._loginState = LoginState.Failed;

                if (_branchCompleted)
                {
                    this.setButtonState(true);
                }
            }
        );
    }

    /// <summary>
    /// Listens only while enabled; OnDisable removes the listener.
    /// </summary>
    private void OnEnable()
    {
        this.branchController.OnBranchCompleted.AddListener(this.OnBranchCompleted);
    }

    private void OnDisable()
    {
        this.branchController.OnBranchCompleted.RemoveListener(this.OnBranchCompleted);
    }

    public void OnBranchCompleted(bool forceforward)
    {
        Debug.Log(string.Format("OnBranchCompleted {0} {1}", _loginState, forceforward));

        this._forceforward = forceforward;

        // A forced forward also skips the welcome message.
        if (forceforward)
        {
            this.mainController.GameModel.SkipWelcomeMessage();
        }

        // Connecting leaves the button disabled, and the login callback enables it because
        // _branchCompleted will be true by then. Any other non-success state enables it now.
        switch (this._loginState)
        {
            default:
                this.setButtonState(true);
                break;
            case LoginState.Success:

                if (this._forceforward)
                {
                    this.MoveToGameScene();
                }

                this.setButtonState(true);
                break;
            case LoginState.Connecting:
                break;
        }

        // Set after the switch; the login callbacks read it to decide whether to enable the
        // button.
        this._branchCompleted = true;
    }

    public void MoveToGameScene()
    {
        _fader.FadeIn();

        // Device registration and the local notification schedules are refreshed before leaving
        // the title.
        notificationManager.RegisterDevice();

        notificationManager.ClearLocalNotifications();
        notificationManager.SetClaimLocalNotification();
        notificationManager.SetEnergyFullLocalNotification();
        notificationManager.SetOjisanLocalNotifications();

        StartCoroutine(ToGameScene());
    }

    public void OnStartClicked()
    {
        // Retry login, used when the first attempt failed; on error it shows the network popup
        // with the code instead of moving on.
        System.Action loginNetworkFunc = ()=> {

            mainController.GameModel.Login(
                () => {
                    this.mainController.HideActivityBlocker();
                    MoveToGameScene();
                },
                (errorCode) =>
                {
                    this.mainController.HideActivityBlocker();
                    this.mainController.ShowNetworkErrorPopup(errorCode);
                }
            );
        };

        System.Action loginFunc = () => {
            if (this._loginState == LoginState.Success)
            {
                MoveToGameScene();
            }else {
                // Remembered so the pending login's success callback moves on without another
                // click.
                this._loginButtonClicked = true;

                if (this._loginState == LoginState.Failed)
                {
                    mainController.ShowActivityBlocker();
                    loginNetworkFunc.Invoke();
                }else
                {
                    // While still connecting, only the blocker is shown; the Start login callback
                    // hides it and moves on.
                    mainController.ShowActivityBlocker();
                }
            }
        };

        Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();

        // During the tutorial the player must first confirm a warning popup, and loginFunc runs on
        // confirm.
        if (userModel.IsTutorialActive)
        {
            mainController.ShowMessagePopup(userModel.GetText("ui_gamestart_warning"),loginFunc,null);
        }else {
            loginFunc.Invoke();
        }
    }

    private IEnumerator ToGameScene()
    {
        //0.5秒後にゲームシーンに移行
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
        mainController.StartGame();
        _fader.FadeOut();
    }

    /// <summary>
    /// プライバシーポリシーリンクをクリックした
    /// </summary>
    public void OnPrivacyPolicyClicked()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();

        // Japanese users get the Japanese policy page; every other language gets the English one.
        if (userModel.GetLanguage() == "ja")
        {
            Application.OpenURL("https://lanvirix.com/privacy/ja.html");
        }else
        {
            Application.OpenURL("https://lanvirix.com/privacy/en.html");
        }
    }

}

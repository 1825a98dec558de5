/*
 * Runs the settings popup: BGM toggle, notification and language settings, ads removal purchase
 * and restore, and support and help entries. Show refreshes the toggle, ads removal area, language
 * label and user ID field, and stores a close callback that Close later invokes, so Show must run
 * before Close. From Start on, it also listens to user state and language changes to keep the ads
 * removal area and language label current. Purchases and restores go through the shop model, with
 * an activity blocker shown until the success or failure callback.
 */
using UnityEngine;
using Model;
using System;
using UnityEngine.UI;

public class SettingPopupController : MonoBehaviour
{
    // Member field
    private const string AdsRemovalID = "net.welnetia.sekkyouojisan.ads_removal";
    private Action _closeCallback;

    // Inspector field
    [SerializeField]
    private MainController _mainController;
    [SerializeField]
    private NotificationManager _notificationManager;
    [SerializeField]
    private Toggle bgmToggle;
    [SerializeField]
    private GameObject removeAds;
    [SerializeField]
    private Text removeAdsText;
    [SerializeField]
    private Text langText;
    [SerializeField]
    private AudioSource _cashAudio;
    [SerializeField]
    private GameObject restoreButton;
    [SerializeField]
    private InputField _userIDTextField;
    
    void Start()
    {
        bgmToggle.onValueChanged.AddListener(OnBGMToggled);

        ModelManager.GetData<UserModel>().StateUpdated.AddListener(onUserUpdated);
        ModelManager.GetData<UserModel>().LanguageChanged.AddListener(updateLangButton);
    }

    public void Show(Action closeCallback)
    {
        updateView();
        updateAdsRemovalButton();
        updateLangButton();

        gameObject.SetActive(true);
        _closeCallback = closeCallback;

        var userModel = ModelManager.GetData<UserModel>();
        _userIDTextField.text = userModel.GetUserID();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _closeCallback.Invoke();
    }

    public void OnNotificationClicked()
    {
        // When the notification manager reports notifications disabled, the user is told to enable
        // them and the notification popup is not opened.
        if (!_notificationManager.IsNotificationEnabled())
        {
            var userModel = ModelManager.GetData<UserModel>();
            _mainController.ShowMessagePopup(userModel.GetText("ui_please_enable_notification"));
            return;
        }
        _mainController.ShowNotifiationPopup();
    }

    public void OnBGMToggled(bool enabled)
    {
        // The toggle maps to full volume or silence: on gives 100, off gives 0.
        ModelManager.GetData<UserModel>().SetBGMVolume(enabled ? 100 : 0);
    }

    private void updateView()
    {
        var userModel = ModelManager.GetData<UserModel>();
        // Any nonzero volume counts as on. Assigning isOn raises onValueChanged when the value
        // changes, which writes 100 or 0 back through OnBGMToggled.
        bgmToggle.isOn = userModel.GetBGMVolume() > 0;
    }

    public void onRestorePurchaseClicked()
    {
        var shopModel = ModelManager.GetData<ShopModel>();
        var userModel = ModelManager.GetData<UserModel>();
        _mainController.ShowActivityBlocker();
        shopModel.RestorePurchases(() =>
        {
            _mainController.HideActivityBlocker();
            // The ads block flag is taken from the shop's purchase record after the restore, so a
            // restore that does not include the ads removal product sets it to false.
            userModel.SetAdsBlockEnabled(shopModel.IsPurchased(AdsRemovalID));
            _mainController.ShowMessagePopup(userModel.GetText("ui_restore_success"));
        }, (ShopModel.ShopError err, string message) =>
         {
             _mainController.HideActivityBlocker();
             // An empty key means the error has no user-facing text, so only the warning is
             // logged.
             string key = ShopModel.ErrorToKey(err);

             if (key != string.Empty)
             {
                 _mainController.ShowMessagePopup(userModel.GetText(key));
             }
             Debug.LogWarning(message);
         });
    }

    public void onLanguageClicked()
    {
        _mainController.ShowLanguagePopup();
    }

    public void onMoreGamesClicked()
    {
        LinkUtils.OpenDeveloperPage();
    }

    public void onReviewClicked()
    {
        LinkUtils.OpenReviewPage();
    }

    public void onHelpClicked()
    {
        _mainController.ShowHelp();
    }

    public void OnAdsRemovalClicked()
    {
        var shopModel = ModelManager.GetData<ShopModel>();
        var userModel = ModelManager.GetData<UserModel>();
        var popupModel = new PopupModel();
        // Runs only when the user confirms the popup whose right button shows the localized price.
        popupModel.okCallback = () =>
        {

            _mainController.ShowActivityBlocker();
            shopModel.BuyProductID(AdsRemovalID, () =>
             {
                 _mainController.HideActivityBlocker();
                 _cashAudio.Play();
                 // The flag follows IsPurchased rather than being set to true directly.
                 userModel.SetAdsBlockEnabled(shopModel.IsPurchased(AdsRemovalID));
             }, (ShopModel.ShopError err, string message) =>
              {
                  _mainController.HideActivityBlocker();
                  string key = ShopModel.ErrorToKey(err);

                  if (key != string.Empty)
                  {
                      _mainController.ShowMessagePopup(userModel.GetText(key));
                  }
              });
        };
        popupModel.Message = ModelManager.GetData<UserModel>().GetText("ui_adsremoval_desc");
        popupModel.RightButtonText = shopModel.GetLocalizedPrice(AdsRemovalID);
        popupModel.LeftButtonText = ModelManager.GetData<UserModel>().GetText("ui_cancel");
        _mainController.ShowPopup(popupModel);
    }

    public void onSupportClicked()
    {
        var userModel = ModelManager.GetData<UserModel>();
        _mainController.ShowUserSupportPopup(userModel.GetText("ui_contact_support_message"), userModel.GetUserID());
    }

    private void updateAdsRemovalButton()
    {
        var shopModel = ModelManager.GetData<ShopModel>();
        var userModel = ModelManager.GetData<UserModel>();
        var message = ModelManager.GetData<UserModel>().GetText("remove_ads_price");

        // The restore button is shown by default and hidden only when the shop is initialized and
        // ads are already blocked. The remove ads entry changes only when the shop is initialized.
        restoreButton.SetActive(true);

        if (shopModel.IsInitialized())
        {
            if (userModel.IsAdsBlockEnabled())
            {
                removeAds.SetActive(false);
                restoreButton.SetActive(false);
            }
            else
            {
                message += string.Format("\n({0})", shopModel.GetLocalizedPrice(AdsRemovalID));
                removeAds.SetActive(true);
                restoreButton.SetActive(true);
            }
        }
        // The label gets the localized price whether or not the shop has initialized.
        removeAdsText.text = shopModel.GetLocalizedPrice(AdsRemovalID);
    }

    private void updateLangButton()
    {
        langText.text = ModelManager.GetData<UserModel>().GetText("current_language");
    }

    /// <summary>
    /// Runs on every user state update, so the ads area follows user state changes from Start on.
    /// </summary>
    void onUserUpdated()
    {
        updateAdsRemovalButton();
    }
}

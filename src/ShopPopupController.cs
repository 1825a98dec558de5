/*
 * Runs the in-app purchase popup. Cells are built from the config's IAP item list once the shop
 * model is initialized, either in Start or on its IAPInitialized event, and kept in controllers
 * keyed by product ID. Show refreshes the cells, or swaps them for a restore view while purchases
 * are pending. A purchase or restore closes the popup on either outcome by playing the exit
 * animation. The end of that animation calls OnExitAnimationFinished, which hides the object and
 * invokes the close callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;
using System;

public class ShopPopupController : MonoBehaviour
{
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject restore;
    [SerializeField]
    private GameObject cellPrefab;
    [SerializeField]
    private MainController _mainController;
    [SerializeField]
    private AudioSource _cashAudio;

    /// <summary>
    /// Keys are the config's product IDs, the same IDs used for price lookup and purchase.
    /// </summary>
    private Dictionary<string, ShopCellController> controllers = new Dictionary<string, ShopCellController>();

    private Action _closeCallback;
    /// <summary>
    /// Set after the first cell refresh; until then Show skips updateCells because the cells may
    /// not exist yet.
    /// </summary>
    private bool _initialized;

    // Use this for initialization
    void Start()
    {
        var shopModel = ModelManager.GetData<ShopModel>();
        if (shopModel.IsInitialized())
        {
            initializeShop();
        }
        else
        {
            shopModel.IAPInitialized.AddListener(onIAPInitialized);
        }
    }


    public void Close()
    {
        GetComponent<Animation>().Play("ExitPopup");
    }

    private void initializeShop()
    {
        var cellInfos = ModelManager.GetData<ConfigModel>().IAPItemList;

        foreach (var pair in cellInfos)
        {
            var go = Instantiate(cellPrefab);
            go.transform.SetParent(content.transform, false);

            var cellController = go.GetComponent<ShopCellController>();
            cellController.ItemPurchased.AddListener(OnPurchased);
            controllers[pair.Key] = cellController;
        }

        // The guard makes this first refresh happen once; later refreshes come from Show.
        if (!_initialized)
        {
            updateCells();
            _initialized = true;
        }
    }

    public void OnExitAnimationFinished()
    {
        gameObject.SetActive(false);
        // This needs the callback stored by Show, so Show must have run before the popup closes.
        _closeCallback.Invoke();
    }


    public void Show(Action closeCallback)
    {
        _closeCallback = closeCallback;
        gameObject.SetActive(true);

        if (_initialized)
        {
            updateCells();
        }
    }

    public void OnPurchased(string appProductId)
    {
        var userModel = ModelManager.GetData<UserModel>();
        var shopModel = ModelManager.GetData<ShopModel>();
        _mainController.ShowActivityBlocker();
        // Both outcomes hide the blocker and close the popup. On failure, an empty error key means
        // no message is shown, but the warning is still logged.
        shopModel.BuyProductID(appProductId, () =>
        {
            _cashAudio.Play();
            _mainController.HideActivityBlocker();
            Close();
        }, (ShopModel.ShopError err, string message) =>
         {
             _mainController.HideActivityBlocker();
             string key = ShopModel.ErrorToKey(err);

             if (key != string.Empty)
             {
                 _mainController.ShowMessagePopup(userModel.GetText(key));
             }
             Debug.LogWarning(message);
             Close();
         });
    }

    public void OnRestoreClicked()
    {
        _mainController.ShowActivityBlocker();
        var userModel = ModelManager.GetData<UserModel>();
        var shopModel = ModelManager.GetData<ShopModel>();
        // Completes purchases still pending in the shop model; the outcomes are handled like a
        // purchase.
        shopModel.FinalizePendingPurchases(() =>
        {
            _cashAudio.Play();
            _mainController.HideActivityBlocker();
            Close();
        },
        (ShopModel.ShopError err, string message) =>
        {
            _mainController.HideActivityBlocker();
            string key = ShopModel.ErrorToKey(err);
            if (key != string.Empty)
            {
                _mainController.ShowMessagePopup(userModel.GetText(key));
            }
            Debug.LogWarning(message);
            Close();
        });
    }

    private void updateCells()
    {
        var shopModel = ModelManager.GetData<ShopModel>();

        if (shopModel.HasPendingPurchases())
        {
            restore.SetActive(true);
            content.SetActive(false);
        }
        else
        {
            restore.SetActive(false);
            content.SetActive(true);

            var cellInfos = ModelManager.GetData<ConfigModel>().IAPItemList;

            foreach (var pair in cellInfos)
            {
                // Each config key must already have a cell, which initializeShop creates from the
                // same list.
                var cellController = controllers[pair.Key];
                cellController.SetData(pair.Key, pair.Value.Quantity, pair.Value.DiscountText);
                cellController.SetLocalizedPrice(shopModel.GetLocalizedPrice(pair.Key));
            }
        }


    }

    /// <summary>
    /// Opens an external web page in the system browser.
    /// </summary>
    public void KessaiClick()
    {
        Application.OpenURL("https://lanvirix.example/sekkyouojisan/kessai.html");
    }

    // Event handler
    private void onIAPInitialized()
    {
        initializeShop();
    }

}

/*
 * Lists the shop items of one product type per tab, as cells created from a prefab, and routes
 * each cell's purchase and equip events to this popup. Choosing a different tab rebuilds the
 * cells, while a user state update only sends product IDs to the existing cells again. A purchase
 * first checks the balance and opens the currency shop when it is short. Equipping sets the
 * current background or avatar. Close plays an exit animation, and OnExitAnimationFinished then
 * hides the popup and runs the callback.
 */
using Model;
using Network;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameShopPopupController : MonoBehaviour
{
    [SerializeField] AudioSource _cashAudio;
    [SerializeField] AudioSource _equipAudio;
    [SerializeField] MainController _mainController;
    [SerializeField] GameObject gameCellPrefab;
    [SerializeField] Transform content;
    [SerializeField] Button[] tabButtons;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Text _titleText;
    /// <summary>
    /// The tab index picks the product type, so tabButtons must follow the same order: 0 avatar, 1
    /// bg, 2 letter, 3 misc.
    /// </summary>
    static string[] ProductTypes = new string[] { "avatar", "bg", "letter", "misc" };

    Action _closeCallback;
    /// <summary>
    /// -1 means no tab is selected yet, so the first SelectTab(0) from Show rebuilds the list.
    /// </summary>
    int _currentTabIndex = -1;

    List<GameShopCell> cells = new List<GameShopCell>();

    void Awake()
    {
        // The listener lives from Awake to OnDestroy, not only while the popup is shown.
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(onUserUpdated);
    }

    void OnDestroy()
    {
        ModelManager.GetData<UserModel>().StateUpdated.RemoveListener(onUserUpdated);
    }

    public void Show(Action closeCallback)
    {
        _closeCallback = closeCallback;
        gameObject.SetActive(true);
        SelectTab(0);
    }

    public void Close()
    {
        // Hiding waits for OnExitAnimationFinished, which the ExitPopup animation has to call.
        GetComponent<Animation>().Play("ExitPopup");
    }

    public void OnExitAnimationFinished()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }

    public void Reset()
    {
        foreach (Transform child in content)
        {
             GameShopCell cell = child.gameObject.GetComponent<GameShopCell>();
             // Only purchase listeners are removed here. Destroy takes effect at the end of the
             // frame, so the old children stay under content until then while new cells are added.
             cell.GameProductPurchasedEvent.RemoveAllListeners();
             Destroy(child.gameObject);
        }
        // updateButton enables every tab except the current one, so the active tab can't be
        // pressed again.
        updateButton();
        cells.Clear();
    }

    void updateButton()
    {
        foreach (Button b in tabButtons)
            b.interactable = true;

        tabButtons[_currentTabIndex].interactable = false;
    }

    public void SelectTab(int index)
    {
        // Re-selecting the current tab does nothing, so the list is neither rebuilt nor scrolled
        // back.
        if (index == _currentTabIndex)
            return;

        _currentTabIndex = index;
        refreshContent(true);
    }

    void onUserUpdated()
    {
        refreshContent();
    }

    void refreshContent(bool reset = false)
    {
        var um = ModelManager.GetData<UserModel>();
        var data = ModelManager.GetData<MasterData>();
        string productType = ProductTypes[_currentTabIndex];
        List<ShopItemData> items = data.GetShopItems(productType);
        // Only a tab change rebuilds the cells; user updates refresh the products of the existing
        // cells in place.
        if (reset)
        {
            Reset();
            foreach (var item in items)
            {
                var go = Instantiate(gameCellPrefab);
                go.transform.SetParent(content, false);
                var cell = go.GetComponent<GameShopCell>();
                cell.GameProductPurchasedEvent.AddListener(PurchaseProduct);
                cell.GameProductEquipEvent.AddListener(EquipProduct);
                cells.Add(cell);
            }

            // The layout is rebuilt now so that scrolling to the top, normalized position 1, uses
            // the new content size. Elasticity 0 stops any bounce.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
            scrollRect.elasticity = 0;
            scrollRect.verticalNormalizedPosition = 1;
            _titleText.text = um.GetText(string.Format("shop_title_{0}", productType));
        }

        // Cells and items are matched by index, which relies on the item list for this type
        // keeping its length between the rebuild and later refreshes.
        for (int i = 0; i < items.Count; i++)
        {
            cells[i].SetProduct(items[i].ProductID);
        }
    }

    public void PurchaseProduct(int productID)
    {
        var data = ModelManager.GetData<MasterData>();
        var um = ModelManager.GetData<UserModel>();
        ShopItemData shopItemData = data.GetShopItem(productID);
        // When the balance is below the cost, for example 40 against 50, the currency shop opens
        // instead of a purchase.
        if(um.TotalHC < shopItemData.Cost)
        {
            _mainController.ShowShopPopup();
        }else {
            _mainController.ShowActivityBlocker();
            _mainController.GameModel.PurchaseGameProduct(shopItemData.ProductID,
            (PurchaseGameProductResponseData res) => {
                _cashAudio.Play();
                _mainController.HideActivityBlocker(); 
            },
            (long code) => {
                _mainController.HideActivityBlocker();
                _mainController.ShowNetworkErrorPopup(code);
            });
        }
        
    }

    public void EquipProduct(int productID)
    {
        _equipAudio.Play();
        var data = ModelManager.GetData<MasterData>();
        var um = ModelManager.GetData<UserModel>();
        ShopItemData shopItemData = data.GetShopItem(productID);
        // Only bg and avatar products are equipped here; for other types the sound plays and
        // nothing else changes.
        if(shopItemData.ProductType == "bg")
        {
            um.CurrentBG = productID;
        }
        if(shopItemData.ProductType == "avatar")
        {
            um.CurrentAvatar = productID;
        }
    }
}

/*
 * Shows one in-game shop product and raises events when the player asks to buy or equip it.
 * SetProduct stores the product ID and recomputes the view. getState derives one of five states
 * from the user's unlock and ownership data, and updateViewByState shows the objects for that
 * state. UpdateView then fills cost, name, description, level requirement and image from master
 * data. The cell does not buy or equip anything itself; listeners on its two events take the
 * product ID onward.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameProductPurchasedEvent : UnityEvent<int>
{

}

public class GameProductEquipEvent : UnityEvent<int>
{

}

public class GameShopCell : MonoBehaviour
{

    /// <summary>
    /// Inactive means locked. Owned backgrounds and avatars split into selected or not selected,
    /// and every other owned product type is plain purchased.
    /// </summary>
    public enum State
    {
        Inactive,
        ActiveNotOwned,
        ActiveOwnedPurchased,
        ActiveOwnedSelected,
        ActiveOwnedNotSelected,
    }

    [SerializeField]
    private GameObject _activeObject;
    [SerializeField]
    private GameObject _activeNotOwnObject;
    [SerializeField]
    private GameObject _activeOwnSelectedObject;
    [SerializeField]
    private GameObject _activeOwnPurchasedObject;
    [SerializeField]
    private GameObject _activeOwnNotSelectedObject;
    [SerializeField]
    private GameObject _inactiveObject;
    [SerializeField]
    private Text _quantityText;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _unlockText;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Text _descText;

    private int _productID;

    /// <summary>
    /// Both events carry _productID. The buttons only raise them, so the view is recomputed only
    /// when SetProduct is called again.
    /// </summary>
    public GameProductPurchasedEvent GameProductPurchasedEvent = new GameProductPurchasedEvent();
    public GameProductEquipEvent GameProductEquipEvent = new GameProductEquipEvent();

    public void SetProduct(int productID)
    {
        _productID = productID;
        UpdateView();
    }

    public void OnSelectClicked()
    {
        GameProductEquipEvent.Invoke(_productID);
    }

    public void OnPurchaseClicked()
    {
        GameProductPurchasedEvent.Invoke(_productID);
    }

    /// <summary>
    /// Checks run in order: locked, then owned, then product type. For example, an unlocked, owned
    /// product of type bg whose ID equals CurrentBG is ActiveOwnedSelected, while an unlocked
    /// product that is not owned is ActiveNotOwned whatever its type.
    /// </summary>
    private State getState()
    {
        var masterData = Model.ModelManager.GetData<Model.MasterData>();
        var userModel = Model.ModelManager.GetData<Model.UserModel>();

        if (!userModel.IsProductUnlocked(_productID))
        {
            return State.Inactive;
        }
        else
        {
            if (userModel.HasProduct(_productID))
            {
                // Already purchased
                var product = masterData.GetShopItem(_productID);
                if (product.ProductType == "bg")
                {
                    if (product.ProductID == userModel.CurrentBG)
                    {
                        // Selected
                        return State.ActiveOwnedSelected;
                    }
                    return State.ActiveOwnedNotSelected;
                }
                else if (product.ProductType == "avatar")
                {
                    if (product.ProductID == userModel.CurrentAvatar)
                    {
                        // Selected
                        return State.ActiveOwnedSelected;
                    }
                    return State.ActiveOwnedNotSelected;
                }
                else
                {
                    return State.ActiveOwnedPurchased;
                }
            }
            return State.ActiveNotOwned;
        }
    }

    private void resetObjects()
    {
        _activeObject.SetActive(false);
        _activeNotOwnObject.SetActive(false);
        _activeOwnSelectedObject.SetActive(false);
        _activeOwnNotSelectedObject.SetActive(false);
        _activeOwnPurchasedObject.SetActive(false);
        _inactiveObject.SetActive(false);
    }

    private void updateViewByState(State state)
    {
        // Everything is hidden first so objects from a previous state never stay visible. Every
        // state except Inactive also turns on the shared _activeObject.
        resetObjects();
        switch (state)
        {

            case State.Inactive:
                _inactiveObject.SetActive(true);
                break;

            case State.ActiveNotOwned:
                _activeObject.SetActive(true);
                _activeNotOwnObject.SetActive(true);
                break;

            case State.ActiveOwnedSelected:
                _activeObject.SetActive(true);
                _activeOwnSelectedObject.SetActive(true);
                break;

            case State.ActiveOwnedNotSelected:
                _activeObject.SetActive(true);
                _activeOwnNotSelectedObject.SetActive(true);
                break;

            case State.ActiveOwnedPurchased:
                _activeObject.SetActive(true);
                _activeOwnPurchasedObject.SetActive(true);
                break;
        }
    }

    private void UpdateView()
    {
        updateViewByState(getState());

        var masterData = Model.ModelManager.GetData<Model.MasterData>();
        var userModel = Model.ModelManager.GetData<Model.UserModel>();
        var product = masterData.GetShopItem(_productID);
        _quantityText.text = product.Cost.ToString();
        _nameText.text = product.GetName(masterData, userModel.GetLanguage());
        _descText.text = product.GetDesc(masterData, userModel.GetLanguage());
        // The ui_req_level text is a format string that receives the product's required level.
        _unlockText.text = string.Format(userModel.GetText("ui_req_level"), product.ReqLevel);
        // Sprites are loaded from Resources under shop/, named by the product's Key.
        var sprite = Resources.Load<Sprite>(string.Format("shop/{0}", product.Key));
        _image.sprite = sprite;

        // Only locked avatars are tinted black. Every other case resets the tint to white, which
        // matters when SetProduct is called again with another product.
        if (product.ProductType == "avatar" && !userModel.IsProductUnlocked(_productID))
        {
            _image.color = Color.black;
        }
        else
        {
            _image.color = Color.white;
        }
    }
}

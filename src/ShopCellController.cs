/*
 * Shows one store product row with its quantity, price and optional discount badge, and raises
 * ItemPurchased with the product ID when its button is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;

public class ShopCellController : MonoBehaviour
{
    public class ItemPurchasedEvent : UnityEvent<string>
    {

    }


    // Member field
    private string _productID = string.Empty;
    public ItemPurchasedEvent ItemPurchased = new ItemPurchasedEvent();

    // Inspector field
    [SerializeField]
    private Text _quantityLabel;
    [SerializeField]
    private Text _priceLabel;
    [SerializeField]
    private GameObject _discountImage;
    [SerializeField]
    private Text _discountLabel;
    private int _quantity;
    private string _discountText;

    public void SetData(string productID, int quantity, string discountText)
    {
        _productID = productID;
        _quantity = quantity;
        _discountText = discountText;

        // A quantity of 5 shows as x5. The badge appears only for a non-empty discount text,
        // though the label is formatted either way.
        _quantityLabel.text = string.Format("x{0}", _quantity);
        _discountImage.SetActive(!string.IsNullOrEmpty(_discountText));
        _discountLabel.text = string.Format(ModelManager.GetData<UserModel>().GetText("ui_discount_text"),_discountText);
    }

    public void SetLocalizedPrice(string localizedPrice)
    {
        _priceLabel.text = localizedPrice;
    }

    public void OnButtonClicked()
    {
        // Before SetData runs, the ID is an empty string.
        ItemPurchased.Invoke(_productID);
    }

}

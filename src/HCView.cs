/*
 * Keeps a text field showing the user's TotalHC, refreshing on every StateUpdated event.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;

public class HCView : MonoBehaviour
{
    [SerializeField]
    private Text _currencyText;
    // Use this for initialization
    void Start()
    {
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(updateView);
        updateView();
    }

    /// <summary>
    /// Removing the listener stops the user model from calling into a destroyed view.
    /// </summary>
    void OnDestroy()
    {
        ModelManager.GetData<UserModel>().StateUpdated.RemoveListener(updateView);
    }

    private void updateView()
    {
        _currencyText.text = ModelManager.GetData<UserModel>().TotalHC.ToString();
    }
}

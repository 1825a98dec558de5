/*
 * Shows a generic message popup built from a PopupModel, with a cost or OK button on the right and
 * a cancel button on the left, and runs the model's callbacks when closed. The cost button is
 * enabled only while the model reports enough currency, and this is rechecked on each user state
 * update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StandardPopupController : MonoBehaviour
{
    [SerializeField]
    private Text _messageText;
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _costButton;
    [SerializeField]
    private Button _cancelButton;

    private PopupModel _model;
    private Action _closeCallback;

    // Use this for initialization
    void Start()
    {
        Model.ModelManager.GetData<Model.UserModel>().StateUpdated.AddListener(updateView);
    }

    void OnDestroy()
    {
        Model.ModelManager.GetData<Model.UserModel>().StateUpdated.RemoveListener(updateView);
    }

    public void SetModel(PopupModel model)
    {
        _model = model;

        // Show cost button or OK button
        if (model.Cost > 0)
        {
            _costButton.gameObject.SetActive(true);
            _okButton.gameObject.SetActive(false);
            if (model.RightButtonText == null)
            {
                _costButton.gameObject.SetActive(false);
            }
            else
            {
                // The first Text child is taken as the label and the second as the cost.
                var texts = _costButton.GetComponentsInChildren<Text>();
                texts[0].text = model.RightButtonText;
                texts[1].text = string.Format("x{0}", model.Cost.ToString());
            }

        }
        else
        {
            _costButton.gameObject.SetActive(false);
            _okButton.gameObject.SetActive(true);
            if (model.RightButtonText == null)
            {
                _okButton.gameObject.SetActive(false);
            }
            else
            {
                _okButton.GetComponentInChildren<Text>().text = model.RightButtonText;
            }
        }

        _cancelButton.gameObject.SetActive(true);
        // A null LeftButtonText hides the cancel button.
        _cancelButton.GetComponentInChildren<Text>().text = model.LeftButtonText;
        if (model.LeftButtonText == null)
        {
            _cancelButton.gameObject.SetActive(false);
        }

        _messageText.text = model.Message;
        updateView();
    }

    /// <summary>
    /// The exit animation starts first, then the model's OK callback runs if set, then the close
    /// callback from Show. OnExitAnimationFinished hides the object when the animation ends.
    /// </summary>
    public void Ok()
    {
        GetComponent<Animation>().Play("ExitPopup");
        if (_model.okCallback != null)
        {
            _model.okCallback.Invoke();
        }

        _closeCallback.Invoke();
    }

    public void Cancel()
    {
        GetComponent<Animation>().Play("ExitPopup");
        if (_model.cancelCallback != null)
        {
            _model.cancelCallback.Invoke();
        }

        _closeCallback.Invoke();
    }

    public void OnExitAnimationFinished()
    {
        gameObject.SetActive(false);
    }

    public void Show(Action closeCallback)
    {
        // Stopping first restarts the entry animation from the beginning, even if a previous one
        // is still playing.
        GetComponent<Animation>().Stop();
        GetComponent<Animation>().Play();
        _closeCallback = closeCallback;
        gameObject.SetActive(true);
    }

    private void updateView()
    {
        _costButton.interactable = _model.HasEnoughCurrency();
    }
}

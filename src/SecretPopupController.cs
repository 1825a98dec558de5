/*
 * Shows a titled message popup. Close plays the "CloseKoukai" clip, and OnAnimationFinished hides
 * the popup and then calls the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class SecretPopupController : MonoBehaviour
{
    [SerializeField]
    Text _titleText;
    [SerializeField]
    Text _messageText;

    Action _closeCallback;

    public void Show(string title, string message, Action callback)
    {
        _titleText.text = title;
        _messageText.text = message;
        _closeCallback = callback;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        GetComponent<Animation>().Play("CloseKoukai");
    }

    public void OnAnimationFinished()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }
}

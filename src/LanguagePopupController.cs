/*
 * Language picker: choosing a language sets it on the user model and then closes the popup, which
 * runs the callback stored by Show.
 */
using Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LanguagePopupController : MonoBehaviour
{
    Action _closeCallback;

    public void Show(Action closeCallback)
    {
        gameObject.SetActive(true);
        _closeCallback = closeCallback;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }

    public void SelectLanguage(string lang)
    {
        var um = ModelManager.GetData<UserModel>();
        um.SetLanguage(lang);
        Close();
    }
}

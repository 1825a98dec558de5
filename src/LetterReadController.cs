/*
 * Shows one letter. Show fills the letter view and stores a callback, Next plays the dismiss
 * animation, and that animation's finish event hides the view and runs the callback.
 */
using Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LetterReadController : MonoBehaviour
{
    [SerializeField] MainController _mainController;
    [SerializeField] LetterView _letterView;
    Action _closeCallback;

    public void Show(Letter letter, Action closeCallback)
    {
        gameObject.SetActive(true);
        _letterView.SetData(letter);
        _closeCallback = closeCallback;
    }

    public void Next()
    {
        GetComponent<Animation>().Play("DismissLetter");
    }

    public void OnDismissAnimationFinished()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }
}

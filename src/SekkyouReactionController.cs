/*
 * Plays the animated reaction to a letter with the given background and avatar skins, and can show
 * a report button. Close stops the animation before hiding the panel and calling the callback. A
 * successful report from the report popup also closes this panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class SekkyouReactionController : MonoBehaviour
{
    [SerializeField]
    MainController _mainController;

    [SerializeField]
    GifController _gifController;
    [SerializeField]
    AnimePanel _animePanel;
    [SerializeField]
    GameObject _reportButton;


    Letter _letter;
    Action _onClose;

    public void Show(bool showReport, Letter letter, int bg, int avatar, Action onClose)
    {
        _letter = letter;
        gameObject.SetActive(true);
        _onClose = onClose;

        _gifController.SetLetter(_letter);

        _animePanel.SetSkins(bg, avatar);
        _animePanel.SetLetter(_letter);
        // Skins and letter are set before Play so the animation starts with them.
        _animePanel.Play();

        // Passing false, as the feedback screen's share does, hides the report option.
        _reportButton.SetActive(showReport);
    }

    public void Close()
    {
        _animePanel.Stop();
        gameObject.SetActive(false);
        _onClose();
    }

    public void OnReportClicked()
    {
        _mainController.ShowReportPopup(_letter, () =>
        {
            Close();
        });
    }
}

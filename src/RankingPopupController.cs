/*
 * Runs a tabbed ranking popup in which tabButtons[i] selects tabViews[i]. SelectTab marks the
 * chosen button non-interactive, shows only its view, sets the title from the view's GetTitle key
 * and refreshes that view. Closing plays the "ExitPopup" clip, and OnExitAnimationFinished hides
 * the popup and calls the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class RankingPopupController : MonoBehaviour
{
    [SerializeField]
    Text _titleText;
    [SerializeField]
    Button[] tabButtons;
    [SerializeField]
    GameObject[] tabViews;

    Action _closeCallback;

    /// <summary>
    /// Starting at -1 lets the first SelectTab(0) pass the change check.
    /// </summary>
    int _currentTabIndex = -1;

    public void Show(Action closeCallback)
    {
        _closeCallback = closeCallback;

        gameObject.SetActive(true);

        // If tab 0 is already selected from an earlier Show, this does nothing, so the view is not
        // refreshed.
        SelectTab(0);
    }

    public void Close()
    {
        GetComponent<Animation>().Play("ExitPopup");
    }

    public void OnExitAnimationFinished()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }

    void updateTab()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            tabButtons[i].interactable = true;
            tabViews[i].SetActive(false);
        }

        // tabViews must be at least as long as tabButtons, and the index must be in range for
        // both.
        tabViews[_currentTabIndex].SetActive(true);
        tabButtons[_currentTabIndex].interactable = false;
    }

    public void SelectTab(int index)
    {
        if (index != _currentTabIndex)
        {
            _currentTabIndex = index;
            updateTab();

            // Each tab view needs a BaseRankingView on itself or a child, or the next line has
            // nothing to read.
            var rankingView = tabViews[index].GetComponentInChildren<BaseRankingView>();

            _titleText.text = ModelManager.GetData<UserModel>().GetText(rankingView.GetTitle());

            rankingView.Refresh();
        }
    }
}

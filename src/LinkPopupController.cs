/*
 * Shows a news popup with an optional image and localized text, and logs a "news" analytics event
 * with the item's id. Yes and No both start the "ExitPopup" clip; Yes also opens a store or review
 * page first, depending on the item's type. OnExitAnimationFinished hides the popup and calls the
 * close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class LinkPopupController : MonoBehaviour
{
    [SerializeField]
    URLImage _urlImage;

    [SerializeField]
    Text _desc;

    Action _closeCallback;

    NewsData _newsData;

    public void Show(NewsItem newsItem, Action closeCallback)
    {
        _closeCallback = closeCallback;

        gameObject.SetActive(true);

        // An item without a WWW hides the image instead of loading it.
        if (newsItem.WWW == null)
        {
            _urlImage.gameObject.SetActive(false);
        }
        else
        {
            _urlImage.gameObject.SetActive(true);
            _urlImage.SetWWW(newsItem.WWW);
        }

        _newsData = newsItem.Data;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["id"] = _newsData.Id.ToString();
        Analytics.LogEvent("news", parameters);

        UserModel userModel = ModelManager.GetData<UserModel>();

        _desc.text = userModel.GetText(newsItem.Data.TextId);
    }

    public void YesClicked()
    {
        GetComponent<Animation>().Play("ExitPopup");
        // Type is stored as an int and compared with the NewsType values; any other type only
        // plays the exit clip.
        if (_newsData.Type == (int)NewsType.Link)
        {
            LinkUtils.OpenAppPage(_newsData.IosID, _newsData.AndroidID, _newsData.IosURL, _newsData.AndroidURL);
        }
        else if (_newsData.Type == (int)NewsType.Review)
        {
            LinkUtils.OpenReviewPage();
        }
    }

    public void NoClicked()
    {
        GetComponent<Animation>().Play("ExitPopup");
    }

    public void OnExitAnimationFinished()
    {
        gameObject.SetActive(false);
        _closeCallback();

    }
}

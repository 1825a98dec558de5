/*
 * Shows the level-up popup: it plays a sound, fills in level, subtitle and message from UserModel,
 * and shows the reward block only for a positive HC reward. Close does not hide the popup itself;
 * it plays the "CloseLevelUp" clip, and OnCloseAnimationFinished hides it and calls the stored
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class LevelUpPopupController : MonoBehaviour
{
    [SerializeField]
    AudioSource _levelupAudio;
    [SerializeField]
    Text _levelText;
    [SerializeField]
    Text _titleText;
    [SerializeField]
    Text _messageText;
    [SerializeField]
    GameObject _rewardContainer;
    [SerializeField]
    Text _rewardCountText;


    Action _onClose;

    public void Show(Rewards rewards, Action onClose)
    {
        _levelupAudio.Play();

        gameObject.SetActive(true);
        // Read at show time, so the model must already hold the new level.
        _levelText.text = ModelManager.GetData<UserModel>().Level.ToString();
        _titleText.text = ModelManager.GetData<UserModel>().GetLevelSubtitle();
        _messageText.text = ModelManager.GetData<UserModel>().GetLevelMessage();

        // For example, HC 0 hides the reward block and HC 5 shows it with "5".
        if (rewards.HC > 0)
        {
            _rewardContainer.SetActive(true);
            _rewardCountText.text = rewards.HC.ToString();
        }
        else
        {
            _rewardContainer.SetActive(false);
        }

        _onClose = onClose;
    }

    public void Close()
    {
        GetComponent<Animation>().Play("CloseLevelUp");
    }

    public void OnCloseAnimationFinished()
    {
        gameObject.SetActive(false);
        _onClose.Invoke();
    }
}

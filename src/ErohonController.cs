using DG.Tweening;
using Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ErohonGivenEvent : UnityEngine.Events.UnityEvent
{
}

/// <summary>
/// Bonus item that arcs in when rewards are prepared. Tapping it offers a rewarded video, and a
/// completed video gives the item.
/// </summary>
public class ErohonController : MonoBehaviour
{
    enum State
    {
        Hidden,
        Moving,
        Given,
        Shown,
    }

    private State _state;
    private Vector2 _originalPos;
    [SerializeField]
    private MainController _mainController;
    [SerializeField]
    private AdsManager _adsManager;
    public ErohonGivenEvent ErohonGivenEvent = new ErohonGivenEvent();
    private bool _isOpen;

    public bool IsOpen()
    {
        return _isOpen;
    }

    void Start()
    {
        _originalPos = transform.localPosition;
        _mainController.GameModel.RewardsPrepared.AddListener(onRewardsPrepared);
    }

    public void Show()
    {
        Analytics.LogEvent("erohonShown");
        _state = State.Hidden;
        // Resets to x=10, the same spot hide() returns to, before show() arcs it in to x=3.
        transform.localPosition = new Vector3(10, 0, 0);
        gameObject.SetActive(true);
        StartCoroutine(show());
    }

    private IEnumerator show()
    {
        _state = State.Moving;
        yield return StartCoroutine(move(3, 0, 3, 0.5f));
        _state = State.Shown;
    }

    public void Hide()
    {
        StartCoroutine(hide());
    }

    private IEnumerator hide()
    {
        _state = State.Moving;
        yield return StartCoroutine(move(10, 0, 3, 0.5f));
        _state = State.Hidden;
    }

    public void Give()
    {
        StartCoroutine(give());
    }

    public IEnumerator give()
    {
        Analytics.LogEvent("erohonActivated");
        _state = State.Moving;
        yield return StartCoroutine(move(0, 2, 3, 0.5f));
        _state = State.Given;
        ErohonGivenEvent.Invoke();
        gameObject.SetActive(false);
        _isOpen = false;
    }

    /// <summary>
    /// X moves over the whole duration. Y rises by height in the first half and drops to targetY in
    /// the second. For example, move(3, 0, 3, 0.5) peaks at y=3 after 0.25 s.
    /// </summary>
    IEnumerator move(float targetX, float targetY, float height, float duration)
    {
        transform.DOMoveX(targetX, duration);
        transform.DOMoveY(targetY + height, duration / 2).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(duration / 2);
        transform.DOMoveY(targetY, duration / 2).SetEase(Ease.InCirc);
        yield return new WaitForSeconds(duration / 2);
    }

    private void onRewardsPrepared()
    {
        Show();
    }

    void Update()
    {
        // Taps are ignored while the main controller disallows interaction.
        if (!_mainController.CanInteract())
        {
            return;
        }
        if (SimpleInput.IsTouching())
        {
            Vector3 pos = SimpleInput.GetTouchPosition();
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            // The hit test uses 3D physics, so this object needs a 3D collider to be tapped.
            if (Physics.Raycast(ray, out hit))
            {
                GameObject go = hit.transform.gameObject;
                if (go == gameObject)
                {
                    // Marked open as soon as the popup appears. It is cleared on cancel, on a
                    // failed video, or once the item is given.
                    _isOpen = true;
                    UserModel userModel = ModelManager.GetData<UserModel>();
                    string text = userModel.GetText("ui_rewards_video_body");
                    _mainController.ShowMessagePopup(text, delegate
                    {
                        _mainController.ShowActivityBlocker();
                        _adsManager.ShowRewardedVideo(delegate (bool success)
                        {
                            // Called whether or not the video paid out. Only success decides
                            // between giving and hiding.
                            _mainController.GameModel.FinishVideoRewards();
                            _mainController.HideActivityBlocker();
                            if (success)
                            {
                                Give();
                            }
                            else
                            {
                                _isOpen = false;
                                Hide();
                                _mainController.ShowMessagePopup(userModel.GetText("ui_reward_video_failed"));
                            }
                        });
                    }, delegate
                    {
                        _isOpen = false;
                    });
                }
            }
        }
    }
}

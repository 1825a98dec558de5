/*
 * Lists the lectures waiting to be claimed and claims them on request. Start subscribes updateView
 * to UserModel.StateUpdated, so the list is rebuilt on each state update, even while hidden. A
 * claim shows the blocker and calls GameModel. On success it removes the entry, passes the
 * returned letter and rewards to MainController and closes. On failure it shows the error and
 * drops the entry only for code 500.
 */
using System;
using UnityEngine;
using Model;
using Network;
using UnityEngine.Events;

public class PendingLecturesController : MonoBehaviour
{
    [SerializeField]
    AudioSource clickAudio;
    [SerializeField]
    GameObject pendingLecturePrefab;
    [SerializeField]
    MainController mainController;

    [SerializeField]
    Transform content;

    Action _onClose;

    void Start()
    {
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(updateView);
        updateView();
    }

    public void Show(Action onClose)
    {
        gameObject.SetActive(true);
        _onClose = onClose;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _onClose();
    }

    public void ClaimClicked(string letterID)
    {
        clickAudio.Play();

        mainController.ShowActivityBlocker();

        mainController.GameModel.ClaimLectureResult(letterID,
        (ClaimLectureResultResponseData res) =>
        {
            mainController.HideActivityBlocker();

            ModelManager.GetData<UserModel>().RemovePendingLectures(letterID);
            // The response letter is wrapped as a Claim letter for MainController.
            mainController.ClaimClicked(new Letter(LetterType.Claim, res.Letter), res.Rewards);

            Close();
        }, (long code) =>
        {
            mainController.HideActivityBlocker();
            mainController.ShowNetworkErrorPopup(code);

            // On code 500 the entry is removed from the model; other codes leave it pending, so it
            // can be claimed again.
            if(code == 500)
            {
                ModelManager.GetData<UserModel>().RemovePendingLectures(letterID);
            }
        });
    }

    void updateView()
    {
        // Listeners are removed first because Destroy only takes effect at the end of the frame,
        // so old cells must not trigger claims in the meantime.
        foreach (Transform t in content)
        {
            PendingLectureCell cell = t.GetComponent<PendingLectureCell>();
            cell.ClaimClickEvent.RemoveAllListeners();

            Destroy(t.gameObject);
        }

        var pendingLectures = ModelManager.GetData<UserModel>().GetPendingLectures();
        foreach (var l in pendingLectures)
        {
            GameObject obj = Instantiate(pendingLecturePrefab);
            obj.transform.SetParent(content, false);
            PendingLectureCell cell = obj.GetComponent<PendingLectureCell>();
            cell.SetLetter(l);
            // Each cell reports its letter ID, which ClaimClicked sends to the server.
            cell.ClaimClickEvent.AddListener(ClaimClicked);
        }
    }
}

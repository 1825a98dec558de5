/*
 * Shows one letter waiting to be claimed. SetLetter fills in the message and paper sprite. Each
 * Update then compares the server clock with the letter's reply time plus the configured claim
 * time, and shows either a countdown text or the claim button. Update does nothing while the
 * server time value is unchanged, so the display only refreshes when that value moves on. Pressing
 * the button raises ClaimClickEvent with the letter's ID. SetLetter must run before the first
 * Update, because the readiness check reads _letter.
 */
using System;
using DG.Tweening;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ui;

public class ClaimClickEvent : UnityEvent<string>
{
}

public class PendingLectureCell : MonoBehaviour
{
    [SerializeField]
    private EmojiText _messageText;
    [SerializeField]
    private Text _timerText;
    [SerializeField]
    private Image _letterImage;
    [SerializeField]
    private Button _claimButton;

    public ClaimClickEvent ClaimClickEvent = new ClaimClickEvent();
    
    private Letter _letter;
    /// <summary>
    /// Last server time for which the display was refreshed. It starts at 0, so the first Update
    /// normally refreshes.
    /// </summary>
    private long _prevTime;

    private void Update()
    {
        if (_prevTime == ServerTime.Now()) {
            return;
        }

        if (isClaimReady()) {
            _claimButton.gameObject.SetActive(true);
            _timerText.gameObject.SetActive(false);
        } else {
            _claimButton.gameObject.SetActive(false);
            _timerText.gameObject.SetActive(true);
            updateTimeText();
        }

        _prevTime = ServerTime.Now();
    }

    private void updateTimeText()
    {
        _timerText.text = String.Format(
            ModelManager.GetData<UserModel>().GetText("ui_claim_timer"),
            timeLeftText()
        );
    }

    public void SetLetter(Letter letter)
    {
        _letter = letter;
        _messageText.text = letter.Message;
        updateTimeText();
        
        ShopItemData shopItemData = ModelManager.GetData<MasterData>().GetShopItem(letter.Paper);
        // Paper IDs with no shop item fall back to the "letter01" sprite.
        var name = shopItemData != null ? shopItemData.Key : "letter01";
        Sprite letterSprite = Resources.Load<Sprite>(String.Format("letter/{0}", name));
        _letterImage.sprite = letterSprite;
    }

    public void OnClaimClicked()
    {
        ClaimClickEvent.Invoke(_letter.LetterID);
    }

    private bool isClaimReady()
    {
        // A letter is ready once server time reaches RepliedAt plus ClaimTime, and equality counts
        // as ready.
        var endAt = _letter.RepliedAt + ModelManager.GetData<ConfigModel>().ClaimTime;
        return ServerTime.Now() >= endAt;
    }

    private string timeLeftText()
    {
        var endAt = _letter.RepliedAt + ModelManager.GetData<ConfigModel>().ClaimTime;
        var left = endAt - ServerTime.Now();

        if (left <= 0) {
            // Shown when the deadline is already reached.
            return "-";
        }

        // The remaining value is treated as seconds; for example, 3725 left gives "1h 2m 5s".
        TimeSpan ts = new TimeSpan(0, 0, (int) left);
        return String.Format("{0}h {1}m {2}s", ts.Hours, ts.Minutes, ts.Seconds);
    }

    private int timeLeft()
    {
        return 0;
    }
}

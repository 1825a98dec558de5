/*
 * Fills one lecture ranking row with a letter's rank, message, score and paper sprite. A watch
 * button press is re-raised as WatchClickEvent carrying the whole letter, so SetLetter must run
 * before the button is used.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WatchClickEvent : UnityEvent<Letter>
{
}

public class RankingLectureCell : MonoBehaviour
{
    [SerializeField]
    private Text _rankText;
    [SerializeField]
    private Text _messageText;
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private Image _letterImage;

    public WatchClickEvent WatchClickEvent = new WatchClickEvent();
    
    private Letter _letter;

    public void SetLetter(Letter letter, int rank)
    {
        _letter = letter;
        _rankText.text = string.Format(
            ModelManager.GetData<UserModel>().GetText("ui_rank_number"),
            rank
        );
        _messageText.text = letter.Message;
        // A score of 12 shows as "x12".
        _scoreText.text = string.Format("x{0}", letter.Score);
        
        ShopItemData shopItemData = ModelManager.GetData<MasterData>().GetShopItem(letter.Paper);
        // Paper IDs with no shop item fall back to the "letter01" sprite.
        var name = shopItemData != null ? shopItemData.Key : "letter01";
        Sprite letterSprite = Resources.Load<Sprite>(string.Format("letter/{0}", name));
        _letterImage.sprite = letterSprite;
    }

    public void OnWatchClicked()
    {
        WatchClickEvent.Invoke(_letter);
    }
}

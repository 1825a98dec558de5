/*
 * Fills a letter's nickname and message texts and loads its paper sprite from Resources.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class LetterView : MonoBehaviour
{
    [SerializeField]
    private Image _letterImage;

    [SerializeField]
    private Text _nicknameText;
    [SerializeField]
    private Text _mesasgeText;
    
    void Awake()
    {
    }

    public void SetData(Letter letter)
    {
        _nicknameText.text = letter.Nickname;
        _mesasgeText.text = letter.Message;
        var paperData = Model.ModelManager.GetData<Model.MasterData>().GetShopItem(letter.Paper);
        // Unknown paper ids fall back to letter01. A missing resource leaves the image without a
        // sprite.
        var spriteName = paperData != null ? paperData.Key : "letter01";
        var sprite = Resources.Load<Sprite>($"letter/{spriteName}");
        _letterImage.sprite = sprite;
    }
}

/*
 * Fills one player ranking row. The nickname and rank go through localized templates, and the
 * level is derived from XP, which is also shown raw as the love count. Background and avatar
 * sprites are looked up by shop item ID.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class RankingPlayerCell : MonoBehaviour
{
    [SerializeField]
    private Text _rankText;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _lvText;
    [SerializeField]
    private Text _loveText;
    [SerializeField]
    private Image _avatarImage;
    [SerializeField]
    private Image _bgImage;

    public void SetData(string name, int xp, int bg, int avatar, int rank)
    {
        _nameText.text = string.Format(
            ModelManager.GetData<UserModel>().GetText("nickname_template"),
            name
        );
        _rankText.text = string.Format(
            ModelManager.GetData<UserModel>().GetText("ui_rank_number"),
            rank
        );
        // ConfigModel.GetLevel turns total XP into a level number.
        _lvText.text = ModelManager.GetData<ConfigModel>().GetLevel(xp).ToString();
        _loveText.text = xp.ToString();

        ShopItemData shopItemData = ModelManager.GetData<MasterData>().GetShopItem(bg);
        // When no shop item matches, the image keeps whatever sprite it already had.
        if (shopItemData != null) {
            var bgName = shopItemData != null ? shopItemData.Key : "bg01";
            Sprite sprite = Resources.Load<Sprite>(string.Format("shop/{0}", bgName));
            _bgImage.sprite = sprite;
        }

        shopItemData = ModelManager.GetData<MasterData>().GetShopItem(avatar);
        if (shopItemData != null) {
            var avatarName = shopItemData != null ? shopItemData.Key : "normal";
            // Avatar sprites load from the same "shop/" resource folder as backgrounds.
            Sprite sprite = Resources.Load<Sprite>(string.Format("shop/{0}", avatarName));
            _avatarImage.sprite = sprite;
        }
    }
}

/*
 * Shows the player's profile. Name, level and subtitle are refreshed by updateView on each
 * UserModel state update and ConfigModel config update. XP, XP for the next level, and letter and
 * lecture counts are set only in Show, so they stay fixed while the profile is open. The name
 * button opens the name change popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Model;

public class ProfileController : MonoBehaviour
{
    [SerializeField]
    MainController mainController;

    [SerializeField]
    ui.EmojiText nameText;

    [SerializeField]
    Text levelText;
    [SerializeField]
    Text levelSubtitleText;
    [SerializeField]
    Text loveCountText;
    [SerializeField]
    Text nextLoveCountText;
    [SerializeField]
    Text lectureCountText;
    [SerializeField]
    Text letterCountText;

    Action _onClose;

    /// <summary>
    /// The listeners are added only once, when the object first becomes active, and updateView also
    /// runs then.
    /// </summary>
    void Start()
    {
        ModelManager.GetData<UserModel>().StateUpdated.AddListener(updateView);
        ModelManager.GetData<ConfigModel>().ConfigUpdated.AddListener(updateView);
        updateView();
    }

    public void Show(Action onClose)
    {
        gameObject.SetActive(true);

        _onClose = onClose;

        UserModel userModel = ModelManager.GetData<UserModel>();

        loveCountText.text = userModel.XP.ToString();
        // NextLvXP is computed by UserModel, so it is read freshly on each Show.
        nextLoveCountText.text = userModel.NextLvXP().ToString();
        letterCountText.text = userModel.LetterCount.ToString();
        lectureCountText.text = userModel.LectureCount.ToString();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _onClose();
    }

    public void ChangeNameClicked()
    {
        // No close callback is passed to the name change popup.
        mainController.ShowNameChangePopup(null);
    }

    void updateView()
    {
        nameText.text = ModelManager.GetData<UserModel>().FullNickname;
        int level = ModelManager.GetData<UserModel>().Level;

        // For example, level 3 shows as "Lv.3".
        levelText.text = string.Format("Lv.{0}", level);
        levelSubtitleText.text = ModelManager.GetData<UserModel>().GetLevelSubtitle();
    }
}

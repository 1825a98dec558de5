/*
 * Applies a shop item's key, looked up by id in master data, as a background sprite loaded from
 * Resources or as a Spine skin name. Unknown ids change nothing.
 */
using Model;
using Spine;
using Spine.Unity;
using UnityEngine;

public class GameSkins : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _bgSpriteRenderer;
    [SerializeField] private SkeletonRenderer _skeleton;

    public void SetBackground(int bg)
    {
        var bgData = ModelManager.GetData<MasterData>().GetShopItem(bg);
        if (bgData != null)
        {
            var bgSprite = Resources.Load<Sprite>($"background/{bgData.Key}");
            _bgSpriteRenderer.sprite = bgSprite;
        }
    }

    public void SetSkin(int avatar)
    {
        var avatarData = ModelManager.GetData<MasterData>().GetShopItem(avatar);
        if (avatarData != null)
        {
            _skeleton.skeleton.SetSkin(avatarData.Key);
            // Resets the slots to the setup pose so the new skin's attachments are shown.
            _skeleton.skeleton.SetSlotsToSetupPose();
            // Rebuilds the mesh now rather than on the next frame.
            _skeleton.LateUpdate();
        }
    }
}

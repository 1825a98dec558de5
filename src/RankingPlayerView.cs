/*
 * Shows the player ranking. Refresh blocks input while the ranking model fetches the list. It then
 * either logs the error and shows the network error popup, or rebuilds the scroll content with one
 * RankingPlayerCell per entry. Rows register no click handlers, and the request takes no time
 * type.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class RankingPlayerView : BaseRankingView
{
    [SerializeField]
    private MainController _mainController;
    [SerializeField]
    private GameObject rankingPlayerCellPrefab;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private string titleKey = string.Empty;

    public override string GetTitle()
    {
        return titleKey;
    }

    public override void Refresh()
    {
        _mainController.ShowActivityBlocker();

        ModelManager.GetData<RankingModel>().GetPlayerRanking(
            (e, res) => {
                // Hidden before the error check, so the blocker is released on both paths.
                _mainController.HideActivityBlocker();
                if (e != null) {
                    Debug.LogError(e);
                    _mainController.ShowNetworkErrorPopup(0);
                    return;
                }
                updateView(res);
            }
        );
    }

    private void updateView(RankingPlayer[] rankingPlayers)
    {
        foreach (Transform child in content) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        foreach (var rankingPlayer in rankingPlayers) {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(rankingPlayerCellPrefab);
            go.transform.SetParent(content, false);

            RankingPlayerCell cell = go.GetComponent<RankingPlayerCell>();
            cell.SetData(rankingPlayer.Name, rankingPlayer.XP, rankingPlayer.BG, rankingPlayer.Avatar, rankingPlayer.Rank);
            cell.transform.SetParent(content);
        }
        
        // Rebuilding the layout and then resetting the scroll makes the refilled list start at its
        // top.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
        scrollRect.elasticity = 0;
        scrollRect.verticalNormalizedPosition = 1;
    }
}

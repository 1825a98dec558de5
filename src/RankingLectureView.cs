/*
 * Lists letter rankings for the serialized time type. Refresh blocks input, asks the ranking model
 * for data and, on success, rebuilds the scroll list with one RankingLectureCell per entry. On
 * failure it logs the error and shows the network error popup, leaving the list untouched.
 * Watching a row plays a click sound and opens the reaction popup with that letter's own
 * background and avatar.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class RankingLectureView : BaseRankingView
{
    [SerializeField]
    private AudioSource clickAudio;
    [SerializeField]
    private MainController _mainController;
    [SerializeField]
    private GameObject rankingLectureCellPrefab;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private TimeType timeType;
    [SerializeField]
    private string titleKey = string.Empty;

    public override string GetTitle()
    {
        return titleKey;
    }

    public override void Refresh()
    {
        _mainController.ShowActivityBlocker();

        ModelManager.GetData<RankingModel>().GetLectureRanking(
            timeType,
            (e, res) => {
                // The blocker is hidden before the error check, so it is released on both the
                // failure and success paths.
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

    private void updateView(RankingLecture[] rankingLectures)
    {
        // Removes the rows from the previous refresh; Destroy takes effect at the end of the
        // frame.
        foreach (Transform child in content) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        foreach (var rankingLecture in rankingLectures) {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(rankingLectureCellPrefab);
            go.transform.SetParent(content, false);

            RankingLectureCell cell = go.GetComponent<RankingLectureCell>();
            cell.SetLetter(rankingLecture.Letter, rankingLecture.Rank);
            cell.transform.SetParent(content);
            cell.WatchClickEvent.AddListener(onWatchClicked);
        }

        // The layout is rebuilt first so the content size is current. Zero elasticity and a
        // normalized position of 1 then put the list at its top without a bounce.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
        scrollRect.elasticity = 0;
        scrollRect.verticalNormalizedPosition = 1;
    }

    private void onWatchClicked(Letter letter)
    {
        clickAudio.Play();

        _mainController.ShowSekkyoReactionPopup(true, letter, letter.BG, letter.Avatar, null);
    }
}

/*
 * Lays out and refreshes the home HUD. On Start it works out safe-area insets in HUD units, shifts
 * the header and message box down by the top inset, then renders once. Afterwards it re-renders on
 * every user state update until destroyed. The footer sits AdsOffset higher unless ads are
 * blocked, and the cigarette count and letter badge follow the user model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class MainHudView : MonoBehaviour {

	[SerializeField]
	private Text _goodCigaretteCount;

	[SerializeField]
	private GameObject _goodCigaretteIcon;

	[SerializeField]
	private GameObject _footer;

	[SerializeField]
	private GameObject _header;

	[SerializeField]
	private GameObject _messageBox;

	[SerializeField]
	private GameObject loveLetter;

	[SerializeField]
	private GameObject badge;

	public const float AdsOffset = 246;

	private float topOffset;
	private float bottomOffset;

	public GameObject GoodCigaretteIcon { get { return _goodCigaretteIcon; } }

	void	Start()
	{
		Vector2 stdResolution = GetComponent<RectTransform>().sizeDelta;
		Rect safeArea = Screen.safeArea;

		// The ratio is screen pixels per HUD unit. For example, a safe area with yMin 60 and yMax
		// 1900 on a 2000-pixel screen over a 920-unit design gives a ratio of 2, a top offset of
		// 50 and a bottom offset of 30 + 96 = 126.
		float ratio = safeArea.height / stdResolution.y;

		topOffset = (Screen.height - safeArea.yMax) / ratio;
		bottomOffset = safeArea.yMin / ratio + 96;

		Model.ModelManager.GetData<Model.UserModel>().StateUpdated.AddListener(updateView);
		
		Vector3 pos = _header.transform.localPosition;
		pos.y -= topOffset;
		_header.transform.localPosition = pos;

		Vector3 mpos = _messageBox.transform.localPosition;
		mpos.y -= topOffset;
		_messageBox.transform.localPosition = mpos;

		updateView();
	}

	void	OnDestroy()
	{
		Model.ModelManager.GetData<Model.UserModel>().StateUpdated.RemoveListener(updateView);
	}

	// Update is called once per frame
	void	Update()
	{
		
	}

	public void updateView()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();
		if (userModel.IsAdsBlockEnabled())
		{
			this._footer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, bottomOffset, 0);
		}
		else
		{
			this._footer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, bottomOffset + AdsOffset, 0);
		}

		this._goodCigaretteCount.text = userModel.TotalHC.ToString();

		List<Model.Letter> lectures = userModel.GetPendingLectures();
		// The letter icon appears when any lecture is pending, and the badge shows only the
		// claimable count. For example, 3 pending with 0 claimable shows the icon without a badge.
		if (lectures.Count > 0)
		{
			List<Model.Letter> claimableLectures = userModel.GetPendingClaimableLectures();
			loveLetter.SetActive(true);
			if (claimableLectures.Count > 0)
			{
				Text t = badge.GetComponentInChildren<Text>();
				t.text = claimableLectures.Count.ToString();
				badge.SetActive(true);
			}
			else
			{
				badge.SetActive(false);
			}
		}
		else
		{
			loveLetter.SetActive(false);
		}
	}

	public void SetUIVisible(bool visible)
	{
		_footer.SetActive(visible);
		_header.SetActive(visible);
	}

	public void Show()
	{
		GetComponent<Animation>().Play("ShowMainHud");
	}


	public void Hide()
	{
		GetComponent<Animation>().Play("HideMainHud");
	}
}

/*
 * Runs the main game screen. Awake links the game model, ojisan view, story and erohon controllers
 * and server events. StartGame begins play, and each frame Update saves, handles touches on
 * cigarettes and ticks the game model. Actions raised by the model reach view calls through
 * OnOjisanActionExecuted, and view events flow back into the model. Most popup methods share one
 * counter, _popupCount, which rises on Show and falls in the close callback. Together with the
 * activity blocker, story and erohon state and the active scene, it decides whether the ojisan may
 * act and whether cigarettes can be picked up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using UnityEngine.Purchasing;

public class MainController : MonoBehaviour
{
	#region Prefab Attributes
	[SerializeField]
	private GameObject game;

	[SerializeField]
	private GameObject objectsRoot;
	
	[SerializeField]
	private AdsManager adsManager;

	[SerializeField]
	private NotificationManager notificationManager;

	[SerializeField]
	private ErohonController erohonController;

	[SerializeField]
	private NameChangeController nameChangeController;

	[SerializeField]
	private ReportPopupController reportPopupController;

	[SerializeField]
	private LetterSentPopupController letterSentPopupController;

	[SerializeField]
	private ProfileController profileController;

	[SerializeField]
	private SettingPopupController settingPopupController;

	[SerializeField]
	private NotificationPopupController notificationPopupController;

	[SerializeField]
	private DataTransferPopupController dataTransferPopupController;

	[SerializeField]
	private HelpPopupController helpPopupController;

	[SerializeField]
	private LanguagePopupController languagePopupController;

	[SerializeField]
	private LevelUpPopupController levelUpPopupController;

	[SerializeField]
	private PendingLecturesController pendingLecturesController;

	[SerializeField]
	private ClaimResultController claimResultController;

	[SerializeField]
	private RankingPopupController rankingPopupController;

	[SerializeField]
	private LinkPopupController linkPopupController;

	[SerializeField]
	private OjisanController ojisanController;

	[SerializeField]
	private StoryController storyController;

	[SerializeField]
	private LetterEditController letterEditController;
	
	[SerializeField]
	private LetterReadController letterReadController;

	[SerializeField]
	private GameObject activityBlocker;

	[SerializeField]
	private GameObject shopPopup;

	[SerializeField]
	private GameObject gameShopPopup;

	[SerializeField]
	private SekkyouPostController sekkyouPostController;

	[SerializeField]
	private SekkyouFeedbackController sekkyouFeedbackController;

	[SerializeField]
	private SekkyouReactionController sekkyouReactionController;

	[SerializeField]
	private UserSupportPopup _userSupportPopupController;

	[SerializeField]
	private GameObject standardPopup;

	[SerializeField]
	private MainHudView mainHudView;

	/// <summary>
	/// The world positions of these two corners define the ground rectangle handed to the game
	/// model in Awake.
	/// </summary>
	[SerializeField]
	private Transform groundTopLeft;

	[SerializeField]
	private Transform groundBottomRight;

	[SerializeField]
	private GameObject _cigalettePrefab;
	#endregion

	#region Inspector Attributes
	[SerializeField]
	private AudioDictionary _audioDictionary;
	#endregion
	
	#region Member Attributes
	/// <summary>
	/// This is fetched only in StartGame, so updateUser skips skin changes while it is still null.
	/// </summary>
	private GameSkins _gameSkins;
	private Model.GameModel _gameModel;
	/// <summary>
	/// Only Home lets Update handle touches, tick the ojisan and update the game model.
	/// </summary>
	private GameScene _activeScene;
	/// <summary>
	/// It is set when a ThrowCigarette action arrives, and throwCigarette reads and clears it once
	/// the ojisan view raises its throw event.
	/// </summary>
	private Model.CigaretteOjisanAction _activeCigaretteAction;
	/// <summary>
	/// This counts open popups and sekkyou requests still in flight, and any nonzero value blocks
	/// ojisan actions, interaction and cigarette pickup. Each increment must be paired with a
	/// decrement in its close or response callback, or the home screen stays blocked.
	/// </summary>
	private int _popupCount;
	private bool _isActivityBlockerVisible;
	#endregion

	#region Internal VAriables
	private bool gameStarted;
	/// <summary>
	/// Seconds gathered since the last periodic save, reset to zero by CommitSaveData.
	/// </summary>
	private float saveTimer;
	#endregion

	#region Properties
	public Model.GameModel GameModel {
		get { return _gameModel; }
	}
	#endregion

	#region Unity Functions
	private void Awake()
	{
		Initializer.Initialize(this.gameObject);
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();
		userModel.StateUpdated.AddListener(updateUser);

		// Both handlers show a popup whose OK button shows the same popup again.
		Network.AWSClient.GetInstance().BinaryUpdateEvent.AddListener(onBinaryUpdate);
		Network.AWSClient.GetInstance().MaintainanceModeEvent.AddListener(onMaintainanceMode);

		Vector3 topLeft = groundTopLeft.position;
		Vector3 bottomRight = groundBottomRight.position;
		// The width and height are corner differences. For example, top-left (-5, 3) and
		// bottom-right (5, -2) give x -5, y 3, width 10 and height -5, so the height is negative
		// when the bottom lies below the top.
		this._gameModel = new Model.GameModel(adsManager, new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y));

		//Register Events

		this._gameModel.ExecuteActionEvent.AddListener(OnOjisanActionExecuted);
		ojisanController.ThrowCigaretteEvent.AddListener(throwCigarette);
		ojisanController.LetterReadEvent.AddListener(readLetter);
		ojisanController.RewardEvent.AddListener(onRewardReceived);
		ojisanController.ShowNewsEvent.AddListener(onShowNews);
		ojisanController.ShowAdsNewsEvent.AddListener(onShowAdsNews);
		ojisanController.ErohonFinishChargeEvent.AddListener(onErohonChargeFinished);
		storyController.StoryPlayFinished.AddListener(onStoryPlayFinished);
		erohonController.ErohonGivenEvent.AddListener(onErohonGiven);
		this._gameModel.BoostModeActivated.AddListener(onBoostModeActivated);
	}
	
	/// <summary>
	/// Call this once after Awake, because Update does nothing until gameStarted is set. It resets
	/// the popup counter, applies the saved background and avatar, and spawns pooled and offline
	/// cigarettes before ads start.
	/// </summary>
	public void StartGame()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();
		userModel.Initialize();

		game.SetActive(true);
		gameStarted = true;
		_popupCount = 0;
		_gameSkins = this.GetComponent<GameSkins>();
		_gameSkins.SetBackground(Model.ModelManager.GetData<Model.UserModel>().CurrentBG);
		_gameSkins.SetSkin(Model.ModelManager.GetData<Model.UserModel>().CurrentAvatar);

		onGameDataLoaded();
		adsManager.StartGame();
	}

	/// <summary>
	/// On pause the model records the suspend. On resume, cigarettes for the elapsed time are
	/// applied and only the returned count is spawned. Nothing happens before StartGame.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (gameStarted)
		{
			if (pause)
			{
				this._gameModel.Suspend();
			}
			else
			{
				int payCigarettes = this._gameModel.ApplyOfflineCigarettes(this._gameModel.ElapsedTimeSinceSuspend());
				populateIdleCigarettes(payCigarettes);
			}
		}
	}

	private void onBinaryUpdate()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel> ();

		PopupModel popup = new PopupModel ();
		// After the store page opens, the handler calls itself, so the popup reappears every time
		// OK is pressed.
		popup.okCallback = () => {
			LinkUtils.OpenOwnAppPage();
			onBinaryUpdate();
		};
		popup.Message = userModel.GetText ("ui_binaryupate_message");
		popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText ("ui_ok");
		ShowPopup (popup);
	}

	private void onMaintainanceMode()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel> ();

		PopupModel popup = new PopupModel ();
		// As with the update popup, OK opens the link and then shows this popup again.
		popup.okCallback = () => {
			LinkUtils.OpenTwitter();
			onMaintainanceMode();
		};
		popup.Message = userModel.GetText ("ui_maintainance_mode");
		popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText ("ui_ok");
		ShowPopup (popup);
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Save time builds from frame deltas, and both models save once more than three seconds have
	/// gathered. For example, with 0.5 s frames the sixth frame reaches exactly 3.0, which is not
	/// greater than 3, so the save happens on the seventh frame at 3.5 s.
	/// </summary>
	private void CommitSaveData()
	{
		saveTimer += Time.deltaTime;

		if (saveTimer > 3f)
		{
			Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel> ();
			userModel.Save (false);
			this._gameModel.Save(false);

			saveTimer = 0;
		}
	}

	private void Update()
	{
		if (!gameStarted)
		{
			return;
		}

		CommitSaveData ();

		// HUD buttons follow the ojisan view's own check, not this class's broader CanInteract.
		mainHudView.GetComponent<CanvasGroup>().interactable = ojisanController.CanInteract ();

		// Saving and HUD interactivity run in every scene, but everything below runs only in Home.
		if (_activeScene != GameScene.Home)
		{
			return;
		}

		// Touch is polled every frame, so a held finger hits the same cigarette view again on
		// later frames.
		if (CanGetCigarettes() && SimpleInput.IsTouching ())
		{
			Vector3 touchPos = SimpleInput.GetTouchPosition ();
			Ray ray = Camera.main.ScreenPointToRay (touchPos);

			RaycastHit hit;
			// Physics.Raycast tests only 3D colliders, so a cigarette view can be hit only through
			// one.
			if (Physics.Raycast (ray, out hit))
			{
				CigaretteView cigaretteView = hit.transform.gameObject.GetComponent<CigaretteView>();
				if (cigaretteView != null)
				{
					Model.Cigarette cigarette = cigaretteView.Cigarette;
					// The touch can hit this view on several frames; the listener is added once.
					cigaretteView.ClaimFinishEvent.RemoveListener(OnClaimFinished);
					cigaretteView.ClaimFinishEvent.AddListener(OnClaimFinished);

					// Only Good cigarettes are claimed by touch. The claim target is the HUD
					// icon's position passed through ScreenToWorldPoint.
					if (cigarette.Type == Model.CigaretteType.Good)
					{
						_audioDictionary.GetAudio("touch_cigarette").Play();
						cigaretteView.Claim(Camera.main.ScreenToWorldPoint(mainHudView.GoodCigaretteIcon.transform.position));
					}
				}
			}
		}

		// The model still updates every frame in Home even when the ojisan may not act.
		if (CanOjisanAct())
		{
			this._gameModel.OjisanTick();
		}

		this._gameModel.Update();
	}

	/// <summary>
	/// These checks differ. CanOjisanAct needs the ojisan to be idle, CanInteract asks the ojisan
	/// view, and CanGetCigarettes ignores both the ojisan and the active scene.
	/// </summary>
	public bool CanOjisanAct()
	{
		return !storyController.IsPlaying() && !erohonController.IsOpen() && ojisanController.IsIdle() && _activeScene == GameScene.Home && _popupCount == 0 && !_isActivityBlockerVisible;
	}

	public bool CanInteract()
	{
		return !storyController.IsPlaying() && !erohonController.IsOpen() && ojisanController.CanInteract () && _activeScene == GameScene.Home && _popupCount == 0 && !_isActivityBlockerVisible;
	}

	public bool CanGetCigarettes()
	{
		return _popupCount == 0 && !storyController.IsPlaying() && !erohonController.IsOpen() && !_isActivityBlockerVisible;
	}
#endregion

#region Methods
	/// <summary>
	/// The claim sound plays for any cigarette, but the HUD icon animates only for Good ones, and
	/// the model records the cigarette in every case.
	/// </summary>
	public void OnClaimFinished(Model.Cigarette cigarette)
	{
		_audioDictionary.GetAudio("claim_cigarette").Play();

		if (cigarette.Type == Model.CigaretteType.Good) {
			mainHudView.GoodCigaretteIcon.GetComponent<Animation>().Play();
		} 

		this._gameModel.ObtainCigarette(cigarette);
	}

	/// <summary>
	/// Each action type maps to one view call, with a cast to the concrete action class for types
	/// that carry data. Any type not listed does nothing.
	/// </summary>
	public void OnOjisanActionExecuted(Model.OjisanAction action)
	{
		switch (action.Type)
		{
		case Model.ActionType.AdsNews:
			ojisanController.ShowAdsNews();
			break;

		case Model.ActionType.News:
			Model.NewsOjisanAction newsAction = (Model.NewsOjisanAction)action;
			ojisanController.ShowNews(newsAction.NewsItem);
			break;
			
		case Model.ActionType.ClaimRewards:
			Model.RewardsOjisanAction rewardsAction = (Model.RewardsOjisanAction)action;
			ojisanController.ShowRewards(rewardsAction.Rewards);
			break;
			
		case Model.ActionType.PokiPoki:
			ojisanController.PokiPoki();
			break;
			
		case Model.ActionType.Smoke:
			ojisanController.Smoke();
			break;
			
		case Model.ActionType.ThrowCigarette:
			// throwCigarette uses this later, when the ojisan view raises ThrowCigaretteEvent.
			_activeCigaretteAction = (Model.CigaretteOjisanAction)action;
			ojisanController.ThrowCigarette();
			break;

		case Model.ActionType.Conversation:
			Model.ConversationOjisanAction conversation = (Model.ConversationOjisanAction) action;
			ojisanController.Talk(conversation.Texts, null);
			break;

		case Model.ActionType.MatchingLetterBird:
			ojisanController.ReceiveLetter(Model.LetterType.Matching);
			break;

		case Model.ActionType.MatchedLetterBird:
			ojisanController.ReceiveLetter(Model.LetterType.Matched);
			break;

		case Model.ActionType.RepliedLetterBird:
			ojisanController.ReceiveLetter(Model.LetterType.Replied);
			break;

		case Model.ActionType.Story:
			Model.StoryOjisanAction story = (Model.StoryOjisanAction) action;
			// An empty story skips playback. A main story still advances the user's main story
			// progress.
			if (story.StoryItems.Count > 0)
			{
				// The HUD stays hidden until onStoryPlayFinished shows it again.
				mainHudView.SetUIVisible (false);
				storyController.Play (story.StoryItems, story.IsMainStory);
			}
			else
			{
				if (story.IsMainStory)
				{
					Model.ModelManager.GetData<Model.UserModel>().ProgressMainStory();
				}
			}
			break;
		}
	}

	private void onErohonGiven()
	{
		ojisanController.ReadErohon();
	}

	private void onErohonChargeFinished()
	{
		_gameModel.ActivateBoostMode();
	}

	private void onStoryPlayFinished()
	{
		mainHudView.SetUIVisible (true);
	}

	private void onBoostModeActivated(bool isEnabled)
	{
		ojisanController.SetBoost(isEnabled);
	}

	public void readLetter()
	{
		// The letter is captured before any talk, so the popup shows the letter that was reading
		// when the event fired.
		Model.Letter readingLetter = this._gameModel.ReadingLetter;
		Action act = () => {
			_popupCount++;
			letterReadController.Show(readingLetter, () => {
				_popupCount--;
				SekkyouLeter();
			});
		};

		// For Replied letters the ojisan speaks first and the popup opens when the talk ends.
		// After the popup closes, SekkyouLeter continues the flow.
		if (readingLetter.LetterType == Model.LetterType.Replied) {
			ojisanController.Talk(new string[] {Model.ModelManager.GetData<Model.UserModel>().GetText("reply_letter_ojisan_message")}, act);
		}
		else {
			act.Invoke();
		}
	}

	/// <summary>
	/// This spawns views for the model's whole pool count after offline cigarettes are applied. The
	/// resume path spawns only the count that ApplyOfflineCigarettes returns.
	/// </summary>
	public void onGameDataLoaded()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();

		this._gameModel.ApplyOfflineCigarettes(userModel.ElapsedSinceLastSession);
		populateIdleCigarettes(this._gameModel.GetPoolCigaretteCount());
	}

	/// <summary>
	/// Each spawned cigarette is Good, placed at a ground position from the model and registered
	/// with its pool. Both models save once after the loop, even when count is zero.
	/// </summary>
	void populateIdleCigarettes(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			Model.Cigarette cigarette = new Model.Cigarette(Model.CigaretteType.Good);
			Vector2 groundPos = this._gameModel.CalcGroundPos();

			CigaretteView cigView = spawnCigarette(groundPos);
			cigView.SetCigarette(cigarette);
			this._gameModel.RegisterCigaretteToPool(cigarette);
		}

		this._gameModel.Save(true);
		Model.ModelManager.GetData<Model.UserModel>().Save(true);
	}

	CigaretteView spawnCigarette(Vector2 pos)
	{
		GameObject cigaretteObj = Instantiate(_cigalettePrefab);
		// The transform is reparented first and then given a world position, so the cigarette
		// lands at pos with z 0 whatever objectsRoot's transform is.
		cigaretteObj.transform.SetParent(objectsRoot.transform, true);
		cigaretteObj.transform.position = pos;
		return cigaretteObj.GetComponent<CigaretteView>();
	}

	/// <summary>
	/// Needs _activeCigaretteAction set by a ThrowCigarette action. It is null otherwise.
	/// </summary>
	public void throwCigarette(Vector2 throwPosition)
	{
		CigaretteView cigaretteView = spawnCigarette(throwPosition);
		Vector2 groundPos = this._gameModel.CalcGroundPos();
		cigaretteView.Throw(_activeCigaretteAction.Cigarette, groundPos);
		_activeCigaretteAction = null;
		_audioDictionary.GetAudio("throw_cigarette").Play();
	}

	public void WriteLetter()
	{
		SetCurrentScene(GameScene.WriteLetter);
	}

	/// <summary>
	/// The confirm popup with a cost appears only when at least one Letter matching is queued.
	/// Otherwise a plain notice is shown.
	/// </summary>
	public void CallBird()
	{
		Model.MatchModel matchModel = Model.ModelManager.GetData<Model.MatchModel>();

		PopupModel popup = new PopupModel ();
		if (matchModel.Count (Model.MatchingType.Letter) > 0)
		{
			popup.Cost = Model.ModelManager.GetData<Model.ConfigModel>().CallBirdCost;
			popup.Message = Model.ModelManager.GetData<Model.UserModel> ().GetText ("ui_birdpopup_message");
			popup.LeftButtonText = Model.ModelManager.GetData<Model.UserModel> ().GetText ("ui_cancel");
			popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel> ().GetText ("ui_ok");
			popup.okCallback = () => {
				// OK blocks input, pops one letter ID and calls the server. Success queues a
				// matching bird and failure shows the error popup, and the blocker is hidden in
				// both cases.
				ShowActivityBlocker();
				string localID = Model.ModelManager.GetData<Model.MatchModel>().PopID(Model.MatchingType.Letter);
				this._gameModel.CallBird(localID, (Network.CallBirdResponseData res) => {
					HideActivityBlocker();
					this._gameModel.QueueMatchingBird();
				}, (long code) => {
					HideActivityBlocker();
					ShowNetworkErrorPopup(code);
				});
			};
		} else {
			popup.Message = Model.ModelManager.GetData<Model.UserModel>().GetText ("ui_birdpopup_noletter");
			popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel> ().GetText ("ui_ok");
		}

		ShowPopup (popup);
	}

	/// <summary>
	/// Leaving Home hides the HUD and entering Home shows it. WriteLetter opens the editor and
	/// Sekkyou opens the post popup for the reading letter. The scene is recorded last, so it still
	/// holds the old value while those views open.
	/// </summary>
	public void SetCurrentScene(GameScene scene)
	{
		if (_activeScene == scene)
		{
			return;
		}

		GameScene lastScene = _activeScene;
		switch (lastScene)
		{
		case GameScene.Home:
			mainHudView.Hide ();
			break;

		case GameScene.WriteLetter:
			break;

		default: break;
		}

		switch (scene)
		{
		case GameScene.Home:
			mainHudView.Show ();
			break;

		case GameScene.WriteLetter:
			letterEditController.Show ();
			break;

		case GameScene.Sekkyou:
			ShowSekkyoPostPopup(this._gameModel.ReadingLetter);
			break;

		default: break;
		}

		_activeScene = scene;
	}

	/// <summary>
	/// This chains the post popup, the ojisan reading the comments, a confirm popup and then the
	/// send. A post that returns success false simply closes.
	/// </summary>
	public void ShowSekkyoPostPopup(Model.Letter letter)
	{
		_popupCount++;
		sekkyouPostController.Show (letter, (bool success, string[] comments) => {
			_popupCount--;
			if (success)
			{
				ojisanController.Talk(comments, () => {
					ShowSekkyoConfirmPopup(() => {
						Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel> ();
						// On confirm the letter receives the comments, current background, avatar
						// and full nickname before it is sent.
						letter.Comments = comments;
						letter.BG = Model.ModelManager.GetData<Model.UserModel>().CurrentBG;
						letter.Avatar = userModel.CurrentAvatar;
						letter.OjisanName = userModel.FullNickname;

						ShowActivityBlocker();
						SendSekkyo(letter, () => {
							HideActivityBlocker();
							ShowSekkyoReactionPopup(false, letter, userModel.CurrentBG, userModel.CurrentAvatar);
							notificationManager.SetClaimLocalNotification();
						});
					}, () => {
						// Edit keeps the typed comments and reopens the post popup with them.
						letter.Comments = comments;
						ShowSekkyoPostPopup(letter);
					});
				});
			}
		});
	}

	public void ShowSekkyoConfirmPopup(Action okAction, Action cancelAction)
	{
		PopupModel popup = new PopupModel ();
		popup.okCallback = okAction;
		popup.cancelCallback = cancelAction;
		popup.Message = Model.ModelManager.GetData<Model.UserModel>().GetText("ui_sekkyo_confirm");
		popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText("ui_ok");
		popup.LeftButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText("ui_edit");
		ShowPopup (popup);
	}

	public void SendSekkyo(Model.Letter letter, Action okCallback)
	{
		// The counter stays raised for the whole request, so ojisan actions and pickup wait for
		// the server's answer either way.
		_popupCount++;
		this._gameModel.Lecture(letter.LetterID, letter.Comments, (Network.ReplyLetterResponseData res) => {
			_popupCount--;
			HideActivityBlocker();
			okCallback();
		}, (long code) => {
			_popupCount--;
			HideActivityBlocker();
			ShowNetworkErrorPopup(code);
		});
	}

	public void ShowSekkyoReactionPopup(bool isReply, Model.Letter letter, int bg, int avatar, Action callback=null)
	{
		_popupCount++;
		sekkyouReactionController.Show (isReply, letter, bg, avatar, () => {
			_popupCount--;
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void ShowNameChangePopup(Action callback=null)
	{
		_popupCount++;
		nameChangeController.Show (() => {
			_popupCount--;
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Code 0 has its own message, 400 to 499 use the 4xx message, and every other code uses the
	/// 5xx message. For example, 404 gives 4xx and 302 gives 5xx.
	/// </summary>
	public void ShowNetworkErrorPopup(long errorCode)
	{
		string mes;
		if (errorCode == 0)
		{
			mes = "ui_network_error_message_0";
		}
		else if (errorCode >= 400 && errorCode < 500)
		{
			mes = "ui_network_error_message_4xx";
		}
		else
		{
			mes = "ui_network_error_message_5xx";
		}

		ShowMessagePopup (Model.ModelManager.GetData<Model.UserModel>().GetText(mes));
	}

	public void ShowMessagePopup(string message, Action okAction=null, Action cancelAction=null)
	{
		PopupModel popup = new PopupModel ();
		popup.okCallback = okAction;
		popup.cancelCallback = cancelAction;
		popup.Message = message;
		popup.RightButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText("ui_ok");
		// A Cancel button is added only when okAction is given. Otherwise the popup offers just
		// OK.
		if (okAction != null)
		{
			popup.LeftButtonText = Model.ModelManager.GetData<Model.UserModel>().GetText("ui_cancel");
		}
		ShowPopup (popup);
	}

	public void ShowPopup(PopupModel popupModel)
	{
		// Every standard popup reuses this one controller, and its model is replaced before each
		// show.
		StandardPopupController popup = standardPopup.GetComponent<StandardPopupController> ();
		popup.SetModel (popupModel);

		_popupCount++;
		popup.Show (() => {
			_popupCount--;
		});
	}

	public void ShowActivityBlocker()
	{
		_isActivityBlockerVisible = true;
		activityBlocker.SetActive(true);
	}

	public void HideActivityBlocker()
	{
		_isActivityBlockerVisible = false;
		activityBlocker.SetActive(false);
	}

	public void SekkyouLeter()
	{
		// With no comments, the ojisan says a line and then switches to the Sekkyou scene, which
		// opens the post popup.
		if (this._gameModel.ReadingLetter.Comments == null || this._gameModel.ReadingLetter.Comments.Length == 0)
		{
			ojisanController.Talk (new string[]{ Model.ModelManager.GetData<Model.UserModel> ().GetText("no_letter_sekkyo_message") }, () => {
				SetCurrentScene (GameScene.Sekkyou);
			});
		}
		else
		{
			// Otherwise the HUD is hidden and the counter raised while the ojisan reads the
			// comments and the feedback popup runs. Both are restored when that popup closes.
			_popupCount++;
			mainHudView.SetUIVisible(false);
			Model.Letter readingLetter = this._gameModel.ReadingLetter;
			ojisanController.Talk (readingLetter.Comments, () => {
				sekkyouFeedbackController.Show(readingLetter, () => {
					mainHudView.SetUIVisible(true);
					_popupCount--;
				});
			});
		}
	}

	/// <summary>
	/// This sets fixed rewards of 5 XP and 10 HC on the game model.
	/// </summary>
	public void DebugAddRewards()
	{
		Model.Rewards rewards = new Model.Rewards();
		rewards.XP = 5;
		rewards.HC = 10;
		this._gameModel.SetRewards (rewards);
	}

	public void ShowShopPopup()
	{
		_popupCount++;
		shopPopup.GetComponent<ShopPopupController> ().Show (() => {
			_popupCount--;
		});
	}

	public void ShowGameShopPopup()
	{
		_popupCount++;
		gameShopPopup.GetComponent<GameShopPopupController> ().Show (() => {
			_popupCount--;
		});
	}

	public void ShowRankingPopup()
	{
		_popupCount++;
		this.rankingPopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowUserSupportPopup(string message, string inputData)
	{
		_popupCount++;
		this._userSupportPopupController.Show (message, inputData, () => {
			_popupCount--;
		});
	}

#endregion

#region Button Handlers
	public void ProfileClicked()
	{
		_popupCount++;
		profileController.Show (() => {
			_popupCount--;
		});
	}

	public void ClaimClicked(Model.Letter letter, Model.Rewards rewards)
	{
		_popupCount++;
		claimResultController.Show (letter, rewards, () => {
			_popupCount--;
			// SetClaimLocalNotification is called only after the claim result closes.
			notificationManager.SetClaimLocalNotification();
		});
	}

	public void LoveLetterClicked()
	{
		_popupCount++;
		pendingLecturesController.Show (() => {
			_popupCount--;
		});
	}

	public void SettingsClicked()
	{
		_popupCount++;
		settingPopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowNotifiationPopup()
	{
		_popupCount++;
		notificationPopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowDataTransferPopup()
	{
		_popupCount++;
		dataTransferPopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowHelp()
	{
		_popupCount++;
		helpPopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowLanguagePopup()
	{
		_popupCount++;
		languagePopupController.Show (() => {
			_popupCount--;
		});
	}

	public void ShowLetterSentPopup(Model.Letter letter)
	{
		_popupCount++;
		letterSentPopupController.Show (letter, () => {
			_popupCount--;
		});
	}

	public void ShowNewsPopup(Model.NewsItem newsItem)
	{
		_popupCount++;
		linkPopupController.Show (newsItem, () => {
			_popupCount--;
		});
	}

	public void ShowReportPopup(Model.Letter letter, Action okCallback)
	{
		// Unlike the other popups, this one leaves _popupCount unchanged, so it does not block
		// ojisan actions.
		reportPopupController.Show (letter, okCallback, () => {
		});
	}
#endregion

#region Event Handlers
	private void onRewardReceived(Model.Rewards rewards)
	{
		// The level-up popup opens only when the rewards carry positive HC.
		if (rewards.HC > 0) {
			_popupCount++;
			levelUpPopupController.Show (rewards, () => {
				_popupCount--;
			});
		}
	}

	private void onShowNews(Model.NewsItem newsItem)
	{
		ShowNewsPopup (newsItem);
	}

	private void onShowAdsNews()
	{
		// Input is blocked while the interstitial runs. On success the ojisan speaks an available
		// Interstitial conversation, and mini boost mode starts when the talk ends.
		ShowActivityBlocker();
		adsManager.ShowInterstitial((bool success) => {
			HideActivityBlocker();
			if(success) {
				Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();
				Model.ConversationData data = Model.ModelManager.GetData<Model.MasterData> ().GetAnyAvailableConversation(Model.ConversationType.Interstitial, userModel);
				ojisanController.Talk(userModel.GetConversationMessages(data.ID), () => {
					this._gameModel.ActivateMiniBoostMode();
				});
			}
		});
	}

	private bool isHomeSceneActive()
	{
		return false;
	}

	/// <summary>
	/// This runs on each user state update. Skins are skipped until StartGame has fetched
	/// GameSkins, but the BGM volume is always applied.
	/// </summary>
	private void updateUser()
	{
		Model.UserModel userModel = Model.ModelManager.GetData<Model.UserModel>();
		if(_gameSkins != null) {
			_gameSkins.SetBackground(userModel.CurrentBG);
			_gameSkins.SetSkin(userModel.CurrentAvatar);
		}

		_audioDictionary.GetAudio("bgm").volume = userModel.GetBGMVolume();
	}

	public void PauseBGM()
	{
		_audioDictionary.GetAudio("bgm").Pause();
	}

	public void ResumeBGM()
	{
		_audioDictionary.GetAudio("bgm").UnPause();
	}
#endregion
}

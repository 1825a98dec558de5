/*
 * Chooses the next OjisanAction in two steps. PlanAction runs pickAction, a fixed-priority check
 * over GameModel, UserModel and ConfigModel state, and stores the chosen ActionType. DecideAction
 * later consumes that plan, performs its side effects (claiming letters, rewards or daily news,
 * marking news read, pooling a cigarette) and wraps the result in an OjisanAction subclass with
 * its payload. HasPlan reports a pending non-idle plan and SetAction can overwrite it. Update must
 * run each frame so the ads timer advances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// Carries only the ActionType; each subclass below fixes its type in the constructor and adds
    /// the payload that DecideAction fills.
    /// </summary>
    public class OjisanAction
    {
        public ActionType Type;

        public OjisanAction(ActionType type)
        {
            Type = type;
        }
    }

    public class StoryOjisanAction : OjisanAction
    {
        public bool IsMainStory;
        public List<StoryItem> StoryItems;

        public StoryOjisanAction(List<StoryItem> items, bool isMainStory)
            : base(ActionType.Story)
        {
            IsMainStory = isMainStory;
            StoryItems = items;
        }
    }

    public class CigaretteOjisanAction : OjisanAction
    {
        public Cigarette Cigarette;

        public CigaretteOjisanAction(Cigarette cigarette)
            : base(ActionType.ThrowCigarette)
        {
            Cigarette = cigarette;
        }
    }

    public class ConversationOjisanAction : OjisanAction
    {
        public string[] Texts;

        public ConversationOjisanAction(string[] texts)
            : base(ActionType.Conversation)
        {
            Texts = texts;
        }
    }

    public class RewardsOjisanAction : OjisanAction
    {
        public Rewards Rewards;

        public RewardsOjisanAction(Rewards rewards)
            : base(ActionType.ClaimRewards)
        {
            Rewards = rewards;
        }
    }

    public class NewsOjisanAction : OjisanAction
    {
        public NewsItem NewsItem;

        public NewsOjisanAction(NewsItem item)
            : base(ActionType.News)
        {
            NewsItem = item;
        }
    }

    public class LetterOjisanAction : OjisanAction
    {
        public Letter Letter;

        public LetterOjisanAction(Letter letter)
            : base(ActionType.RepliedLetterBird)
        {
            Letter = letter;
        }
    }

    public class OjisanAI
    {
        public const int GoodCigaretteChance = 10;

        GameModel _gameModel;
        /// <summary>
        /// Pending plan; DecideAction resets it to Idle after reading it, and HasPlan treats Idle
        /// as no plan.
        /// </summary>
        ActionType _nextAction;
        /// <summary>
        /// ServerTime.Now() at the last news choice; this and the match-letter check time both
        /// start at 0, so the first interval check measures from 0 to now.
        /// </summary>
        long _newsCheckedTime;
        /// <summary>
        /// Seconds since ads were last chosen, advanced in Update and reset to 0 in pickAction;
        /// starting at AdsInterval lets the timer part of canShowAds pass once Update adds any
        /// positive time.
        /// </summary>
        float _adsTimer;
        long _matchLetterCheckedTime;

        public OjisanAI(GameModel gameModel)
        {
            _gameModel = gameModel;
            ConfigModel configData = ModelManager.GetData<ConfigModel>();
            _adsTimer = configData.AdsInterval;
        }

        public OjisanAction DecideAction()
        {
            UserModel userData = ModelManager.GetData<UserModel>();
            // Reading then clearing the plan delivers each planned action once; a second call with
            // no new plan falls to the bare Idle action at the end.
            ActionType actionType = _nextAction;
            _nextAction = ActionType.Idle;

            switch (actionType) {
                case ActionType.Conversation:
                    ConversationData[] conversations
                        = ModelManager.GetData<MasterData>().
                            GetAvailableConversations(ConversationType.Random, ModelManager.GetData<UserModel>());
                    // int Random.Range excludes its upper bound, so the pick is uniform over
                    // indexes 0..Length-1 of the currently available Random conversations.
                    int conversationIndex
                        = Random.Range(0, conversations.Length);
                    ConversationData conversation
                        = conversations[conversationIndex];

                    return new ConversationOjisanAction(ModelManager.GetData<UserModel>().GetConversationMessages(conversation.ID));
                    
                case ActionType.ThrowCigarette:
                    return decideThrowAction();

                case ActionType.MatchedLetterBird:
                    // Letters are claimed here, when the action runs, not when pickAction chose
                    // it; the three letter cases differ only in LetterType.
                    _gameModel.ClaimLetter(LetterType.Matched);
                    return new OjisanAction(actionType);

                case ActionType.MatchingLetterBird:
                    _gameModel.ClaimLetter(LetterType.Matching);
                    return new OjisanAction(actionType);

                case ActionType.RepliedLetterBird:
                    _gameModel.ClaimLetter(LetterType.Replied);
                    return new OjisanAction(actionType);

                case ActionType.ClaimRewards:
                    Rewards rewards = _gameModel.ClaimRewards();
                    return new RewardsOjisanAction(rewards);

                case ActionType.News:
                    NewsItem item = _gameModel.GetActiveNewsItem();

                    if (item.Data != null) {
                        _gameModel.MarkNewsRead(item.Data.Id);
                    }

                    return new NewsOjisanAction(item);

                case ActionType.DailyNews:
                    DailyNews dailyNews = _gameModel.ClaimDailyNews();
                    List<StoryItem> items = new List<StoryItem>();

                    foreach (string message in dailyNews.Messages) {
                        items.Add(new StoryItem(1, StoryActionType.Talk, message, string.Empty, string.Empty));
                    }
                        
                    return new StoryOjisanAction(items, false);

                case ActionType.Story:
                    List<StoryItem> storyItems = ModelManager.GetData<MasterData>().GetStoryItems(userData.NextStoryID, userData);
                    return new StoryOjisanAction(storyItems, true);

            }

            // Idle, PokiPoki, Smoke, AdsNews and any other type without a case come back as a bare
            // OjisanAction with no payload.
            return new OjisanAction(actionType);
        }

        public void PlanAction()
        {
            _nextAction = pickAction();
        }

        /// <summary>
        /// All three gates must pass: install age of at least 180 in ElapsedSinceInstall's units,
        /// launch age of at least a delay drawn fresh on every call, and more than NewsInterval
        /// since news was last chosen.
        /// </summary>
        bool canShowNews()
        {
            ConfigModel configData = ModelManager.GetData<ConfigModel>();
            UserModel userData = ModelManager.GetData<UserModel>();

            if (userData.ElapsedSinceInstall() < 180) {
                return false;
            }

            if (_gameModel.ElapsedTimeSinceLaunch() < Random.Range(0, configData.NewsDelay)) {
                return false;
            }

            return (ServerTime.Now() - _newsCheckedTime) > ModelManager.GetData<ConfigModel>().NewsInterval;
        }

        /// <summary>
        /// Ads need ads-block off, install age of at least AdsInterval, launch age of at least 15
        /// plus a fresh random part of AdsDelay, a loaded interstitial, and _adsTimer strictly
        /// above AdsInterval.
        /// </summary>
        bool canShowAds()
        {
            UserModel userData = ModelManager.GetData<UserModel>();

            if (userData.IsAdsBlockEnabled()) {
                return false;
            }

            ConfigModel configData = ModelManager.GetData<ConfigModel>();
            

            if (userData.ElapsedSinceInstall() < ModelManager.GetData<ConfigModel>().AdsInterval) {
                return false;
            }

            if (_gameModel.ElapsedTimeSinceLaunch() < 15 + Random.Range(0, configData.AdsDelay)) {
                return false;
            }

            return _gameModel.IsInterstitialLoaded() && (_adsTimer > configData.AdsInterval);
        }

        /// <summary>
        /// Same shape as canShowAds with RewardsInterval, a base of 10 plus a random part of
        /// RewardsDelay, and CanCheckVideoRewards as the last gate.
        /// </summary>
        bool canShowRewards()
        {
            ConfigModel configData = ModelManager.GetData<ConfigModel>();
            UserModel userData = ModelManager.GetData<UserModel>();

            if (userData.ElapsedSinceInstall() < ModelManager.GetData<ConfigModel>().RewardsInterval) {
                return false;
            }

            if (_gameModel.ElapsedTimeSinceLaunch() < 10 + Random.Range(0, configData.RewardsDelay)) {
                return false;
            }

            return _gameModel.CanCheckVideoRewards();
        }

        /// <summary>
        /// Needs a Matched letter waiting and more than MatchLetterInterval since pickAction last
        /// chose one.
        /// </summary>
        bool canShowMatchLetter()
        {
            ConfigModel configData = ModelManager.GetData<ConfigModel>();

            return _gameModel.HasLetter(LetterType.Matched) && (ServerTime.Now() - _matchLetterCheckedTime) > configData.MatchLetterInterval;
        }

        /// <summary>
        /// Weighted pick over the configured action weights: sum them, draw 0..total-1, then
        /// subtract weights in enumeration order until the draw goes negative. With idle 2, smoke
        /// 3, cigarette 5 and a draw of 4: 4-2=2, 2-3=-1, so smoke.
        /// </summary>
        string RandomActionType()
        {
            ConfigModel configData = ModelManager.GetData<ConfigModel>();
            Dictionary<string, int> actions = configData.OjisanActions;
            int totalRatio = 0;

            foreach (KeyValuePair<string, int> kvp in actions) {
                totalRatio += kvp.Value;
            }

            int random = Random.Range(0, totalRatio);

            foreach (KeyValuePair<string, int> kvp in actions) {
                random -= kvp.Value;

                if (random < 0) {
                    return kvp.Key;
                }
            }

            // Reached when no subtraction goes negative, e.g. all weights 0: Random.Range(0, 0)
            // returns 0 and 0-0 never drops below zero.
            return "idle";
        }

        /// <summary>
        /// Priority order, first match wins: boost, matching letter, rewards when flagged to go
        /// first, replied letter, rewards, daily news, story, then the weighted random action, then
        /// news, ads and cigarettes as fallbacks before Idle.
        /// </summary>
        ActionType pickAction()
        {
            if (_gameModel.IsBoostActivated()) {
                return ActionType.ThrowCigarette;
            }

            if (canShowRewards()) {
                // A side effect, not a return: selection continues, so the reward checks below run
                // after any preparation.
                _gameModel.PrepareRewards();
            }

            if (_gameModel.HasLetter(LetterType.Matching)) {
                return ActionType.MatchingLetterBird;
            }
            
            if (_gameModel.ShouldClaimRewardsFirst() && _gameModel.HasRewards()) {
                return ActionType.ClaimRewards;
            }

            if (_gameModel.HasLetter(LetterType.Replied)) {
                // Sets the flag read two checks above, so a later pick with rewards ready returns
                // ClaimRewards ahead of another replied letter.
                _gameModel.SetShouldClaimRewardsFirst();
                return ActionType.RepliedLetterBird;
            }

            if (_gameModel.HasRewards()) {
                return ActionType.ClaimRewards;
            }

            if (_gameModel.HasDailyNews()) {
                return ActionType.DailyNews;
            }

            UserModel userData = ModelManager.GetData<UserModel>();

            if (userData.CanPlayNextStory()) {
                return ActionType.Story;
            }

            string randomAction = RandomActionType();

            // Unrecognised keys, and matchLetter or cigarette when their condition fails, leave
            // the switch and fall through to the news, ads and cigarette fallbacks.
            switch (randomAction) {
                case "idle":
                    return ActionType.Idle;

                case "pokipoki":
                    return ActionType.PokiPoki;

                case "smoke":
                    return ActionType.Smoke;

                case "matchLetter":
                    if (canShowMatchLetter()) {
                        _matchLetterCheckedTime = ServerTime.Now();
                        return ActionType.MatchedLetterBird;
                    }

                    break;

                case "conversation":
                    return ActionType.Conversation;

                case "cigarette":
                    if (_gameModel.CanAddCigarettes()) {
                        return ActionType.ThrowCigarette;
                    }

                    break;
            }

            if (canShowNews()) {
                NewsItem item = _gameModel.GetActiveNewsItem();

                if (item != null) {
                    // The timestamp is taken at choice time, starting the NewsInterval wait;
                    // DecideAction fetches the active item again.
                    _newsCheckedTime = ServerTime.Now();
                    return ActionType.News;
                }
            }

            if (canShowAds()) {
                // Resetting here makes the next ad wait a full AdsInterval of Update time.
                _adsTimer = 0f;
                return ActionType.AdsNews;
            }

            if (_gameModel.CanAddCigarettes()) {
                return ActionType.ThrowCigarette;
            }

            return ActionType.Idle;
        }

        public bool HasPlan()
        {
            return (_nextAction != ActionType.Idle);
        }

        /// <summary>
        /// Always makes a Good cigarette, adds it to the game model's pool and returns that same
        /// object in the action.
        /// </summary>
        OjisanAction decideThrowAction()
        {
            Cigarette cigarette = new Cigarette(CigaretteType.Good);
            _gameModel.AddCigaretteToPool(cigarette);

            return new CigaretteOjisanAction(cigarette);
        }

        /// <summary>
        /// Overwrites any plan from PlanAction; the next DecideAction consumes it.
        /// </summary>
        public void SetAction(ActionType actionType)
        {
            _nextAction = actionType;
        }

        public void Update()
        {
            // Time.deltaTime is seconds since the last frame, so _adsTimer counts seconds while
            // Update is being called.
            _adsTimer += Time.deltaTime;
        }
    }
}

/*
 * Gates features behind first-use tutorials and plays the opening conversation. Start builds a
 * table from tutorial name to flag, conversation ID and feature action. It then either runs the
 * tutorial intro (three lines, the name change popup, then three lines addressing the player by
 * nickname) or, when a welcome message is due, plays a welcome conversation that may be followed
 * by an interstitial ad. CheckTutorial looks up a name: if its flag is already set, it runs the
 * action at once; otherwise it plays the tutorial conversation, sets the flag, then runs the
 * action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class TutorialController : MonoBehaviour
{
    [SerializeField] private OjisanController ojisanController;
    [SerializeField] private MainController mainController;
    [SerializeField] private AdsManager adsManager;

    /// <summary>
    /// Flag marks the tutorial as seen, ConversationID is the talk shown the first time, and Func
    /// opens the feature.
    /// </summary>
    private struct TutorialDesc
    {
        public TutorialFlag Flag;
        public int ConversationID;
        public System.Action Func;

        public TutorialDesc(TutorialFlag flag, int conversationID, System.Action func)
        {
            Flag = flag;
            ConversationID = conversationID;
            Func = func;
        }
    }

    private Dictionary<string, TutorialDesc> tutorialDescs;

    private void Start()
    {
        
        // Built in Start, so CheckTutorial must not be called before Start has run.
        tutorialDescs = new Dictionary<string, TutorialDesc>{
            { "lecture",new TutorialDesc(TutorialFlag.Lecture,4001,()=>{
                mainController.CallBird();
            }) },
            { "letter",new TutorialDesc(TutorialFlag.Letter,4002,()=>{
                mainController.WriteLetter();
            }) },
            { "gameshop",new TutorialDesc(TutorialFlag.GameShop,4003,()=>{
                mainController.ShowGameShopPopup();
            }) },
            { "claim",new TutorialDesc(TutorialFlag.Claim,4005,()=>{
                mainController.LoveLetterClicked();
            }) },
            { "ranking",new TutorialDesc(TutorialFlag.Ranking,4004,()=>{
                mainController.ShowRankingPopup();
            }) },
            { "profile",new TutorialDesc(TutorialFlag.Profile,4006,()=>{
                mainController.ProfileClicked();
                
            }) },
            { "settings",new TutorialDesc(TutorialFlag.Settings,4007,()=>{
                mainController.SettingsClicked();

            }) },
            { "shop",new TutorialDesc(TutorialFlag.Shop,4008,()=>{
                mainController.ShowShopPopup();

            }) },
        };

        UserModel userModel = ModelManager.GetData<UserModel>();
    
        //チュートリアル中は適当にオジサン会話をする
        if (userModel.IsTutorialActive)
        {
            // Read now but formatted after the name popup closes, so {0} takes the nickname the
            // player has just chosen.
            string nameCallText = userModel.GetText("tutorial_message_2_1");

            ojisanController.Talk(new string[]{
                userModel.GetText("tutorial_message_1_1"),
                userModel.GetText("tutorial_message_1_2"),
                userModel.GetText("tutorial_message_1_3")

            }, () => {
                mainController.ShowNameChangePopup(()=> {
                    ojisanController.Talk(new string[] { string.Format(nameCallText,userModel.FullNickname), userModel.GetText("tutorial_message_2_2"), userModel.GetText("tutorial_message_2_3") }, null);
                });
            });        
        }
        else if(mainController.GameModel.HasWelcomeMessage())
        {
            ConversationData data = Model.ModelManager.GetData<Model.MasterData>().GetAnyAvailableConversation(ConversationType.Welcome, userModel);
            ojisanController.Talk(userModel.GetConversationMessages(data.ID), () =>
            {
                ConfigModel configModel = ModelManager.GetData<ConfigModel>();
                // BootupInterstitialRate works as a percentage. Random.Range(0, 100) gives 0 to
                // 99, so a rate of 30 shows the ad for 30 of the 100 values; 0 never shows it and
                // 100 or more always does.
                int rate = configModel.BootupInterstitialRate;

                int random = UnityEngine.Random.Range(0, 100);

                if (random < rate)
                {
                    mainController.ShowActivityBlocker();

                    adsManager.ShowInterstitial((success) =>
                    {
                        // The blocker is removed whether or not the ad succeeded; only a
                        // successful ad leads to the follow-up talk and mini boost mode.
                        mainController.HideActivityBlocker();

                        if (success)
                        {
                            ConversationData interstitialData = Model.ModelManager.GetData<Model.MasterData>().GetAnyAvailableConversation(ConversationType.Interstitial, userModel);

                            ojisanController.Talk(userModel.GetConversationMessages(interstitialData.ID), () =>
                            {
                                mainController.GameModel.ActivateMiniBoostMode();
                            });

                        }
                    });
                }
            });
        }
    }
    
    public void CheckTutorial(string tutorialName)
    {
        // Indexing throws KeyNotFoundException for a name not in the table.
        var desc = tutorialDescs[tutorialName];

        UserModel userModel = ModelManager.GetData<UserModel>();

        if (userModel.IsTutorialFlagON(desc.Flag))
        {
            desc.Func.Invoke();

        }
        else
        {
            //tutorialに表示する
            ojisanController.Talk(userModel.GetConversationMessages(desc.ConversationID), () =>
            {
                // The flag is set only once the conversation has finished, and then the feature
                // opens.
                userModel.SetTutorialFlagON(desc.Flag);
                desc.Func.Invoke();
            });
        }
    }
}

using System.IO;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Section E: claiming the results of my lectures.</summary>
    public class ClaimTests
    {
        /// <summary>A level-1 player opened from the link of Taro's letter lectures it; the
        /// pending lecture is then on the device.</summary>
        static Game Lectured(string server, object config)
        {
            // Config goes in before the player is made, since the first launch reads it.
            Game.Quiet(changes: config, server: server);
            // xp 0 makes a level-1 player. Taro's letter L1 is seeded, and the link starts the
            // game on it by itself.
            var me = Game.Player(server, 0, seed: (state, id) => Game.Letter(state, "L1", "U1"), link: "https://stand-in.app.link/?type=letter&id=L1");
            me.Until("[LetterReadController]", touch: false);
            // Reads the letter, posts "Stand tall." as the lecture, confirms, and closes the
            // reaction it plays.
            me.Run("tap LetterReadController.Next\nwait 2\ntouch\nwait 0.5\ntype SekkyouPostController._uiInput Stand tall.\n" +
                "tap SekkyouPostController.SekkyouButtonClicked\nwait 2\ntouch\nwait 0.5\ntap StandardPopupController.Ok\n" +
                "wait 1\ntap SekkyouReactionController.Close\nwait 0.5");
            return me;
        }

        /// <summary>Opens the pending list (its tutorial talk heard) and returns the screen.</summary>
        static string OpenPending(Game me) => me.Run("tap TutorialController.CheckTutorial claim") + me.Listen() + me.Screen();

        /// <summary>
        /// The state must hold exactly one lecture; Single throws otherwise.
        /// </summary>
        static void EditLecture(string server, System.Action<JObject> edit) =>
            Game.EditState(server, state => edit((JObject)state["lectures"].Values().Single()));

        [Fact]
        public void PendingLectureShowsTheLoveLetterAndATimerThenTheClaimButtonAndBadge()
        {
            var server = Game.NewFolder();
            // With a 60 s claim time, the lecture is pending with a timer at first and claimable
            // about a minute later.
            var me = Lectured(server, new { claimTime = 60 });
            var screen = me.Screen();
            Assert.Contains("button TutorialController.CheckTutorial claim", screen);
            // No badge count is shown until something is claimable.
            Assert.DoesNotContain("text Count", screen);
            // Its reminder follows the claim notification toggle.
            me.Run("tap TutorialController.CheckTutorial settings");
            me.Listen();
            // With the claim toggle off, the reminder with id 200 is not scheduled.
            Assert.DoesNotContain("\nnotification 200 ", me.Run("tap SettingPopupController.OnNotificationClicked\nwait 0.3\ntoggle NotificationPopupController.claimNotificationToggle off\nscreen"));
            Assert.Contains("\nnotification 200 in", me.Run("toggle NotificationPopupController.claimNotificationToggle on\nscreen"));
            me.Run("tap NotificationPopupController.Close\ntap SettingPopupController.Close\nwait 0.5");

            screen = OpenPending(me);
            Assert.Contains("text _messageText \"Dear ojisan\"", screen);
            // Under a minute left shows as "0h 0m ", matched as a prefix of the timer text.
            Assert.Contains($"text _timerText \"{string.Format(Game.Text("ui_claim_timer"), "0h 0m ")}", screen);
            Assert.DoesNotContain("PendingLectureCell.OnClaimClicked", screen);

            // Waits up to 90 s for the badge, a margin over the 60 s claim time.
            me.Until("text Count \"1\"", 90, touch: false);
            screen = me.Screen();
            Assert.Contains("button PendingLectureCell.OnClaimClicked", screen);
            Assert.DoesNotContain("_timerText", screen);
        }

        [Fact]
        public void ClaimShowsTheResultThenTheOjisanTakesTheHeartsAndALevelUpBringsHC()
        {
            var server = Game.NewFolder();
            // A 1 s claim time makes the lecture claimable almost at once.
            var me = Lectured(server, new { claimTime = 1 });
            // The feedback counts are set on the server before the claim reads them.
            EditLecture(server, lecture => lecture["feedback"] = JObject.FromObject(new { reply = 3, bad = 2, ok = 1, good = 1, great = 1 }));

            OpenPending(me);
            var screen = me.Run("tap PendingLectureCell.OnClaimClicked\nwait 1\nscreen");
            Assert.DoesNotContain("[PendingLecturesController]", screen);
            Assert.Contains("[ClaimResultController]", screen);
            Assert.Contains($"text letterNameText \"{string.Format(Game.Text("ui_from_user"), "Taro")}\"", screen);
            Assert.Contains("image MainHeart2 ui/onSprite", screen);
            Assert.Contains("image MainHeart3 ui/offSprite", screen);
            Assert.Contains("image AudienceHeart2 ui/onSprite", screen);
            Assert.Contains("image AudienceHeart3 ui/offSprite", screen);
            Assert.Contains("text badCount \"2\"", screen);
            Assert.Contains("text greatCount \"1\"", screen);
            Assert.Contains("image faceImage ui/face3", screen);
            // After the claim, nothing is pending, so the claim button and its badge are gone.
            Assert.DoesNotContain("button TutorialController.CheckTutorial claim", screen);
            Assert.DoesNotContain("text Count", screen);

            screen = me.Run("tap ClaimResultController.Close\nwait 2\nscreen");
            Assert.Contains("ojisan: receiving_love", screen);
            me.Until("[LevelUpPopupController]", touch: false);
            screen = me.Screen();
            Assert.Contains("text _levelText \"2\"", screen);
            Assert.Contains("text _level \"2\"", screen);
            Assert.Contains($"text _titleText \"{Game.Text("name_2")}\"", screen);
            // Reaching level 2 awards 10 HC.
            Assert.Contains("text _rewardCountText \"10\"", screen);
            var player = Game.State(server)["players"].Values().Single();
            // xp 6 is past the 5 at which level 2 begins.
            Assert.Equal(6, (int)player["xp"]);
        }

        [Fact]
        public void AClaimRefusedKeepsTheEntryAndAServerErrorDropsIt()
        {
            var server = Game.NewFolder();
            var me = Lectured(server, new { claimTime = 1 });
            // An already-claimed lecture is refused with a 4xx, and the entry stays claimable.
            EditLecture(server, lecture => lecture["claimedAt"] = 1);

            OpenPending(me);
            var screen = me.Run("tap PendingLectureCell.OnClaimClicked\nwait 1\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_4xx"), screen);
            screen = me.Run("tap StandardPopupController.Ok\nwait 0.5\nscreen");
            Assert.Contains("button PendingLectureCell.OnClaimClicked", screen);

            // Without the lecture the server fails with a 5xx, and the entry is dropped along with
            // the HUD button.
            Game.EditState(server, state => state["lectures"] = new JObject());
            screen = me.Run("tap PendingLectureCell.OnClaimClicked\nwait 1\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_5xx"), screen);
            screen = me.Run("tap StandardPopupController.Ok\nwait 0.5\nscreen");
            Assert.Contains("[PendingLecturesController]", screen);
            Assert.DoesNotContain("PendingLectureCell", screen);
            Assert.DoesNotContain("button TutorialController.CheckTutorial claim", screen);
        }

        [Fact]
        public void FromTheResultTheReactionPlaysAndTheGifIsSavedAndShared()
        {
            var server = Game.NewFolder();
            var me = Lectured(server, new { claimTime = 1 });
            OpenPending(me);
            me.Run("tap PendingLectureCell.OnClaimClicked\nwait 1");

            var screen = me.Run("tap ClaimResultController.OnShareClick\nwait 0.5\nscreen");
            Assert.Contains("[SekkyouReactionController]", screen);
            Assert.Contains("button SekkyouReactionController.OnReportClicked", screen);

            screen = me.Run("tap SekkyouReactionController.Close\ntap AnimePanel.TwitterShareClicked\nwait 0.5\nscreen");
            Assert.DoesNotContain("[SekkyouReactionController]", screen);
            Assert.Contains(Game.Text("ui_gif_save_success"), screen);
            Assert.Matches(@"saved to gallery: \S+\.gif", screen);

            screen = me.Run("tap StandardPopupController.Ok\nwait 0.5\ntap AnimePanel.CommonShareClicked\nscreen");
            Assert.Matches(@"shared: .* image/gif \S+SavedScreen\.gif", screen);
            // The shared gif is written, non-empty, into this device's data folder.
            Assert.True(new FileInfo(Path.Combine(me.Data, "SavedScreen.gif")).Length > 0);
        }
    }

    /// <summary>Rules of levels, claimable lectures and rewards.</summary>
    [Collection("Models")]
    public class ClaimRules
    {
        [Fact]
        public void LevelsAndTheXPBarAtTheLevelBounds()
        {
            var user = Models.Fresh();
            var config = ModelManager.GetData<ConfigModel>();
            // Level 1 is xp 0–4, level 2 is 5–14, level 9 ends at 299, and level 10 starts at 300
            // and is the cap, so xp 1000 is still level 10.
            Assert.Equal(new[] { 1, 1, 2, 2, 9, 10, 10, 10 }, new[] { 0, 4, 5, 14, 299, 300, 400, 1000 }.Select(config.GetLevel));
            // LevelToXP(n) is the xp at which level n ends. Below 1 it gives 0, and past 10 it
            // stays at 400.
            Assert.Equal(new[] { 0, 0, 5, 15, 300, 400, 400 }, new[] { -1, 0, 1, 2, 9, 10, 11 }.Select(config.LevelToXP));
            // The ratio is progress inside the level. xp 4 of level 1 (0–5) gives 0.8, xp 10 of
            // level 2 (5–15) gives 0.5, and 400 at the cap gives 1.
            Assert.Equal(new[] { 0f, 0.8f, 0f, 0.5f, 0f, 1f }, new[] { 0, 4, 5, 10, 300, 400 }.Select(user.CalcXPRatio));

            var nextLevel = new[] { 0, 4, 5, 15, 300, 400 }.Select(xp =>
            {
                user.UpdateRemoteData(new RemoteUserData { XP = xp });
                return user.NextLvXP();
            });
            // NextLvXP gives the xp still missing: 0→5, 4→1, 15→15 (level 3 ends at 30), 300→100,
            // and 0 at the cap.
            Assert.Equal(new[] { 5, 1, 10, 15, 100, 0 }, nextLevel);
        }

        [Fact]
        public void LecturesAreClaimableOnceClaimTimeHasPassedSinceTheReply()
        {
            var user = Models.Fresh();
            ModelManager.GetData<ConfigModel>().ClaimTime = 100;
            long now = ServerTime.Now();
            // With no lectures, the time till the first claimable lecture is 0.
            Assert.Equal(0, user.TimeTillFirstClaimableLecture());
            user.SentLecture(new Letter { LetterID = "due", RepliedAt = now - 100 });
            // A lecture replied exactly ClaimTime ago is already claimable.
            Assert.Equal(0, user.TimeTillFirstClaimableLecture());
            user.SentLecture(new Letter { LetterID = "later", RepliedAt = now - 50 });
            user.SentLecture(new Letter { LetterID = "soon", RepliedAt = now - 90 });

            Assert.Equal(new[] { "due" }, user.GetPendingClaimableLectures().Select(l => l.LetterID));
            // "soon" was replied 90 s ago, so 10 s remain; 9 allows for a second passing.
            Assert.InRange(user.TimeTillFirstClaimableLecture(), 9, 10);
        }

        [Fact]
        public void RewardsAreClaimedOnceAndAClaimAsksForThemFirst()
        {
            var game = Models.Seeded(state =>
            {
                Game.Letter(state, "L1", "U1");
                Game.Lecture(state, "L1", "me")["feedback"] = JObject.FromObject(new { reply = 2, ok = 1 });
            });
            // Empty rewards are not stored, and they do not overwrite the XP 4 set next.
            game.SetRewards(new Rewards());
            Assert.False(game.HasRewards());
            game.SetRewards(new Rewards { XP = 4 });
            game.SetRewards(new Rewards());
            Assert.Equal(4, game.ClaimRewards().XP);
            // Rewards are handed out once; a second claim gets null.
            Assert.Null(game.ClaimRewards());
            Assert.False(game.ShouldClaimRewardsFirst());

            bool claimed = false;
            // When the success callback runs, the claim's rewards are already stored and flagged
            // to be claimed first.
            game.ClaimLectureResult("L1", res => claimed = game.ShouldClaimRewardsFirst() && game.HasRewards(), code => { });
            // Lets the request and its answer run through.
            Models.Frames(4);
            Assert.True(claimed);
            // The lecture's result brings 3 xp.
            Assert.Equal(3, game.ClaimRewards().XP);
            Assert.False(game.ShouldClaimRewardsFirst());
            Assert.False(game.HasRewards());
        }
    }
}

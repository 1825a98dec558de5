using System;
using System.IO;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Section D: receiving lectures, on my letters (replies) and on others' (matched).</summary>
    public class ReplyTests
    {
        /// <summary>From the start to the feedback screen of a reply waiting on the server: the
        /// welcome, the bird, the reply line, the letter, the comments; returns what was seen.</summary>
        static string ReadTheReply(Game me)
        {
            var seen = me.Listen() + me.Run("wait 3");
            seen += me.Listen() + me.Screen();
            return seen + me.Run("tap LetterReadController.Next") + me.Listen() + me.Screen();
        }

        static JObject OnlyLecture(string server) =>
            (JObject)JObject.Parse(File.ReadAllText(Path.Combine(server, "state.json")))["lectures"].Values().Single();

        [Fact]
        public void AReplyToMyLetterComesWithTheSyncAndMyRatingIsCountedAsTheReply()
        {
            var server = Game.NewFolder();
            Seed.Quiet(server);
            var me = Seed.Player(server, (state, id) =>
            {
                Seed.Letter(state, "L1", id);
                Seed.Lecture(state, "L1", "U2", "Sit up straight.", "Eat your greens.");
            });
            var seen = ReadTheReply(me);
            Assert.Contains($"ojisan says: \"{Game.Text("reply_letter_ojisan_message")}\"", seen);
            Assert.Contains("bird: letter_bird skin=red", seen);
            Assert.Contains("[LetterReadController]", seen);
            Assert.Contains("text _mesasgeText \"Dear ojisan\"", seen);
            Assert.Contains("ojisan says: \"Sit up straight.\"", seen);
            Assert.Contains("ojisan says: \"Eat your greens.\"", seen);
            Assert.Contains("[SekkyouFeedbackController]", seen);
            Assert.Contains($"text _ojisanResultText \"{string.Format(Game.Text("ui_ojisan_result_title"), "Gonzo")}\"", seen);
            Assert.Contains("button SekkyouFeedbackController.Feedback 3\n", seen);

            var screen = me.Run("tap SekkyouFeedbackController.Feedback 2\nwait 1\nscreen");
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            var feedback = OnlyLecture(server)["feedback"];
            Assert.Equal(3, (int)feedback["reply"]);
            Assert.Equal(0, (int)feedback["good"]);
        }

        [Fact]
        public void AnotherPlayersLectureIsMatchedBroughtByTheBlueBirdAndRatedAsAudience()
        {
            var server = Game.NewFolder();
            Seed.Quiet(server, new { ojisanActions = new { idle = 0, matchLetter = 1 }, matchLetterInterval = 0 });
            var me = Seed.Player(server, (state, id) =>
            {
                Seed.Letter(state, "L1", "U1");
                Seed.Lecture(state, "L1", "U2", "Never give up.");
            });
            me.Listen();
            var screen = Seed.Until(me, "[LetterReadController]");
            Assert.Contains("bird: letter_bird skin=blue", screen);
            Assert.Contains("text _mesasgeText \"Dear ojisan\"", screen);
            Assert.DoesNotContain(Game.Text("reply_letter_ojisan_message"), screen);

            var heard = me.Run("tap LetterReadController.Next") + me.Listen();
            Assert.Contains("ojisan says: \"Never give up.\"", heard);
            screen = me.Run("tap SekkyouFeedbackController.Feedback 3\nwait 1\nscreen");
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            Assert.Contains("text _goodCigaretteCount \"25\"", screen);
            var feedback = OnlyLecture(server)["feedback"];
            Assert.Equal(1, (int)feedback["great"]);
            Assert.Equal(0, (int)feedback["reply"]);
        }

        [Fact]
        public void FromFeedbackShareShowsTheLectureReportSendsItsIdAndSuperLikeNeedsEnoughHC()
        {
            var server = Game.NewFolder();
            Seed.Quiet(server, new { superLikeCost = 31 });
            var me = Seed.Player(server, (state, id) =>
            {
                Seed.Letter(state, "L1", id);
                Seed.Lecture(state, "L1", "U2", "Sit up straight.");
            });
            var screen = ReadTheReply(me);
            Assert.Contains("button SekkyouFeedbackController.Feedback 3 (disabled)", screen);

            screen = me.Run("tap SekkyouFeedbackController.ShareClicked\nwait 0.5\nscreen");
            Assert.Contains("[SekkyouReactionController]", screen);
            Assert.DoesNotContain("SekkyouReactionController.OnReportClicked", screen);

            screen = me.Run("tap SekkyouReactionController.Close\ntap SekkyouFeedbackController.OnReportClicked\nwait 0.5\nscreen");
            Assert.Contains("button ReportPopupController.OnLetterClicked", screen);
            Assert.Contains("button ReportPopupController.OnBothClicked", screen);
            screen = me.Run("tap ReportPopupController.OnLectureClicked\nwait 1\nscreen");
            Assert.DoesNotContain("[ReportPopupController]", screen);
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            var report = JObject.Parse(File.ReadAllText(Path.Combine(server, "state.json")))["reports"].Single();
            Assert.Equal("lecture", (string)report["type"]);
            Assert.Equal("L1:U2", (string)report["id"]);
        }
    }

    /// <summary>Rules of issue 11: syncing and the letters it brings.</summary>
    [Collection("Models")]
    public class SyncRules
    {
        static void Seeds(JObject state)
        {
            Seed.Letter(state, "L1", "U1");
            Seed.Lecture(state, "L1", "U3", "On another's letter.");
            Seed.Letter(state, "L2", "me");
            Seed.Lecture(state, "L2", "U2", "On mine.");
            Seed.Lecture(state, "L2", "U4", "On mine too.");
        }

        [Fact]
        public void SyncAsksTheServerForWhatIsDueAndKeepsTheAnswersByType()
        {
            var game = Seed.Model(Seeds);
            var match = ModelManager.GetData<MatchModel>();
            bool done = false;
            game.Sync(false, false, false, true, false, () => done = true);
            Seed.Frames();
            Assert.False(done);
            Assert.False(game.HasDailyNews());

            game.Update();
            Seed.Frames();
            Assert.Equal(1, match.Count(MatchingType.Letter));
            Assert.Equal(1, match.Count(MatchingType.Lecture));
            Assert.True(game.HasLetter(LetterType.Replied));
            Assert.False(game.HasLetter(LetterType.Matched));
            Assert.True(game.HasDailyNews());

            game.Sync(false, false, false, false, true, () => done = true);
            Seed.Frames();
            Assert.True(done);
            Assert.Equal(0, match.Count(MatchingType.Lecture));
            Assert.True(match.IsLectureIDSeen("L1:U3"));
            Assert.True(game.HasLetter(LetterType.Matched));
        }

        [Fact]
        public void AFailedSyncHasResetTheTimersOfWhatItAskedAndLostThePoppedLectureID()
        {
            var game = Seed.Model(Seeds);
            var match = ModelManager.GetData<MatchModel>();
            match.SetLectureIDs(new[] { "L1:U3" });
            bool done = false;
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                game.Sync(true, false, true, false, true, () => done = true);
                Seed.Frames();
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            Assert.True(done);
            Assert.Equal(0, match.Count(MatchingType.Lecture));

            game.Update();
            Seed.Frames();
            Assert.Equal(1, match.Count(MatchingType.Letter));
            Assert.Equal(0, match.Count(MatchingType.Lecture));
            Assert.False(game.HasLetter(LetterType.Replied));
            Assert.False(game.HasLetter(LetterType.Matched));
        }

        [Fact]
        public void SyncObjectIsDueAtFirstThenAfterItsIntervalAndOnlyWhileItsGateIsOpen()
        {
            var fiveSeconds = new SyncObject(5);
            Assert.True(fiveSeconds.RequireSync());
            fiveSeconds.Reset();
            Assert.False(fiveSeconds.RequireSync());

            bool open = false;
            var gated = new SyncObject(0, () => open);
            Assert.False(gated.RequireSync());
            open = true;
            gated.Reset();
            Assert.True(gated.RequireSync());
        }

        [Fact]
        public void AClaimedLetterIsReadAndAReplyArrivingMeanwhileIsDroppedWhenTheReplyIsRead()
        {
            var game = Seed.Model(Seeds);
            ModelManager.GetData<MatchModel>().SetLectureIDs(new[] { "L1:U3" });
            game.Sync(false, false, true, false, true);
            Seed.Frames();
            Assert.True(game.HasLetter(LetterType.Replied));
            Assert.True(game.HasLetter(LetterType.Matched));
            Assert.False(game.HasLetter(LetterType.Matching));

            game.ClaimLetter(LetterType.Matched);
            Assert.False(game.HasLetter(LetterType.Matched));
            game.FinishLetterRead();
            Assert.True(game.HasLetter(LetterType.Replied));

            game.ClaimLetter(LetterType.Replied);
            Assert.Equal("U2", game.ReadingLetter.LecturerUserID);
            Assert.Equal(LetterType.Replied, game.ReadingLetter.LetterType);
            Assert.False(game.HasLetter(LetterType.Replied));
            game.Sync(false, false, true, false, false);
            Seed.Frames();
            Assert.True(game.HasLetter(LetterType.Replied));
            game.FinishLetterRead();
            Assert.False(game.HasLetter(LetterType.Replied));

            game.ClaimLetter(LetterType.Replied);
            Assert.Null(game.ReadingLetter);
        }
    }

    /// <summary>Players of sections D and E, started on a server where letters and lectures were
    /// put beforehand.</summary>
    static class Seed
    {
        /// <summary>A still ojisan: no ads, news, erohon or daily news, idle when he has nothing
        /// to bring; the changes are merged in.</summary>
        public static void Quiet(string server, object changes = null)
        {
            var config = JObject.FromObject(new
            {
                bootupInterstitialRate = 0,
                dailyNews = new object[0],
                ojisanActions = new { idle = 1, smoke = 0, pokipoki = 0, conversation = 0, matchLetter = 0, cigarette = 0 },
                newsInterval = int.MaxValue,
                adsInterval = int.MaxValue,
                rewardsInterval = int.MaxValue,
            });
            if (changes != null) config.Merge(JObject.FromObject(changes));
            Game.Configure(server, config);
        }

        /// <summary>A returning level-1 player (no main story yet) whose server state is seeded
        /// with its userID before the start that is played; with a link the game starts by itself.</summary>
        public static Game Player(string server, Action<JObject, string> seed, string link = null)
        {
            var first = new Game(server);
            first.Run("wait 1.5");
            string me = null;
            Game.Age(server, first.Data, p => { p["xp"] = 0; me = (string)p["userID"]; });
            Game.EditState(server, state => seed(state, me));
            if (link != null) return new Game(server, first.Data, "--link", link);
            var game = first.Restart();
            game.Run("wait 1.5\ntap TitleScene.OnStartClicked\nwait 1");
            return game;
        }

        public static void Letter(JObject state, string letterID, string writer) =>
            state["letters"][letterID] = JObject.FromObject(new
            {
                letterID, userID = writer, nickname = "Taro", message = "Dear ojisan", paper = 201, bg = 101, avatar = 1, createdAt = 1, seq = state["letters"].Count() + 1,
            });

        public static void Lecture(JObject state, string letterID, string lecturer, params string[] comments) =>
            state["lectures"][letterID + ":" + lecturer] = JObject.FromObject(new
            {
                letterID, lecturerUserID = lecturer, ojisanName = "Gonzo", comments, bg = 102, avatar = 2, lang = "ja",
                repliedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, seq = state["lectures"].Count() + 1,
            });

        /// <summary>In this process: fresh models and a GameModel whose requests go to a server
        /// folder holding the seeded state and this device's player, "me".</summary>
        public static GameModel Model(Action<JObject> seed)
        {
            Models.Fresh();
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "cognito_identity"), "test:me");
            GameServer.Server.Folder = Game.NewFolder();
            var state = new JObject
            {
                ["identities"] = new JObject { ["test:me"] = "me" },
                ["players"] = JObject.FromObject(new { me = new { userID = "me", createdAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200 } }),
                ["letters"] = new JObject(),
                ["lectures"] = new JObject(),
            };
            seed(state);
            File.WriteAllText(Path.Combine(GameServer.Server.Folder, "state.json"), state.ToString());
            return new GameModel(null, new Rect(0, 0, 1, 1));
        }

        /// <summary>A few frames: the answers of the AWS stand-in arrive on the next one.</summary>
        public static void Frames()
        {
            for (int i = 0; i < 4; i++)
            {
                System.Threading.Thread.Sleep(20);
                Engine.Frame();
            }
        }

        /// <summary>Runs frames until the screen shows the text (or the time is up); returns that screen.</summary>
        public static string Until(Game game, string text, int seconds = 20)
        {
            string screen = "";
            for (int i = 0; i < seconds * 2 && !screen.Contains(text); i++)
                screen = game.Run("wait 0.5\nscreen");
            return screen;
        }
    }
}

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
            // The welcome and the 3 s wait bring the bird and the reply line. The second Listen
            // hears the letter screen.
            var seen = me.Listen() + me.Run("wait 3");
            seen += me.Listen() + me.Screen();
            // Next leaves the letter, and the lecture's comments are heard before the feedback
            // screen.
            return seen + me.Run("tap LetterReadController.Next") + me.Listen() + me.Screen();
        }

        /// <summary>
        /// Fails unless the server holds exactly one lecture.
        /// </summary>
        static JObject OnlyLecture(string server) => (JObject)Game.State(server)["lectures"].Values().Single();

        [Fact]
        public void AReplyToMyLetterComesWithTheSyncAndMyRatingIsCountedAsTheReply()
        {
            var server = Game.Quiet();
            // The letter is mine, so its lecture arrives as a reply. With listen off, the welcome
            // is left for ReadTheReply to hear.
            var me = Game.Player(server, 0, seed: (state, id) =>
            {
                Game.Letter(state, "L1", id);
                Game.Lecture(state, "L1", "U2", "Sit up straight.", "Eat your greens.");
            }, listen: false);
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

            // On a reply, feedback 3 is stored as reply 4 and counts nothing as good.
            var screen = me.Run("tap SekkyouFeedbackController.Feedback 3\nwait 1\nscreen");
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            Assert.Contains("text _goodCigaretteCount \"25\"", screen);
            var feedback = OnlyLecture(server)["feedback"];
            Assert.Equal(4, (int)feedback["reply"]);
            Assert.Equal(0, (int)feedback["good"]);
        }

        [Fact]
        public void AnotherPlayersLectureIsMatchedBroughtByTheBlueBirdAndRatedAsAudience()
        {
            // An interval of 0 makes matching due at once.
            var server = Game.Quiet("matchLetter", new { matchLetterInterval = 0 });
            var me = Game.Player(server, 0, seed: (state, id) =>
            {
                // The letter is U1's, not mine, so its lecture comes as a matched letter with the
                // blue bird.
                Game.Letter(state, "L1", "U1");
                Game.Lecture(state, "L1", "U2", "Never give up.");
            });
            me.Until("[LetterReadController]", touch: false);
            var screen = me.Screen();
            Assert.Contains("bird: letter_bird skin=blue", screen);
            Assert.Contains("text _mesasgeText \"Dear ojisan\"", screen);
            Assert.DoesNotContain(Game.Text("reply_letter_ojisan_message"), screen);

            var heard = me.Run("tap LetterReadController.Next") + me.Listen();
            Assert.Contains("ojisan says: \"Never give up.\"", heard);
            screen = me.Run("tap SekkyouFeedbackController.Feedback 3\nwait 1\nscreen");
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            Assert.Contains("text _goodCigaretteCount \"25\"", screen);
            var feedback = OnlyLecture(server)["feedback"];
            // The same button 3 on another's letter counts as great, and the reply field stays 0.
            Assert.Equal(1, (int)feedback["great"]);
            Assert.Equal(0, (int)feedback["reply"]);
        }

        [Fact]
        public void FromFeedbackShareShowsTheLectureReportSendsItsIdAndSuperLikeNeedsEnoughHC()
        {
            // The super like costs more than the player holds, so feedback 3 is disabled.
            var server = Game.Quiet(changes: new { superLikeCost = 31 });
            var me = Game.Player(server, 0, seed: (state, id) =>
            {
                Game.Letter(state, "L1", id);
                Game.Lecture(state, "L1", "U2", "Sit up straight.");
            }, listen: false);
            var screen = ReadTheReply(me);
            Assert.Contains("button SekkyouFeedbackController.Feedback 3 (disabled)", screen);

            screen = me.Run("tap SekkyouFeedbackController.ShareClicked\nwait 0.5\nscreen");
            Assert.Contains("[SekkyouReactionController]", screen);
            // Report is offered from feedback, not from the share reaction screen.
            Assert.DoesNotContain("SekkyouReactionController.OnReportClicked", screen);

            screen = me.Run("tap SekkyouReactionController.Close\ntap SekkyouFeedbackController.OnReportClicked\nwait 0.5\nscreen");
            Assert.Contains("button ReportPopupController.OnLetterClicked", screen);
            Assert.Contains("button ReportPopupController.OnBothClicked", screen);
            // Only the lecture is reported. Its id joins letter and lecturer ids: "L1:U2".
            screen = me.Run("tap ReportPopupController.OnLectureClicked\nwait 1\nscreen");
            Assert.DoesNotContain("[ReportPopupController]", screen);
            Assert.DoesNotContain("[SekkyouFeedbackController]", screen);
            var report = Game.State(server)["reports"].Single();
            Assert.Equal("lecture", (string)report["type"]);
            Assert.Equal("L1:U2", (string)report["id"]);
        }
    }

    /// <summary>Rules of syncing and the letters it brings.</summary>
    [Collection("Models")]
    public class SyncRules
    {
        /// <summary>
        /// L1 is another's letter with one lecture to be matched. L2 is mine, with two lectures as
        /// replies.
        /// </summary>
        static void Seeds(JObject state)
        {
            Game.Letter(state, "L1", "U1");
            Game.Lecture(state, "L1", "U3", "On another's letter.");
            Game.Letter(state, "L2", "me");
            Game.Lecture(state, "L2", "U2", "On mine.");
            Game.Lecture(state, "L2", "U4", "On mine too.");
        }

        [Fact]
        public void SyncAsksTheServerForWhatIsDueAndKeepsTheAnswersByType()
        {
            var game = Models.Seeded(Seeds);
            var match = ModelManager.GetData<MatchModel>();
            bool done = false;
            // Sync only queues the request: 4 frames without Update neither answer nor call done.
            game.Sync(false, false, false, true, false, () => done = true);
            Models.Frames(4);
            Assert.False(done);
            Assert.False(game.HasDailyNews());

            game.Update();
            Models.Frames(4);
            // One letter id (L1) and one lecture id (L1:U3) were kept, plus the replies on L2.
            // Nothing was matched yet.
            Assert.Equal(1, match.Count(MatchingType.Letter));
            Assert.Equal(1, match.Count(MatchingType.Lecture));
            Assert.True(game.HasLetter(LetterType.Replied));
            Assert.False(game.HasLetter(LetterType.Matched));
            Assert.True(game.HasDailyNews());

            // This Sync pops the kept lecture id, marks it seen and brings its letter as matched.
            game.Sync(false, false, false, false, true, () => done = true);
            Models.Frames(4);
            Assert.True(done);
            Assert.Equal(0, match.Count(MatchingType.Lecture));
            Assert.True(match.IsLectureIDSeen("L1:U3"));
            Assert.True(game.HasLetter(LetterType.Matched));
        }

        [Fact]
        public void AFailedSyncHasResetTheTimersOfWhatItAskedAndLostThePoppedLectureID()
        {
            var game = Models.Seeded(Seeds);
            var match = ModelManager.GetData<MatchModel>();
            match.SetLectureIDs(new[] { "L1:U3" });
            bool done = false;
            // The device is offline, so every request in this Sync fails.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                // What this call asked for has its timer reset, even though the call failed.
                game.Sync(true, false, true, false, true, () => done = true);
                Models.Frames(4);
            }
            finally
            {
                // internetReachability is static, so it is restored even if the Sync throws, or
                // later tests would run offline.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            // done is still called on failure, and the popped lecture id is not put back.
            Assert.True(done);
            Assert.Equal(0, match.Count(MatchingType.Lecture));

            game.Update();
            Models.Frames(4);
            // Matching was not asked in the failed Sync, so it is still due. Replies were asked
            // and are not due again yet.
            Assert.Equal(1, match.Count(MatchingType.Letter));
            Assert.Equal(0, match.Count(MatchingType.Lecture));
            Assert.False(game.HasLetter(LetterType.Replied));
            Assert.False(game.HasLetter(LetterType.Matched));
        }

        [Fact]
        public void SyncObjectIsDueAtFirstThenAfterItsIntervalAndOnlyWhileItsGateIsOpen()
        {
            var fiveSeconds = new SyncObject(5);
            // Due before the first sync, then not until 5 s after Reset.
            Assert.True(fiveSeconds.RequireSync());
            fiveSeconds.Reset();
            Assert.False(fiveSeconds.RequireSync());

            bool open = false;
            var gated = new SyncObject(0, () => open);
            // A closed gate blocks even an interval of 0. Once open, a reset object is due at
            // once.
            Assert.False(gated.RequireSync());
            open = true;
            gated.Reset();
            Assert.True(gated.RequireSync());
        }

        [Fact]
        public void AClaimedLetterIsReadAndAReplyArrivingMeanwhileIsDroppedWhenTheReplyIsRead()
        {
            var game = Models.Seeded(Seeds);
            ModelManager.GetData<MatchModel>().SetLectureIDs(new[] { "L1:U3" });
            game.Sync(false, false, true, false, true);
            Models.Frames(4);
            Assert.True(game.HasLetter(LetterType.Replied));
            Assert.True(game.HasLetter(LetterType.Matched));
            Assert.False(game.HasLetter(LetterType.Matching));

            // Claiming takes the letter out of what HasLetter reports. The reply waits until the
            // matched one is read.
            game.ClaimLetter(LetterType.Matched);
            Assert.False(game.HasLetter(LetterType.Matched));
            game.FinishLetterRead();
            Assert.True(game.HasLetter(LetterType.Replied));

            game.ClaimLetter(LetterType.Replied);
            // The first of L2's lectures, U2's, is read first.
            Assert.Equal("U2", game.ReadingLetter.LecturerUserID);
            Assert.Equal(LetterType.Replied, game.ReadingLetter.LetterType);
            Assert.False(game.HasLetter(LetterType.Replied));
            // A reply arriving while one is being read is dropped when that read finishes.
            game.Sync(false, false, true, false, false);
            Models.Frames(4);
            Assert.True(game.HasLetter(LetterType.Replied));
            game.FinishLetterRead();
            Assert.False(game.HasLetter(LetterType.Replied));

            game.ClaimLetter(LetterType.Replied);
            // Claiming with no letter left leaves ReadingLetter null.
            Assert.Null(game.ReadingLetter);
        }
    }
}

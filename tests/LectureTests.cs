using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Model;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.LetterTests;

namespace Tests
{
    public class LectureTests
    {
        /// <summary>A server whose ojisan only smokes, where a new player owns these products besides
        /// the defaults (1, 101, 201), holding letter L1 of another player, so that the first sync of
        /// a player started on it brings that letter's id.</summary>
        static string ServerWithALetter(params int[] purchases)
        {
            // The defaults must stay in the list, because startPurchases replaces them and does
            // not add to them.
            var server = Game.Quiet("smoke", new { startPurchases = new[] { 1, 101, 201 }.Concat(purchases) });
            Game.EditState(server, state => Game.Letter(state, "L1", "another player", "I can't sleep", "hanako", 202));
            return server;
        }

        /// <summary>Waits, touching nothing, until the screen shows the text; asserts it does and
        /// returns that screen.</summary>
        static string Shows(Game game, string text)
        {
            // Touching would move the scene along, so the wait touches nothing.
            game.Until(text, touch: false);
            var screen = game.Screen();
            Assert.Contains(text, screen);
            return screen;
        }

        static string Says(string text) => $"ojisan says: \"{text}\"";

        /// <summary>Calls the bird, reads the letter it brings and hears the ojisan ask for a
        /// lecture: on to the lecture screen. Returns the screens met on the way.</summary>
        static string ToTheLectureScreen(Game game)
        {
            // The tap on Ok pays for the bird, so the player needs enough HC.
            game.Run("tap TutorialController.CheckTutorial lecture\ntap StandardPopupController.Ok");
            var screens = Shows(game, "bird: letter_bird skin=yellow") + Shows(game, "[LetterReadController]");
            game.Run("tap LetterReadController.Next");
            // With no letter to read, the ojisan asks for a lecture. A touch goes on to the
            // lecture screen.
            screens += Shows(game, Says(Game.Text("no_letter_sekkyo_message")));
            game.Run("touch");
            return screens + Shows(game, "[SekkyouPostController]");
        }

        /// <summary>Sends the lecture screen's comments: the ojisan speaks each, then the confirm popup.</summary>
        static string Send(Game game, params string[] comments)
        {
            game.Run("tap SekkyouPostController.SekkyouButtonClicked");
            foreach (var comment in comments)
            {
                Shows(game, Says(comment));
                game.Run("touch");
            }
            return Shows(game, Popup("ui_sekkyo_confirm"));
        }

        [Fact]
        public void CallTheBirdForAnotherPlayersLetterOnceAffordable()
        {
            var game = Player(ServerWithALetter(), hc: 2);
            var screen = game.Run("tap TutorialController.CheckTutorial lecture\nwait 0.5\nscreen");
            Assert.Contains(Popup("ui_birdpopup_message"), screen);
            // Three HC are needed and the player has two, so Ok stays disabled.
            Assert.Contains($"button StandardPopupController.Ok \"{Game.Text("ui_ok")} x3\" (disabled)", screen);
            Game.EditState(game.Server, state => state["players"].Values().Single()["hc"] = 30);
            // The trailing newline matches only the button without "(disabled)": the new HC
            // reaches the popup without a restart.
            Shows(game, $"button StandardPopupController.Ok \"{Game.Text("ui_ok")} x3\"\n");
            game.Run("tap StandardPopupController.Cancel\nwait 0.5");

            var screens = ToTheLectureScreen(game);
            Assert.Contains("text _mesasgeText \"I can't sleep\"", screens);
            // Calling the bird costs 3: 30 becomes 27.
            Assert.Equal(27, (int)Game.State(game.Server)["players"].Values().Single()["hc"]);
            // L1 is now seen, so a second call finds no letter.
            screen = game.Run("tap SekkyouPostController.CancelButtonClicked\nwait 1\ntap TutorialController.CheckTutorial lecture\nwait 0.5\nscreen");
            Assert.Contains(Popup("ui_birdpopup_noletter"), screen);
        }

        [Fact]
        public void WriteTheLecturePageByPageEditItAndSendIt()
        {
            // With 301 and 302 owned, the lecture has three pages.
            var game = Player(ServerWithALetter(301, 302));
            var screen = ToTheLectureScreen(game);
            Assert.DoesNotContain("CheckTutorial claim", screen);
            Assert.Contains("text _pagingText \"1/3\"", screen);
            Assert.Contains("button SekkyouPostController.SekkyouButtonClicked (disabled)", screen);
            // Text goes on pages 1 and 3, then the view goes back to page 1.
            screen = game.Run("type SekkyouPostController._uiInput Sleep early.\ntap SekkyouPostController.OnRightButtonClicked\ntap SekkyouPostController.OnRightButtonClicked\n" +
                "type SekkyouPostController._uiInput Eat well, ばかやろう.\ntap SekkyouPostController.OnLeftButtonClicked\ntap SekkyouPostController.OnLeftButtonClicked\nscreen");
            Assert.Contains("input _uiInput \"Sleep early.\"", screen);
            Assert.Contains("button SekkyouPostController.SekkyouButtonClicked\n", screen);

            // The rude word is masked with five stars, one per character.
            Send(game, "Sleep early.", "Eat well, *****.");
            // Cancelling keeps the text. The second comment is one page to the right, so the empty
            // middle page is not kept.
            screen = game.Run("tap StandardPopupController.Cancel\nwait 1\ntap SekkyouPostController.OnRightButtonClicked\nscreen");
            Assert.Contains("input _uiInput \"Eat well, *****.\"", screen);
            Send(game, "Sleep early.", "Eat well, *****.");
            screen = game.Run("tap StandardPopupController.Ok\nwait 1\nscreen");
            Assert.Contains("[SekkyouReactionController]", screen);
            Assert.Matches("lecture playing: .*\"I can't sleep\"", screen);
            Assert.Contains("button TutorialController.CheckTutorial claim", screen);
            // The notification is due between 3500 and 3699 seconds from now.
            Assert.Matches("notification 200 in 3[56]\\d\\ds", screen);
            var lecture = Game.State(game.Server)["lectures"].Values().Single();
            // The server stores the masked text.
            Assert.Equal(new[] { "Sleep early.", "Eat well, *****." }, lecture["comments"].ToObject<string[]>());
        }

        [Fact]
        public void ReportTheLetterFromTheLectureScreen()
        {
            var game = Player(ServerWithALetter());
            ToTheLectureScreen(game);
            var screen = game.Run("tap SekkyouPostController.OnReportClicked\nscreen");
            Assert.Contains(Popup("ui_report_message"), screen);
            screen = game.Run("tap StandardPopupController.Ok\nwait 1.5\nscreen");
            // The report closes every screen controller.
            Assert.DoesNotContain("Controller]", screen);
            var report = Game.State(game.Server)["reports"].Single();
            Assert.Equal(("letter", "L1"), ((string)report["type"], (string)report["id"]));
        }

        [Fact]
        public void SaveTheLectureGifToTheGalleryAndShareIt()
        {
            var game = Player(ServerWithALetter());
            ToTheLectureScreen(game);
            game.Run("type SekkyouPostController._uiInput Sleep early.");
            Send(game, "Sleep early.");
            game.Run("tap StandardPopupController.Ok\nwait 1");
            var screen = game.Run("tap AnimePanel.TwitterShareClicked\nwait 0.5\nscreen");
            var lecture = Game.State(game.Server)["lectures"].Values().Single();
            var gif = Path.Combine(game.Data, "SavedScreen.gif");
            Assert.Contains($"saved to gallery: {Path.Combine(game.Data, "gallery", "SekkyouOjisan", "SekkyouL1_")}", screen);
            Assert.Contains(Popup("ui_gif_save_success"), screen);
            // The GIF89a signature shows a real GIF was written.
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 6));

            screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\ntap AnimePanel.CommonShareClicked\nscreen");
            var body = string.Format(Game.Text("ui_share_body"), lecture["ojisanName"]);
            Assert.Matches($"shared: \"{Regex.Escape(Game.Text("ui_share_subject"))}\" \"{Regex.Escape(body)}\" image/gif .*SavedScreen.gif\n", screen);
        }
    }

    [Collection("Models")]
    public class LectureRules
    {
        [Fact]
        public void MatchQueueSkipsOwnAndSeenIdsKeepsTheServersOrderAndForgetsPastAThousand()
        {
            Models.Fresh();
            var match = ModelManager.GetData<MatchModel>();
            // Popping one more time than the count shows the empty string the queue returns when
            // it is empty.
            string[] Pop(MatchingType type) => Enumerable.Range(0, match.Count(type) + 1).Select(_ => match.PopID(type)).ToArray();
            match.AddOwnLetterID("mine");
            match.MarkLetterIDSeen("seen");
            // Own ids and seen ids never enter the queue.
            match.SetLetterIDs(new[] { "new1", "mine", "seen", "new2" });
            // A later set goes in front, and new2, already queued, is not added twice.
            match.SetLetterIDs(new[] { "new2", "new3" });
            Assert.Equal(new[] { "new3", "new1", "new2", "" }, Pop(MatchingType.Letter));
            match.SetLetterIDs(new[] { "new1" });
            // Popped ids count as seen, so new1 is not queued again.
            Assert.Equal(0, match.Count(MatchingType.Letter));

            match.MarkLectureIDSeen("other:rated");
            // An id starting with an own letter id and a colon is skipped as own.
            match.SetLectureIDs(new[] { "mine:u2", "other:u2", "other:rated" });
            Assert.Equal(new[] { "other:u2", "" }, Pop(MatchingType.Lecture));

            // Marking 1001 ids forgets old0, the oldest, but keeps old1.
            for (int i = 0; i <= 1000; i++) match.MarkLetterIDSeen("old" + i);
            match.SetLetterIDs(new[] { "old0", "old1" });
            Assert.Equal(new[] { "old0", "" }, Pop(MatchingType.Letter));
        }

        [Fact]
        public void UnicodeSafeSubstringNeverSplitsACharacter()
        {
            // A surrogate pair counts as one character.
            Assert.Equal("a😀", "a😀b".UnicodeSafeSubstring(0, 2));
            Assert.Equal("b", "😀b".UnicodeSafeSubstring(1, 2));
            // A combining mark stays with its base character.
            Assert.Equal("e\u0301", "e\u0301x".UnicodeSafeSubstring(0, 1));
            Assert.Equal("x", "e\u0301x".UnicodeSafeSubstring(1, 2));
            // A start at the end with length 0 gives the empty string.
            Assert.Equal("", "abc".UnicodeSafeSubstring(3, 0));
            // Start plus length past the end throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => "abc".UnicodeSafeSubstring(1, 3));
        }

        [Fact]
        public void SekkyouSimulatorSlidesTheLetterInThenTypesEachCommentThenStopsOrLoops()
        {
            Models.Fresh();
            // Make builds every serialized component field, so the simulator's views exist.
            var sim = Make<SekkyouSimulator>(new GameObject("Root"));
            var letterView = (LetterView)Field(sim, "_letterView");
            var message = (Text)Field(sim, "_message");
            ((SkeletonAnimation)Field(sim, "_ojisanAnimation")).skeletonDataAsset = SkeletonDataAsset.Load("spine/ojisan");
            string Step(int delay) => letterView.gameObject.activeSelf ? $"letter {letterView.transform.localPosition.x} {delay}" : $"says {message.text} {delay}";

            sim.SetLetter(new Letter { Comments = new[] { "abc", "d😀" } });
            sim.Play(false);
            // Each step records the state after a frame together with the delay that frame
            // returned.
            var steps = new List<string> { Step(0) };
            while (sim.IsPlaying()) steps.Add(Step(sim.NextFrame()));
            Assert.Equal(new[] {
                "letter -4000 0", "letter -3000 100", "letter -2000 100", "letter -1000 100", "letter -500 100", "letter 0 3000",
                "letter 500 100", "letter 1000 100", "letter 2000 100", "letter 3000 1000",
                "says  100", "says ab 100", "says abc 1000", "says abc 100", "says d😀 100", "says d😀 1000", "says  100" }, steps);

            sim.Play(true);
            var looped = Enumerable.Range(0, 18).Select(_ => Step(sim.NextFrame())).ToList();
            Assert.True(sim.IsPlaying());
            // After the sixteen frames of one run, looping starts the slide in again.
            Assert.Equal(new[] { "letter -3000 100", "letter -2000 100" }, looped.Skip(16));

            // With no comments the letter still slides, and the simulator stops within twelve
            // frames.
            sim.SetLetter(new Letter { Comments = new string[0] });
            sim.Play(false);
            for (int i = 0; i < 12 && sim.IsPlaying(); i++) sim.NextFrame();
            Assert.False(sim.IsPlaying());
        }

        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>The component on a child of its own, its serialized component fields made the same way.</summary>
        static T Make<T>(GameObject parent) where T : Component => (T)Make(typeof(T), parent);

        static Component Make(Type type, GameObject parent)
        {
            var go = new GameObject(type.Name);
            go.transform.SetParent(parent.transform, false);
            var component = go.AddComponent(type);
            // Only serialized fields of component type are built, each on a child of its owner.
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField)) && typeof(Component).IsAssignableFrom(f.FieldType)))
                f.SetValue(component, Make(f.FieldType, go));
            return component;
        }
    }
}

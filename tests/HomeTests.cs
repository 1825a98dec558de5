using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MessagePack;
using MessagePack.Resolvers;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Helpers of the home tests.</summary>
    static class Home
    {
        /// <summary>Where the pickable objects of that name are, in the order the screen lists them.</summary>
        public static string[] Pickables(string screen, string name) =>
            Regex.Matches(screen, $@"pickable: {name} at \((\S+), (\S+)\)").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();

        /// <summary>Picks the first cigarette on the ground, once there is one, touched again where
        /// it flies on the next frame (unless it has arrived); returns the screen after.</summary>
        public static string PickACigarette(Game game)
        {
            // Picking needs a cigarette on the ground, so wait up to ten seconds for the screen to
            // list one.
            game.Until(s => Pickables(s, "Cigarette").Any(), seconds: 10);
            // Cigarettes listed before and after this touch are told apart by position, so the
            // ground positions are taken once they have settled.
            var ground = Pickables(game.Run("wait 0.6\nscreen"), "Cigarette");
            // The touched cigarette starts flying, so it shows at a position that was not on the
            // ground list. Null means it has already arrived and needs no second touch.
            var flying = Pickables(game.Run($"touch {ground[0]}\nscreen"), "Cigarette").Except(ground).FirstOrDefault();
            // Each touch gives one HC, as the callers' counts show: 30 becomes 31.
            return game.Run((flying == null ? "" : $"touch {flying}\n") + "wait 0.5\nscreen");
        }

        /// <summary>Edits the device's user.dat (LZ4 MessagePack) as a plain map.</summary>
        public static void EditSave(Game game, Action<IDictionary<object, object>> edit)
        {
            // The path is inside the device's data folder, so the game must have saved before this
            // runs.
            var path = Path.Combine(game.Data, "user.dat");
            // The file must hold a map at its top level, or this cast throws.
            var save = (IDictionary<object, object>)LZ4MessagePackSerializer.Deserialize<object>(File.ReadAllBytes(path), ContractlessStandardResolver.Instance);
            edit(save);
            // Written back with the same LZ4 format and resolver, so the game reads the edited
            // file as its own.
            File.WriteAllBytes(path, LZ4MessagePackSerializer.Serialize<object>(save, ContractlessStandardResolver.Instance));
        }

        /// <summary>Moves the device's last session back by that many seconds.</summary>
        public static void AwayFor(Game game, long seconds) =>
            EditSave(game, save => save["lastActiveTime"] = Convert.ToInt64(save["lastActiveTime"]) - seconds);
    }

    /// <summary>Section F of the jobs; the nested classes run in parallel.</summary>
    public class HomeTests
    {
        public class Actions
        {
            [Fact]
            public void IdleActionsFollowTheServersWeights()
            {
                // Each conversation id is heard as a quoted line, and any of them proves a
                // conversation.
                var lines = new[] { "100101", "100102", "100201", "100202", "100301", "100302", "100303" }.Select(id => $"ojisan says: \"{Game.Text(id)}\"");
                // The trailing space makes a match end at the animation name, so a longer name
                // that starts with it does not count.
                var cases = new[] { ("smoke", new[] { "ojisan: smoke " }), ("pokipoki", new[] { "ojisan: pokipoki " }), ("conversation", lines.ToArray()) };
                // AsOrdered keeps the results in case order, so seen[i] belongs to cases[i].
                var seen = cases.AsParallel().AsOrdered()
                    .Select(c => Game.Player(Game.Quiet(c.Item1), xp: 0).Until(s => c.Item2.Any(s.Contains), touch: false)).ToArray();
                for (int i = 0; i < cases.Length; i++)
                    Assert.Contains(cases[i].Item2, seen[i].Contains);
            }

            [Fact]
            public void ThrownCigarettesArePickedUpAsHCAndSynced()
            {
                var game = Game.Player(Game.Quiet("cigarette"), xp: 0, hc: 30);
                // One pickup on top of 30 HC shows as 31 on the screen.
                Assert.Contains("text _goodCigaretteCount \"31\"", Home.PickACigarette(game));
                // The screen count alone does not prove a sync, so the server's account must reach
                // 31 as well.
                Assert.True(game.RunUntil(() => (int)game.Account()["hc"] == 31));
            }

            [Fact]
            public void CigarettesPileUpWhileAwayUpToThePoolCap()
            {
                var server = Game.Quiet();
                var game = Game.Player(server, xp: 0, hc: 30);
                // Saved before editing, so that AwayFor finds the user.dat it rewrites.
                game.Save();
                // 3300 seconds away brings five cigarettes, the same as 3000 seconds in the Rules
                // test.
                Home.AwayFor(game, 3300);
                // Not listening, so the screen is read before the ojisan does anything that could
                // change the pile.
                game = game.Return(listen: false);
                var screen = game.Screen();
                Assert.Equal(5, Home.Pickables(screen, "Cigarette").Length);

                // Touch the first cigarette until none is left. Each touch removes one, so the
                // loop ends.
                while (Home.Pickables(screen, "Cigarette").FirstOrDefault() is string cigarette)
                    screen = game.Run($"touch {cigarette}\nwait 0.4\nscreen");
                // Five pickups on 30 HC give 35.
                Assert.Contains("text _goodCigaretteCount \"35\"", screen);
                game.Save();
                // A whole day away tops an empty pool up to its cap of 25, as in the Rules test.
                Home.AwayFor(game, 86400);
                // The ojisan now throws on the same server. A count still at 25 after three
                // seconds shows that throws do not pass the cap either.
                Game.Quiet("cigarette", server: server);
                game = game.Return();
                Assert.Equal(25, Home.Pickables(game.Run("wait 3\nscreen"), "Cigarette").Length);
            }
        }

        public class News
        {
            [Fact]
            public void NewsComesOnThePhoneAndItsYesOpensTheStorePage()
            {
                // newsDelay 0 makes the news due at once.
                var game = Game.Player(Game.Quiet("matchLetter", new { newsDelay = 0, newsInterval = 3600 }), xp: 0);
                var heard = game.Listen();
                Assert.Contains("ojisan: phone_idle", heard);
                Assert.Contains($"ojisan says: \"{Game.Text("300101")}\"", heard);
                var screen = game.Run("screen");
                Assert.Contains($"text _desc \"{Game.Text("news_text_1")}\"", screen);
                Assert.Contains("image _urlImage ", screen);
                screen = game.Run("tap LinkPopupController.YesClicked\nwait 0.5\nscreen");
                Assert.Contains("url opened: https://play.google.com/store/apps/details?id=example.othergame", screen);
            }

            [Fact]
            public void AdsNewsShowsAnInterstitialThenThanksWithAMiniBoost()
            {
                // An ads interval of 1 and a delay of 0 bring the ads news on the first chance.
                var game = Game.Player(Game.Quiet("matchLetter", new { adsInterval = 1, adsDelay = 0 }), xp: 0);
                var seen = game.Until("boost: on");
                Assert.Contains("ojisan: show_phone", seen);
                Assert.Contains($"ojisan says: \"{Game.Text("210101")}\"", seen);
                Assert.Contains("ad on screen: interstitial", seen);
                Assert.Contains($"ojisan says: \"{Game.Text("600101")}\"", seen);
                Assert.Contains("boost: on", seen);
            }

            [Fact]
            public void DailyNewsIsToldOnceAsTalk()
            {
                var server = Game.Quiet(changes: new { dailyNews = new[] { new[] { "Daily news one.", "Daily news two." } } });
                var game = Game.Player(server, xp: 0);
                var heard = game.Listen();
                Assert.Contains("ojisan says: \"Daily news one.\"", heard);
                Assert.Contains("ojisan says: \"Daily news two.\"", heard);
                game.Save();
                game = game.Return();
                // A restarted game must tell neither daily line, neither while listening nor in
                // the following three seconds.
                Assert.DoesNotContain("Daily news", game.Listen() + game.Run("wait 3\nscreen"));
            }
        }

        public class Erohon
        {
            [Fact]
            public void TheErohonOffersAVideoThatGivesABoostWhenWatched()
            {
                // The rewards are due at once, and a boost of 2 ends within the test.
                var game = Game.Player(Game.Quiet(changes: new { rewardsInterval = 1, rewardsDelay = 0, boostDuration = 2 }), xp: 0);
                // The ojisan's x of 10 is off screen, so touching there must hit nothing.
                Assert.Contains("touch: (10, 0) is off the screen", game.Run("touch 10 0"));
                game.Until("pickable: Erohon at (3.00, 0.00)");
                // The touch at 2.5 is off the Erohon's x of 3 but still picks it.
                var screen = game.Run("touch 2.5 0\nwait 0.5\nscreen");
                Assert.Contains(Game.Text("ui_rewards_video_body"), screen);
                // This first video does not pay out: the failure text must show.
                screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\nscreen\ntouch\nwait 0.5\nscreen");
                Assert.Contains("ad on screen: rewarded video", screen);
                Assert.Contains(Game.Text("ui_reward_video_failed"), screen);

                // Closing the failure popup lets the Erohon come back for a second try, which
                // gives the boost.
                game.Run("tap StandardPopupController.Ok");
                game.Until("pickable: Erohon at (3.00, 0.00)");
                game.Run("touch 2.5 0\nwait 0.5\ntap StandardPopupController.Ok");
                var seen = game.Until("boost: on");
                Assert.Contains("ojisan: show_erohon", seen);
                Assert.Contains($"ojisan says: \"{Game.Text("200101")}\"", seen);
                // Wait for the boost to end; the screens seen after it tell what it threw.
                seen = game.Until(s => !s.Contains("boost: on"), touch: false);
                // Only the last screen counts, so the cigarettes are those still on the ground
                // once the boost has ended.
                Assert.True(Home.Pickables(seen.Substring(seen.LastIndexOf("== screen")), "Cigarette").Length >= 4);
            }
        }

        public class Story
        {
            [Fact]
            public void TheMainStoryPlaysEveryItemOnceAtItsLevel()
            {
                var game = Game.Player(Game.Quiet(), xp: 5);
                // The |= keeps this true once the secret popup has shown, so the wait ends only on
                // bgm heard after it.
                var told = false;
                // Letters and the secret popup wait for a tap, so the handler taps on; other
                // screens get no command.
                var seen = game.Until(s => (told |= s.Contains("[SecretPopupController]")) && s.Contains("music: bgm\n"), s =>
                    s.Contains("[LetterReadController]") ? "tap LetterReadController.Next\nwait 1" :
                    s.Contains("[SecretPopupController]") ? "tap SecretPopupController.Close\nwait 1" : null, 40);
                Assert.Contains("fade: BlackFadeIn", seen);
                Assert.Contains("music: story_bgm", seen);
                foreach (var n in Enumerable.Range(1, 6))
                    Assert.Contains($"ojisan says: \"{Game.Text($"story_0_talk_{n}")}\"", seen);
                foreach (var animation in new[] { "smoke", "pokipoki", "phone_idle", "erohon_idle", "letter_idle", "headache_idle" })
                    Assert.Contains($"ojisan: {animation} ", seen);
                Assert.Contains("bird: letter_bird skin=red", seen);
                Assert.Contains(Game.Text("story_0_letter_message"), seen);
                Assert.Contains($"text _titleText \"{Game.Text("story_0_koukai_title")}\"", seen);
                Assert.Contains("fade: BlackFadeOut", seen);
                // No screen under the story music may offer a tutorial check.
                Assert.All(seen.Split("== screen").Where(s => s.Contains("music: story_bgm")), s => Assert.DoesNotContain("CheckTutorial", s));

                game.Save();
                game = game.Return();
                // A story once played does not play again after a restart.
                Assert.DoesNotContain("story_bgm", game.Run("wait 2.5\nscreen"));
            }
        }

        public class Saves
        {
            [Fact]
            public void ARestartKeepsUnsyncedEarningsTutorialFlagsAndSeenLetters()
            {
                var server = Game.Quiet("cigarette");
                Game.EditState(server, state => Game.Letter(state, "L1", "writer", "Hello", "W"));
                var game = Game.Player(server, xp: 0, hc: 30);
                game.Run("tap TutorialController.CheckTutorial lecture");
                Assert.Contains(Game.Text("400101"), game.Listen());
                Assert.Contains(Game.Text("ui_birdpopup_message"), game.Run("screen"));
                // The network goes off before the popups close, so this pickup stays unsynced and
                // lives only in the save.
                game.Run("network off\ntap StandardPopupController.Ok\nwait 1\ntap StandardPopupController.Ok\nwait 1");
                Assert.Contains("text _goodCigaretteCount \"31\"", Home.PickACigarette(game));
                game.Save();

                // The restart must restore the count, the lecture tutorial flag and the letter
                // seen, all from the local save.
                game = game.Return();
                var screen = game.Run("tap TutorialController.CheckTutorial lecture\nwait 0.5\nscreen");
                Assert.Contains("text _goodCigaretteCount \"31\"", screen);
                // The tutorial was already done, so it must not speak again.
                Assert.DoesNotContain("ojisan says:", screen);
                Assert.Contains(Game.Text("ui_birdpopup_noletter"), screen);
                // The earnings sync once the restarted game is online.
                Assert.Equal(31, (int)game.Account()["hc"]);
            }

            [Fact]
            public void ASaveWithAWrongHashLosesOnlyItsUnsyncedEarnings()
            {
                var game = Game.Player(Game.Quiet("cigarette"), xp: 0, hc: 30);
                game.Run("tap TutorialController.CheckTutorial profile");
                game.Listen();
                game.Run("tap ProfileController.Close");
                // Offline, so the pickup is held only in the save.
                game.Run("network off");
                Assert.Contains("text _goodCigaretteCount \"31\"", Home.PickACigarette(game));
                game.Save();
                // A changed userID no longer matches the saved hash.
                Home.EditSave(game, save => save["userID"] = "0123456789abcdef0123456789abcdef");

                game = game.Return();
                var screen = game.Run("tap TutorialController.CheckTutorial profile\nwait 0.5\nscreen");
                // The unsynced pickup is dropped: 30, not 31.
                Assert.Contains("text _goodCigaretteCount \"30\"", screen);
                // The profile tutorial flag survives the bad hash, so the profile opens.
                Assert.Contains("[ProfileController]", screen);
                Assert.Equal(30, (int)game.Account()["hc"]);
            }
        }

        /// <summary>Rules of the ojisan's actions and the cigarette pool, on the models in this process.</summary>
        [Collection("Models")]
        public class Rules
        {
            static GameModel NewGame() => new GameModel(new GameObject("Ads").AddComponent<AdsManager>(), new Rect(-2, -2, 4, -1));

            [Fact]
            public void TheOjisanPicksByPriority()
            {
                var user = Models.Fresh();
                // With only smoke weighted, the last fallback is Smoke.
                ModelManager.GetData<ConfigModel>().OjisanActions = new Dictionary<string, int> { ["smoke"] = 1 };
                var saved = new GameData();
                saved.PendingLetters[LetterType.Matching] = new Letter { LetterID = "L1" };
                saved.PendingLetters[LetterType.Replied] = new Letter { LetterID = "L2" };
                // A new GameModel reads game.dat. That is how both pending letters are back for
                // the second game below.
                new LocalStorage<GameData>("game.dat").SaveData(saved);
                user.UpdateRemoteData(new RemoteUserData { XP = 5, CreatedAt = ServerTime.Now() });
                user.Initialize();
                var game = NewGame();
                var ai = new OjisanAI(game);
                ActionType Next()
                {
                    ai.PlanAction();
                    return ai.DecideAction().Type;
                }

                // Default order: matching letter, replied letter, rewards, story, then the
                // weighted action.
                game.SetRewards(new Rewards { XP = 1 });
                Assert.Equal(ActionType.MatchingLetterBird, Next());
                Assert.Equal(ActionType.RepliedLetterBird, Next());
                Assert.Equal(ActionType.ClaimRewards, Next());
                Assert.Equal(ActionType.Story, Next());
                // The story is done now, so the next pick comes from the weights.
                user.ProgressMainStory();
                Assert.Equal(ActionType.Smoke, Next());

                game = NewGame();
                ai = new OjisanAI(game);
                game.SetRewards(new Rewards { HC = 1 });
                // Claiming first lifts rewards above the replied letter but not above the matching
                // one.
                game.SetShouldClaimRewardsFirst();
                Assert.Equal(ActionType.MatchingLetterBird, Next());
                Assert.Equal(ActionType.ClaimRewards, Next());
                Assert.Equal(ActionType.RepliedLetterBird, Next());
                game.SetRewards(new Rewards { XP = 1 });
                // Boost mode throws cigarettes in place of the weighted smoke.
                game.ActivateBoostMode();
                Assert.Equal(ActionType.ThrowCigarette, Next());
            }

            [Fact]
            public void WithNoWeightedActionTheOjisanFallsBack()
            {
                Models.Fresh();
                var config = ModelManager.GetData<ConfigModel>();
                var ai = new OjisanAI(NewGame());
                ActionType Next()
                {
                    ai.PlanAction();
                    return ai.DecideAction().Type;
                }

                // With no weights the ojisan idles.
                config.OjisanActions = new Dictionary<string, int>();
                Assert.Equal(ActionType.Idle, Next());
                // matchLetter with no news delay gives News first, then ThrowCigarette.
                config.OjisanActions = new Dictionary<string, int> { ["matchLetter"] = 1 };
                config.NewsDelay = 0;
                Assert.Equal(ActionType.News, Next());
                Assert.Equal(ActionType.ThrowCigarette, Next());
            }

            [Fact]
            public void OfflineCigarettesFillThePoolByIntervalUpToTheCap()
            {
                var user = Models.Fresh();
                var game = NewGame();
                // 3000 seconds fill five; 599 seconds add none.
                Assert.Equal(5, game.ApplyOfflineCigarettes(3000));
                Assert.Equal(0, game.ApplyOfflineCigarettes(599));
                Assert.Equal(5, game.GetPoolCigaretteCount());
                Assert.True(game.CanAddCigarettes());
                // A day adds only 20 more, the pool being capped at 25.
                Assert.Equal(20, game.ApplyOfflineCigarettes(86400));
                Assert.False(game.CanAddCigarettes());

                var cigarette = new Cigarette(CigaretteType.Good);
                // A cigarette must be in the pool before it can be obtained, and obtaining it
                // frees a place: 25 becomes 24.
                game.RegisterCigaretteToPool(cigarette);
                game.ObtainCigarette(cigarette);
                Assert.Equal(24, game.GetPoolCigaretteCount());
                Assert.Equal(1, user.GetEarnedHC());
            }

            [Fact]
            public void VideoRewardsWaitForALoadedVideoAndTheInterval()
            {
                Models.Fresh();
                var game = NewGame();
                Assert.False(game.CanCheckVideoRewards());
                // The rewarded video takes four frames to load.
                Models.Frames(4);
                Assert.True(game.IsRewardedVideoLoaded());
                Assert.True(game.CanCheckVideoRewards());
                // A prepared reward blocks checking, and it stays blocked after finishing until
                // the interval has passed.
                game.PrepareRewards();
                Assert.False(game.CanCheckVideoRewards());
                game.FinishVideoRewards();
                Assert.False(game.CanCheckVideoRewards());
                // A negative interval counts as already passed.
                ModelManager.GetData<ConfigModel>().RewardsInterval = -1;
                Assert.True(game.CanCheckVideoRewards());
            }

            [Fact]
            public void NewsShowsWithinItsWindowOnceEach()
            {
                var user = Models.Fresh();
                long now = ServerTime.Now();
                // By default an item started 100 s ago and ends in 100 s.
                NewsData News(int id, int type = 1, long start = -100, long end = 100, int delay = 0, string androidID = "") =>
                    new NewsData { Id = id, Type = type, StartAt = now + start, EndAt = now + end, Delay = delay, AndroidID = androidID, TextId = "", Image = "" };
                var master = ModelManager.GetData<MasterData>();
                master.Load(MessagePackSerializer.Serialize(new MasterDataRoot
                {
                    Texts = new Dictionary<string, TextData>(), Conversations = new ConversationData[0], ShopItems = new ShopItemData[0],
                    HelpItems = new HelpData[0], Notifications = new NotificationData[0], Story = new Model.Story[0], StoryItems = new StoryItemData[0],
                    NewsItems = new[]
                    {
                        News(1), News(2, start: 50), News(3, end: -50), News(4, delay: 1000),
                        News(5, type: 0), News(6, type: 0, androidID: "example.othergame"),
                    },
                }));
                // With 999 s of age, 2 (not started), 3 (ended), 4 (delay 1000) and 5 (type 0
                // without an Android id) drop out. At 1000 s, 4 comes in.
                Assert.Equal(new[] { 1, 6 }, master.GetActiveNewsItems(999).Select(n => n.Id));
                Assert.Equal(new[] { 1, 4, 6 }, master.GetActiveNewsItems(1000).Select(n => n.Id));

                // An account 2000 s old passes the delay of 4.
                user.UpdateRemoteData(new RemoteUserData { CreatedAt = now - 2000 });
                var game = NewGame();
                var shown = new List<int>();
                // MarkNewsRead removes each item in turn, so the loop ends on null after every
                // item has shown once.
                for (var item = game.GetActiveNewsItem(); item != null; item = game.GetActiveNewsItem())
                {
                    shown.Add(item.Data.Id);
                    game.MarkNewsRead(item.Data.Id);
                }
                Assert.Equal(new[] { 1, 4, 6 }, shown);
            }

            [Fact]
            public void StoriesFollowTheLevelAndTheirItemsSpeakTheLanguage()
            {
                var user = Models.Fresh();
                var master = ModelManager.GetData<MasterData>();
                // Levels 1 to 3 play story 0; levels 4 and 9 play story 1.
                Assert.Equal(new[] { 0, 0, 0, 1, 1 }, new[] { 1, 2, 3, 4, 9 }.Select(master.GetStoryID));

                var items = master.GetStoryItems(0, user);
                Assert.Equal(Game.Text("story_0_talk_1"), items.First(i => i.Type == StoryActionType.Talk).Args1);
                Assert.Equal("red", items.Single(i => i.Type == StoryActionType.Bird).Args1);
                var letter = items.Single(i => i.Type == StoryActionType.Letter);
                Assert.Equal(new[] { Game.Text("story_0_letter_message"), Game.Text("story_0_letter_nickname"), "202" }, new[] { letter.Args1, letter.Args2, letter.Args3 });
                var koukai = items.Single(i => i.Type == StoryActionType.Koukai);
                Assert.Equal(new[] { Game.Text("story_0_koukai_title"), Game.Text("story_0_koukai_message") }, new[] { koukai.Args1, koukai.Args2 });

                // The same story items follow the user's language.
                user.SetLanguage("en");
                Assert.Equal(Game.Text("story_0_talk_1", "en"), master.GetStoryItems(0, user)[0].Args1);
            }

            [Fact]
            public void TalkTypesEachParagraphAndATapFinishesOrAdvancesIt()
            {
                Models.Fresh();
                var talk = new GameObject("Talk");
                var text = talk.AddComponent<Text>();
                var controller = talk.AddComponent<TextController>();
                // The serialized audio source would otherwise be null, so it is set through
                // reflection.
                typeof(TextController).GetField("_audioSource", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(controller, talk.AddComponent<AudioSource>());
                var events = new List<string>();
                controller.StartParagraphEvent.AddListener(() => events.Add("start"));
                controller.CompleteParagraphEvent.AddListener(line => events.Add(line));
                controller.CompleteAllEvent.AddListener(() => events.Add("all"));
                void Tap()
                {
                    Input.Press(Vector3.zero);
                    Models.Frames();
                }

                controller.Scenarios = new[] { "A first paragraph of talk.", "Then." };
                Models.Frames();
                controller.Play();
                Models.Frames();
                Assert.NotEqual("A first paragraph of talk.", text.text);
                // The first tap finishes typing, the second moves on, the third finishes "Then."
                // and the fourth closes.
                Tap();
                Assert.Equal("A first paragraph of talk.", text.text);
                Tap();
                Tap();
                Assert.Equal("Then.", text.text);
                Tap();
                Assert.False(talk.activeSelf);
                Assert.Equal(new[] { "start", "A first paragraph of talk.", "start", "Then.", "all" }, events);

                events.Clear();
                // With no paragraphs, Play fires only the all-complete event and hides at once.
                controller.Scenarios = new string[0];
                controller.Play();
                Assert.Equal(new[] { "all" }, events);
                Assert.False(talk.activeSelf);
            }

            [Fact]
            public void SavesRoundTripAndACorruptFileReadsAsNew()
            {
                Models.Fresh();
                var storage = new LocalStorage<UserData>("saved.dat");
                var data = new UserData { LastActiveTime = 42, Hash = "hash" };
                data.Local.EarnedHC = 3;
                data.Local.TutorialFlags = (int)TutorialFlag.Letter;
                data.Local.PendingLectures.Add(new Letter { LetterID = "L1", Comments = new[] { "Work hard." }, RepliedAt = 7 });
                storage.SaveData(data);

                var loaded = storage.LoadData();
                Assert.Equal((42L, "hash", 3, 1), (loaded.LastActiveTime, loaded.Hash, loaded.Local.EarnedHC, loaded.Local.TutorialFlags));
                var lecture = Assert.Single(loaded.Local.PendingLectures);
                Assert.Equal(("L1", "Work hard.", 7L), (lecture.LetterID, lecture.Comments.Single(), lecture.RepliedAt));

                // A file of three bytes still exists but cannot be read.
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "saved.dat"), new byte[] { 1, 2, 3 });
                Assert.True(storage.DataExists());
                loaded = storage.LoadData();
                // A corrupt file loads as new data and does not throw.
                Assert.Equal((0L, null, 0), (loaded.LastActiveTime, loaded.Hash, loaded.Local.EarnedHC));
                Assert.Empty(loaded.Local.PendingLectures);
            }
        }
    }
}

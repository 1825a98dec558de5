using System.IO;
using System.Linq;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchLogsInAndTurnsOnTheStartButton()
        {
            var game = new Game();
            var screen = game.Run("wait 2\nscreen");
            // The trailing newline makes the match end at the label, so a longer label would fail.
            Assert.Contains($"button TitleScene.OnStartClicked \"{Game.Text("ui_title_start")}\"\n", screen);
            Assert.Contains("\"identities\"", File.ReadAllText(Path.Combine(game.Server, "state.json")));
        }

        [Fact]
        public void OfflineLoginFailsButStartStillTurnsOnAndShowsTheNetworkError()
        {
            // Login fails offline, yet the start button must still turn on. The error appears only
            // once start is tapped.
            var game = new Game(null, null, "--offline");
            var screen = game.Run("wait 2\nscreen");
            Assert.Contains($"button TitleScene.OnStartClicked \"{Game.Text("ui_title_start")}\"\n", screen);
            screen = game.Run("tap TitleScene.OnStartClicked\nwait 0.5\ntap StandardPopupController.Ok\nwait 1\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_0"), screen);
        }

        [Fact]
        public void StartAsksToConfirmTheWarningThenShowsHcNotificationsAndTheBanner()
        {
            var game = new Game(Game.Quiet());
            var screen = game.Run("wait 2\ntap TitleScene.OnStartClicked\nscreen");
            Assert.Contains(Game.Text("ui_gamestart_warning"), screen);
            Assert.DoesNotContain("[Hud]", screen);
            screen = game.Run("tap StandardPopupController.Ok\nwait 1.5\nscreen");
            Assert.DoesNotContain("[Title]", screen);
            Assert.Contains("text _goodCigaretteCount \"30\"", screen);
            Assert.Contains($"notification 100 in 15000s: \"{Game.Text("energy_full_notif_title")}\"", screen);
            // Either notification id is accepted.
            Assert.Matches("notification 100[13] in 86400s", screen);
            Assert.Contains("banner: shown", screen);
        }

        [Fact]
        public void FirstLaunchTutorialNamesTheOjisanAndAFeatureTalksOnlyTheFirstTime()
        {
            var game = new Game(Game.Quiet());
            game.Run("wait 2\ntap TitleScene.OnStartClicked\ntap StandardPopupController.Ok\nwait 1");
            var heard = game.Listen(3);
            foreach (var key in new[] { "tutorial_message_1_1", "tutorial_message_1_2", "tutorial_message_1_3" })
                Assert.Contains(Game.Text(key), heard);
            Assert.Contains("[NameChangeController]", game.Run("wait 0.5\nscreen"));
            game.Run("type NameChangeController._nameInputfield Taro\ntap NameChangeController.OnChangeNameClicked");
            heard = game.Listen();
            var name = string.Format(Game.Text("nickname_template"), "Taro");
            Assert.Contains(string.Format(Game.Text("tutorial_message_2_1"), name), heard);

            game.Run("tap TutorialController.CheckTutorial ranking");
            heard = game.Listen();
            Assert.Contains(Game.Text("400401"), heard);
            Assert.Contains("[RankingPopupController]", game.Run("wait 0.5\nscreen"));
            // On the second ranking check the popup opens again, but the ojisan stays silent.
            var screen = game.Run("tap RankingPopupController.Close\nwait 0.5\ntap TutorialController.CheckTutorial ranking\nwait 0.5\nscreen");
            Assert.Contains("[RankingPopupController]", screen);
            Assert.DoesNotContain("ojisan says:", screen);
        }

        [Fact]
        public void ReturningPlayerIsWelcomedThenTheBootupAdItsTalkAndAMiniBoost()
        {
            var game = Game.Player(Game.Quiet(changes: new { bootupInterstitialRate = 100 }), xp: 0, listen: false);
            var seen = game.Until("boost: on");
            // The welcome is whichever of the two greetings appears first. If neither appears, the
            // -1 fails the ordering check below.
            int welcome = new[] { "500101", "500201" }.Select(k => seen.IndexOf(Game.Text(k))).Where(i => i >= 0).DefaultIfEmpty(-1).Min();
            int ad = seen.IndexOf("ad on screen: interstitial");
            int talk = seen.IndexOf(Game.Text("600101"));
            int boost = seen.IndexOf("boost: on");
            // Passing the log as the message prints the full sequence when the order is wrong.
            Assert.True(0 <= welcome && welcome < ad && ad < talk && talk < boost, seen);
        }

        [Fact]
        public void SharedLetterLinkBringsThatLetterByBirdWithoutTapping()
        {
            var game = Game.Player(Game.Quiet(), xp: 0, seed: (s, _) => Game.Letter(s, "L1", "writer", "Help me with my boss", "Hana"),
                link: "https://stand-in.app.link/?id=L1&type=letter");
            var seen = game.Until("[LetterReadController]");
            // Only the last screen dump is checked, since the title may appear before the link
            // takes over.
            Assert.DoesNotContain("[Title]", seen.Substring(seen.LastIndexOf("== screen")));
            Assert.Contains("bird: letter_bird skin=yellow", seen);
            Assert.Contains("Help me with my boss", seen.Substring(seen.IndexOf("[LetterReadController]")));
            // Opening from a letter link must skip both welcome greetings.
            Assert.DoesNotContain(Game.Text("500101"), seen);
            Assert.DoesNotContain(Game.Text("500201"), seen);
        }

        [Fact]
        public void ServerNoticesComeBackAfterOkAndOpenTheirLink()
        {
            var cases = new[]
            {
                (new { maintainanceMode = true } as object, "ui_maintainance_mode", "https://twitter.com/sample_account"),
                (new { requiredBinaryVersion = 3 }, "ui_binaryupate_message", "market://details?id=YOUR_ANDROID_APP_ID"),
            };
            foreach (var (config, key, url) in cases)
            {
                var game = new Game(Game.Quiet(changes: config));
                var screen = game.Run("wait 2\nscreen");
                Assert.Contains(Game.Text(key), screen);
                // The notice must still be there after OK, alongside the opened link.
                screen = game.Run("tap StandardPopupController.Ok\nwait 1\nscreen");
                Assert.Contains(Game.Text(key), screen);
                Assert.Contains("url opened: " + url, screen);
            }
        }

        [Fact]
        public void PrivacyPolicyOpensTheJapaneseOrEnglishPage()
        {
            var server = Game.Quiet();
            var first = new Game(server);
            Assert.Contains("url opened: https://lanvirix.com/privacy/ja.html", first.Run("wait 1.5\ntap TitleScene.OnPrivacyPolicyClicked\nscreen"));
            Game.Age(server, first.Data);
            var game = first.Return();
            game.Run("tap TutorialController.CheckTutorial settings");
            game.Listen();
            game.Run("tap SettingPopupController.onLanguageClicked\ntap LanguagePopupController.SelectLanguage en");
            // Saved before the restart so the English choice carries over to the new session.
            game.Save();
            var screen = game.Restart().Run("wait 1.5\ntap TitleScene.OnPrivacyPolicyClicked\nscreen");
            Assert.Contains("url opened: https://lanvirix.com/privacy/en.html", screen);
        }

        [Fact]
        public void NetworkErrorPopupTellsARefusalFromAServerFailure()
        {
            var server = Game.Quiet();
            var game = Game.Player(server, 0);
            game.Run("tap TutorialController.CheckTutorial letter");
            game.Listen();
            // The HC were spent on another device: the server refuses the letter.
            Game.EditState(server, s => s["players"].First().First()["hc"] = 0);
            var screen = game.Run("type LetterEditController._messageInputField Hello\ntype LetterEditController._nicknameInputField Taro\n" +
                "tap LetterEditController.SendLetter\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_4xx"), screen);

            // A state file that cannot be parsed makes the server fail, which must show the 5xx
            // message instead of the 4xx refusal.
            var broken = Game.NewFolder();
            File.WriteAllText(Path.Combine(broken, "state.json"), "{");
            game = new Game(broken);
            screen = game.Run("wait 2\ntap TitleScene.OnStartClicked\ntap StandardPopupController.Ok\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_5xx"), screen);
        }
    }

    /// <summary>The rules the start rests on, in-process.</summary>
    [Collection("Models")]
    public class StartRuleTests
    {
        [Fact]
        public void StartButtonTurnsOnOnlyAfterBothLoginAndLinkCheckInEitherOrder()
        {
            // The start button needs both login and the link check. Each order is run so the
            // button waits for whichever of the two finishes last.
            foreach (bool linkFirst in new[] { true, false })
            {
                Models.Fresh();
                GameServer.Server.Folder = Game.NewFolder();
                var scene = Host.Scene.Build();
                var branch = scene.Root.GetComponentInChildren<BranchController>();
                // Disabled so the link check completes only when the test invokes
                // OnBranchCompleted.
                branch.enabled = false;
                var start = scene.Title.GetComponentsInChildren<Button>().First(b => b.onClick.PersistentCalls.Any(c => c.MethodName == "OnStartClicked"));
                // After one frame the button must still be off, because the link check has not
                // completed yet.
                Engine.Frame();
                Assert.False(start.interactable);
                if (linkFirst)
                {
                    branch.OnBranchCompleted.Invoke(false);
                    Assert.False(start.interactable);
                    // With the link check already done, the button turns on only after this frame.
                    Engine.Frame();
                }
                else
                {
                    Engine.Frame();
                    Assert.False(start.interactable);
                    // Here login has already finished, so this call alone must turn the button on,
                    // with no extra frame.
                    branch.OnBranchCompleted.Invoke(false);
                }
                Assert.True(start.interactable);
                // The scene is destroyed and flushed so the next pass does not find this pass's
                // controllers.
                UnityEngine.Object.Destroy(scene.Root);
                Engine.FlushDestroyed();
            }
        }

        [Fact]
        public void TutorialStaysOnlyForAccountsAtMostSixMinutesOld()
        {
            // An account counts as tutorial-active up to six minutes (360 s) after creation; 350 s
            // and 370 s sit on either side of that limit.
            var user = Models.Fresh();
            Assert.True(user.IsTutorialActive);
            user.UpdateRemoteData(new RemoteUserData { UserID = "u", CreatedAt = ServerTime.Now() - 350 });
            Assert.True(user.IsTutorialActive);
            user.UpdateRemoteData(new RemoteUserData { UserID = "u", CreatedAt = ServerTime.Now() - 370 });
            Assert.False(user.IsTutorialActive);
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Model;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AccountTests
    {
        /// <summary>A returning level-4 player at home on a quiet server, the welcome and the story
        /// of its level heard out; change edits the player on the server first.</summary>
        static Game Home(string server, Action<JObject> change = null)
        {
            // xp 30 is level 4; the profile test reads 20 to the next level, so level 5 starts at
            // 50. The welcome is not heard here because Until below touches through it.
            var game = Game.Player(server, 30, seed: (state, id) => change?.Invoke((JObject)state["players"][id]), listen: false);
            // Touches through the welcome until the level-4 story line appears; the touch that
            // follows dismisses that line.
            game.Until(Game.Text("story_1_talk_3"));
            game.Run("touch");
            // No touch while waiting, so nothing lands on the HUD once the talk has ended.
            game.Until("button TutorialController.CheckTutorial", touch: false);
            return game;
        }

        /// <summary>
        /// The letter is Hana's, and the lecture on it is the rival's; repliedAt decides which
        /// ranking periods it falls in.
        /// </summary>
        static void AddLecture(JObject state, string id, string message, long repliedAt, int score)
        {
            Game.Letter(state, id, "writer", message, "Hana");
            var lecture = Game.Lecture(state, id, "rival", "Work harder");
            lecture["ojisanName"] = "Rival";
            lecture["repliedAt"] = repliedAt;
            lecture["score"] = score;
        }

        [Fact]
        public void RankingShowsDailyWeeklyAndPlayersWatchesALectureAndKeepsThemTwoMinutes()
        {
            var server = Game.Quiet();
            var game = Home(server);
            // Seconds from the local clock, the same clock Game.Lecture uses for repliedAt.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Game.EditState(server, s =>
            {
                // The rival needs a player entry for the players tab to list it, with xp 99 shown
                // as its love.
                s["players"]["rival"] = JObject.FromObject(new { userID = "rival", langUsers = new { ja = new { nickname = "Rival" } }, xp = 99 });
                // A minute old, so it falls in both the daily and the weekly ranking.
                AddLecture(s, "L1", "Worry of today", now - 60, 1);
                // Three days old (259,200 s), so it shows only in the weekly ranking.
                AddLecture(s, "L2", "Worry of last week", now - 3 * 86400, 2);
            });
            var screen = game.Run("tap TutorialController.CheckTutorial ranking\nwait 0.5\nscreen");
            Assert.Contains("text _messageText \"Worry of today\"", screen);
            Assert.DoesNotContain("Worry of last week", screen);
            screen = game.Run("tap RankingPopupController.SelectTab 1\nwait 0.5\nscreen");
            Assert.Contains("text _messageText \"Worry of last week\"", screen);
            Assert.Contains("text _messageText \"Worry of today\"", screen);
            screen = game.Run("tap RankingPopupController.SelectTab 2\nwait 0.5\nscreen");
            // The players tab shows nicknames through the nickname template, not bare.
            Assert.Contains($"text _nameText \"{string.Format(Game.Text("nickname_template"), "Rival")}\"", screen);
            Assert.Contains("text _loveText \"99\"", screen);
            // Back on the daily tab, the first cell's watch button opens the lecture's reaction.
            screen = game.Run("tap RankingPopupController.SelectTab 0\nwait 0.5\ntap RankingLectureCell.OnWatchClicked\nwait 0.5\nscreen");
            Assert.Contains("[SekkyouReactionController]", screen);

            // L3 is added after the weekly ranking was fetched, so the cached weekly list must not
            // show it on reopening.
            Game.EditState(server, s => AddLecture(s, "L3", "A newer worry", now, 3));
            screen = game.Run("tap SekkyouReactionController.Close\ntap RankingPopupController.SelectTab 1\nwait 0.5\nscreen");
            Assert.Contains("Worry of last week", screen);
            Assert.DoesNotContain("A newer worry", screen);
        }

        [Fact]
        public void ProfileShowsNameLevelXpAndCounts()
        {
            var game = Home(Game.Quiet(), p =>
            {
                p["langUsers"] = JObject.FromObject(new { ja = new { nickname = "Taro", nameCC = 1 } });
                p["letterCount"] = 2;
                p["lectureCount"] = 3;
            });
            var screen = game.Run("tap TutorialController.CheckTutorial profile\nwait 0.5\nscreen");
            // The assertion closes each value with a quote and a newline, so a field followed by
            // more text does not match.
            foreach (var (field, value) in new[]
            {
                ("nameText", string.Format(Game.Text("nickname_template"), "Taro")), ("levelText", "Lv.4"), ("levelSubtitleText", Game.Text("name_4")),
                ("loveCountText", "30"), ("nextLoveCountText", "20"), ("letterCountText", "2"), ("lectureCountText", "3"),
            })
                Assert.Contains($"text {field} \"{value}\"\n", screen);
        }

        [Fact]
        public void NameChangeNeedsANameSetsItOnTheServerAndTheProfileShowsIt()
        {
            var game = Home(Game.Quiet());
            // Typing an empty line leaves the field empty, and the change button must stay
            // disabled.
            var screen = game.Run("tap TutorialController.CheckTutorial profile\nwait 0.5\ntap ProfileController.ChangeNameClicked\n" +
                "type NameChangeController._nameInputfield\nscreen");
            Assert.Contains("button NameChangeController.OnChangeNameClicked (disabled)", screen);
            screen = game.Run("type NameChangeController._nameInputfield Jiro\ntap NameChangeController.OnChangeNameClicked\nwait 0.5\nscreen");
            Assert.DoesNotContain("[NameChangeController]", screen);
            Assert.Contains($"text nameText \"{string.Format(Game.Text("nickname_template"), "Jiro")}\"", screen);
            // The new name lands on the server under the ja nickname, not only on screen.
            Assert.Equal("Jiro", (string)game.Account()["langUsers"]["ja"]["nickname"]);
        }

        [Fact]
        public void SettingsShowTheIdMuteMusicSwitchLanguageAndOpenHelpSupportAndLinks()
        {
            var game = Home(Game.Quiet());
            var id = (string)game.Account()["userID"];
            var screen = game.Run("tap TutorialController.CheckTutorial settings\nwait 0.5\nscreen");
            Assert.Contains($"input _userIDTextField \"{id}\"", screen);
            // Waits a tenth of a second so the mute takes effect before the screen is read.
            Assert.Contains("music: bgm (muted)", game.Run("toggle SettingPopupController.bgmToggle off\nwait 0.1\nscreen"));
            // The newline excludes the "(muted)" suffix, so this checks that the music is unmuted.
            Assert.Contains("music: bgm\n", game.Run("toggle SettingPopupController.bgmToggle on\nwait 0.1\nscreen"));

            screen = game.Run("tap SettingPopupController.onHelpClicked\nwait 0.3\nscreen");
            for (int i = 1; i <= 4; i++)
                Assert.Contains($"text _titleText \"{Game.Text("help_title_" + i)}\"", screen);
            screen = game.Run("tap HelpPopupController.Close\ntap SettingPopupController.onSupportClicked\nwait 0.3\ntap UserSupportPopup.onEmailClicked\nscreen");
            // The support form carries the id with its dashes removed.
            Assert.Contains($"input _inputField \"{id.Replace("-", "")}\"", screen);
            Assert.Matches($"url opened: mailto:support@sample.example\\?subject=.*{id.Replace("-", "")}.*&body=", screen);
            screen = game.Run("tap UserSupportPopup.CloseClicked\nwait 0.5\ntap SettingPopupController.onMoreGamesClicked\ntap SettingPopupController.onReviewClicked\nscreen");
            Assert.Contains("url opened: market://search?q=pub:Sample+Games", screen);
            Assert.Contains("url opened: market://details?id=YOUR_ANDROID_APP_ID", screen);

            // Switching to en relabels already-open UI at once; the HUD letter button is read in
            // English.
            screen = game.Run("tap SettingPopupController.onLanguageClicked\ntap LanguagePopupController.SelectLanguage en\nwait 0.2\nscreen");
            Assert.Contains($"text langText \"{Game.Text("current_language", "en")}\"", screen);
            Assert.Contains($"button TutorialController.CheckTutorial letter \"{Game.Text("ui_hud_letter", "en")}\"", screen);
        }

        [Fact]
        public void NotificationTogglesScheduleOrCancelAndReplyOffSendsAnEmptyDeviceToken()
        {
            var game = Home(Game.Quiet());
            // A fresh account starts with a device token on the server, which the reply toggle
            // removes and restores.
            Assert.NotEqual("", (string)game.Account()["deviceToken"]);
            game.Run("tap TutorialController.CheckTutorial settings\nwait 0.3\ntap SettingPopupController.OnNotificationClicked\nwait 0.3");
            // With both toggles off, the scheduled list prints no notification line at all.
            var screen = game.Run("toggle NotificationPopupController.fullNotificationToggle off\ntoggle NotificationPopupController.reminderNotificationToggle off\nscreen");
            Assert.DoesNotContain("\nnotification ", screen);
            screen = game.Run("toggle NotificationPopupController.fullNotificationToggle on\ntoggle NotificationPopupController.reminderNotificationToggle on\nscreen");
            // 100 is the energy-full notification, as the rule test below checks.
            Assert.Contains("\nnotification 100 in", screen);
            Assert.Matches("\nnotification 100[13] in", screen);

            var token = (string)game.Account()["deviceToken"];
            game.Run("toggle NotificationPopupController.replyNotificationToggle off");
            // The token update reaches the server asynchronously, so it is polled frame by frame.
            Assert.True(game.RunUntil(() => (string)game.Account()["deviceToken"] == ""));
            game.Run("toggle NotificationPopupController.replyNotificationToggle on");
            // Turning replies back on sends the same token that was there before.
            Assert.True(game.RunUntil(() => (string)game.Account()["deviceToken"] == token));
        }

        [Fact]
        public void DataTransferMovesTheAccountToAnotherDeviceByItsCode()
        {
            var server = Game.Quiet();
            // xp 0 and hc 77 make the moved account recognisable by its 77 cigarettes after the
            // load.
            var from = Game.Player(server, 0, 77);
            var fromID = (string)from.Account()["userID"];
            from.Run("tap TutorialController.CheckTutorial settings");
            // Hears out the settings tutorial talk before the popup is used.
            from.Listen();
            var screen = from.Run("tap MainController.ShowDataTransferPopup\ntap DataTransferPopupController.OpenSavePage\n" +
                "tap DataTransferPopupController.GenerateCodeClicked\ntap StandardPopupController.Ok\nwait 0.5\nscreen");
            // The code is 16 upper-case letters or digits; a shorter match leaves the length check
            // failing.
            var code = Regex.Match(screen, "input Code \"([A-Z0-9]{16})\"").Groups[1].Value;
            Assert.Equal(16, code.Length);
            // Opened again, the save page issues a new code.
            screen = from.Run("tap DataTransferPopupController.Close\ntap MainController.ShowDataTransferPopup\ntap DataTransferPopupController.OpenSavePage\nscreen");
            Assert.Contains("button DataTransferPopupController.GenerateCodeClicked", screen);
            Assert.DoesNotContain("input Code", screen);

            var to = Game.Player(server, 0);
            to.Run("tap TutorialController.CheckTutorial settings");
            to.Listen();
            screen = to.Run("tap MainController.ShowDataTransferPopup\ntap DataTransferPopupController.OpenLoadPage\n" +
                "type DataTransferPopupController.inputField " + code.Substring(0, 8).ToLower() + "\nscreen");
            Assert.Contains($"input Input \"{code.Substring(0, 8)}\"", screen);
            Assert.Contains("button DataTransferPopupController.LoadClicked (disabled)", screen);
            screen = to.Run("type DataTransferPopupController.inputField 0000000000000000\ntap DataTransferPopupController.LoadClicked\n" +
                "tap StandardPopupController.Ok\nwait 0.5\nscreen");
            Assert.Contains(string.Format(Game.Text("ui_finish_datatransfer_fail"), Game.Text("ui_finish_datatransfer_fail_reason_invalid_code")), screen);
            // After the failure popup, the real code in lower case is accepted.
            screen = to.Run("tap StandardPopupController.Ok\nwait 0.5\ntype DataTransferPopupController.inputField " + code.ToLower() +
                "\ntap DataTransferPopupController.LoadClicked\ntap StandardPopupController.Ok\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_finish_datatransfer_success"), screen);
            // The load brings over the first account's hc of 77.
            Assert.Contains("text _goodCigaretteCount \"77\"", screen);

            // Local data was reset: the settings tutorial talks again, then shows the moved id.
            to.Run("tap StandardPopupController.Ok\nwait 0.5\ntap SettingPopupController.Close\ntap TutorialController.CheckTutorial settings");
            Assert.Contains(Game.Text("400701"), to.Listen());
            Assert.Contains($"input _userIDTextField \"{fromID}\"", to.Run("wait 0.3\nscreen"));
        }

        [Fact]
        public void NewTuningVersionIsDownloadedWrittenAndLoaded()
        {
            // The server announces tuning version 2, so the game downloads Tuning2.bytes from the
            // s3 folder.
            var server = Game.Quiet(changes: new { tuningVersion = 2 });
            var tuning = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Tuning.json")));
            // Two texts are changed so the test can tell whether the new tuning or the shipped one
            // is in use.
            tuning["texts"]["ui_gamestart_warning"]["ja"] = "The new tuning's warning";
            tuning["texts"]["ui_title_start"]["ja"] = "The new tuning's start";
            var s3 = Directory.CreateDirectory(Path.Combine(server, "s3", "sekkyou-tuning")).FullName;
            // The game reads the MessagePack form, converted here from the edited JSON.
            File.WriteAllBytes(Path.Combine(s3, "Tuning2.bytes"), MessagePack.MessagePackSerializer.FromJson(tuning.ToString()));
            var game = new Game(server);
            Assert.Contains("The new tuning's warning", game.Run("wait 2\ntap TitleScene.OnStartClicked\nscreen"));
            // A device that cannot write the file starts with the tuning it has.
            var full = Game.NewFolder();
            // A folder at the file's path makes writing Tuning.bytes fail, while the download
            // itself still succeeds.
            Directory.CreateDirectory(Path.Combine(full, "Tuning.bytes"));
            // The start button keeps the shipped text, so the failed write did not stop the start.
            Assert.Contains($"button TitleScene.OnStartClicked \"{Game.Text("ui_title_start")}\"\n", new Game(server, full).Run("wait 2\nscreen"));
            // Started again, the game reads the written file: nothing left to download.
            File.Delete(Path.Combine(s3, "Tuning2.bytes"));
            // Restart reuses the data folder, so only the file written by the first game can
            // supply the new text.
            Assert.Contains("button TitleScene.OnStartClicked \"The new tuning's start\"", game.Restart().Run("wait 2\nscreen"));
        }
    }

    /// <summary>The rules the account rests on, in-process.</summary>
    [Collection("Models")]
    public class AccountRuleTests
    {
        [Fact]
        public void RankingModelAsksTheServerThenAnswersFromItsCacheForTwoMinutes()
        {
            // Resets the shared models; the Models collection keeps these tests from running in
            // parallel.
            Models.Fresh();
            GameServer.Server.Folder = Game.NewFolder();
            var ranking = new RankingModel();
            RankingLecture[] got = null;
            // got is cleared first, so null afterwards means the answer is still pending from the
            // server.
            void Ask(TimeType type) { got = null; ranking.GetLectureRanking(type, (e, r) => got = r); }
            void CachedAgo(long seconds)
            {
                // Reaches the private per-type cache by reflection; renaming lectureRankingCache
                // or _cachedAt breaks this.
                var cache = ((IDictionary)typeof(RankingModel).GetField("lectureRankingCache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ranking))[TimeType.Daily];
                cache.GetType().GetField("_cachedAt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, ServerTime.Now() - seconds);
            }

            Ask(TimeType.Daily);
            Assert.Null(got);
            // The server's answer arrives on the next frame, not during the call.
            Engine.Frame();
            Assert.NotNull(got);
            Ask(TimeType.Daily);
            // Asked again within the window, the cache answers synchronously.
            Assert.NotNull(got);
            Ask(TimeType.Weekly);
            // Weekly has its own cache entry, so it still goes to the server.
            Assert.Null(got);
            // 119 s old is inside the 120 s window; 121 s below is past it and asks again.
            CachedAgo(119);
            Ask(TimeType.Daily);
            Assert.NotNull(got);
            CachedAgo(121);
            Ask(TimeType.Daily);
            Assert.Null(got);
            Engine.Frame();
        }

        [Fact]
        public void NotificationsUseTheirIdsAndDelays()
        {
            var user = Models.Fresh();
            // A claim time of 3600 s sets the claim reminder's delay below.
            ModelManager.GetData<ConfigModel>().ClaimTime = 3600;
            var manager = new GameObject("Notifications").AddComponent<NotificationManager>();
            LocalNotification.ClearNotifications();
            var scheduled = LocalNotification.Scheduled;

            manager.SetEnergyFullLocalNotification();
            // 25 × 600 × 1000 = 15,000,000 ms for a fresh user's energy-full notification.
            Assert.Equal(25L * 600 * 1000, scheduled[100].DelayMs);
            manager.SetClaimLocalNotification();
            // Without a pending lecture, no claim reminder (id 200) is scheduled.
            Assert.False(scheduled.ContainsKey(200));
            user.SentLecture(new Letter { LetterID = "L1", RepliedAt = ServerTime.Now() - 100 });
            manager.SetClaimLocalNotification();
            // Replied 100 s ago with a 3600 s claim time leaves 3500 s, or 3,500,000 ms. The lower
            // bound allows a second of clock drift.
            Assert.InRange(scheduled[200].DelayMs, 3499000, 3500000);

            manager.SetOjisanLocalNotifications();
            foreach (var day in ModelManager.GetData<MasterData>().NotificationDictionary)
            {
                // Exactly one group per day is scheduled. Entry i of a day-d group waits d ×
                // 86,400,000 + i × 60,000 ms; for example, day 2 entry 2 waits 172,920,000 ms.
                var group = Assert.Single(day.Value.Values, g => g.Any(n => scheduled.ContainsKey(n.ID)));
                for (int i = 0; i < group.Count; i++)
                    Assert.Equal(day.Key * 86400000L + i * 60000L, scheduled[group[i].ID].DelayMs);
            }
            // Ids above 200 are the ojisan ones, and the user records the same ids. Since the
            // comparison is ordered, the scheduled keys must come out ascending.
            Assert.Equal(scheduled.Keys.Where(id => id > 200), user.GetPNIDs().OrderBy(id => id));
            manager.CancelOjisanLocalNotifications();
            // Cancelling removes only the ojisan notifications and leaves 100 and 200.
            Assert.Equal(new[] { 100, 200 }, scheduled.Keys);
            UnityEngine.Object.Destroy(manager.gameObject);
        }

        [Fact]
        public void ResetLocalDataKeepsTheSettingsOnly()
        {
            var user = Models.Fresh();
            user.SetLanguage("en");
            user.SetAdsBlockEnabled(true);
            user.SetBGMVolume(0);
            user.SetReplyNotification(false);
            user.SetReminderNotification(false);
            user.SetFullNotification(false);
            user.SetClaimNotification(false);
            user.SetLetterName("Hana");
            user.AddLocalHC(5);
            user.SetTutorialFlagON(TutorialFlag.Letter);
            user.SentLecture(new Letter { LetterID = "L1" });

            // Language, ads block, BGM volume, letter name and the four notification switches
            // survive. HC, tutorial flags and pending lectures do not.
            user.ResetLocalData();
            Assert.Equal(("en", true, 0, "Hana"), (user.GetLanguage(), user.IsAdsBlockEnabled(), user.GetBGMVolume(), user.LetterNickname));
            Assert.False(user.GetReplyNotification() || user.GetReminderNotification() || user.GetFullNotification() || user.GetClaimNotification());
            Assert.Equal(0, user.GetEarnedHC());
            Assert.False(user.IsTutorialFlagON(TutorialFlag.Letter));
            Assert.Empty(user.GetPendingLectures());
        }

        [Fact]
        public void AnotherUserIdTakesTheAccountsBackgroundAndAvatar()
        {
            var user = Models.Fresh();
            int changed = 0;
            user.UserDataChanged.AddListener(() => changed++);
            // The first data for a user id sets background and avatar and raises one change event.
            user.UpdateRemoteData(new RemoteUserData { UserID = "a", BG = 102, Avatar = 2 });
            Assert.Equal((1, 102, 2), (changed, user.CurrentBG, user.CurrentAvatar));
            user.CurrentBG = 103;
            // The same id again keeps the locally chosen background 103 and raises no event.
            user.UpdateRemoteData(new RemoteUserData { UserID = "a", BG = 102, Avatar = 2 });
            Assert.Equal((1, 103), (changed, user.CurrentBG));
            // A different id overrides the local choice and raises an event.
            user.UpdateRemoteData(new RemoteUserData { UserID = "b", BG = 104, Avatar = 3 });
            Assert.Equal((2, 104, 3), (changed, user.CurrentBG, user.CurrentAvatar));
        }
    }
}

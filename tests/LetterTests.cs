using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class LetterTests
    {
        /// <summary>A returning player at level 4 (xp 30), whose main story is three lines (level 3's
        /// brings popups and a bird), heard out so that the ojisan is free.</summary>
        internal static Game Player(string server, int hc = 30)
        {
            // xp 30 reaches the third threshold in {5, 15, 30, …}, so the player starts at level
            // 4.
            var game = Game.Player(server, 30, hc);
            game.Run("wait 1.5");
            game.Listen();
            // Waits for the HUD letter button without touching the screen, so every test starts
            // from the same home screen.
            game.Until("button TutorialController.CheckTutorial", touch: false);
            return game;
        }

        /// <summary>
        /// The expected screen line of a standard popup's message. Game.Text resolves the key, so
        /// the test follows the text table rather than a fixed wording.
        /// </summary>
        internal static string Popup(string key) => $"text _messageText \"{Game.Text(key)}\"";

        [Fact]
        public void SendALetterFilteredForItsCostAfterTheChecks()
        {
            // 9 HC pays for one letter and leaves 4. Four is too few for a second letter, which
            // then opens the shop.
            var game = Player(Game.Quiet("smoke"), hc: 9);
            // Sent empty, the letter fails on its message first. With only the default paper
            // owned, no arrow to change paper is on screen.
            var screen = game.Run("tap TutorialController.CheckTutorial letter\nwait 0.5\ntap LetterEditController.SendLetter\nscreen");
            Assert.DoesNotContain("OnRightClicked", screen);
            Assert.Contains(Popup("ui_letter_validation_body"), screen);
            // The message now passes, so the empty nickname is the next check.
            screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\ntype LetterEditController._messageInputField ばかやろう、ﾊﾞｶﾔﾛｳ! FUCK\ntap LetterEditController.SendLetter\nscreen");
            Assert.Contains(Popup("ui_letter_validation_nickname"), screen);

            // The network goes off before Ok, so the next send gets past the nickname check and
            // fails on the network check alone.
            screen = game.Run("network off\ntap StandardPopupController.Ok\nwait 0.5\ntype LetterEditController._nicknameInputField taro\ntap LetterEditController.SendLetter\nwait 0.5\nscreen");
            Assert.Contains(Popup("ui_write_letter_with_network"), screen);

            screen = game.Run("network on\ntap StandardPopupController.Ok\nwait 0.5\ntap LetterEditController.SendLetter\nwait 1.5\nscreen");
            Assert.Contains("[LetterSentPopupController]\n", screen);
            // Each filtered character becomes one '*' and the punctuation stays. For example, the
            // five full-width characters before '、' become "*****".
            Assert.Contains("text _mesasgeText \"*****、******! ****\"", screen);
            Assert.Contains("text _goodCigaretteCount \"4\"", screen);
            // The server stores the filtered message, not the typed one.
            var letter = Game.State(game.Server)["letters"].Values().Single();
            Assert.Equal(("*****、******! ****", "taro"), ((string)letter["message"], (string)letter["nickname"]));
            // 9 - 4 = 5 HC was charged for the letter.
            Assert.Equal(4, (int)Game.State(game.Server)["players"].Values().Single()["hc"]);

            // The second send with 4 HC opens the HC shop and stores no letter.
            screen = game.Run("tap LetterSentPopupController.Close\ntap TutorialController.CheckTutorial letter\nwait 0.5\n" +
                "type LetterEditController._messageInputField again\ntap LetterEditController.SendLetter\nwait 0.5\nscreen");
            Assert.Contains("[ShopPopupController]", screen);
            Assert.Single(Game.State(game.Server)["letters"].Values());
        }

        [Fact]
        public void LeftAndRightCycleTheOwnedPapersAndTheLetterGoesOnTheChosenOne()
        {
            // The owned papers are 201, 202 and 204. The edit screen starts on 201 (letter01).
            var game = Player(Game.Quiet("smoke", new { startPurchases = new[] { 1, 101, 201, 202, 204 } }));
            game.Run("tap TutorialController.CheckTutorial letter\nwait 0.5");
            // Each tap's screen is read for the paper image shown.
            var papers = new[] { "OnRightClicked", "OnRightClicked", "OnRightClicked", "OnLeftClicked" }.Select(button =>
                Regex.Match(game.Run($"tap LetterEditController.{button}\nscreen"), "image _letterImage letter/(\\w+)").Groups[1].Value).ToList();
            // Right goes 201 → 202 → 204, wraps to 201, and left wraps back to 204.
            Assert.Equal(new[] { "letter02", "letter04", "letter01", "letter04" }, papers);
            game.Run("type LetterEditController._messageInputField hi\ntype LetterEditController._nicknameInputField taro\ntap LetterEditController.SendLetter\nwait 1.5");
            // The stored paper is the one on screen when sent.
            Assert.Equal(204, (int)Game.State(game.Server)["letters"].Values().Single()["paper"]);
        }

        [Fact]
        public void ShareTheSentLetterWithItsLinkAndA512PixelPicture()
        {
            var game = Player(Game.Quiet("smoke"));
            var screen = game.Run("tap TutorialController.CheckTutorial letter\nwait 0.5\ntype LetterEditController._messageInputField hi\n" +
                "type LetterEditController._nicknameInputField taro\ntap LetterEditController.SendLetter\nwait 1.5\ntap LetterSentPopupController.ShareLetter\nwait 0.5\nscreen");
            var id = (string)Game.State(game.Server)["letters"].Values().Single()["letterID"];
            // The share line carries the subject, the body and the picture path. The link is the
            // last word of the body.
            var share = Regex.Match(screen, "shared: \"(.*)\" \"(.*)\" image/png (.*)\n");
            var url = share.Groups[2].Value.Split(' ').Last();
            Assert.Equal((Game.Text("ui_letter_share_subject"), string.Format(Game.Text("ui_letter_share_body"), url)), (share.Groups[1].Value, share.Groups[2].Value));
            Assert.Contains("id=" + id, url);
            foreach (var png in new[] { Path.Combine(game.Data, "SavedScreen.png"), share.Groups[3].Value })
            {
                var bytes = File.ReadAllBytes(png);
                // In a PNG, width and height are big-endian 32-bit values at bytes 16–19 and
                // 20–23, just after the 8-byte signature and the IHDR chunk's length and type.
                Assert.Equal((512, 512), (bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]));
            }
        }

        [Fact]
        public void CancelAfterASentLetterReturnsHomeWithNoPopup()
        {
            var game = Player(Game.Quiet("smoke"));
            game.Run("tap TutorialController.CheckTutorial letter\nwait 0.5\ntype LetterEditController._messageInputField hi\n" +
                "type LetterEditController._nicknameInputField taro\ntap LetterEditController.SendLetter\nwait 1.5\ntap LetterSentPopupController.Close");
            // A second letter is started and then cancelled with text typed in it.
            var screen = game.Run("tap TutorialController.CheckTutorial letter\nwait 0.5\ntype LetterEditController._messageInputField more\n" +
                "tap LetterEditController.Cancel\nwait 1\nscreen");
            // Every open controller lists as "[Name…Controller]", so no match means no popup is
            // left.
            Assert.DoesNotContain("Controller]", screen);
            Assert.Contains("button TutorialController.CheckTutorial letter \"" + Game.Text("ui_hud_letter") + "\"\n", screen);
            // The cancelled letter never reaches the server.
            Assert.Single(Game.State(game.Server)["letters"].Values());
        }
    }

    [Collection("Models")]
    public class LetterRules
    {
        [Fact]
        public void OwnedItemIDsAreTheOwnedProductsOfTheTypeInShopOrder()
        {
            var user = Models.Fresh();
            user.UpdateRemoteData(new RemoteUserData { Purchases = new[] { 204, 1, 301, 201, 999 } });
            // Purchases arrive as 204, 1, 301, 201, 999 and come back in shop order by type. 999
            // matches no product and is dropped.
            Assert.Equal(new[] { 201, 204 }, user.OwnedItemIDs("letter"));
            Assert.Equal(new[] { 301 }, user.OwnedItemIDs("misc"));
            Assert.Empty(user.OwnedItemIDs("bg"));
        }
    }
}

using System.IO;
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
            Assert.Contains($"button TitleScene.OnStartClicked \"{Game.Text("ui_title_start")}\"\n", screen);
            Assert.Contains("\"identities\"", File.ReadAllText(Path.Combine(game.Server, "state.json")));
        }

        [Fact]
        public void OfflineLoginFailsButStartStillTurnsOnAndShowsTheNetworkError()
        {
            var game = new Game(null, null, "--offline");
            var screen = game.Run("wait 2\nscreen");
            Assert.Contains($"button TitleScene.OnStartClicked \"{Game.Text("ui_title_start")}\"\n", screen);
            screen = game.Run("tap TitleScene.OnStartClicked\nwait 0.5\ntap StandardPopupController.Ok\nwait 1\nscreen");
            Assert.Contains(Game.Text("ui_network_error_message_0"), screen);
        }
    }
}

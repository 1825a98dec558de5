using System;
using System.IO;
using System.Threading;
using Model;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Rule tests call the game's models in this process; ModelManager and Initializer
    /// are static, so they run one at a time in this collection.</summary>
    [CollectionDefinition("Models", DisableParallelization = true)]
    public class ModelsCollection
    {
    }

    public static class Models
    {
        /// <summary>The models as Initializer makes them, on a fresh device folder, with the
        /// server's level thresholds; returns the user.</summary>
        public static UserModel Fresh()
        {
            Application.persistentDataPath = Game.NewFolder();
            Initializer.Initialize(new GameObject("Main"));
            ModelManager.SetData(new MasterData());
            var config = new ConfigModel();
            config.LevelXPs = new[] { 5, 15, 30, 50, 80, 120, 170, 230, 300, 400 };
            ModelManager.SetData(config);
            var user = new UserModel();
            ModelManager.SetData(user);
            ModelManager.SetData(new MatchModel());
            return user;
        }

        /// <summary>Fresh models and a GameModel whose requests go to a new server folder holding
        /// the seeded state and this device's player, "me".</summary>
        public static GameModel Seeded(Action<JObject> seed)
        {
            Fresh();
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

        /// <summary>Frames of the engine stand-in in this process, as the host runs them; the AWS
        /// stand-in's answers arrive on the next one.</summary>
        public static void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Thread.Sleep(20);
                Engine.Frame();
            }
        }
    }
}

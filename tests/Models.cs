using Model;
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
    }
}

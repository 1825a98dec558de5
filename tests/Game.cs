using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>One player's device: the host's session, run in its own load context so that each
    /// game has its own static state, fed command lines as a player types them.</summary>
    public sealed class Game
    {
        readonly object session;
        readonly MethodInfo execute;
        readonly StringWriter output = new StringWriter();
        readonly Context context = new Context();
        public readonly string Data;
        public readonly string Server;

        public Game(string server = null, string data = null, params string[] options)
        {
            Server = server ?? NewFolder();
            Data = data ?? NewFolder();
            var host = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            var type = host.GetType("Host.Session");
            session = Activator.CreateInstance(type, new[] { new[] { "--data", Data, "--server", Server }.Concat(options).ToArray(), (object)output });
            execute = type.GetMethod("Execute");
        }

        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "sekkyou-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the commands, one a line, and returns what they printed.</summary>
        public string Run(string script)
        {
            int start = output.GetStringBuilder().Length;
            foreach (var line in script.Split('\n'))
                execute.Invoke(session, new object[] { line });
            return output.ToString().Substring(start);
        }

        /// <summary>A returning player at home: made by a first launch, then aged past the
        /// tutorial on the server (xp 20 is level 3, past every feature's first talk) and started
        /// again; the welcome talk is heard out. Set configs before this.</summary>
        public static Game Player(string server = null, int xp = 20, int hc = 30)
        {
            var first = new Game(server);
            first.Run("wait 1.5");
            Age(first.Server, first.Data, p => { p["xp"] = xp; p["hc"] = hc; });
            var game = first.Restart();
            game.Run("wait 1.5\ntap TitleScene.OnStartClicked\nwait 1");
            game.Listen();
            return game;
        }

        /// <summary>Another start of the app on this device (a new process).</summary>
        public Game Restart() => new Game(Server, Data);

        /// <summary>Makes this device's player two hours old on the server and applies changes.</summary>
        public static void Age(string server, string data, Action<JObject> change = null)
        {
            var id = File.ReadAllText(Path.Combine(data, "cognito_identity")).Trim();
            EditState(server, state =>
            {
                var player = (JObject)state["players"][(string)state["identities"][id]];
                player["createdAt"] = (long)player["createdAt"] - 7200;
                change?.Invoke(player);
            });
        }

        /// <summary>Hears the ojisan's talk out: each line typed, then a touch; returns the screens.</summary>
        public string Listen(int lines = 8)
        {
            var heard = "";
            for (int i = 0; i < lines; i++)
            {
                var screen = Run("wait 1.5\nscreen");
                if (!screen.Contains("ojisan says:")) break;
                heard += screen;
                Run("touch");
            }
            return heard;
        }

        /// <summary>The last `screen` of a run's output.</summary>
        public string Screen() => Run("screen");

        /// <summary>A test's own call into a stand-in of this game, e.g. the store's TestStore.Pay.</summary>
        public object Call(string type, string method, params object[] args) =>
            context.Assemblies.Select(a => a.GetType(type)).First(t => t != null).GetMethod(method).Invoke(null, args);

        static JObject texts;

        /// <summary>A text of the master data as the player reads it (ja unless asked).</summary>
        public static string Text(string key, string lang = "ja")
        {
            texts ??= (JObject)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Tuning.json")))["texts"];
            return (string)texts[key][lang];
        }

        /// <summary>Replaces keys of the server stand-in's shipped config with a config file in its folder.</summary>
        public static void Configure(string server, object changes)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "config.json")));
            foreach (var key in JObject.FromObject(changes).Properties()) config[key.Name] = key.Value;
            File.WriteAllText(Path.Combine(server, "config.json"), config.ToString());
        }

        /// <summary>Edits the server stand-in's saved state.</summary>
        public static void EditState(string server, Action<JObject> edit)
        {
            var path = Path.Combine(server, "state.json");
            var state = JObject.Parse(File.ReadAllText(path));
            edit(state);
            File.WriteAllText(path, state.ToString());
        }

        class Context : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}

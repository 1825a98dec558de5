using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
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

        /// <summary>A returning player: a first launch, aged on the server with that xp (20 is level 3,
        /// past every feature's first talk) and hc, `seed` then editing the state given its userID;
        /// started again through the start button (see Return) or from `link`, which starts the game
        /// by itself. Set configs before this.</summary>
        public static Game Player(string server = null, int xp = 20, int hc = 30, Action<JObject, string> seed = null, string link = null, bool listen = true)
        {
            var first = new Game(server);
            first.Run("wait 1.5");
            string me = null;
            Age(first.Server, first.Data, p => { p["xp"] = xp; p["hc"] = hc; me = (string)p["userID"]; });
            if (seed != null) EditState(first.Server, state => seed(state, me));
            return link == null ? first.Return(listen) : new Game(first.Server, first.Data, "--link", link);
        }

        /// <summary>Another start of the app on this device (a new process).</summary>
        public Game Restart() => new Game(Server, Data);

        /// <summary>Another start of the app on this device through the title's start button; the
        /// welcome talk heard out unless `listen` is false.</summary>
        public Game Return(bool listen = true)
        {
            var game = Restart();
            game.Run("wait 1.5\ntap TitleScene.OnStartClicked\nwait 1");
            if (listen) game.Listen();
            return game;
        }

        /// <summary>Makes this device's player two hours old on the server and applies changes.</summary>
        public static void Age(string server, string data, Action<JObject> change = null)
        {
            EditState(server, state =>
            {
                var player = PlayerOf(state, data);
                player["createdAt"] = (long)player["createdAt"] - 7200;
                change?.Invoke(player);
            });
        }

        /// <summary>This device's player in the server stand-in's state.</summary>
        public JObject Account() => PlayerOf(State(Server), Data);

        static JObject PlayerOf(JObject state, string data) =>
            (JObject)state["players"][(string)state["identities"][File.ReadAllText(Path.Combine(data, "cognito_identity")).Trim()]];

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

        /// <summary>Looks at the screen every 0.3 s until `done` holds for one, for at most `seconds`;
        /// after any other screen runs the command `act` answers, or else touches through the
        /// ojisan's talk unless `touch` is false. Returns every screen seen.</summary>
        public string Until(Func<string, bool> done, Func<string, string> act = null, double seconds = 30, bool touch = true)
        {
            var seen = new StringBuilder();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds;)
            {
                var screen = Run("wait 0.3\nscreen");
                seen.Append(screen);
                if (done(screen)) break;
                if (act?.Invoke(screen) is string command) Run(command);
                else if (touch && screen.Contains("ojisan says:")) Run("touch");
            }
            return seen.ToString();
        }

        /// <summary>Runs frames until `done` holds, for at most `seconds`; whether it held.</summary>
        public bool RunUntil(Func<bool> done, double seconds = 30)
        {
            for (var clock = Stopwatch.StartNew(); !done(); Run("wait 0.3"))
                if (clock.Elapsed.TotalSeconds > seconds) return false;
            return true;
        }

        /// <summary>The app goes to the background and back: coming back saves the game at once.</summary>
        public void Save() => Run("pause\nresume");

        /// <summary>Until a screen shows the text.</summary>
        public string Until(string text, double seconds = 30, bool touch = true) => Until(s => s.Contains(text), null, seconds, touch);

        /// <summary>What is on screen now (a `screen`, which runs no frame).</summary>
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

        /// <summary>Configures a server folder (new unless given) whose ojisan only does `action`,
        /// with no bootup ad, daily news, news, ads or erohon; `changes` replace whole top-level keys
        /// of that config. Returns the folder.</summary>
        public static string Quiet(string action = "idle", object changes = null, string server = null)
        {
            server ??= NewFolder();
            var config = JObject.FromObject(new
            {
                bootupInterstitialRate = 0, dailyNews = new string[0],
                newsInterval = int.MaxValue, adsInterval = int.MaxValue, rewardsInterval = int.MaxValue,
            });
            config["ojisanActions"] = new JObject(new[] { "idle", "smoke", "pokipoki", "conversation", "matchLetter", "cigarette" }
                .Select(a => new JProperty(a, a == action ? 1 : 0)));
            if (changes != null)
                foreach (var key in JObject.FromObject(changes).Properties()) config[key.Name] = key.Value;
            Configure(server, config);
            return server;
        }

        /// <summary>The server stand-in's saved state.</summary>
        public static JObject State(string server) => JObject.Parse(File.ReadAllText(Path.Combine(server, "state.json")));

        /// <summary>Edits the server stand-in's saved state (an empty one if there is none yet).</summary>
        public static void EditState(string server, Action<JObject> edit)
        {
            var state = File.Exists(Path.Combine(server, "state.json")) ? State(server) : new JObject();
            edit(state);
            File.WriteAllText(Path.Combine(server, "state.json"), state.ToString());
        }

        /// <summary>Puts a letter into a server state, numbered next as the server numbers them.</summary>
        public static JObject Letter(JObject state, string letterID, string writer, string message = "Dear ojisan", string nickname = "Taro", int paper = 201)
        {
            var letter = JObject.FromObject(new { letterID, userID = writer, nickname, message, paper, bg = 101, avatar = 1, createdAt = 1, seq = NextSeq(state) });
            ((JObject)(state["letters"] ??= new JObject()))[letterID] = letter;
            return letter;
        }

        /// <summary>Puts a lecture on that letter into a server state, replied a minute ago by
        /// ojisan "Gonzo", numbered next.</summary>
        public static JObject Lecture(JObject state, string letterID, string lecturer, params string[] comments)
        {
            var lecture = JObject.FromObject(new
            {
                letterID, lecturerUserID = lecturer, ojisanName = "Gonzo", comments, bg = 102, avatar = 2, lang = "ja",
                repliedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, seq = NextSeq(state),
            });
            ((JObject)(state["lectures"] ??= new JObject()))[letterID + ":" + lecturer] = lecture;
            return lecture;
        }

        static long NextSeq(JObject state)
        {
            long seq = ((long?)state["nextSeq"] ?? 0) + 1;
            state["nextSeq"] = seq;
            return seq;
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

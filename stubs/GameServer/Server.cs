// Plain stand-in for the game's server (the one Lambda function behind AWSClient); not a rebuild
// of a real server. Every answer is computed from what the players sent and what is stored in
// <Folder>/state.json. Config: <Folder>/config.json when present, else GameServer/config.json
// shipped beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GameServer
{
    public static class Server
    {
        static string _folder;

        /// <summary>Where state.json, state.lock, an optional config.json and the S3 objects
        /// (s3/&lt;bucket&gt;/&lt;key&gt;) live. Defaults to "server" beside the program.</summary>
        public static string Folder
        {
            get { return string.IsNullOrEmpty(_folder) ? Path.Combine(AppContext.BaseDirectory, "server") : _folder; }
            set { _folder = value; }
        }

        /// <summary>Config keys only the server reads; they are not sent to the game.</summary>
        static readonly string[] ServerOnlyKeys = { "startHC", "startPurchases", "levelUpHC", "dailyNews" };

        static readonly object Gate = new object();

        static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            Formatting = Formatting.Indented,
        };

        /// <summary>Answers one invocation: the request envelope in, the response envelope out.
        /// Throws when the action fails on the server side (AWS turns that into an error).</summary>
        public static string Handle(string identityId, string payloadJson)
        {
            JObject input = JObject.Parse(payloadJson);
            string action = (string)input["name"] ?? "";
            lock (Gate)
            {
                string folder = Folder;
                Directory.CreateDirectory(folder);
                using (AcquireLock(folder))
                {
                    try
                    {
                        JObject config = LoadConfig(folder);
                        State state = LoadState(folder);
                        var call = new Call(state, config, identityId, input);
                        JObject output = call.Run(action);
                        SaveState(folder, state);
                        Console.Error.WriteLine("[GameServer] " + action + " " + call.Player.UserID + " -> " +
                            ((bool)output["success"] ? "ok" : "refused: " + (string)output["reason"]));
                        return output.ToString(Formatting.None);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[GameServer] " + action + " -> error: " + e.Message);
                        throw;
                    }
                }
            }
        }

        // ---- files ---------------------------------------------------------------------------

        /// <summary>Exclusive across processes: several hosts share one server folder.</summary>
        static FileStream AcquireLock(string folder)
        {
            string path = Path.Combine(folder, "state.lock");
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(5);
                }
            }
        }

        static JObject LoadConfig(string folder)
        {
            string path = Path.Combine(folder, "config.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "GameServer", "config.json");
            }
            return JObject.Parse(File.ReadAllText(path));
        }

        static State LoadState(string folder)
        {
            string path = Path.Combine(folder, "state.json");
            if (!File.Exists(path))
            {
                return new State();
            }
            return JsonConvert.DeserializeObject<State>(File.ReadAllText(path), StateSettings) ?? new State();
        }

        static void SaveState(string folder, State state)
        {
            string path = Path.Combine(folder, "state.json");
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(state, StateSettings));
            File.Move(temp, path, true);
        }

        // ---- one request -------------------------------------------------------------------------

        /// <summary>An action the server refuses: success false with this reason.</summary>
        class Refused : Exception
        {
            public Refused(string reason) : base(reason) { }
        }

        class Call
        {
            readonly State _state;
            readonly JObject _config;
            readonly string _identity;
            readonly JObject _input;
            readonly JObject _body;
            readonly string _lang;
            readonly long _now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            public Player Player;

            public Call(State state, JObject config, string identity, JObject input)
            {
                _state = state;
                _config = config;
                _identity = identity;
                _input = input;
                string body = (string)input["body"];
                _body = string.IsNullOrWhiteSpace(body) ? new JObject() : (JToken.Parse(body) as JObject ?? new JObject());
                _lang = string.IsNullOrEmpty((string)input["lang"]) ? "ja" : (string)input["lang"];
                Player = PlayerOf(identity);
            }

            public JObject Run(string action)
            {
                ApplySync();

                bool success = true;
                string reason = null;
                JObject result;
                try
                {
                    result = Act(action);
                }
                catch (Refused r)
                {
                    success = false;
                    reason = r.Message;
                    result = new JObject { ["success"] = false, ["reason"] = reason };
                }

                var output = new JObject
                {
                    ["success"] = success,
                    ["reason"] = reason,
                    ["Synced"] = true,
                    ["user"] = UserJson(Player),
                    ["config"] = null,
                    ["result"] = result,
                };
                if ((int?)_input["configVersion"] != Int("version"))
                {
                    var sent = (JObject)_config.DeepClone();
                    foreach (string key in ServerOnlyKeys)
                    {
                        sent.Remove(key);
                    }
                    output["config"] = sent;
                }
                return output;
            }

            JObject Act(string action)
            {
                switch (action)
                {
                    case "login": return Login();
                    case "sync": return Sync();
                    case "writeLetter": return WriteLetter();
                    case "getLetter": return new JObject { ["letter"] = LetterJson(FindLetter(Str("letterID"))) };
                    case "callbird": return CallBird();
                    case "getLecture": return new JObject { ["letter"] = LectureJson(FindLecture(Str("lectureID"))) };
                    case "replyLetter": return ReplyLetter();
                    case "giveFeedback": return GiveFeedback();
                    case "claimLectureResult": return ClaimLectureResult();
                    case "setNickname": return SetNickname();
                    case "purchaseGameProduct": return PurchaseGameProduct();
                    case "consumeHC": return ConsumeHC();
                    case "reportContents": return ReportContents();
                    case "getLectureRanking": return GetLectureRanking();
                    case "getPlayerRanking": return GetPlayerRanking();
                    case "startDataTransfer": return StartDataTransfer();
                    case "finishDataTransfer": return FinishDataTransfer();
                    case "applyReceipt": return ApplyReceipt();
                    case "registerNotification": return RegisterNotification();
                    case "unregisterNotification": return UnregisterNotification();
                    default: throw new Refused("unknown_action");
                }
            }

            // ---- players -----------------------------------------------------------------------

            Player PlayerOf(string identity)
            {
                if (_state.Identities.TryGetValue(identity, out string userID) && _state.Players.TryGetValue(userID, out Player known))
                {
                    return known;
                }
                var player = new Player
                {
                    UserID = Guid.NewGuid().ToString(),
                    Hc = Int("startHC"),
                    Purchases = _config["startPurchases"]?.ToObject<List<int>>() ?? new List<int>(),
                    CreatedAt = _now,
                    LoginAt = _now,
                };
                _state.Players[player.UserID] = player;
                _state.Identities[identity] = player.UserID;
                return player;
            }

            /// <summary>Earnings and looks the device sends with every call, and its push token.</summary>
            void ApplySync()
            {
                if (_input["sync"] is JObject sync)
                {
                    Player.Hc += Math.Max(0, (int?)sync["earnedHC"] ?? 0);
                    Player.Sc += Math.Max(0, (int?)sync["earnedSC"] ?? 0);
                    int bg = (int?)sync["bg"] ?? 0;
                    int avatar = (int?)sync["avatar"] ?? 0;
                    if (bg > 0) Player.Bg = bg;
                    if (avatar > 0) Player.Avatar = avatar;
                }
                ApplyDeviceToken();
            }

            void ApplyDeviceToken()
            {
                if ((bool?)_input["deviceTokenLoaded"] == true)
                {
                    Player.DeviceToken = (string)_input["deviceToken"] ?? "";
                }
            }

            void Pay(int cost)
            {
                if (Player.Hc < cost) throw new Refused("not_enough_hc");
                Player.Hc -= cost;
            }

            JObject Login()
            {
                Player.LoginAt = _now;
                return Success();
            }

            JObject SetNickname()
            {
                string nickname = Str("nickname");
                if (string.IsNullOrWhiteSpace(nickname)) throw new Refused("empty_nickname");
                Player.LangUsers.TryGetValue(_lang, out LangName name);
                Player.LangUsers[_lang] = new LangName { Nickname = nickname, NameCC = (name?.NameCC ?? 0) + 1 };
                return Success();
            }

            JObject PurchaseGameProduct()
            {
                int productID = BodyInt("productID");
                int cost = BodyInt("cost");
                bool softCurrency = string.Equals(Str("costType"), "SC", StringComparison.OrdinalIgnoreCase);
                if (Player.Purchases.Contains(productID)) throw new Refused("already_owned");
                if (cost < 0) throw new Refused("invalid_cost");
                if (softCurrency)
                {
                    if (Player.Sc < cost) throw new Refused("not_enough_sc");
                    Player.Sc -= cost;
                }
                else
                {
                    Pay(cost);
                }
                Player.Purchases.Add(productID);
                return Success();
            }

            JObject ConsumeHC()
            {
                int quantity = BodyInt("quantity");
                if (quantity <= 0) throw new Refused("invalid_quantity");
                Pay(quantity);
                return Success();
            }

            JObject ReportContents()
            {
                _state.Reports.Add(new Report { UserID = Player.UserID, Type = Str("type"), Id = Str("id"), At = _now });
                return Success();
            }

            JObject RegisterNotification()
            {
                string token = Str("token") ?? "";
                Player.DeviceToken = token;
                Player.EndpointARN = "arn:aws:sns:stand-in:endpoint/" + token;
                return new JObject { ["endpointARN"] = Player.EndpointARN };
            }

            JObject UnregisterNotification()
            {
                Player.EndpointARN = null;
                return Success();
            }

            // ---- letters and lectures ----------------------------------------------------------

            LetterRecord FindLetter(string letterID)
            {
                if (letterID == null || !_state.Letters.TryGetValue(letterID, out LetterRecord letter)) throw new Refused("no_letter");
                return letter;
            }

            Lecture FindLecture(string lectureID)
            {
                if (lectureID == null || !_state.Lectures.TryGetValue(lectureID, out Lecture lecture)) throw new Refused("no_lecture");
                return lecture;
            }

            static string LectureID(string letterID, string lecturerUserID) => letterID + ":" + lecturerUserID;

            JObject WriteLetter()
            {
                string message = Str("message");
                if (string.IsNullOrWhiteSpace(message)) throw new Refused("empty_message");
                Pay(Int("writeLetterCost"));
                var letter = new LetterRecord
                {
                    LetterID = Guid.NewGuid().ToString("N"),
                    UserID = Player.UserID,
                    Nickname = Str("nickname"),
                    Message = message,
                    Paper = BodyInt("paper"),
                    Bg = Player.Bg,
                    Avatar = Player.Avatar,
                    CreatedAt = _now,
                    Seq = ++_state.NextSeq,
                };
                _state.Letters[letter.LetterID] = letter;
                Player.LetterCount++;
                return new JObject { ["letter"] = LetterJson(letter) };
            }

            JObject CallBird()
            {
                LetterRecord letter = FindLetter(Str("letterID"));
                Pay(Int("callBirdCost"));
                return new JObject { ["letter"] = LetterJson(letter) };
            }

            JObject ReplyLetter()
            {
                LetterRecord letter = FindLetter(Str("letterID"));
                if (letter.UserID == Player.UserID) throw new Refused("own_letter");
                string id = LectureID(letter.LetterID, Player.UserID);
                if (_state.Lectures.ContainsKey(id)) throw new Refused("already_replied");
                string[] comments = _body["comments"]?.Type == JTokenType.Array ? _body["comments"].ToObject<string[]>() : null;
                if (comments == null || comments.All(string.IsNullOrWhiteSpace)) throw new Refused("no_comments");
                var lecture = new Lecture
                {
                    LetterID = letter.LetterID,
                    LecturerUserID = Player.UserID,
                    OjisanName = Str("ojisanname"),
                    Comments = comments,
                    Bg = BodyInt("bg"),
                    Avatar = BodyInt("avatar"),
                    Lang = _lang,
                    RepliedAt = _now,
                    Seq = ++_state.NextSeq,
                };
                _state.Lectures[id] = lecture;
                Player.LectureCount++;
                return new JObject { ["letter"] = LectureJson(lecture) };
            }

            JObject Sync()
            {
                string me = Player.UserID;
                var result = new JObject
                {
                    ["success"] = true,
                    ["rewards"] = new JObject { ["xp"] = 0, ["hc"] = 0, ["sc"] = 0 },
                };
                if ((bool?)_body["matchLetters"] == true)
                {
                    // Other players' letters this player has not lectured yet, newest first.
                    result["letterIDs"] = new JArray(_state.Letters.Values
                        .Where(l => l.UserID != me && !_state.Lectures.ContainsKey(LectureID(l.LetterID, me)))
                        .OrderByDescending(l => l.Seq).Take(100).Select(l => l.LetterID));
                }
                if ((bool?)_body["matchLectures"] == true)
                {
                    // Lectures by others on others' letters that this player has not rated yet.
                    result["lectureIDs"] = new JArray(_state.Lectures
                        .Where(kv => kv.Value.LecturerUserID != me && WriterOf(kv.Value) != me && !kv.Value.FeedbackBy.ContainsKey(me))
                        .OrderByDescending(kv => kv.Value.Seq).Take(100).Select(kv => kv.Key));
                }
                if ((bool?)_body["notification"] == true)
                {
                    // Each reply to this player's letters is handed over once, oldest first.
                    Lecture reply = _state.Lectures.Values
                        .Where(l => !l.Delivered && WriterOf(l) == me)
                        .OrderBy(l => l.Seq).FirstOrDefault();
                    if (reply != null)
                    {
                        reply.Delivered = true;
                        result["repliedLetter"] = LectureJson(reply);
                    }
                }
                string matchLectureID = Str("matchLectureID");
                if (!string.IsNullOrEmpty(matchLectureID) && _state.Lectures.TryGetValue(matchLectureID, out Lecture matched))
                {
                    result["matchedLetter"] = LectureJson(matched);
                }
                if ((bool?)_body["dailyNews"] == true)
                {
                    JObject news = DailyNews();
                    if (news != null) result["dailyNews"] = news;
                }
                return result;
            }

            /// <summary>Today's entry (UTC) of the config's dailyNews: a list of message arrays, or
            /// an object of such lists by language.</summary>
            JObject DailyNews()
            {
                JToken list = _config["dailyNews"];
                if (list is JObject byLang)
                {
                    list = byLang[_lang] ?? byLang["en"] ?? byLang.Properties().Select(p => p.Value).FirstOrDefault();
                }
                if (!(list is JArray days) || days.Count == 0) return null;
                DateTime today = DateTimeOffset.FromUnixTimeSeconds(_now).UtcDateTime.Date;
                int day = (int)(today - DateTime.UnixEpoch).TotalDays;
                return new JObject
                {
                    ["id"] = today.ToString("yyyy-MM-dd"),
                    ["messages"] = days[day % days.Count].DeepClone(),
                };
            }

            JObject GiveFeedback()
            {
                Lecture lecture = FindLecture(LectureID(Str("letterID"), Str("lecturerUserID")));
                int type = BodyInt("feedbackType");
                if (type < -2 || type > 3) throw new Refused("invalid_feedback");
                string me = Player.UserID;
                if (lecture.LecturerUserID == me) throw new Refused("own_lecture");
                if (lecture.FeedbackBy.ContainsKey(me)) throw new Refused("already_given");
                if (type == 3) Pay(Int("superLikeCost"));
                if (WriterOf(lecture) == me)
                {
                    // The writer's reply: 1..4 hearts for Poor..Great, none for Ignore/Report.
                    lecture.Feedback.Reply = type >= 0 ? type + 1 : 0;
                }
                else
                {
                    switch (type)
                    {
                        case 0: lecture.Feedback.Bad++; break;
                        case 1: lecture.Feedback.Ok++; break;
                        case 2: lecture.Feedback.Good++; break;
                        case 3: lecture.Feedback.Great++; break;
                    }
                }
                lecture.FeedbackBy[me] = type;
                Feedback f = lecture.Feedback;
                lecture.Score = f.Reply + f.Ok + 2 * f.Good + 3 * f.Great;
                return Success();
            }

            JObject ClaimLectureResult()
            {
                string id = LectureID(Str("letterID"), Player.UserID);
                if (!_state.Lectures.TryGetValue(id, out Lecture lecture))
                {
                    throw new InvalidOperationException("claimLectureResult: no lecture " + id);
                }
                if (lecture.ClaimedAt != 0) throw new Refused("already_claimed");
                Feedback f = lecture.Feedback;
                int xp = f.Reply + f.Ok + f.Good + f.Great;
                int[] levelXPs = _config["levelXPs"]?.ToObject<int[]>() ?? new int[0];
                int levelsGained = Level(levelXPs, Player.Xp + xp) - Level(levelXPs, Player.Xp);
                int hc = Int("levelUpHC") * levelsGained;
                Player.Xp += xp;
                Player.Hc += hc;
                lecture.ClaimedAt = _now;
                return new JObject
                {
                    ["letter"] = LectureJson(lecture),
                    ["rewards"] = new JObject { ["xp"] = xp, ["hc"] = hc, ["sc"] = 0 },
                };
            }

            /// <summary>As ConfigModel.GetLevel: 1 + thresholds reached, at most levelXPs.Length.</summary>
            static int Level(int[] levelXPs, int xp)
            {
                if (levelXPs.Length == 0) return 1;
                return Math.Min(1 + levelXPs.Count(t => t <= xp), levelXPs.Length);
            }

            // ---- rankings ------------------------------------------------------------------------

            JObject GetLectureRanking()
            {
                long window;
                switch (Str("timeType"))
                {
                    case "daily": window = 24 * 3600; break;
                    case "weekly": window = 7 * 24 * 3600; break;
                    case "all": window = long.MaxValue; break;
                    default: throw new Refused("invalid_time_type");
                }
                var entries = _state.Lectures.Values
                    .Where(l => _now - l.RepliedAt <= window)
                    .OrderByDescending(l => l.Score).ThenByDescending(l => l.Seq).Take(50)
                    .Select((l, i) => new JObject { ["rank"] = i + 1, ["letter"] = LectureJson(l) });
                return new JObject { ["entries"] = new JArray(entries) };
            }

            JObject GetPlayerRanking()
            {
                var entries = _state.Players.Values
                    .OrderByDescending(p => p.Xp).ThenBy(p => p.CreatedAt).Take(50)
                    .Select((p, i) => new JObject
                    {
                        ["rank"] = i + 1,
                        ["nickname"] = NicknameOf(p),
                        ["xp"] = p.Xp,
                        ["avatar"] = p.Avatar,
                        ["bg"] = p.Bg,
                    });
                return new JObject { ["entries"] = new JArray(entries) };
            }

            string NicknameOf(Player p)
            {
                if (p.LangUsers.TryGetValue(_lang, out LangName own) && !string.IsNullOrEmpty(own.Nickname)) return own.Nickname;
                LangName other = p.LangUsers.Values.FirstOrDefault(n => !string.IsNullOrEmpty(n.Nickname));
                return other != null ? other.Nickname : "Anonymous";
            }

            // ---- data transfer and receipts ------------------------------------------------------

            JObject StartDataTransfer()
            {
                foreach (string old in _state.TransferCodes.Where(kv => kv.Value == Player.UserID).Select(kv => kv.Key).ToList())
                {
                    _state.TransferCodes.Remove(old);
                }
                const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                string code;
                do
                {
                    code = new string(Enumerable.Range(0, 16).Select(_ => alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]).ToArray());
                } while (_state.TransferCodes.ContainsKey(code));
                _state.TransferCodes[code] = Player.UserID;
                return new JObject { ["success"] = true, ["code"] = code };
            }

            JObject FinishDataTransfer()
            {
                string code = (Str("code") ?? "").Trim().ToUpperInvariant();
                if (!_state.TransferCodes.TryGetValue(code, out string userID) || !_state.Players.ContainsKey(userID))
                {
                    return new JObject { ["success"] = false, ["reason"] = "invalid_code" };
                }
                if (userID == Player.UserID)
                {
                    return new JObject { ["success"] = false, ["reason"] = "same_user" };
                }
                // The account moves: devices that had it lose it, this identity gets it.
                foreach (string identity in _state.Identities.Where(kv => kv.Value == userID).Select(kv => kv.Key).ToList())
                {
                    _state.Identities.Remove(identity);
                }
                _state.Identities[_identity] = userID;
                _state.TransferCodes.Remove(code);
                Player = _state.Players[userID];
                Player.LoginAt = _now;
                ApplyDeviceToken();
                return Success();
            }

            JObject ApplyReceipt()
            {
                JObject receipt = null;
                try { receipt = JToken.Parse(Str("receipt") ?? "") as JObject; }
                catch (JsonException) { }
                string transactionID = (string)receipt?["TransactionID"];
                string productID = (string)receipt?["ProductId"];
                if (string.IsNullOrEmpty(transactionID) || string.IsNullOrEmpty(productID))
                {
                    return new JObject { ["success"] = false, ["reason"] = "invalid_receipt" };
                }
                if (_state.Transactions.ContainsKey(transactionID))
                {
                    return new JObject { ["success"] = false, ["reason"] = "already_applied" };
                }
                JToken item = _config["iapItemList"]?[productID];
                if (item == null)
                {
                    return new JObject { ["success"] = false, ["reason"] = "unknown_product" };
                }
                Player.Hc += (int?)item["quantity"] ?? 0;
                _state.Transactions[transactionID] = Player.UserID;
                return Success();
            }

            // ---- JSON for the game ------------------------------------------------------------------

            string WriterOf(Lecture lecture) =>
                _state.Letters.TryGetValue(lecture.LetterID, out LetterRecord letter) ? letter.UserID : null;

            JObject UserJson(Player p)
            {
                var langUsers = new JObject();
                foreach (var kv in p.LangUsers)
                {
                    // A player's score in a language: the scores of their lectures given in it.
                    int score = _state.Lectures.Values.Where(l => l.LecturerUserID == p.UserID && l.Lang == kv.Key).Sum(l => l.Score);
                    langUsers[kv.Key] = new JObject { ["nickname"] = kv.Value.Nickname, ["score"] = score, ["nameCC"] = kv.Value.NameCC };
                }
                return new JObject
                {
                    ["userID"] = p.UserID,
                    ["langUsers"] = langUsers,
                    ["hc"] = p.Hc,
                    ["sc"] = p.Sc,
                    ["bg"] = p.Bg,
                    ["avatar"] = p.Avatar,
                    ["letterCount"] = p.LetterCount,
                    ["lectureCount"] = p.LectureCount,
                    ["xp"] = p.Xp,
                    ["createdAt"] = p.CreatedAt,
                    ["loginAt"] = p.LoginAt,
                    ["purchases"] = new JArray(p.Purchases),
                };
            }

            static JObject LetterJson(LetterRecord l) => new JObject
            {
                ["letterID"] = l.LetterID,
                ["userID"] = l.UserID,
                ["nickname"] = l.Nickname,
                ["message"] = l.Message,
                ["paper"] = l.Paper,
                ["bg"] = l.Bg,
                ["avatar"] = l.Avatar,
                ["createdAt"] = l.CreatedAt,
                ["feedback"] = FeedbackJson(new Feedback()),
            };

            /// <summary>A lecture as ResponseLetter: the letter's fields plus the lecture's.</summary>
            JObject LectureJson(Lecture lecture)
            {
                _state.Letters.TryGetValue(lecture.LetterID, out LetterRecord letter);
                return new JObject
                {
                    ["letterID"] = lecture.LetterID,
                    ["userID"] = letter?.UserID,
                    ["nickname"] = letter?.Nickname,
                    ["message"] = letter?.Message,
                    ["paper"] = letter?.Paper ?? 0,
                    ["createdAt"] = letter?.CreatedAt ?? 0,
                    ["lecturerUserID"] = lecture.LecturerUserID,
                    ["ojisanname"] = lecture.OjisanName,
                    ["comments"] = new JArray(lecture.Comments ?? new string[0]),
                    ["bg"] = lecture.Bg,
                    ["avatar"] = lecture.Avatar,
                    ["repliedAt"] = lecture.RepliedAt,
                    ["score"] = lecture.Score,
                    ["feedback"] = FeedbackJson(lecture.Feedback),
                    ["claimedAt"] = lecture.ClaimedAt,
                };
            }

            static JObject FeedbackJson(Feedback f) => new JObject
            {
                ["reply"] = f.Reply,
                ["bad"] = f.Bad,
                ["ok"] = f.Ok,
                ["good"] = f.Good,
                ["great"] = f.Great,
            };

            // ---- small readers ----------------------------------------------------------------------

            static JObject Success() => new JObject { ["success"] = true };

            string Str(string key) => _body[key]?.Type == JTokenType.Null ? null : (string)_body[key];

            int BodyInt(string key) => _body[key]?.Type == JTokenType.Integer ? (int)_body[key] : 0;

            int Int(string key) => _config[key]?.Type == JTokenType.Integer ? (int)_config[key] : 0;
        }
    }
}

// Plain stand-in for the game's server: the state it keeps, saved as one JSON file
// (<Server.Folder>/state.json, camelCase keys). Not a rebuild of a real server.
using System.Collections.Generic;

namespace GameServer
{
    internal class State
    {
        /// <summary>Grows with every letter and lecture; orders them newest first.</summary>
        public long NextSeq;
        /// <summary>Cognito identity id → userID. A data transfer points an identity at another player.</summary>
        public Dictionary<string, string> Identities = new Dictionary<string, string>();
        /// <summary>userID → player.</summary>
        public Dictionary<string, Player> Players = new Dictionary<string, Player>();
        /// <summary>letterID → letter.</summary>
        public Dictionary<string, LetterRecord> Letters = new Dictionary<string, LetterRecord>();
        /// <summary>"letterID:lecturerUserID" → lecture.</summary>
        public Dictionary<string, Lecture> Lectures = new Dictionary<string, Lecture>();
        /// <summary>Data transfer code → userID (one live code per player).</summary>
        public Dictionary<string, string> TransferCodes = new Dictionary<string, string>();
        /// <summary>Store transaction id → userID it was credited to.</summary>
        public Dictionary<string, string> Transactions = new Dictionary<string, string>();
        public List<Report> Reports = new List<Report>();
    }

    internal class Player
    {
        public string UserID;
        /// <summary>Per language ("ja", "en"); the score sent with it is computed from the lectures.</summary>
        public Dictionary<string, LangName> LangUsers = new Dictionary<string, LangName>();
        public int Hc;
        public int Sc;
        public int Xp;
        public int Bg = 101;
        public int Avatar = 1;
        public int LetterCount;
        public int LectureCount;
        public long CreatedAt;
        public long LoginAt;
        public List<int> Purchases = new List<int>();
        /// <summary>Push token from the device; empty means reply notifications are off.</summary>
        public string DeviceToken = "";
        public string EndpointARN;
    }

    internal class LangName
    {
        public string Nickname;
        public int NameCC;
    }

    internal class LetterRecord
    {
        public string LetterID;
        public string UserID;
        public string Nickname;
        public string Message;
        public int Paper;
        public int Bg;
        public int Avatar;
        public long CreatedAt;
        public long Seq;
    }

    internal class Lecture
    {
        public string LetterID;
        public string LecturerUserID;
        public string OjisanName;
        public string[] Comments;
        public int Bg;
        public int Avatar;
        /// <summary>Language of the lecturer's request; the lecturer's per-language score sums these.</summary>
        public string Lang;
        public long RepliedAt;
        public Feedback Feedback = new Feedback();
        public int Score;
        /// <summary>Handed to the letter's writer by a sync with notification.</summary>
        public bool Delivered;
        public long ClaimedAt;
        public long Seq;
        /// <summary>userID → feedbackType given (one feedback per player).</summary>
        public Dictionary<string, int> FeedbackBy = new Dictionary<string, int>();
    }

    internal class Feedback
    {
        /// <summary>The writer's reply hearts: feedbackType + 1 for Poor..Great, 0 for Ignore/Report.</summary>
        public int Reply;
        public int Bad;
        public int Ok;
        public int Good;
        public int Great;
    }

    internal class Report
    {
        public string UserID;
        public string Type;
        public string Id;
        public long At;
    }
}

/*
 * Player state split into a Local part and a Remote part, the latter built from the server's
 * ResponseUserData. UserData holds one of each plus a last-active time and a hash, all under
 * MessagePack keys. Per-language profiles live in Remote.LangUsers keyed by language code, and
 * ActiveLangUser picks the profile for Local.Lang. Field initializers give the values used before
 * anything is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using MessagePack;

namespace Model {
	[MessagePackObject]
	public struct LangUser {
		[Key("nickname")]
		public string Nickname;

		[Key("score")]
		public int Score;

		[Key("nameCC")]
		public int NameChangeCount;

		/// <summary>
		/// Starts a language profile with zero score and zero name changes; the built-in fallback
		/// profiles are made this way.
		/// </summary>
		public LangUser(string nickname) {
			this.Nickname = nickname;
			this.Score = 0;
			this.NameChangeCount = 0;
		}
	}

	[Serializable]
	[MessagePackObject]
	public class RemoteUserData {
		[Key("langUsers")]
		public Dictionary<string, LangUser> LangUsers;

		[Key("hc")]
		public int Hc;

		[Key("sc")]
		public int Sc;

		[Key("xp")]
		public int XP;

		[Key("createdAt")]
		public long CreatedAt;

		[Key("loginAt")]
		public long LoginAt;

		[Key("letterCount")]
		public int LetterCount;
		
		[Key("lectureCount")]
		public int LectureCount;

		[Key("userID")]
		public string UserID = string.Empty;

		[Key("bg")]
		public int BG = 101;

		[Key("avatar")]
		public int Avatar = 1;

		[Key("purchases")]
		public int[] Purchases = new int[0];

		public RemoteUserData() { }
        /// <summary>
        /// Copies the response field by field. BG and Avatar are not copied, so they keep the
        /// defaults 101 and 1, and LangUsers and Purchases share the response's instances rather
        /// than copies.
        /// </summary>
        public RemoteUserData(ResponseUserData data)
        {
			this.UserID = data.UserID;
			this.LangUsers = data.LangUsers;
			this.Hc = data.Hc;
			this.Sc = data.Sc;
			this.XP = data.XP;
			this.CreatedAt = data.CreatedAt;
			this.LoginAt = data.LoginAt;
			this.Purchases = data.Purchases;
			this.LetterCount = data.LetterCount;
			this.LectureCount = data.LectureCount;
		}
	}

	[Serializable]
	[MessagePackObject]
	public class LocalUserData {

		[Key("storyID")]
		public int StoryID;

		[Key("earnedSc")]
		public int EarnedSC;

		[Key("earnedHc")]
		public int EarnedHC;

		[Key("adsBlock")]
		public bool AdsBlocked;

		[Key("deviceToken")]
		public string DeviceToken;

		[Key("tutorialFlags")]
		public int TutorialFlags;

		[Key("tuningVersion")]
		public int TuningVersion = 1;

		[Key("lang")]
		public string Lang = string.Empty;

		[Key("letterName")]
		public string LetterName = string.Empty;

		[Key("letterPaper")]
		public int LetterPaper = 201;

		[Key("bg")]
		public int BG = 101;

		[Key("avatar")]
		public int Avatar = 1;

		/// <summary>
		/// Starts empty rather than null, so callers can add pending lectures without a null check.
		/// </summary>
		[Key("pendingLectures")]
		public List<Letter> PendingLectures = new List<Letter>();

		[Key("firstLaunch")]
		public bool FirstLaunch = true;

		[Key("replyNotification")]
		public bool ReplyNotification = true;

		[Key("reminderNotification")]
		public bool ReminderNotification = true;

		[Key("fullNotification")]
		public bool FullNotification = true;

		[Key("claimNotification")]
		public bool ClaimNotification = true;

		[Key("bgmVolume")]
		public int BGMVolume = 100;

		[Key("pnIDs")]
		public int[] PNIDs = new int[0];
	}

	[Serializable]
	[MessagePackObject]
	public class UserData {
		/// <summary>
		/// Fallback profiles exist only for ja and en and are shared by every UserData instance.
		/// </summary>
		private static Dictionary<string, LangUser> DefaultLangUsers = new Dictionary<string, LangUser> {
				{"ja", new LangUser("無名の")},
				{"en", new LangUser("Anonymous")}
		};

		[Key("local")]
		public LocalUserData Local;

		[Key("remote")]
		public RemoteUserData Remote;

		[Key("lastActiveTime")]
		public long LastActiveTime;

		[Key("userID")]
		public string Hash;

		/// <summary>
		/// IgnoreMember keeps this computed property out of the MessagePack data.
		/// </summary>
		[IgnoreMember]
		public LangUser ActiveLangUser {
			get {
				// Checks the server profiles for Local.Lang first; if LangUsers is null or lacks
				// the key, it falls back to the defaults, where any Lang other than ja or en
				// throws KeyNotFoundException. LangUser is a struct, so the result is a copy and
				// changing it does not update the dictionary.
				if (this.Remote.LangUsers != null && this.Remote.LangUsers.ContainsKey (this.Local.Lang)) {
					return this.Remote.LangUsers [this.Local.Lang];
				}

				return DefaultLangUsers [this.Local.Lang];
			}
		}

		/// <summary>
		/// Both parts are created up front, so Local and Remote are non-null on a fresh instance.
		/// </summary>
		public UserData() {
			Local = new LocalUserData();
			Remote = new RemoteUserData();
		}
	}
}

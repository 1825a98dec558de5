/*
 * Letter record stored with MessagePack under the string keys shown. It mirrors the JSON-mapped
 * ResponseLetter and adds a LetterType. The second constructor copies every ResponseLetter field
 * across one by one, so a field added to both classes must also be added there.
 */
using System;
using Newtonsoft.Json;
using MessagePack;

namespace Model {
	[Serializable]
	[MessagePackObject]
	public class Letter {
		[Key("letterType")]
		public LetterType LetterType;

		[Key("letterID")]
		public string LetterID;

		[Key("userID")]
		public string UserID;

		[Key("lecturerUserID")]
		public string LecturerUserID;

		[Key("nickname")]
		public string Nickname;

		[Key("ojisanName")]
		public string OjisanName;

		[Key("message")]
		public string Message;

		[Key("bg")]
		public int BG;

		[Key("avatar")]
		public int Avatar;

		[Key("comments")]
		public string[] Comments;

		[Key("paper")]
		public int Paper;

		[Key("score")]
		public int Score;

		[Key("feedback")]
		public Feedback Feedback;

		[Key("repliedAt")]
		public long RepliedAt;

		[Key("createdAt")]
		public long CreatedAt;

		[Key("claimedAt")]
		public long ClaimedAt;

		public Letter() {}

		/// <summary>
		/// The response carries no letter type, so the caller supplies it; ranking entries pass
		/// LetterType.None.
		/// </summary>
		public Letter(LetterType type, ResponseLetter letter) {
			this.LetterType = type;
			this.LetterID = letter.LetterID;
			this.LecturerUserID = letter.LecturerUserID;
			this.Nickname = letter.Nickname;
			this.OjisanName = letter.OjisanName;
			this.Message = letter.Message;
			this.UserID = letter.UserID;
			this.Comments = letter.Comments;
			this.Paper = letter.Paper;
			this.Score = letter.Score;
			this.Feedback = letter.Feedback;
			// RepliedAt is an int in ResponseLetter and widens to long here without loss.
			this.RepliedAt = letter.RepliedAt;
			this.CreatedAt = letter.CreatedAt;
			this.ClaimedAt = letter.ClaimedAt;
			this.BG = letter.BG;
			this.Avatar = letter.Avatar;
		}
	}
}

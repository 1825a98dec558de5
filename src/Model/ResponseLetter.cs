/*
 * JSON shape of a letter as received, read by Newtonsoft.Json under the property names shown and
 * then copied into Letter by its converting constructor.
 */
using System;
using Newtonsoft.Json;

namespace Model {
	[Serializable]
	public class ResponseLetter {
		[JsonProperty(PropertyName="letterID")]
		public string LetterID;

		[JsonProperty(PropertyName="nickname")]
		public string Nickname;

		[JsonProperty(PropertyName="userID")]
		public string UserID;

		[JsonProperty(PropertyName="lecturerUserID")]
		public string LecturerUserID;

		/// <summary>
		/// The wire name is the all-lowercase ojisanname, unlike Letter's MessagePack key
		/// ojisanName; each must match its own format.
		/// </summary>
		[JsonProperty(PropertyName="ojisanname")]
		public string OjisanName;

		[JsonProperty(PropertyName="message")]
		public string Message;

		[JsonProperty(PropertyName="comments")]
		public string[] Comments;

		[JsonProperty(PropertyName="score")]
		public int Score;

		[JsonProperty(PropertyName="bg")]
		public int BG;

		[JsonProperty(PropertyName="avatar")]
		public int Avatar;

		[JsonProperty(PropertyName="paper")]
		public int Paper;

		[JsonProperty(PropertyName="feedback")]
		public Feedback Feedback;

		/// <summary>
		/// RepliedAt is an int here while CreatedAt and ClaimedAt are long.
		/// </summary>
		[JsonProperty(PropertyName="repliedAt")]
		public int RepliedAt;

		[JsonProperty(PropertyName="createdAt")]
		public long CreatedAt;

		[JsonProperty(PropertyName="claimedAt")]
		public long ClaimedAt;
	}
}

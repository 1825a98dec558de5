/*
 * JSON shape of the user record as received. RemoteUserData's constructor copies most of it but
 * leaves out BG and Avatar.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model {
	[Serializable]
	public class ResponseUserData {
		[JsonProperty(PropertyName="userID")]
		public string UserID;

		[JsonProperty(PropertyName="langUsers")]
		public Dictionary<string, LangUser> LangUsers;

		[JsonProperty(PropertyName="hc")]
		public int Hc;

		[JsonProperty(PropertyName="sc")]
		public int Sc;

		[JsonProperty(PropertyName="bg")]
		public int BG;

		[JsonProperty(PropertyName="avatar")]
		public int Avatar;

		[JsonProperty(PropertyName="letterCount")]
		public int LetterCount;

		[JsonProperty(PropertyName="lectureCount")]
		public int LectureCount;

		[JsonProperty(PropertyName="xp")]
		public int XP;

		[JsonProperty(PropertyName="createdAt")]
		public long CreatedAt;

		[JsonProperty(PropertyName="loginAt")]
		public long LoginAt;
		
		/// <summary>
		/// Starts as an empty array, so it stays non-null when the JSON has no purchases key.
		/// </summary>
		[JsonProperty(PropertyName="purchases")]
		public int[] Purchases = new int[0];
	}
}

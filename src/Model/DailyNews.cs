/*
 * JSON-mapped record of a news ID and its message strings.
 */
using System;
using Newtonsoft.Json;

namespace Model {
	[Serializable]
	public class DailyNews {
		[JsonProperty(PropertyName="id")]
		public string ID;

		[JsonProperty(PropertyName="messages")]
		public string[] Messages;
	}
}

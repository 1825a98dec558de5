/*
 * Remote configuration shapes. ResponseConfig carries version numbers, costs, per-level XP values,
 * interval and delay settings, and a string-keyed map of IAP items, each IAPItem holding a
 * quantity and a discount label. Fields carry MessagePack Key names that match their camel-case
 * wire names; no defaults or checks are applied here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MessagePack;

namespace Model {
	[Serializable]
	public class IAPItem
	{
		[Key("quantity")]
		public int Quantity;

		[Key("discountText")]
		public string DiscountText;
	}

	[Serializable]
	public class ResponseConfig {
		[Key("version")]
		public int Version;

		[Key("tuningVersion")]
		public int TuningVersion;

		/// <summary>
		/// The key keeps the spelling maintainanceMode, so renaming it would stop it matching the
		/// serialized data.
		/// </summary>
		[Key("maintainanceMode")]
		public bool MaintainanceMode;

		[Key("requiredBinaryVersion")]
		public int RequiredBinaryVersion;
		
		[Key("writeLetterCost")]
		public int WriteLetterCost;

		[Key("callBirdCost")]
		public int CallBirdCost;

		[Key("superLikeCost")]
		public int SuperLikeCost;

		[Key("claimTime")]
		public int ClaimTime;

		[Key("levelXPs")]
		public int[] LevelXPs;

		[Key("iapItemList")]
		public Dictionary<string, IAPItem> IAPItemList;

		[Key("ojisanActions")]
		public Dictionary<string, int> OjisanActions;

		[Key("newsInterval")]
		public int NewsInterval;

		[Key("adsInterval")]
		public int AdsInterval;

		[Key("rewardsInterval")]
		public int RewardsInterval;

		[Key("matchLetterInterval")]
		public int MatchLetterInterval;

		[Key("newsDelay")]
		public int NewsDelay;

		[Key("adsDelay")]
		public int AdsDelay;

		[Key("rewardsDelay")]
		public int RewardsDelay;

		[Key("boostDuration")]
		public int BoostDuration;

		[Key("bootupInterstitialRate")]
		public int BootupInterstitialRate;
	}
}

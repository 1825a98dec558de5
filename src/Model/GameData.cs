/*
 * Game progress state, stored by MessagePack under string keys so fields are matched by name; the
 * constructor fills the collections so a new instance has no null collection.
 */
using System.Collections.Generic;
using MessagePack;

namespace Model
{
	// ゲーム進行管理で使われるデータ
	[MessagePackObject]
	public class GameData
	{
		public const string FilePath = "game.bin";

		// デフォルトの値を設定するのにコンストラクタが必要
		public GameData() 
		{
			// Pre-seeds all three letter types with null, so each key exists and null means
			// nothing pending.
			this.PendingLetters = new Dictionary<LetterType, Letter>{
				{LetterType.Matched, null},
				{LetterType.Matching, null},
				{LetterType.Replied, null},
			};

			this.ReadNewsIDs = new List<int>();
		}

		// 配達される予定のお手紙
		[Key("pendingLetters")]
		public Dictionary<LetterType, Letter> PendingLetters;

		// 貯まっているタバコの数
		[Key("poolCigarettesCount")]
		public int PoolCigarettesCount;

		// 読んだお知らせの番号を記録する用
		[Key("readNewsIDs")]
		public List<int> ReadNewsIDs;

		// 報酬の受け取り時刻
		[Key("rewardsCheckedAt")]
		public long RewardsCheckedAt;

		// 毎日の定期イベント
		[Key("dailyNewsID")]
		public string DailyNewsID;
	}
}

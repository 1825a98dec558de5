/*
 * JSON-mapped ranking entries: a ranked letter, or a ranked player with name, XP, avatar and
 * background.
 */
namespace Model
{
    public struct ResponseRankingLecture
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "rank")]
        public int Rank;

        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public ResponseLetter Letter;
    }

    public struct ResponseRankingPlayer
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "rank")]
        public int Rank;

        /// <summary>
        /// The JSON key is nickname but the field is Name; RankingPlayer copies it into its own
        /// Name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "nickname")]
        public string Name;

        [Newtonsoft.Json.JsonProperty(PropertyName = "xp")]
        public int XP;

        [Newtonsoft.Json.JsonProperty(PropertyName = "avatar")]
        public int Avatar;

        [Newtonsoft.Json.JsonProperty(PropertyName = "bg")]
        public int BG;
    }
}

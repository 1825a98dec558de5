/*
 * Converts JSON ranking responses into app structs. Player entries copy their fields one to one,
 * and lecture entries wrap the response letter in a new Letter.
 */
using Newtonsoft.Json;
using MessagePack;

namespace Model
{
    public struct RankingPlayer
    {
        public int Rank;
        public string Name;
        public int XP;
        public int Avatar;
        public int BG;

        public RankingPlayer(ResponseRankingPlayer player)
        {
            this.Rank = player.Rank;
            this.Name = player.Name;
            this.XP = player.XP;
            this.Avatar = player.Avatar;
            this.BG = player.BG;
        }
    }

    public struct RankingLecture
    {
        public int Rank;
        public Letter Letter;

        public RankingLecture(ResponseRankingLecture lecture)
        {
            this.Rank = lecture.Rank;
            // Lecture entries always get LetterType.None, since the ranking response carries no
            // type.
            this.Letter = new Letter(LetterType.None, lecture.Letter);
        }
    }
}

/*
 * Caches lecture and player rankings fetched over the network, each behind a Cache<T> that stores
 * the last array together with the ServerTime.Now() reading taken when it was stored. A Get call
 * answers from the cache while the entry is fresh. Otherwise it sends a request, converts the
 * response entries, stores them and then invokes the callback. Lecture rankings are cached
 * separately for Daily and Weekly, and player rankings use only the All entry.
 */
namespace Model
{
    /// <summary>
    /// RankingModel
    /// </summary>
    public class RankingModel
    {
        /// <summary>
        /// Holds one array and the time it was stored. An entry stays fresh from SetData until
        /// duration units of ServerTime.Now() have passed.
        /// </summary>
        public class Cache<T>
        {
            private long _duration = 0;
            private T[] _data = null;
            private long _cachedAt = 0;
            public Cache(long duration)
            {
                _duration = duration;
                _data = null;
                _cachedAt = 0;
            }
            public void SetData(T[] data)
            {
                _cachedAt = ServerTime.Now();
                _data = data;
            }
            /// <summary>
            /// Returns false until SetData has stored a non-null array, then true while the elapsed
            /// time is at most _duration. An empty array still counts as data. Example: with
            /// duration 120 and data stored at 1000, a check at 1120 is a hit and one at 1121 is a
            /// miss.
            /// </summary>
            public bool CheckCacheHit()
            {
                if (_data == null)
                    return false;
                return (ServerTime.Now() - _cachedAt) <= _duration;
            }
            public T[] GetData()
            {
                return _data;
            }
        }


        private System.Collections.Generic.Dictionary<TimeType, Cache<RankingLecture>> lectureRankingCache = new System.Collections.Generic.Dictionary<TimeType, Cache<RankingLecture>>();
        private System.Collections.Generic.Dictionary<TimeType, Cache<RankingPlayer>> playerRankingCache = new System.Collections.Generic.Dictionary<TimeType, Cache<RankingPlayer>>();

        public RankingModel()
        {
            // Each cache stays fresh for 2 * 60 = 120 units of ServerTime.Now(). Only these three
            // keys exist, so a lookup with any other TimeType throws KeyNotFoundException.
            lectureRankingCache[TimeType.Daily] = new Cache<RankingLecture>(2 * 60);
            lectureRankingCache[TimeType.Weekly] = new Cache<RankingLecture>(2 * 60);
            playerRankingCache[TimeType.All] = new Cache<RankingPlayer>(2 * 60);
        }

        /// <summary>
        /// timeType must be Daily or Weekly. A fresh cache answers before the method returns;
        /// otherwise cb runs when the request completes.
        /// </summary>
        public void GetLectureRanking(TimeType timeType, System.Action<System.Exception, RankingLecture[]> cb)
        {
            if (lectureRankingCache[timeType].CheckCacheHit())
            {
                cb(null, lectureRankingCache[timeType].GetData());
                return;
            }

            var request = new Network.GetLectureRankingRequest();
            request.Send(timeType, (res) =>
            {
                System.Collections.Generic.List<RankingLecture> data = new System.Collections.Generic.List<RankingLecture>();
                foreach (var entry in res.Entries) { data.Add(new RankingLecture(entry)); }
                RankingLecture[] lectures = data.ToArray();
                // The cache is refreshed before cb runs, so a Get issued from inside cb finds
                // fresh data.
                lectureRankingCache[timeType].SetData(lectures);
                cb(null, lectures);
            }, (code) =>
            {
                // On failure the error code is not passed on, and the cache is left unchanged.
                cb(new System.Exception("Error"), null);
            });
        }


        public void GetPlayerRanking(System.Action<System.Exception, RankingPlayer[]> cb)
        {
            if (playerRankingCache[TimeType.All].CheckCacheHit())
            {
                cb(null, playerRankingCache[TimeType.All].GetData());
                return;
            }

            var request = new Network.GetPlayerRankingRequest();
            request.Send((res) =>
            {
                System.Collections.Generic.List<RankingPlayer> data = new System.Collections.Generic.List<RankingPlayer>();
                UnityEngine.Debug.Log($"res.Entries {res.Entries.Length}");
                foreach (var entry in res.Entries) { data.Add(new RankingPlayer(entry)); }
                RankingPlayer[] players = data.ToArray();
                playerRankingCache[TimeType.All].SetData(players);
                cb(null, players);
            }, (code) =>
            {
                cb(new System.Exception("Error"), null);
            });
        }
    }
}

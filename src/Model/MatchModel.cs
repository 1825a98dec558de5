/*
 * Keeps, for each matching type, a queue of letter or lecture IDs to show next, along with a
 * bounded history of IDs already shown and a list of the user's own letter IDs, all persisted
 * through LocalStorage files. SizedHashSet remembers the last N keys in insertion order and uses a
 * lazily rebuilt lookup set. MatchData pairs one of these, as the seen history, with a queue of
 * pending IDs, and MatchModel holds one MatchData per MatchingType. Incoming ID batches are
 * filtered against own IDs and against seen or queued IDs before being queued, and popping an ID
 * moves it into the seen history. Calls that change data write it back to storage right away.
 */
using System.Collections.Generic;
using MessagePack;

namespace Model
{
    // 最近出たものを記録するセット
    [MessagePackObject]
    public class SizedHashSet
    {
        // 直近の MaxSize 個のデータのキーを保存し
        // キャッシュに存在しなかったら記録する

        [Key("maxSize")]
        public int MaxSize;
        /// <summary>
        /// Mirrors list for fast lookups; it is empty after deserialization, so Contains rebuilds
        /// it from list the first time it finds it empty.
        /// </summary>
        HashSet<string> _cache = new HashSet<string>(); // 内部データからつくるキャッシュ(serializeされない)
        /// <summary>
        /// Ordered oldest first, so index 0 is the next key to be evicted.
        /// </summary>
        [Key("list")]
        public List<string> list = new List<string>();

        public SizedHashSet(int maxSize)
        {
            MaxSize = maxSize;
        }

        [IgnoreMember]
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        // 未記録の場合は追加し、trueをかえす
        // 記録済みの場合は、何もせず、falseをかえす
        public bool Add(string id)
        {
            bool ok = false;

            if (!Contains(id))
            {
                // Example with MaxSize 3 and list [a,b,c]: Add(d) appends to get [a,b,c,d], then
                // eviction drops a, leaving [b,c,d] and returning true.
                list.Add(id);
                _cache.Add(id);
                ok = true;
            }

            // あとから MaxSize を小さくしたときのために
            // 追加しなかった場合でもEjectを実行する
            ejectKeys();

            return ok;
        }

        public bool Contains(string id)
        {
            // 起動直後にキャッシュを作成する
            if (this._cache.Count == 0)
            {
                // A truly empty set also takes this path, which does no harm because rebuilding
                // from an empty list leaves the cache empty.
                this.resetCache();
            }

            return this._cache.Contains(id);
        }

        void resetCache()
        {
            this._cache.Clear();
            foreach (var item in this.list)
            {
                this._cache.Add(item);
            }
        }

        // MaxSize をこえたデータがあったら古いものを捨てる
        void ejectKeys()
        {
            while (list.Count > MaxSize)
            {
                // Taking from the front keeps the newest MaxSize keys, and removing the same key
                // from the cache keeps Contains in step with list.
                string removed = list[0];
                list.RemoveAt(0);
                this._cache.Remove(removed);
            }
        }
    }

    [MessagePackObject]
    public class MatchData
    {
        // 古くみたものを破棄するバージョンのHashset
        // リストに含まれているかどうかで重複をチェックする
        // リストの先頭はもっとも新しい
        [Key("seenIDs")]
        public SizedHashSet seenIDs;
        /// <summary>
        /// Mirrors ids so that Push can reject a duplicate without scanning the list.
        /// </summary>
        HashSet<string> queuedIDs = new HashSet<string>(); // 内部データからつくるキャッシュ(serializeされない)
        /// <summary>
        /// Pending queue: Push inserts at index 0 and Pop takes index 0, so the most recently
        /// pushed ID comes out first.
        /// </summary>
        List<string> ids = new List<string>();

        public MatchData()
        {
            // History is capped at 1000, so an ID pushed out by 1000 newer seen IDs can be queued
            // again.
            this.seenIDs = new SizedHashSet(1000);
        }

        [IgnoreMember]
        public int Count
        {
            get
            {
                return this.ids.Count;
            }
        }

        public void MarkSeenID(string id)
        {
            this.seenIDs.Add(id);
        }

        public bool Contains(string id)
        {
            // An ID counts as present if it was seen recently or is still waiting, which keeps
            // Push from queuing it twice.
            return this.seenIDs.Contains(id) || this.queuedIDs.Contains(id);
        }

        public bool Push(string id)
        {
            if (!this.Contains(id))
            {
                this.queuedIDs.Add(id);
                this.ids.Insert(0, id);
                return true;
            } else
            {
                return false;
            }
        }

        public string Pop()
        {
            if (this.ids.Count == 0)
            {
                // An empty string signals an empty queue; PopID relies on this to skip saving.
                return string.Empty;
            }

            string head = this.ids[0];
            this.ids.RemoveAt(0);
            this.queuedIDs.Remove(head);

            // The ID leaves the queue and enters the bounded history, so later batches that
            // contain it are ignored.
            this.MarkSeenID(head);

            return head;
        }
    }

    public class MatchModel
    {
        Dictionary<MatchingType, LocalStorage<MatchData>> _storageDict;
        string _userID;
        LocalStorage<List<string>> _ownLetterIDsStorage;
        public List<string> ownLetterIDs;

        public Dictionary<MatchingType, MatchData> _dict;

        public MatchModel()
        {
            this._storageDict = new Dictionary<MatchingType, LocalStorage<MatchData>>
            {
                { MatchingType.Letter, new LocalStorage<MatchData>("letterMatch.dat") },
                { MatchingType.Lecture, new LocalStorage<MatchData>("lectureMatch.dat") },
            };
            this._userID = string.Empty;

            this._ownLetterIDsStorage = new LocalStorage<List<string>>("ownLetterIDs.dat");
            // Slots start null and are filled by loadData below; the keys here must match those in
            // _storageDict, or the indexer throws KeyNotFoundException.
            this._dict = new Dictionary<MatchingType, MatchData>
            {
                { MatchingType.Letter, null },
                { MatchingType.Lecture, null },
            };

            this.loadOwnLetterIDs();
            this.loadData(MatchingType.Letter);
            this.loadData(MatchingType.Lecture);
        }

        public string getUserID()
        {
            // userModelと参照しあうので

            if (string.IsNullOrEmpty(this._userID))
            {
                // Fetched on first use rather than in the constructor; while the fetched ID is
                // empty, it is fetched again on each call.
                this._userID = ModelManager.GetData<UserModel>().GetUserID();
            }

            return _userID;
        }


        public void AddOwnLetterID(string id)
        {
            // Dropping from the front before appending keeps at most 100 IDs, discarding the
            // oldest first; duplicates are not checked, so one ID can fill several slots.
            while(this.ownLetterIDs.Count >= 100)
            {
                this.ownLetterIDs.RemoveAt(0);
            }

            this.ownLetterIDs.Add(id);
            this.saveOwnLetterIDs();
        }

        public bool IsOwnLetterID(string id)
        {
            return ownLetterIDs.IndexOf(id) >= 0;
        }

        public void MarkLetterIDSeen(string id)
        {
            _dict[MatchingType.Letter].MarkSeenID(id);
            this.saveData(MatchingType.Letter);
        }

        public void MarkLectureIDSeen(string id)
        {
            _dict[MatchingType.Lecture].MarkSeenID(id);
            this.saveData(MatchingType.Lecture);
        }

        public bool IsLetterIDSeen(string id)
        {
            return _dict[MatchingType.Letter].Contains(id);
        }

        public bool IsLectureIDSeen(string id)
        {
            return _dict[MatchingType.Lecture].Contains(id);
        }

        // 講義IDは :(ターン数) がくっついているので
        // :以前を取り出して自分が作ったかを取得する
        bool IsOwnLectureID(string id)
        {
            // Example: "abc:3" splits into ["abc","3"] and counts as own if "abc" is an own letter
            // ID; an ID with no colon or with more than one never does.
            var splitted = id.Split(':');
            if (splitted.Length == 2 && this.IsOwnLetterID(splitted[0]))
            {
                return true;
            }
            return false;
        }

        public void SetLectureIDs(string[] ids)
        {
            var matchedData = this._dict[MatchingType.Lecture];
            int addedCount = 0;

            // Walking backwards while Push inserts at the front keeps the batch in its original
            // order at the head of the queue: for [x,y,z] the pushes are z, y, x, so Pop returns x
            // first, and all three come before IDs queued earlier.
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                string id = ids[i];
                if (this.IsOwnLectureID(id))
                {
                    continue;
                }

                // Push skips IDs already seen or queued, so addedCount counts only new ones.
                if (matchedData.Push(ids[i]))
                {
                    addedCount += 1;
                }
            }
            UnityEngine.Debug.Log(string.Format("MatchData::SetLectureIDs Type={0} Added={1} Count={2}", MatchingType.Lecture.ToString(), addedCount, matchedData.Count));

            this.saveData(MatchingType.Lecture);
        }

        public void SetLetterIDs(string[] ids)
        {
            var matchedData = this._dict[MatchingType.Letter];
            int addedCount = 0;

            for (int i = ids.Length - 1; i >= 0; i--)
            {
                // Same reverse walk as SetLectureIDs, but own IDs are matched whole because letter
                // IDs have no turn suffix.
                if (this.IsOwnLetterID(ids[i]))
                {
                    continue;
                }

                if (matchedData.Push(ids[i]))
                {
                    addedCount += 1;
                }
            }
            UnityEngine.Debug.Log(string.Format("MatchData::SetLetterIDs Type={0} Added={1} Count={2}", MatchingType.Letter.ToString(), addedCount, matchedData.Count));

            this.saveData(MatchingType.Letter);
        }

        public string PopID(MatchingType type)
        {
            var data = this._dict[type];
            string result = data.Pop();
            // An empty queue changes nothing, so the file write is skipped.
            if(result != string.Empty)
            {
                this.saveData(type);
            }

            return result;
        }

        // typeのキューに残っているデータ数を得る
        public int Count(MatchingType type)
        {
            var data = this._dict[type];
            // Counts pending IDs only; the seen history is not included.
            return data.Count;
        }

        void loadData(MatchingType type)
        {
            var storage = this._storageDict[type];
            this._dict[type] = storage.LoadData();
        }

        void saveData(MatchingType type)
        {
            var storage = this._storageDict[type];
            storage.SaveData(this._dict[type]);
        }

        void loadOwnLetterIDs()
        {
            this.ownLetterIDs = this._ownLetterIDsStorage.LoadData();
        }

        void saveOwnLetterIDs()
        {
            this._ownLetterIDsStorage.SaveData(this.ownLetterIDs);
        }
    }
}

/*
 * Keeps one player's saved state in two parts: Remote, which comes from the server, and Local,
 * which belongs to this device. Typed properties and setters expose that state. The constructor
 * loads the save through loadUserData, which sets locally earned currency to zero when the stored
 * hash does not match. Setters change the data, raise StateUpdated, UserDataChanged or another
 * event, and call markDirty. Nothing reaches disk until Save runs; it rehashes the earnings,
 * stamps LastActiveTime and writes only when the data is dirty or the write is forced.
 * UpdateRemoteData replaces the server part after each network response. Level and text lookups go
 * through the ConfigModel and MasterData that ModelManager provides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Model
{
    public class UserModel : Network.IUserModel
    {
        /// <summary>
        /// Only SetDeviceToken sets this, and it is not saved, so it starts false on every run even
        /// when Local.DeviceToken holds a stored token.
        /// </summary>
        private bool _deviceTokenLoaded;
        /// <summary>
        /// Set by markDirty and cleared by Save. While it is false, Save writes nothing unless it
        /// is called with immediate.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// Prefix that computeHash() puts in front of the earnings before hashing. If it changes,
        /// every existing save fails the check in loadUserData, and the earned HC and SC in it are
        /// set to zero.
        /// </summary>
        private const string FenlarixKey = @"HASH_KEY_PLACEHOLDER";
        /// <summary>
        /// ServerTime stamp set by ProgressMainStory and never saved. CanPlayNextStory refuses
        /// until 60 ServerTime units have passed since this stamp.
        /// </summary>
        public long LastStoryCheckedAt = 0;
        private UserData _data;
        /// <summary>
        /// Starts from Local.FirstLaunch. UpdateRemoteData clears it once the account is older than
        /// 6 * 60 ServerTime units.
        /// </summary>
        private bool _isTutorialActive;
        private LocalStorage<UserData> _storage;

        public StateUpdatedEvent StateUpdated = new StateUpdatedEvent();
        public UserDataChanged UserDataChanged = new UserDataChanged();
        public ChangeLanguageEvent LanguageChanged = new ChangeLanguageEvent();
        public SettingsUpdatedEvent SettingsUpdated = new SettingsUpdatedEvent();

        public AdsBlockStateChanged AdsBlockStateChanged = new AdsBlockStateChanged();

        /// <summary>
        /// loadUserData must run before FirstLaunch is read. markDirty then makes the first Save
        /// write even if nothing else changes, which stores a fresh hash and LastActiveTime.
        /// </summary>
        public UserModel()
        {
            _storage = new LocalStorage<UserData>("user.dat");
            loadUserData();

            _isTutorialActive = _data.Local.FirstLaunch;
            markDirty();
        }

        /// <summary>
        /// Server balance plus earnings collected locally since the last sync. For example,
        /// Remote.Sc 100 and Local.EarnedSC 15 give 115. ResetSyncData clears the local part once
        /// the server reports a sync.
        /// </summary>
        public int TotalSC => _data.Remote.Sc + _data.Local.EarnedSC;
        public int TotalHC => _data.Remote.Hc + _data.Local.EarnedHC;
        public int LectureCount => _data.Remote.LectureCount;
        public int LetterCount => _data.Remote.LetterCount;
        public int XP => _data.Remote.XP;
        /// <summary>
        /// Recomputed from XP through ConfigModel on every read, so it follows each
        /// UpdateRemoteData without any caching.
        /// </summary>
        public int Level => ModelManager.GetData<ConfigModel>().GetLevel(XP);
        public string Nickname => _data.ActiveLangUser.Nickname;
        /// <summary>
        /// Looks up the "nickname_template" text in the current language and puts Nickname into its
        /// {0} slot.
        /// </summary>
        public string FullNickname => string.Format(GetText("nickname_template"),Nickname);
        public string LetterNickname => _data.Local.LetterName;
        public int TuningVersion => _data.Local.TuningVersion;
        public int NameChangeCount => _data.ActiveLangUser.NameChangeCount;
        public int Score => _data.ActiveLangUser.Score;
        public long ElapsedSinceLastSession { get; set; } = 0;
        /// <summary>
        /// The setter raises StateUpdated and marks the data dirty. The value reaches disk only on
        /// the next Save.
        /// </summary>
        public int CurrentBG
        {
            get => _data.Local.BG;
            set
            {
                _data.Local.BG = value;
                StateUpdated.Invoke();
                markDirty();
            }
        }

        /// <summary>
        /// Resolves the BG id to its shop item key. If MasterData has no item for the id, it falls
        /// back to "bg01".
        /// </summary>
        public string CurrentBGName
        {   
            get 
            {
                var shopData = ModelManager.GetData<MasterData>().GetShopItem(_data.Local.BG);
                return shopData == null ? "bg01" : shopData.Key;
            }
        }
        public int CurrentLetterPaper
        {
            get => _data.Local.LetterPaper;
            set
            {
                _data.Local.LetterPaper = value;
                StateUpdated.Invoke();
                markDirty();
            }
        }

        /// <summary>
        /// Same lookup as CurrentBGName, for the letter paper id, with "letter01" as the fallback.
        /// </summary>
        public string CurrentLetterPaperName
        {   
            get 
            {
                var shopData = ModelManager.GetData<MasterData>().GetShopItem(_data.Local.LetterPaper);
                return shopData == null ? "letter01" : shopData.Key;
            }
        }

        public int CurrentAvatar
        {
            get => _data.Local.Avatar;
            set
            {
                _data.Local.Avatar = value;
                StateUpdated.Invoke();
                markDirty();
            }
        }
        /// <summary>
        /// Same lookup for the avatar id, with "normal" as the fallback.
        /// </summary>
        public string CurrentSkinName
        {
            get
            {
                var shopData = ModelManager.GetData<MasterData>().GetShopItem(_data.Local.Avatar);
                return shopData == null ? "normal" : shopData.Key;
            }
        }
        public bool IsTutorialActive => _isTutorialActive;
        public int NextStoryID => _data.Local.StoryID;

        /// <summary>
        /// Three checks in order: the cooldown since ProgressMainStory, whether the next story
        /// exists, and its level requirement. For example, LastStoryCheckedAt 1000 and a current
        /// time of 1030 return false at any level.
        /// </summary>
        public bool CanPlayNextStory()
        {
            if (ServerTime.Now() - LastStoryCheckedAt < 60) {
                return false;
            }
            Story story = ModelManager.GetData<MasterData>().GetStory(NextStoryID);
            if (story == null) {
                return false;
            }
            return Level >= story.ReqLevel; 
        }
        /// <summary>
        /// A StoryID of -1 marks a new save (see loadUserData). Here it becomes the story for the
        /// current Level, so MasterData and ConfigModel must already be loaded. This does not call
        /// markDirty.
        /// </summary>
        public void Initialize()
        {
            if (_data.Local.StoryID == -1) 
            {
                _data.Local.StoryID = ModelManager.GetData<MasterData>().GetStoryID(Level);
            }
            Debug.Log($"StoryID IS = {_data.Local.StoryID}");
        }

        /// <summary>
        /// Stores the array reference as given.
        /// </summary>
        public void SetPNIDs(int[] ids)
        {
            _data.Local.PNIDs = ids;
            markDirty();
        }
        public int[] GetPNIDs()
        {
            return _data.Local.PNIDs;
        }

        /// <summary>
        /// At Level 3 and above, every flag reads as on. Below that, every bit of the flag must be
        /// set. For example, stored 0b0101 with flag 0b0100 gives true, and with flag 0b0110 gives
        /// false.
        /// </summary>
        public bool IsTutorialFlagON(TutorialFlag flag)
        {
            if (Level >= 3) {
                return true;
            }
            return (_data.Local.TutorialFlags & (int)flag) == (int)flag;
        }

        public void SetTutorialFlagON(TutorialFlag flag)
        {
            // Uses OR, so flags only accumulate; this class never clears them.
            _data.Local.TutorialFlags = _data.Local.TutorialFlags | (int)flag;
            markDirty();
        }

        /// <summary>
        /// Replaces Local with a new object and copies only the settings and the letter name.
        /// Everything else, such as earned currency, pending lectures, cosmetics and tutorial
        /// flags, goes back to the defaults of LocalUserData. StoryID is recomputed from Level
        /// instead of being set to -1.
        /// </summary>
        public void ResetLocalData()
        {
            var oldLocalData = _data.Local;

            //Reset local data, keeping the settings
            _data.Local = new LocalUserData();
            _data.Local.Lang = oldLocalData.Lang;
            _data.Local.AdsBlocked = oldLocalData.AdsBlocked;
            _data.Local.BGMVolume = oldLocalData.BGMVolume;
            _data.Local.ReplyNotification = oldLocalData.ReplyNotification;
            _data.Local.ReminderNotification = oldLocalData.ReminderNotification;
            _data.Local.FullNotification = oldLocalData.FullNotification;
            _data.Local.ClaimNotification = oldLocalData.ClaimNotification;
            _data.Local.LetterName = oldLocalData.LetterName;
            _data.Local.FirstLaunch = false;
            _data.Local.StoryID = ModelManager.GetData<MasterData>().GetStoryID(Level);

            this.UserDataChanged.Invoke();
        }

        /// <summary>
        /// Saves at once, so the version is on disk right after AWSClient writes the downloaded
        /// tuning file.
        /// </summary>
        public void SetTuningVersion(int version)
        {
            _data.Local.TuningVersion = version;
            Save(immediate: true);
        }

        public bool IsDeviceTokenLoaded()
        {
            return _deviceTokenLoaded;
        }

        public void SetDeviceToken(string deviceToken)
        {
            _deviceTokenLoaded = true;
            _data.Local.DeviceToken = deviceToken;
            markDirty();
        }

        /// <summary>
        /// Returns an empty string while reply notifications are off, so AWSClient then sends no
        /// token.
        /// </summary>
        public string GetDeviceToken()
        {
            if (!GetReplyNotification()) {
                return string.Empty;
            }
            return _data.Local.DeviceToken;
        }

        /// <summary>
        /// Adds the quantity to the local, not yet synced, HC without checking it. TotalHC shows
        /// the change at once.
        /// </summary>
        public void AddLocalHC(int quantity)
        {
            _data.Local.EarnedHC += quantity;
            StateUpdated.Invoke();
            markDirty();
        }

        public void AddSC(int quantity)
        {
            _data.Local.EarnedSC += quantity;
            StateUpdated.Invoke();
            markDirty();
        }
        /// <summary>
        /// Linear search of the purchased product ids that came from the server.
        /// </summary>
        public bool HasProduct(int productID)
        {
            return Array.IndexOf(_data.Remote.Purchases, productID) >= 0;
        }

        public void ProgressMainStory()
        {
            _data.Local.StoryID++;
            LastStoryCheckedAt = ServerTime.Now();
            markDirty();
        }

        /// <summary>
        /// Walks every MasterData shop item of the given type and keeps the ones that are owned, in
        /// MasterData order.
        /// </summary>
        public List<int> OwnedItemIDs(string productType)
        {
            var masterData = ModelManager.GetData<MasterData>();
            List<ShopItemData> allItems = masterData.GetShopItems(productType);

            var ret = new List<int>();
            foreach (var item in allItems) {
                if (HasProduct(item.ProductID)) {
                    ret.Add(item.ProductID);
                }
            }
            return ret;
        }

        public bool IsProductUnlocked(int productID)
        {
            ShopItemData shopItemData = ModelManager.GetData<MasterData>().GetShopItem(productID);
            return  Level >= shopItemData.ReqLevel;
        }

        /// <summary>
        /// Starts at one page and adds one for each owned product 301 and 302, so the result is 1
        /// to 3.
        /// </summary>
        public int MaxLecturePage()
        {
            int ret = 1;
            if (HasProduct(301)) {
                ret++;
            }
            if (HasProduct(302)) {
                ret++;
            }
            return ret;
        }

        /// <summary>
        /// Subtracts from the server balance (Remote.Sc), not from the local earnings.
        /// </summary>
        public void ConsumeSC(int quantity) 
        {
            _data.Remote.Sc -= quantity;
            StateUpdated.Invoke();
            markDirty();
        }

        /// <summary>
        /// StateUpdated fires first, then AdsBlockStateChanged with the new value.
        /// </summary>
        public void SetAdsBlockEnabled(bool enabled) 
        {
            _data.Local.AdsBlocked = enabled;
            StateUpdated.Invoke();
            markDirty();
            AdsBlockStateChanged.Invoke(enabled);
        }

        public bool IsAdsBlockEnabled()
        {
            return _data.Local.AdsBlocked;
        }
        public static string LanguageCode(SystemLanguage lang)
        {
            return "ja";
        }
        /// <summary>
        /// Replaces the whole Remote part. Invoking StateUpdated inside try/catch means an
        /// exception from a listener is only logged, and the rest of the method still runs. That
        /// event fires before the avatar and BG are copied, so on a user change its listeners still
        /// see the old cosmetics.
        /// </summary>
        public void UpdateRemoteData(RemoteUserData data)
        {
            string previousUserID = _data.Remote.UserID;
            _data.Remote = data;
            try {
                StateUpdated.Invoke();
            }
            catch(Exception e) {
                Debug.LogError(e);
            }
            var elapsed = ServerTime.Now () - _data.Remote.CreatedAt;
            // The tutorial ends once the account is older than 6 * 60 ServerTime units.
            if (elapsed > 6 * 60) {
                _isTutorialActive = false;
            }

            // True on a first login, where the UserID goes from empty to set, and on an account
            // switch. In both cases the cosmetics stored on the server replace the local ones.
            var userIDChanged = previousUserID != _data.Remote.UserID;
            if (userIDChanged) {
                _data.Local.Avatar = _data.Remote.Avatar;
                _data.Local.BG = _data.Remote.BG;
                this.UserDataChanged.Invoke();
            }
            _data.Local.FirstLaunch = false;     
            markDirty();
        }

        public bool RequireLogin()
        {
            // Only the exact empty string counts as logged out.
            return _data.Remote.UserID == string.Empty;
        }

        /// <summary>
        /// Returns the progress within the current level. LevelToXP(level - 1) is the start of the
        /// level and LevelToXP(level) is the start of the next one. For example, with those at 100
        /// and 250, xp 175 gives (175 - 100) / 150 = 0.5.
        /// </summary>
        public float CalcXPRatio(int xp)
        {
            int level = ModelManager.GetData<ConfigModel>().GetLevel(xp);
            float levelFirstXP = ModelManager.GetData<ConfigModel>().LevelToXP(level - 1);
            float nextLevelFirstXP = ModelManager.GetData<ConfigModel>().LevelToXP(level);    
            return (xp - levelFirstXP) / (nextLevelFirstXP - levelFirstXP);
        }

        /// <summary>
        /// XP still needed, measured to the start of the level after the current Level.
        /// </summary>
        public int NextLvXP()
        {
            int nextLevelFirstXP = ModelManager.GetData<ConfigModel>().LevelToXP(Level);
            return nextLevelFirstXP - XP;
        }

        public float CurrentXPRatio()
        {
            return CalcXPRatio(XP);
        }

        public void SentLetter()
        {
            StateUpdated.Invoke();
            markDirty();
        }

        /// <summary>
        /// Adds the letter to the pending list that GetPendingClaimableLectures and
        /// TimeTillFirstClaimableLecture scan.
        /// </summary>
        public void SentLecture(Letter letter)
        {
            _data.Local.PendingLectures.Add(letter);
            StateUpdated.Invoke();
            markDirty();
        }

        /// <summary>
        /// Removes every entry with this id, duplicates included. An unknown id changes nothing but
        /// still raises StateUpdated and marks the data dirty.
        /// </summary>
        public void RemovePendingLectures(string letterID)
        {
            _data.Local.PendingLectures.RemoveAll(item => item.LetterID == letterID);
            StateUpdated.Invoke();
            markDirty();
        }

        /// <summary>
        /// A lecture becomes claimable once RepliedAt + ClaimTime is at or before the current time.
        /// </summary>
        public List<Letter> GetPendingClaimableLectures()
        {
            var now = ServerTime.Now();
            return _data.Local.PendingLectures.Where(
                letter => letter.RepliedAt + ModelManager.GetData<ConfigModel>().ClaimTime <= now
            ).ToList();
        }

        /// <summary>
        /// Smallest remaining wait among lectures that cannot be claimed yet. For example, with the
        /// time at 1000, ClaimTime 300 and RepliedAt values 800 and 900, the waits are 100 and 200,
        /// so it returns 100. It returns 0 both when nothing is pending and when all pending
        /// lectures are already claimable.
        /// </summary>
        public int TimeTillFirstClaimableLecture()
        {
            var config = ModelManager.GetData<ConfigModel>();
            var time = ServerTime.Now();
            int min = int.MaxValue;
            foreach (var lecture in _data.Local.PendingLectures) {
                if (lecture.RepliedAt + config.ClaimTime <= time) {
                    continue;
                }
                int left = (int)(lecture.RepliedAt + config.ClaimTime - time);
                if (left < min) {
                    min = left;
                }
            }
            if (min == int.MaxValue) {
                return 0;
            }
            return min;
        }

        /// <summary>
        /// Returns the live list. Changes a caller makes to it alter the model without marking it
        /// dirty.
        /// </summary>
        public List<Letter> GetPendingLectures()
        {
            return _data.Local.PendingLectures;
        }

        public void SetLetterName(string name)
        {
            _data.Local.LetterName = name;
            markDirty();
        }

        /// <summary>
        /// Acts only on a real change, so LanguageChanged never fires for the same language.
        /// </summary>
        public void SetLanguage(string lang)
        {
            if (_data.Local.Lang != lang) {
                _data.Local.Lang = lang;
                LanguageChanged.Invoke();
                markDirty();
            }
        }

        public string GetText(string key)
        {
            return ModelManager.GetData<MasterData>().GetText(_data.Local.Lang, key);
        }

        /// <summary>
        /// DataExists is checked before LoadData, because a loaded object does not show whether it
        /// came from a file. A new save gets StoryID -1 for Initialize to resolve.
        /// </summary>
        void loadUserData()
        {
            var newFile = !_storage.DataExists();
            _data = _storage.LoadData();

            if (newFile) 
            {
                _data.Local.StoryID = -1;
            }

            ElapsedSinceLastSession = ServerTime.Now() - _data.LastActiveTime;

            // A LastActiveTime of 0 means Save has never stamped it, so the elapsed time counts as
            // 0 instead of the whole server clock value.
            if (_data.LastActiveTime == 0) {
                ElapsedSinceLastSession = 0;
            }

            if (_data.Local.Lang == string.Empty) {
                _data.Local.Lang = LanguageCode(Application.systemLanguage);
            }

            // Recomputes the hash from the loaded earnings. If the file was changed outside Save,
            // the hash no longer matches, and only the unsynced HC and SC are set to zero.
            if (_data.Hash != computeHash()) {
                _data.Local.EarnedHC = 0;
                _data.Local.EarnedSC = 0;
                Debug.LogWarning("Wrong Hash! Reset earnings");
            }
        }

        public int ElapsedSinceInstall()
        {
            return (int)(ServerTime.Now() - _data.Remote.CreatedAt);
        }

        void markDirty()
        {
            _isDirty = true;
        }
        public long LastActiveTime()
        {
            return _data.LastActiveTime;
        }
        public string GetUserID()
        {
            return _data.Remote.UserID;
        }
        public string GetLanguage()
        {
            return _data.Local.Lang;
        }

        public int GetEarnedHC()
        {
            return _data.Local.EarnedHC;
        }
        /// <summary>
        /// These setters return early when the value is unchanged, so toggling to the current value
        /// does not mark the data dirty.
        /// </summary>
        public void SetReplyNotification(bool enabled)
        {
            if (_data.Local.ReplyNotification == enabled) {
                return;
            }
            _data.Local.ReplyNotification = enabled;
            markDirty();
        }

        public void SetReminderNotification(bool enabled)
        {
            if (_data.Local.ReminderNotification == enabled) {
                return;
            }
            _data.Local.ReminderNotification = enabled;
            markDirty();
        }

        public void SetFullNotification(bool enabled)
        {
            if (_data.Local.FullNotification == enabled) {
                return;
            }
            _data.Local.FullNotification = enabled;
            markDirty();
        }   

        public void SetClaimNotification(bool enabled)
        {
            if (_data.Local.ClaimNotification == enabled) {
                return;
            }
            _data.Local.ClaimNotification= enabled;
            markDirty();
        }   

        public void SetBGMVolume(int volume)
        {
            _data.Local.BGMVolume = volume;
            markDirty();
            StateUpdated.Invoke();
        }
        public bool GetReplyNotification()
        {
            return _data.Local.ReplyNotification;
        }
        public bool GetReminderNotification()
        {
            return _data.Local.ReminderNotification;
        }
        public bool GetFullNotification()
        {
            return _data.Local.FullNotification;
        }
        public bool GetClaimNotification()
        {
            return _data.Local.ClaimNotification;
        }   
        public int GetBGMVolume()
        {
            return _data.Local.BGMVolume;
        }

        /// <summary>
        /// AWSClient calls this when the server reports Synced, before it applies the new Remote
        /// data. Clearing the local part leaves TotalHC and TotalSC to the Remote values.
        /// </summary>
        public void ResetSyncData()
        {
            _data.Local.EarnedHC = 0;
            _data.Local.EarnedSC = 0;
        }

        /// <summary>
        /// Looks up the key "name_" plus the level; for example, Level 4 reads "name_4".
        /// </summary>
        public string GetLevelSubtitle()
        {
            return GetText($"name_{Level}");
        }
        /// <summary>
        /// An empty text for the level switches to the null template. Otherwise the text goes into
        /// the {0} slot of level_message_template.
        /// </summary>
        public string GetLevelMessage()
        {
            var text = GetText($"message_{Level}");
            if (text == string.Empty) {
                return GetText("level_message_null_template");
            }
            return string.Format(GetText("level_message_template"), text);
        }

        /// <summary>
        /// Collects up to three text ids. Ids of zero or below are skipped, and an unknown
        /// conversation gives an empty array. The text comes from the UserModel that ModelManager
        /// returns, not necessarily this instance.
        /// </summary>
        public string[] GetConversationMessages(int conversationID)
        {
            var masterData = ModelManager.GetData<MasterData>();
            var data = masterData.GetConversationByID(conversationID);
            var list = new List<string>();
            if (data != null) {
                if (data.Conversation1 > 0) {
                    list.Add(ModelManager.GetData<UserModel>().GetText(data.Conversation1.ToString()));
                }
                if (data.Conversation2 > 0) {
                    list.Add(ModelManager.GetData<UserModel>().GetText(data.Conversation2.ToString()));
                }
                if (data.Conversation3 > 0) {
                    list.Add(ModelManager.GetData<UserModel>().GetText(data.Conversation3.ToString()));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes, written as lowercase hex. Convert.ToString(b, 16) drops a
        /// leading zero, so PadLeft(2) restores it, and 16 bytes give 32 characters.
        /// </summary>
        string computeHash (string strToEncrypt)
        {
            UTF8Encoding ue = new UTF8Encoding();
            byte[] bytes = ue.GetBytes(strToEncrypt);                           
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
            byte[] hashBytes = md5.ComputeHash (bytes);
            
            string hashString = "";
            for (int i = 0; i < hashBytes.Length; i++)
            {
                hashString += Convert.ToString (hashBytes [i], 16).PadLeft (2, '0');
            }
            return hashString.PadLeft (32, '0');
        }

        /// <summary>
        /// Hashes the key and both earnings joined with underscores. For example, EarnedHC 5 and
        /// EarnedSC 12 give the key followed by "_5_12".
        /// </summary>
        string computeHash ()
        {
            return computeHash($"{FenlarixKey}_{_data.Local.EarnedHC}_{_data.Local.EarnedSC}");
        }
        /// <summary>
        /// The hash is recomputed just before the write, so it always matches the earnings saved
        /// with it, which lets loadUserData accept the file on the next launch.
        /// </summary>
        public void Save(bool immediate = false)
        {
            if (_isDirty || immediate) {
                _data.Hash = computeHash();
                _data.LastActiveTime = ServerTime.Now();
                _storage.SaveData(_data);
                _isDirty = false;
            }
        }
    }
}

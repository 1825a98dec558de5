/*
 * Loads the MessagePack tuning data and offers lookups over it. A downloaded file at
 * Const.TuningFilepath is used when present; otherwise the bundled Tuning resource is used. Load
 * deserializes the root and regroups notifications by day and group. The other methods scan the
 * root arrays linearly on every call. Text lookups fall back to the key. Conversation and story
 * lookups filter or translate through the given UserModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MessagePack;
using System.Linq;
using UnityEngine.Purchasing;

namespace Model
{
    public class MasterData
    {
        MasterDataRoot _masterData;

        public MasterData()
        {
            // ファイルが存在していたらダウンロードしたものを読み込む
            if (File.Exists(Const.TuningFilepath))
            {
                Load(File.ReadAllBytes(Const.TuningFilepath));
            } else
            {
                // 無いとリソースの中にあるものを読み込む
                var textAsset = Resources.Load<TextAsset>("Tuning");
                Load(textAsset.bytes);
            }
        }

        public Dictionary<string, TextData> Texts
        {
            get
            {
                return this._masterData.Texts;
            }
        }

        public ConversationData[] Conversations
        {
            get
            {
                return this._masterData.Conversations;
            }
        }

        public HelpData[] HelpItems
        {
            get
            {
                return this._masterData.HelpItems;
            }
        }

        public Dictionary<int, Dictionary<int, List<NotificationData>>> NotificationDictionary
        {
            get; set;
        }

        /// <summary>
        /// Replaces the whole root, then rebuilds NotificationDictionary from scratch. Items keep
        /// their array order within each list, so two entries with day 1 and group 2 land in
        /// dict[1][2] in input order. The Order field is not used for sorting here.
        /// </summary>
        public void Load(byte[] bytes)
        {
            // デシリアライズ
            this._masterData = MessagePackSerializer.Deserialize<MasterDataRoot>(bytes);

            // ローカルプッシュ通知のデータは日、グループでまとめる
            var dict = new Dictionary<int, Dictionary<int, List<NotificationData>>>();
            foreach (var item in this._masterData.Notifications)
            {
                if (!dict.ContainsKey(item.Day))
                {
                    dict.Add(item.Day, new Dictionary<int, List<NotificationData>>());
                }

                var groups = dict[item.Day];

                if (!groups.ContainsKey(item.Group))
                {
                    groups.Add(item.Group, new List<NotificationData>());
                }

                var list = groups[item.Group];
                list.Add(item);
            }
            this.NotificationDictionary = dict;
        }

        /// <summary>
        /// 指定した言語でのテキストを得る
        /// </summary>
        /// <param name="lang">"ja"/"en"</param>
        /// <param name="key">テキストのキー</param>
        /// <returns></returns>
        public string GetText(string lang, string key)
        {
            // A missing table or key returns the key itself. Any lang other than "ja", including
            // null, gets the English text.
            if (this.Texts == null || !this.Texts.ContainsKey(key))
            {
                return key;
            }

            switch (lang)
            {
                case "ja":
                    return this.Texts[key].Ja;
                default:
                    return this.Texts[key].En;
            }
        }

        public List<ShopItemData> GetShopItems(string productType)
        {
            // Matches ProductType exactly and case-sensitively, and builds a new list on each
            // call.
            return this._masterData.ShopItems.Where(item => item.ProductType == productType).ToList();
        }

        public ShopItemData GetShopItem(int productID)
        {
            // Returns the first item with this ID, or null when none matches.
            return Array.Find(this._masterData.ShopItems, item => item.ProductID == productID);
        }


        public List<NewsData> GetActiveNewsItems(int elapsedTime)
        {
            long now = ServerTime.Now();
            var items = new List<NewsData>();

            foreach (var item in this._masterData.NewsItems)
            {
                // On platforms other than Android and iOS, link items skip both ID and URL checks.
                if (item.Type == (int)NewsType.Link) // STORE
                {
                    // Android かつ ID も URL も指定されていなかったら出さない
                    if (Application.platform == RuntimePlatform.Android && string.IsNullOrEmpty(item.AndroidID) && string.IsNullOrEmpty(item.AndroidURL))
                    {
                        continue;
                    }
                    // iOS かつ ID も URL も指定されていなかったら出さない
                    if (Application.platform == RuntimePlatform.IPhonePlayer && string.IsNullOrEmpty(item.IosID) && string.IsNullOrEmpty(item.IosURL))
                    {
                        continue;
                    }

                }
                // The window is inclusive at both ends. elapsedTime is measured from install, so
                // an item with Delay 300 stays hidden for the first 300 of that time.
                if (item.StartAt <= now && now <= item.EndAt && elapsedTime >= item.Delay)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        public ConversationData GetConversationByID(int id)
        {
            // Linear search by ID; returns null when no conversation has it.
            for (int i = 0; i < this.Conversations.Length; i++)
            {
                if (Conversations[i].ID == id)
                {
                    return Conversations[i];
                }
            }
            return null;
        }

        // typeで指定された雑談データの中からランダムに取得する
        // データが存在しない場合はnullを返す
        public ConversationData GetAnyAvailableConversation(ConversationType type, UserModel userModel)
        {
            var availables = this.GetAvailableConversations(type, userModel);
            if (availables.Length == 0)
            {
                return null;
            }

            // Random.Range with int bounds excludes the maximum, so any index from 0 to Length-1
            // can be chosen.
            return availables[UnityEngine.Random.Range(0, availables.Length)];
        }

        // typeで指定された雑談データを得る
        public ConversationData[] GetAvailableConversations(ConversationType type, UserModel userModel)
        {
            int t = (int)type;
            var list = new List<ConversationData>();

            // すべてのConversationから該当するものを取り出す
            for (int i = 0; i < this.Conversations.Length; i++)
            {
                var item = this.Conversations[i];

                // ユーザーのスキンが一致しないものは使わない
                if (item.ReqSkin > 0 && item.ReqSkin != userModel.CurrentAvatar)
                {
                    continue;
                }

                // An item qualifies only when the player's level reaches ReqLevel and its Type
                // equals the integer value of the requested type.
                if (userModel.Level >= item.ReqLevel && item.Type == t)
                {
                    list.Add(item);
                }
            }

            return list.ToArray();
        }


        // レベルに対応する StoryID を得る
        public int GetStoryID(int level)
        {
            int selected = 0; // 要求を下回っているストーリーが無かったら 0 を返す
            for (int i = 0; i < this._masterData.Story.Length; i++)
            {
                if (this._masterData.Story[i].ReqLevel <= level)
                {
                    selected = this._masterData.Story[i].ID;
                }
                else
                {
                    break;
                }
            }
            return selected;
        }

        public Story GetStory(int id)
        {
            for (int i = 0; i < this._masterData.Story.Length; i++)
            {
                if (this._masterData.Story[i].ID == id)
                {
                    return this._masterData.Story[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every row with the story ID in array order. Letter and Koukai translate both
        /// texts through userModel.GetText, and Talk translates only the first. Other types, and
        /// Args3 in every case, keep their raw values.
        /// </summary>
        public List<StoryItem> GetStoryItems(int id, UserModel userModel)
        {
            var list = new List<StoryItem>();
            for (int i = 0; i < this._masterData.StoryItems.Length; i++)
            {
                var storyItemData = this._masterData.StoryItems[i];
                if (storyItemData.ID == id)
                {
                    string text = storyItemData.Args1;
                    string anotherText = storyItemData.Args2;
                    string condition = storyItemData.Args3;
                    StoryActionType actionType = (StoryActionType)storyItemData.Type;

                    switch (actionType)
                    {
                        case StoryActionType.Letter:
                            text = userModel.GetText(text);
                            anotherText = userModel.GetText(anotherText);
                            break;
                        case StoryActionType.Talk:
                            text = userModel.GetText(text);
                            break;
                        case StoryActionType.Koukai:
                            text = userModel.GetText(text);
                            anotherText = userModel.GetText(anotherText);
                            break;
                    }

                    list.Add(new StoryItem(storyItemData.ID, actionType, text, anotherText, condition));
                }
            }
            return list;
        }
    }
}

/*
 * Declares the MessagePack schema for the tuning data that MasterData loads. Each class is a
 * MessagePackObject whose members are bound to string keys, so the data is read as maps matched by
 * key name rather than by position.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Model
{
  /// <summary>
  /// ReqLevel is the lowest level at which GetStoryID can select this entry.
  /// </summary>
  [MessagePackObject]
  public class Story
  {
    [Key("id")]
    public int ID;
    [Key("reqLevel")]
    public int ReqLevel;
  }

  /// <summary>
  /// Rows that share an ID make up one story. Type is cast to StoryActionType, and Args1 to Args3
  /// become the text, second text and condition in GetStoryItems.
  /// </summary>
  [MessagePackObject]
  public class StoryItemData {
    [Key("id")]
    public int ID;
    [Key("type")]
    public int Type;
    [Key("args1")]
    public string Args1;
    [Key("args2")]
    public string Args2;
    [Key("args3")]
    public string Args3;
  }

  /// <summary>
  /// MasterData exposes Texts, Conversations and HelpItems directly. ShopItems, NewsItems,
  /// Notifications, Story and StoryItems are read only through its lookup methods.
  /// </summary>
  [MessagePackObject]
  public class MasterDataRoot
  {
    [Key("texts")]
    public Dictionary<string, TextData> Texts { get; set; }
    [Key("conversations")]
    public ConversationData[] Conversations { get; set; }
    [Key("shopItems")]
    public ShopItemData[] ShopItems { get; set; }
    [Key("helpItems")]
    public HelpData[] HelpItems { get; set; }
    [Key("news")]
    public NewsData[] NewsItems { get; set; }
    [Key("notifications")]
    public NotificationData[] Notifications { get; set; }
    [Key("story")]
    public Story[] Story { get; set; }
    [Key("storyItems")]
    public StoryItemData[] StoryItems { get; set; }
  }

  [MessagePackObject]
  public class TextData
  {
    [Key("id")]
    public string Id { get; set; }
    [Key("ja")]
    public string Ja { get; set; }
    [Key("en")]
    public string En { get; set; }
  }

  [MessagePackObject]
  public class HelpData
  {
    [Key("id")]
    public int Id { get; set; }
  }

  /// <summary>
  /// StartAt and EndAt bound an inclusive window compared with ServerTime.Now(), and Delay is
  /// compared with time since install. A Type equal to NewsType.Link turns on the per-platform ID
  /// and URL check.
  /// </summary>
  [MessagePackObject]
  public class NewsData
  {
    [Key("id")]
    public int Id { get; set; }
    [Key("type")]
    public int Type { get; set; }
    [Key("conversationid")]
    public int Conversationid { get; set; }
    [Key("textid")]
    public string TextId { get; set; }
    [Key("image")]
    public string Image { get; set; }
    [Key("iosurl")]
    public string IosURL { get; set; }
    [Key("androidurl")]
    public string AndroidURL { get; set; }
    [Key("iosid")]
    public string IosID { get; set; }
    [Key("androidid")]
    public string AndroidID { get; set; }
    [Key("startat")]
    public long StartAt { get; set; }
    [Key("endat")]
    public long EndAt { get; set; }
    [Key("delay")]
    public int Delay { get; set; }
  }

  /// <summary>
  /// A ReqSkin of 0 or below matches any avatar, and Type is compared with the integer value of
  /// ConversationType.
  /// </summary>
  [MessagePackObject]
  public class ConversationData
  {
    [Key("type")]
    public int Type { get; set; }
    [Key("id")]
    public int ID { get; set; }
    [Key("conversation1")]
    public int Conversation1 { get; set; }
    [Key("conversation2")]
    public int Conversation2 { get; set; }
    [Key("conversation3")]
    public int Conversation3 { get; set; }
    [Key("reqLevel")]
    public int ReqLevel { get; set; }
    [Key("reqSkin")]
    public int ReqSkin { get; set; }
  }

  [MessagePackObject]
  public class ShopItemData
  {
    [Key("productId")]
    public int ProductID { get; set; }
    [Key("productType")]
    public string ProductType { get; set; }
    [Key("key")]
    public string Key { get; set; }
    [Key("costType")]
    public string CostType { get; set; }
    [Key("cost")]
    public int Cost { get; set; }
    [Key("reqLevel")]
    public int ReqLevel { get; set; }

    /// <summary>
    /// Only bg and avatar products count as selectable.
    /// </summary>
    public bool IsSelectable()
    {
      return ProductType == "bg" || ProductType == "avatar";
    }

    /// <summary>
    /// Builds the text key from type and ID, so type avatar with ID 3 gives product_avatar_3_name.
    /// A key missing from the texts comes back unchanged.
    /// </summary>
    public string GetName(MasterData masterData, string lang)
    {
      return masterData.GetText(lang, $"product_{ProductType}_{ProductID}_name");
    }

    public string GetDesc(MasterData masterData, string lang)
    {
      return masterData.GetText(lang, $"product_{ProductType}_{ProductID}_desc");
    }
  }

  /// <summary>
  /// Day and Group are the two keys of MasterData.NotificationDictionary.
  /// </summary>
  [MessagePackObject]
  public class NotificationData
  {
    [Key("id")]
    public int ID { get; set; }
    [Key("day")]
    public int Day { get; set; }
    [Key("group")]
    public int Group { get; set; }
    [Key("order")]
    public int Order { get; set; }
    [Key("message")]
    public string Message { get; set; }
  }
}

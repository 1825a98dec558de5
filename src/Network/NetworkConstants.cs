/*
 * Defines the JSON shapes exchanged with the server, mostly as request/response struct pairs.
 * Newtonsoft.Json writes and reads their fields under the keys named in each JsonProperty
 * attribute. The C# field names can change freely, but editing a PropertyName string changes the
 * JSON itself. Because these are structs, a key the reply leaves out keeps its field at the
 * default value: false, 0 or null for the primitive, string and array fields. Several responses
 * embed Model.ResponseLetter or Model.Rewards, and four request types carry no fields at all.
 */
using System;

namespace Network
{
    /// <summary>
    /// Holds four int fields under the keys bg, avatar, earnedHC and earnedSC, and has no request
    /// or response counterpart in this file.
    /// </summary>
    public struct SyncObject
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "bg")]
        public int BG;

        [Newtonsoft.Json.JsonProperty(PropertyName = "avatar")]
        public int Avatar;

        [Newtonsoft.Json.JsonProperty(PropertyName = "earnedHC")]
        public int EarnedHC;

        [Newtonsoft.Json.JsonProperty(PropertyName = "earnedSC")]
        public int EarnedSC;
    }

    public struct LoginResponseData
    {
        /// <summary>
        /// A missing "success" key deserializes as false, so a reply that omits it cannot be told
        /// apart from an explicit failure; the same holds for every Success field below.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct PurchaseGameProductRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "productID")]
        public int ProductID;

        [Newtonsoft.Json.JsonProperty(PropertyName = "cost")]
        public int Cost;

        /// <summary>
        /// CostType is free text, and whatever string the caller sets is sent unchanged, with no
        /// conversion from an enum in this struct.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "costType")]
        public string CostType;
    }

    public struct PurchaseGameProductResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct SendLetterRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "paper")]
        public int Paper;

        [Newtonsoft.Json.JsonProperty(PropertyName = "nickname")]
        public string Nickname;

        [Newtonsoft.Json.JsonProperty(PropertyName = "message")]
        public string Message;
    }

    public struct SendLetterResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;
    }

    public struct GetLectureRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "lectureID")]
        public string LectureID;
    }

    /// <summary>
    /// Answers a lecture request with the same "letter" key and ResponseLetter type that the letter
    /// calls use.
    /// </summary>
    public struct GetLectureResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;
    }
    public struct GetLetterRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterID")]
        public string LetterID;
    }

    public struct GetLetterResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;
    }

    public struct CallBirdRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterID")]
        public string LetterID;
    }

    public struct CallBirdResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;
    }

    public struct ReplyLetterRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterID")]
        public string LetterID;

        /// <summary>
        /// Nothing here turns a null Comments array into an empty one, so the caller decides what
        /// is sent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "comments")]
        public string[] Comments;

        [Newtonsoft.Json.JsonProperty(PropertyName = "avatar")]
        public int Avatar;

        [Newtonsoft.Json.JsonProperty(PropertyName = "bg")]
        public int BG;

        /// <summary>
        /// The key is all lowercase, unlike the camel-case keys around it, so changing it to match
        /// the field's casing would change the JSON the server receives.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ojisanname")]
        public string OjisanName;
    }

    public struct ReplyLetterResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;
    }

    public struct ClaimLectureResultRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterID")]
        public string LetterID;

        /// <summary>
        /// Carried as a plain int, so the server sees only the number the caller puts here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "feedbackType")]
        public int FeedbackType;
    }

    public struct ClaimLectureResultResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "letter")]
        public Model.ResponseLetter Letter;

        /// <summary>
        /// Returns the updated letter and a Rewards object together in one reply.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "rewards")]
        public Model.Rewards Rewards;
    }

    public struct GiveFeedbackRequestData
    {
        /// <summary>
        /// The three ids are separate strings, and none is checked for null or empty in this
        /// struct.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterUserID")]
        public string LetterUserID;

        [Newtonsoft.Json.JsonProperty(PropertyName = "lecturerUserID")]
        public string LecturerUserID;

        [Newtonsoft.Json.JsonProperty(PropertyName = "letterID")]
        public string LetterID;

        [Newtonsoft.Json.JsonProperty(PropertyName = "feedbackType")]
        public int FeedbackType;
    }

    public struct GiveFeedbackResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct SetNicknameRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "nickname")]
        public string Nickname;
    }

    public struct SyncRequestData
    {
        /// <summary>
        /// The four bools are independent flags, so any combination can be sent, including all of
        /// them false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "matchLetters")]
        public bool MatchLetters;

        [Newtonsoft.Json.JsonProperty(PropertyName = "matchLectures")]
        public bool MatchLectures;

        [Newtonsoft.Json.JsonProperty(PropertyName = "notification")]
        public bool Notification;

        [Newtonsoft.Json.JsonProperty(PropertyName = "dailyNews")]
        public bool DailyNews;

        [Newtonsoft.Json.JsonProperty(PropertyName = "matchLectureID")]
        public string MatchLectureID;
    }

    public struct SyncResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;

        /// <summary>
        /// LetterIDs and LectureIDs are arrays, so an absent key leaves them null rather than
        /// empty, and readers must check for null before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "letterIDs")]
        public string[] LetterIDs;

        [Newtonsoft.Json.JsonProperty(PropertyName = "lectureIDs")]
        public string[] LectureIDs;

        /// <summary>
        /// The field is spelled in lower case, unlike its neighbours, but the JSON key comes from
        /// the attribute, so the C# spelling matters only to code that reads the field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "dailyNews")]
        public Model.DailyNews dailyNews;

        [Newtonsoft.Json.JsonProperty(PropertyName = "repliedLetter")]
        public Model.ResponseLetter RepliedLetter;

        [Newtonsoft.Json.JsonProperty(PropertyName = "matchedLetter")]
        public Model.ResponseLetter MatchedLetter;

        [Newtonsoft.Json.JsonProperty(PropertyName = "rewards")]
        public Model.Rewards Rewards;
    }

    public struct ReportContentsRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string Type;

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string ID;
    }

    public struct GetLectureRankingRequestData
    {
        /// <summary>
        /// The ranking period is sent as whatever text the caller supplies, with no enum conversion
        /// here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "timeType")]
        public string TimeType;
    }

    public struct GetPlayerRankingResponseData
    {
        /// <summary>
        /// Player and lecture rankings share the "entries" key but differ in element type, so each
        /// reply must be deserialized into the struct that matches its call.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "entries")]
        public Model.ResponseRankingPlayer[] Entries;
    }

    public struct GetLectureRankingResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "entries")]
        public Model.ResponseRankingLecture[] Entries;
    }

    public struct StartDataTransferResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;

        /// <summary>
        /// If the reply lacks "code", Code stays null even when Success is true.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        public string Code;
    }

    public struct FinishDataTransferRequestData
    {
        /// <summary>
        /// Sends a code under the same "code" key that StartDataTransferResponseData reads.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        public string Code;
    }

    public struct FinishDataTransferResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;

        /// <summary>
        /// Reason stays null when the server sends none, so code that shows it must not assume it
        /// is set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "reason")]
        public string Reason;
    }

    public struct ConsumeHCRequestData
    {
        /// <summary>
        /// Quantity is an unbounded int, and no sign or range check happens in this struct.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "quantity")]
        public int Quantity;
    }

    public struct ConsumeHCResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct ApplyReceiptRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "receipt")]
        public string Receipt;
    }

    public struct ApplyReceiptResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct RegisterNotificationRequestData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "token")]
        public string Token;

        [Newtonsoft.Json.JsonProperty(PropertyName = "applicationARN")]
        public string ApplicationARN;
    }

    public struct RegisterNotificationResponseData
    {
        /// <summary>
        /// EndpointARN stays null if the reply lacks that key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "endpointARN")]
        public string EndpointARN;
    }

    /// <summary>
    /// Holds no fields, so an instance serializes to the empty JSON object {}; the same applies to
    /// the three empty request structs after it.
    /// </summary>
    public struct LoginRequestData
    {
    }

    public struct GetPlayerRankingRequestData
    {
    }

    public struct StartDataTransferRequestData
    {
    }

    public struct UnregisterNotificationRequestData
    {
    }

    public struct UnregisterNotificationResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct SetNicknameResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }

    public struct ReportContentsResponseData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        public bool Success;
    }
}

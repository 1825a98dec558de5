/*
 * Declares the model's enums. Every one except TutorialFlag takes implicit values from 0 upward in
 * declaration order, so inserting or reordering members shifts the numbers of the members after
 * it.
 */
namespace Model
{
    public enum CurrencyType
    {
        SC,
        HC
    }

    public enum TimeType
    {
        All,
        Weekly,
        Daily
    }

    public enum NewsType
    {
        Link,
        Review
    }

    public enum CigaretteType
    {
        Bad,
        Good
    }

    /// <summary>
    /// Each member owns one bit, from Letter = 1 up to Shop = 128, so several can be combined with
    /// | into one value; for example, Letter | Ranking = 9. There is no zero member and no [Flags]
    /// attribute, so a combined value prints as its number.
    /// </summary>
    public enum TutorialFlag
    {
        Letter = 1 << 0,
        Lecture = 1 << 1,
        GameShop = 1 << 2,
        Ranking = 1 << 3,
        Claim = 1 << 4,
        Profile = 1 << 5,
        Settings = 1 << 6,
        Shop = 1 << 7,
    }

    public enum ActionType
    {
        Idle,
        Smoke,
        NoLetter,
        MatchedLetterBird,
        MatchingLetterBird,
        RepliedLetterBird,
        AdsNews,
        News,
        ThrowCigarette,
        PokiPoki,
        Conversation,
        ClaimRewards,
        DailyNews,
        Story,
    }

    public enum LetterType
    {
        None,
        Matching,
        Matched,
        Replied,
        Claim,
    }

    public enum MatchingType
    {
        Letter,
        Lecture,
    }

    public enum SyncType
    {
        LectureIDList,
        LetterIDList,
        Notification,
        MatchLecture,
        DailyNews,
    }

    public enum EntityType
    {
        User,
        Lecture
    }

    public enum StoryActionType
    {
        Talk,
        Pokipoki,
        Smoke,
        ShowPhone,
        HidePhone,
        ShowErohon,
        HideErohon,
        Bird,
        Letter,
        ShowLetter,
        HideLetter,
        ShowHeadache,
        HideHeadache,
        Koukai,
    }
}

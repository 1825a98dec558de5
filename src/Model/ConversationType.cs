/*
 * Seven conversation kinds as an enum, valued 0 to 6 in declaration order.
 */
namespace Model
{
    public enum ConversationType
    {
        Random,
        RewardedAd,
        ForceAds,
        News,
        Tutorial,
        Welcome,
        Interstitial,
    }
}

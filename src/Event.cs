/*
 * Declares typed UnityEvent subclasses for game signals; three carry a payload: a Vector2 for
 * cigarette throws, Rewards, and a NewsItem.
 */
using UnityEngine;
using UnityEngine.Events;
using Model;

public class ThrowCigaretteEvent : UnityEvent<Vector2>
{

}

public class ErohonStartChargeEvent : UnityEvent
{

}

public class ErohonFinishChargeEvent : UnityEvent
{

}

public class LetterReadEvent : UnityEvent
{

}

public class RewardEvent : UnityEvent<Rewards>
{

}

public class ShowNewsEvent : UnityEvent<NewsItem>
{

}

public class ShowAdsNewsEvent : UnityEvent
{

}

/*
 * Holds the server-tuned settings the game models read (costs, sync and ad intervals, pool limits,
 * boost length) and maps experience points to levels through the LevelXPs threshold table.
 * GameModel and other models fetch it through ModelManager and read its fields directly. PoolCap
 * and PoolFillInterval keep their initial values because Update never assigns them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MessagePack;
using Network;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Model
{
  public class ConfigModel
  {
    public int Version;
    public int RequiredBinaryVersion;
    public bool MaintainanceMode;

    public int WriteLetterCost;
    public int CallBirdCost;
    public int SuperLikeCost;
    public int ClaimTime;
    public int ReplyXP;
    public int[] LevelXPs;
    public Dictionary<string, IAPItem> IAPItemList;
    public ConfigUpdatedEvent ConfigUpdated = new ConfigUpdatedEvent();
    public Dictionary<string, int> OjisanActions;
    public int PoolCap = 25;
    public int PoolFillInterval = 600;
    public int NewsInterval = 3600;
    public int AdsInterval = 600;
    public int RewardsInterval = 600;
    public int MatchLetterInterval = 30;
    public int NewsDelay = 600;
    public int AdsDelay = 600;
    public int RewardsDelay = 600;
    public int BoostDuration = 10;
    public int BootupInterstitialRate = 100;

    /// <summary>
    /// Overwrites each tuning value with the one in the server response. ConfigUpdated is fired
    /// last, so its handlers already see the full new set. ReplyXP, PoolCap and PoolFillInterval
    /// are not assigned here.
    /// </summary>
    public void Update(ResponseConfig config)
    {
      Version = config.Version;
      MaintainanceMode = config.MaintainanceMode;
      RequiredBinaryVersion = config.RequiredBinaryVersion;
      WriteLetterCost = config.WriteLetterCost;
      CallBirdCost = config.CallBirdCost;
      SuperLikeCost = config.SuperLikeCost;

      // This is an array reference assignment, so the model uses the same array object as the
      // response. GetLevel and LevelToXP fall back to fixed results while this is null.
      LevelXPs = config.LevelXPs;
      ClaimTime = config.ClaimTime;
      IAPItemList = config.IAPItemList;
      NewsInterval = config.NewsInterval;
      AdsInterval = config.AdsInterval;
      RewardsInterval = config.RewardsInterval;
      MatchLetterInterval = config.MatchLetterInterval;
      NewsDelay = config.NewsDelay;
      AdsDelay = config.AdsDelay;
      RewardsDelay = config.RewardsDelay;
      BoostDuration = config.BoostDuration;
      OjisanActions = config.OjisanActions;
      BootupInterstitialRate = config.BootupInterstitialRate;
      ConfigUpdated.Invoke();
    }

    /// <summary>
    /// Returns a 1-based level: the index of the first threshold above xp, plus one. With LevelXPs
    /// {100, 300, 600}, xp 250 stops at index 1 and gives 2. xp 700 passes every entry and gives 3,
    /// the table length, so the level is capped at the last entry. A null table gives 1 and an
    /// empty table gives 0.
    /// </summary>
    public int GetLevel(int xp)
    {
      if (LevelXPs == null)
      {
        return 1;
      }

      for (var i = 0; i < LevelXPs.Length; i++)
      {
        if (xp < LevelXPs[i])
        {
          return i + 1;
        }
      }
      return LevelXPs.Length;
    }

    /// <summary>
    /// Returns the threshold GetLevel compares at index level-1. With {100, 300, 600}, level 2
    /// gives 300, while level 3 or higher gives 600, the last entry. Level 0 or below, or a null
    /// table, gives 0.
    /// </summary>
    public int LevelToXP(int level)
    {
      if (LevelXPs == null)
      {
        return 0;
      }

      if (level <= 0)
      {
        return 0;
      }

      if (level >= LevelXPs.Length)
      {
        return LevelXPs[LevelXPs.Length - 1];
      }

      return LevelXPs[level - 1];
    }
  }
}

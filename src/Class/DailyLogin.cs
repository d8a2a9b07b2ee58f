/*
 * Holds the daily-login reward state read from a dictionary and decides whether today's reward can
 * be claimed. It then advances the streak and sends it through the game connection with the
 * caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyLogin : Singleton<DailyLogin>
{
    public enum DailyGift
    {
        Item_time = 0,
        Puzzle = 1,
    }

    //連續獎勵
    public int RewardCount;

    //最近一次玩遊戲日期
    public string Unix_LastRewardDate;
    public DateTime LastRewardDate;

    //今日日期
    public string Unix_Today;
    public DateTime Today;

    void Start ()
    {
		
	}

    /// <summary>
    /// Reads RewardCount and two Unix-second values. Each value becomes a DateTime by adding its
    /// seconds to 1970-01-01, and a last-reward value of 0 leaves LastRewardDate unchanged.
    /// </summary>
    public void Set(IDictionary incomeData)
    {
        RewardCount = Convert.ToInt32(incomeData["RewardCount"]);
        Unix_LastRewardDate = incomeData["LastRewardDate"].ToString();
        int lastRewardSeconds = Convert.ToInt32(incomeData["LastRewardDate"]);
        if (lastRewardSeconds != 0) LastRewardDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(lastRewardSeconds);

        Unix_Today = incomeData["Today"].ToString();
        int todaySeconds = Convert.ToInt32(incomeData["Today"]);
        Today = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(todaySeconds);
    }

    //檢查是否可領取
    public bool Check_Get_Reward()
    {
        if (Unix_LastRewardDate == "0") return true;

        // TotalDays is rounded by Convert.ToInt32, so a gap of 0.6 days counts as 1 and already
        // allows a claim.
        TimeSpan diffOfDates = Today - LastRewardDate;
        int dtDifferenceDay = Convert.ToInt32(diffOfDates.TotalDays);
        Debug.Log("dtDifferenceDay:" + dtDifferenceDay);

        if (dtDifferenceDay >= 1) return true;
        return false;
	}

    //領取前更新
    public void Update_Reward( Action<string> Callback)
    {
        // Keeps the streak within 1 to 7: a count of 7 wraps to 0, and the increment below makes
        // it 1.
        if (RewardCount == 7) RewardCount = 0;

        RewardCount++;

        Unix_LastRewardDate = Unix_Today;
        int todaySeconds = Convert.ToInt32(Unix_Today);
        LastRewardDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(todaySeconds);

        Rennerio.GameConnect.Instance.Update_QueryDailyInfo(GameManager.Instance.PlayerUID, RewardCount, Unix_Today, Callback);
    }

    //獲得道具時間
    public void QueryItme(Action<string> Callback)
    {
        Rennerio.GameConnect.Instance.QueryUserItme(GameManager.Instance.PlayerUID, Callback);
    }

}

/*
 * Calls GameManager's record methods and DailyLogin's reward methods directly, with no scene and
 * no server set up. Fresh resets the engine and points persistent data at a given or new folder
 * before taking the singleton, so each manager starts from that folder alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using UnityEngine;
using Xunit;

// GameManager's records and DailyLogin, reached as the game reaches them, with no server set up.
[Collection("Game")]
public class RecordsTests
{
    /// <summary>
    /// Two packs, free-1 with three map entries and free-2 with two. The entries are empty because
    /// only their number shapes the records.
    /// </summary>
    private static readonly IList Packs = (IList)((IDictionary)Json.Deserialize(
        "{\"Packs\":[{\"Name\":\"free-1\",\"Stages\":[{\"StageMap\":{\"Map\":[{},{},{}]}}]},{\"Name\":\"free-2\",\"Stages\":[{\"StageMap\":{\"Map\":[{},{}]}}]}]}"))["Packs"];

    /// <summary>
    /// The reset comes before the path change and the singleton lookup. Passing an earlier folder
    /// reopens its GameData.dat.
    /// </summary>
    private static GameManager Fresh(string data = null)
    {
        EngineHost.Reset();
        Application.persistentDataPath = data ?? Game.NewFolder();
        return Singleton<GameManager>.Instance;
    }

    private static GameData Level(GameManager manager, int level)
    {
        return manager.PlayerGameData.Find(d => d.Pack_Name == "free-1" && d.Level == level);
    }

    [Fact]
    public void InitializeMakesOneRecordAMapOfTheNamedPack()
    {
        GameManager manager = Fresh();
        manager.Initialize_GameData(Packs, "free-1");

        Assert.Equal(new[] { 1, 2, 3 }, manager.PlayerGameData.ConvertAll(d => d.Level));
        Assert.All(manager.PlayerGameData, d => Assert.Equal("free-1", d.Pack_Name));
        Assert.True(File.Exists(Application.persistentDataPath + "/GameData.dat"));
    }

    [Fact]
    public void WinsKeepTheBestStarsLifeAndTimeAndCountPassesPerMode()
    {
        GameManager manager = Fresh();
        manager.Initialize_GameData(Packs, "free-1");
        manager.TagName = "free-1";
        manager.GameLevel = "2";
        // Trace for level 2: easy wins of (2 stars, 3 hearts, 20) and then (1, 4, 10) keep the
        // best of each field, giving 2, 4 and 20. Time counts higher as better, and there are 2
        // passes out of 2 plays. The hard win (3, 5, 40) is counted on its own. Only it reached 3
        // stars, so only its first-3-star date is set to today, and the easy date stays empty.
        manager.Save_GameData(2, 3, 20f);
        manager.Save_GameData(1, 4, 10f);
        manager.CurrentModeStatus = GameManager.Mode_Status.HardMode;
        manager.Save_GameData(3, 5, 40f);

        GameData level = Level(manager, 2);
        Assert.Equal(new object[] { 2, 4, 20f, 2, 2, string.Empty }, new object[] { level.Level_Star, level.Level_BestLife, level.Level_BestTime, level.Level_Pass, level.Level_Total, level.First_3StarDate });
        Assert.Equal(new object[] { 3, 5, 40f, 1, 1 }, new object[] { level.H_Level_Star, level.H_Level_BestLife, level.H_Level_BestTime, level.H_Level_Pass, level.H_Level_Total });
        Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd"), level.H_First_3StarDate);
        Assert.Equal(0, Level(manager, 1).Level_Total);
    }

    [Fact]
    public void ALossCountsAFailInItsMode()
    {
        GameManager manager = Fresh();
        manager.Initialize_GameData(Packs, "free-1");
        manager.TagName = "free-1";
        manager.GameLevel = "1";
        // With no arguments the save records a loss. One easy loss and two hard losses give 1/1
        // and 2/2 fails over plays, and no passes.
        manager.Save_GameData();
        manager.CurrentModeStatus = GameManager.Mode_Status.HardMode;
        manager.Save_GameData();
        manager.Save_GameData();

        GameData level = Level(manager, 1);
        Assert.Equal(new[] { 1, 1, 0, 2, 2, 0 }, new[] { level.Level_Fail, level.Level_Total, level.Level_Pass, level.H_Level_Fail, level.H_Level_Total, level.H_Level_Pass });
    }

    [Fact]
    public void TheSavedRecordsAreReadBack()
    {
        GameManager manager = Fresh();
        manager.Initialize_GameData(Packs, "free-1");
        // 3 plus 2 maps make 5 records. A new manager on the same folder must read back identical
        // JSON and call the finished callback.
        manager.Initialize_GameData(Packs, "free-2");
        manager.TagName = "free-1";
        manager.GameLevel = "3";
        manager.Save_GameData(3, 4, 35.5f);
        string saved = JsonUtility.ToJson(new ListArrayToJson<GameData>(manager.PlayerGameData));

        GameManager next = Fresh(Application.persistentDataPath);
        bool loaded = false;
        next.Read_GameData(Packs, () => loaded = true);

        Assert.True(loaded);
        Assert.Equal(5, next.PlayerGameData.Count);
        Assert.Equal(saved, JsonUtility.ToJson(new ListArrayToJson<GameData>(next.PlayerGameData)));
    }

    private static DailyLogin Daily(long last, long today, int count)
    {
        Fresh();
        DailyLogin daily = Singleton<DailyLogin>.Instance;
        // The counts are given as long, the type MiniJSON gives whole numbers.
        daily.Set(new Dictionary<string, object> { { "RewardCount", (long)count }, { "LastRewardDate", last }, { "Today", today } });
        return daily;
    }

    [Fact]
    public void ARewardIsDueWhenNeverGivenOrGivenOnAnEarlierDay()
    {
        // 86400 is one day in seconds. Never rewarded (0) is due, rewarded today is not, and
        // rewarded one day before today is due.
        const long Today = 1796860800;
        Assert.True(Daily(0, Today, 0).Check_Get_Reward());
        Assert.False(Daily(Today, Today, 1).Check_Get_Reward());
        Assert.True(Daily(Today - 86400, Today, 1).Check_Get_Reward());
    }

    [Fact]
    public void TheRewardDayCountsToSevenThenStartsAgain()
    {
        // A count of 6 with yesterday's date rises to 7 and is no longer due. A second update
        // wraps the count to 1. Both calls answer "Error", since no server is set up, yet the
        // count still changes locally.
        DailyLogin daily = Daily(1796774400, 1796860800, 6);
        List<string> answers = new List<string>();
        daily.Update_Reward(answers.Add);
        Assert.Equal(7, daily.RewardCount);
        Assert.False(daily.Check_Get_Reward());
        daily.Update_Reward(answers.Add);
        Assert.Equal(1, daily.RewardCount);
        Assert.Equal(new[] { "Error", "Error" }, answers);
    }
}

/*
 * Drives start-up from a fresh or saved game through downloads, the title, sign-in and loading,
 * and also the Testing and IAP developer scenes. Each Game either starts empty or restarts from
 * another game's Data, and it can point at an unreachable server to force connection failures. The
 * download test changes the shared server content and undoes the change in a finally block, so
 * later tests see the original maps.
 */
using System;
using System.IO;
using System.Linq;
using PictureHunt.Server;
using UnityEngine;
using Xunit;

// Jobs 1 to 6, 27 and 28: start-up, loading, the title, the developer scenes.
[Collection("Game")]
public class StartTests
{
    /// <summary>
    /// Nothing is expected to answer at this address, so every request made with it fails.
    /// </summary>
    private const string NoServer = "http://127.0.0.1:1/PictureHunt/index.php";

    [Fact]
    public void AFirstStartDownloadsEverythingALaterOneOnlyWhatChanged()
    {
        Game first = new Game();
        Assert.Contains("scene: Title", first.Do("wait 15"));
        string folder = GameManager.Instance.DatafolderPath;
        // Every pack's first-stage maps give two paths each, a bundle and a JSON file, and a first
        // start must download all 48.
        string[] maps = Game.Server.Content.Packs.SelectMany(p => p.Stages[0].StageMap.Map).SelectMany(m => new[] { folder + "/" + m.BundlePath, folder + "/" + m.MapFileName }).ToArray();
        Assert.Equal(48, maps.Count(File.Exists));
        Assert.True(File.Exists(folder + "/ui") && File.Exists(folder + "/music"));
        DateTime old = new DateTime(2020, 1, 1);
        // Dating every map file in the past lets the test find which files a later start rewrote.
        foreach (string file in maps) File.SetLastWriteTime(file, old);

        // Raising the version of pack 1's third map, free-2_3, should make the next start download
        // only that map; the finally block lowers the version again.
        MapInfo raised = Game.Server.Content.Packs[1].Stages[0].StageMap.Map[2];
        raised.Version++;
        try
        {
            Game.WithASeventhMap(() => Assert.Contains("scene: Title", new Game(data: first.Data).Do("wait 10")));
        }
        finally
        {
            raised.Version--;
        }
        // Only the raised map's bundle and JSON get new write times, and the seventh map, which is
        // new, is downloaded as well.
        Assert.Equal(new[] { folder + "/free-2/free-2_3", folder + "/free-2_3.json" }, maps.Where(f => File.GetLastWriteTime(f) != old));
        Assert.True(File.Exists(folder + "/free-1/free-1_7") && File.Exists(folder + "/free-1_7.json"));
    }

    [Fact]
    public void WithNoServerTheStartSaysSoAndClosingItStartsAgain()
    {
        Game game = new Game(server: NoServer);
        // Closing the failure message restarts from the company logo through the loading scene.
        Assert.Contains("text Canvas/messagelayer/Text_Context: 網路連線失敗!\\n請檢查網路", game.Do("wait 5", "show"));
        Assert.Contains("scene: LoadingScene\nscene: CompanyLogo", game.Do("click messagelayer/Btn_Close", "wait 3"));
    }

    [Fact]
    public void TheLoadingBarFillsThenTheLevelLoadsWithItsErrorPointsAndMusic()
    {
        Game game = Game.OnStage();
        // One second into loading, the bar is part-filled; after 1.5 seconds more, the level has
        // loaded with six item records and the pack's music.
        Assert.Matches("slider Canvas/ProgressBar_Loading: 0.[3-6]", game.Do("click Btn_IntoStage", "click Btn_EnterGame[0]", "wait 1", "show"));
        Assert.Contains("scene: GamePlay", game.Do("wait 1.5"));
        Assert.Equal(6, GameManager.Instance.PlayingStageItemData.Count);
        Assert.Equal("free-1", GameManager.Instance.GamePlayingBGM.name);
    }

    [Fact]
    public void AGuestSignsUpWithTheFreePacksRecordsUploaded()
    {
        // Guest sign-up stores the UID, uploads records for the two free packs, and hides the
        // guest button.
        Game game = Game.Guest();
        string screen = game.Do("show");
        Assert.Contains("button Canvas/Btn_Start", screen);
        Assert.DoesNotContain("Btn_Guest_Login", screen);
        Assert.Equal(game.UID, PlayerPrefs.GetString("UID"));
        Assert.Equal(new[] { "free-1", "free-2" }, GameManager.Instance.PlayerGameData.Select(d => d.Pack_Name).Distinct());
        Assert.NotNull(Game.Server.Account(game.UID).PlayerData);
        Assert.Equal(2, GameManager.Instance.ShopPackInfo.Count);
    }

    [Fact]
    public void AReturningPlayerSignsInByItselfAndReadsTheRecordsBack()
    {
        Game first = Game.Guest();
        GameManager.Instance.TagName = "free-1";
        GameManager.Instance.GameLevel = "1";
        // A record saved for free-1 level 1 must come back from the server after a restart, as 2
        // stars among 12 records.
        GameManager.Instance.Save_GameData(2, 3, 40f);

        Game again = new Game(data: first.Data);
        Assert.Contains("button Canvas/Btn_Start", again.Do("wait 10", "show"));
        Assert.Equal(first.UID, again.UID);
        Assert.Equal(12, GameManager.Instance.PlayerGameData.Count);
        Assert.Equal(2, GameManager.Instance.PlayerGameData[0].Level_Star);
    }

    [Fact]
    public void AReturningPlayerWithNoServerIsToldTheConnectionFailed()
    {
        // Starting at the title with saved data but no server gives the sign-in connection error.
        Game offline = new Game("Title", Game.Guest().Data, NoServer);
        Assert.Contains("text Canvas/messageLayer/Text_Context: 連線錯誤！請檢查網路連線", offline.Do("wait 0.5", "show"));
    }

    [Fact]
    public void FacebookSignInBindsTheAccountToTheFacebookUser()
    {
        Game game = new Game();
        Assert.Contains("button Canvas/Btn_Start", game.Do("wait 15", "click Btn_Facebook_Login", "wait 1", "show"));
        Assert.StartsWith("fb-", GameManager.Instance.PlayerFBID);
        Assert.Equal(GameManager.Instance.PlayerFBID, Game.Server.Account(game.UID).FacebookID);
    }

    [Fact]
    public void ACancelledFacebookSignInIsSaid()
    {
        // The decline command makes the Facebook sign-in cancel, which leaves the sign-in button
        // in place.
        string screen = new Game().Do("wait 15", "decline", "click Btn_Facebook_Login", "wait 1", "show");
        Assert.Contains("text Canvas/messageLayer/Text_Context: 玩家取消登入", screen);
        Assert.Contains("button Canvas/Btn_Facebook_Login", screen);
    }

    [Fact]
    public void StartGoesToTheStageThroughTheLoadingScene()
    {
        Assert.Contains("scene: LoadingScene\nscene: Stage", Game.Guest().Do("click Btn_Start", "wait 3"));
    }

    [Fact]
    public void TestingSignsInTheSampleUidAtTheConfiguredServer()
    {
        Assert.Contains("{\"result\":{\"UID\":\"sample-uid-01\"", new Game("Testing").Log("wait 0.1"));
    }

    [Fact]
    public void EachIapButtonAsksTheStoreWhichAnswersUnpaid()
    {
        Game game = new Game("IAP");
        // The store answers each purchase as unpaid, so the log shows failures and no store
        // verification follows.
        string log = game.Log("wait 0.1", "click Btn_Puzzle01", "click Btn_Puzzle02", "click Btn_Puzzle03");
        Assert.Contains("Purchase failed: key01", log);
        Assert.Contains("Purchase failed: key03", log);
        Assert.DoesNotContain("Verify_Store", log);
    }
}

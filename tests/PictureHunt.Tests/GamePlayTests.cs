/*
 * Plays levels of free-1 through the player, in easy and challenge runs, and checks the printed
 * scene dump together with the state of Page_GamePlay, GameManager and the server account. Play
 * and Challenge bring a guest to the point where the clock runs. Differences and Misses are the
 * tap sequences that find a spot or miss one. The "wait" steps advance the engine so that scene
 * loads, countdowns and delayed panels have taken effect before the next check reads them.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 20 to 26: playing a level, and the rules they rest on.
[Collection("Game")]
public class GamePlayTests
{
    /// <summary>
    /// The five taps run in order from ErrorPoint1_Item to ErrorPoint5_Item, and the whole array
    /// finds every difference in the level.
    /// </summary>
    private static readonly string[] Differences = Enumerable.Range(1, 5).Select(i => "tap Picture_Top/ErrorPoint" + i + "_Item").ToArray();
    /// <summary>
    /// Each tap lands on the picture but away from every spot, so each one costs a heart. A level
    /// starts with 5 hearts, since one miss leaves 4 in the finding test, so the whole array uses
    /// them all up.
    /// </summary>
    private static readonly string[] Misses = Enumerable.Repeat("tap Picture_Top", 5).ToArray();

    /// <summary>
    /// The page is read on each use instead of being kept, so a check made after a replay or a
    /// scene load sees the instance that is current at that moment.
    /// </summary>
    private static Page_GamePlay Page { get { return Page_GamePlay.Instance; } }

    /// <summary>
    /// Appends more commands to a fixed list so that one Do call runs them all. For example,
    /// Then(Misses.Take(3), "wait 31") gives three misses followed by a 31-second wait.
    /// </summary>
    private static string[] Then(string[] commands, params string[] more)
    {
        return commands.Concat(more).ToArray();
    }

    // A guest playing level 1 of free-1 without an item, past the first-play guide, the countdown over.
    private static Game Play()
    {
        Game game = Game.OnStage();
        // The steps are: enter the stage, open level 1, wait for the scene, touch once to close
        // the first-play guide, cancel the item window so no item is used, then wait 3 seconds for
        // the countdown.
        game.Do("click Btn_IntoStage", "click Btn_EnterGame[0]", "wait 3.5", "touch 0 0", "click Btn_Cancel", "wait 3");
        return game;
    }

    // A guest with all hard stars of free-1, in its challenge run, the countdown over.
    private static Game Challenge()
    {
        // The six free-1 levels are saved at 3 stars in hard mode before the stage opens, which is
        // what makes the challenge run available.
        Game game = Game.OnStage(GameManager.Mode_Status.HardMode, "free-1", 6, 3);
        // Passes both challenge-mode notices, confirms the run, and waits 6 seconds for its
        // countdown.
        game.Do("click Btn_Image_ChMode01_OK", "click Btn_Image_ChMode02_OK", "click Btn_ChallengeModeYes", "wait 6");
        return game;
    }

    [Fact]
    public void TimeItemsAddTimeWhileTheyLast()
    {
        Game game = Game.Guest();
        // The item is granted on the server before the stage loads, so the count the game reads
        // when the item window opens is 1.
        Game.Server.Account(game.UID).Items[1] = 1;
        game.Do("click Btn_Start", "wait 4", "click dailypanel/Btn_exit", "click Btn_IntoStage", "click Btn_EnterGame[0]", "wait 3.5", "touch 0 0");
        Assert.Contains("text Canvas/Window_ItemPanel/Text_Amount: 數量 : 1", game.Do("show"));
        // Btn_TimeIII uses an item kind that is not held, so a message panel opens and no item is
        // spent.
        Assert.Contains("text Canvas/massagePanel/Text_Context: 道具數量不足", game.Do("click Btn_TimeIII", "click Btn_OK", "wait 0.1", "show"));

        // Btn_TimeII spends the one held item. The bar's maximum rises from 60 to 80, and the
        // count reaches 0 both in the game and on the server.
        game.Do("click massagePanel/Btn_Close", "click Btn_TimeII", "click Btn_OK", "wait 0.1");
        Assert.Equal(80f, Page.Slider_TimeBar.maxValue);
        Assert.Equal(0, GameManager.Instance.Item_Times[1]);
        Assert.Equal(0, Game.Server.Account(game.UID).Items[1]);

        // Replaying the level with no item left brings the maximum back to the plain 60 seconds.
        game.Do("wait 3", "click Btn_Pause", "click Btn_RePlay", "click Btn_Cancel");
        Assert.Equal(60f, Page.Slider_TimeBar.maxValue);
    }

    [Fact]
    public void FindingTheFiveDifferencesWinsWithTheRecordsKeptAndTheNextLevelOpen()
    {
        Game game = Play();
        // After half a second the first spot is marked found, the first seed shows its Self[1]
        // sprite, and every fill image on that spot is full.
        game.Do(Differences[0], "wait 0.5");
        Assert.True(Page.ErrorPoint_IsFind["ErrorPoint1_Item"]);
        Assert.Same(Page.Seeds[0].GetComponent<SeedsAnimation>().Self[1], Page.Seeds[0].sprite);
        Assert.All(Page.ErrorPoint_TB["ErrorPoint1_Item"], item => Assert.True(item.GetChild(0).GetComponent<Image>().fillAmount >= 1));
        game.Do("tap Picture_Top");
        Assert.Equal(4, Page.LifeCount);
        Assert.NotNull(GameObject.Find("Icon_Error(Clone)"));

        // The remaining four taps win the level. The third star reaches full scale because the win
        // came with 4 hearts and more than 30 seconds left.
        Assert.Contains("button Canvas/ResultPanel/WinScreen/WinButton_Next", game.Do(Then(Differences.Skip(1).ToArray(), "wait 3", "show")));
        Assert.Equal(1f, Page.ResultPanel.Star[2].transform.localScale.x);
        Assert.Equal(3, GameManager.Instance.PlayerGameData[0].Level_Star);
        // The same record text is written to GameData.dat and uploaded byte for byte as the
        // account's PlayerData.
        string saved = File.ReadAllText(game.Data + "/GameData.dat");
        Assert.Contains("\"Level_Star\":3", saved);
        Assert.Equal(saved, Encoding.UTF8.GetString(Game.Server.Account(game.UID).PlayerData));

        // A new run on the same data folder starts from the logo. Level 2's button on the stage
        // shows the saved win was read back. The line break makes the match stop exactly at the
        // button name.
        Game again = new Game(data: game.Data);
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[1]\n", again.Do("wait 10", "click Btn_Start", "wait 4", "click Btn_IntoStage", "show"));
        Assert.Equal(3, GameManager.Instance.PlayerGameData[0].Level_Star);
    }

    [Fact]
    public void AfterAWinNextReplayAndBackDoWhatTheySay()
    {
        Game game = Play();
        // Next loads GamePlay for level "2".
        Assert.Contains("scene: GamePlay", game.Do(Then(Differences, "wait 3", "click WinButton_Next", "wait 3")));
        Assert.Equal("2", GameManager.Instance.GameLevel);

        // Each new start passes the item window and the countdown before the next five taps.
        game.Do("click Btn_Cancel", "wait 3");
        // Replay reopens the item window and leaves no result panel behind.
        string replay = game.Do(Then(Differences, "wait 3", "click WinButton_Replay", "show"));
        Assert.Contains("button Canvas/Window_ItemPanel/Btn_OK", replay);
        Assert.DoesNotContain("ResultPanel", replay);
        game.Do("click Btn_Cancel", "wait 3");
        Assert.Contains("scene: Stage", game.Do(Then(Differences, "wait 3", "click WinButton_BackStage", "wait 3")));
    }

    [Fact]
    public void StarsCountOneForTheWinOneForThreeHeartsLeftOneForOverThirtySecondsLeft()
    {
        Game game = Play();
        // Trace: three misses leave 2 of 5 hearts, and waiting 31 seconds of 60 leaves 29, which
        // is not over 30. Only the win star counts, so the level records 1 star and the second
        // star stays at scale 0.
        game.Do(Then(Misses.Take(3).ToArray(), "wait 31"));
        game.Do(Then(Differences, "wait 3"));
        Assert.Equal(1, GameManager.Instance.PlayerGameData[0].Level_Star);
        Assert.Equal(0f, Page.ResultPanel.Star[1].transform.localScale.x);
    }

    [Fact]
    public void OutOfHeartsAKeyBuysAHeartBackButNoTime()
    {
        Game game = Play();
        // Five misses empty the hearts and open the panel that shows the 5 keys held.
        Assert.Contains("text Canvas/GameOverViewAdsPanel/Text_keyAmount: 5", game.Do(Then(Misses, "show")));
        float time = Page.Slider_TimeBar.value;
        game.Do("click Btn_Cost", "wait 0.1");
        // Spending a key gives back exactly 1 heart and leaves the time bar where it was. Currency
        // drops from 5 to 4, and play goes through a countdown before it resumes.
        Assert.Equal(new object[] { 1, 4, time, Page_GamePlay.Game_Status.CountDown }, new object[] { Page.LifeCount, GameManager.Instance.PlayerCurrency, Page.Slider_TimeBar.value, Page.CurrentStatus });
        Assert.False(Page.GameOverViewAdsPanel.gameObject.activeSelf);
        game.Do("wait 3");
        Assert.Equal(Page_GamePlay.Game_Status.Playing, Page.CurrentStatus);
    }

    [Fact]
    public void OutOfTimeAnAdBuysThirtySeconds()
    {
        Game game = Play();
        // Waiting 61 seconds runs past the 60-second limit. The ad restores 30 seconds, leaves all
        // 5 hearts, and restarts with a countdown.
        game.Do("wait 61");
        Assert.True(Page.GameOverViewAdsPanel.gameObject.activeSelf);
        game.Do("click Btn_Ads", "wait 0.1");
        Assert.Equal(new object[] { 30f, 5, Page_GamePlay.Game_Status.CountDown }, new object[] { Page.Slider_TimeBar.value, Page.LifeCount, Page.CurrentStatus });
    }

    [Fact]
    public void GivingUpShowsTheLossAndCountsIt()
    {
        Game game = Play();
        // Cancelling the out-of-hearts panel gives up the level. The lose screen opens and one
        // fail is recorded.
        Assert.Contains("button Canvas/ResultPanel/LoseScreen/LoseButton_BackStage", game.Do(Then(Misses, "click Btn_Cancel", "wait 1", "show")));
        Assert.Equal(1, GameManager.Instance.PlayerGameData[0].Level_Fail);
    }

    [Fact]
    public void PauseStopsTheClockThenPlaysOnRestartsOrLeaves()
    {
        Game game = Play();
        // One spot is found before pausing so that the replay can be shown to clear it.
        Assert.Contains("button Canvas/PausePanel/Btn_Continue", game.Do(Differences[0], "click Btn_Pause", "show"));
        float time = Page.Slider_TimeBar.value;
        // While paused, one second passes without the bar moving. After Continue it drops.
        game.Do("wait 1");
        Assert.Equal(time, Page.Slider_TimeBar.value);
        game.Do("click Btn_Continue", "wait 1");
        Assert.True(Page.Slider_TimeBar.value < time);

        // A replay from the pause panel reopens the item window and marks every spot as not found.
        game.Do("click Btn_Pause", "click Btn_RePlay");
        Assert.True(Page.Window_ItemPanel.activeSelf);
        Assert.DoesNotContain(true, Page.ErrorPoint_IsFind.Values);
        Assert.Contains("scene: Stage", game.Do("click Btn_Cancel", "wait 3", "click Btn_Pause", "click Btn_BackStage", "wait 3"));
    }

    [Fact]
    public void AHintCostsAKeyAndShowsTheDifferenceNotYetFound()
    {
        Game game = Play();
        // With four spots found, the hint panel shows the 5 keys held.
        Assert.Contains("text Canvas/getHintPanel/Content: 5", game.Do(Then(Differences.Take(4).ToArray(), "wait 0.5", "click Btn_Hint", "show")));
        // The key is charged on the server, where ChipA goes from 5 to 4. The one spot not yet
        // found, number 5, is filled to exactly 1, and play goes on.
        game.Do("click Btn_Cost", "wait 0.1");
        Assert.Equal(4, Game.Server.Account(game.UID).ChipA);
        Assert.All(Page.ErrorPoint_TB["ErrorPoint5_Item"], item => Assert.Equal(1f, item.GetChild(0).GetComponent<Image>().fillAmount));
        Assert.Equal(Page_GamePlay.Game_Status.Playing, Page.CurrentStatus);

        // Only the server's key count is set to 0, and the next hint is refused, so the charge is
        // settled against the server.
        Game.Server.Account(game.UID).ChipA = 0;
        Assert.Contains("text Canvas/massagePanel/Text_Context: 鑰匙不足", game.Do("click Btn_Hint", "click Btn_Cost", "wait 0.1", "show"));
    }

    [Fact]
    public void AChallengeRunsThroughEveryMapAndKeepsTheBestTotalTime()
    {
        Game game = Challenge();
        for (int map = 1; map < 6; map++)
        {
            // Each of the first five maps shows its number and how many remain. Map 2, for
            // example, says 2 passed and 4 to go.
            Assert.Contains("text Canvas/ResultPanel/Challenge_WinPanel/ContentText: 通過了第" + map + "關!還有" + (6 - map) + "關", game.Do(Then(Differences, "wait 1", "show")));
            game.Do("click Btn_ChallengeWinNext", "wait 6");
        }
        // The sixth win ends the run. The panel shows the total time with two decimals and a key
        // reward. That same total is kept on the server under "free-1".
        string end = game.Do(Then(Differences, "wait 3", "show"));
        Assert.Contains("text Canvas/ResultPanel/Challenge_WinPanel/ContentText: 挑戰模式一完美過關!", end);
        Assert.Matches("TimeText: 總消耗時間:[0-9]+\\.[0-9]{2}秒", end);
        Assert.Contains("text Canvas/massagePanel/Text_Context: 獲得鑰匙", end);
        Assert.Equal(GameManager.Instance.Challenge_GameTotalTime, Game.Server.Account(game.UID).Challenge["free-1"]);
        Assert.Equal(1f, Page.ResultPanel.ChallengeStar[2].transform.localScale.x);
        Assert.Contains("花費總時間", game.Do("click massagePanel/Btn_Close", "click Btn_ChallengeWinBackStage", "wait 3", "show"));
    }

    [Fact]
    public void AChallengeLossShowsTheTotalTimeAndAHintIsOnlyOnce()
    {
        Game game = Challenge();
        // The first hint of the run is bought. Asking again only shows the once-only message,
        // printed with its backslash-n as typed.
        game.Do("click Btn_Hint", "click Btn_Cost", "wait 0.1");
        Assert.Contains("已經使用過了!\\n不能再使用了", game.Do("click Btn_Hint", "show"));
        // After closing that message, five misses lose the run, and the lost panel still shows the
        // total time.
        Assert.Matches("TimeLostText: 總消耗時間:[0-9]+\\.[0-9]{2}秒", game.Do(Then(Then(new[] { "click massagePanel/Btn_Close", "wait 0.1" }, Misses), "wait 1", "show")));
    }

    [Fact]
    public void TheFirstPlayGuideClosesOnATouchAndOpensTheItemWindow()
    {
        Game game = Game.OnStage();
        game.Do("click Btn_IntoStage", "click Btn_EnterGame[0]", "wait 3.5");
        // The tap prompt is up once the scene has had 3.5 seconds.
        Assert.True(Page.Text_taps.activeInHierarchy);
        game.Do("touch 0 0");
        Assert.False(Page.NoviceTeachingPanel.activeSelf);
        Assert.True(Page.Window_ItemPanel.activeSelf);
        // The touch closes the guide, opens the item window and stores the FirstTimePlay
        // preference.
        Assert.True(PlayerPrefs.HasKey("FirstTimePlay"));
    }

    [Fact]
    public void TheFirstLossGuideLeadsThroughStageShopAdAndBackToALevel()
    {
        Game game = Play();
        // After the first loss, going back to the stage opens the first guide step, which points
        // at the shop.
        Assert.Contains("button Canvas/FailFlow_Object[0]/Button_Shop_help[0]", game.Do(Then(Misses, "click Btn_Cancel", "wait 1", "click LoseButton_BackStage", "wait 3", "show")));
        // Two Btn_AdVideo clicks inside the purchase panel lead to the reward question.
        Assert.Contains("button Canvas/PurchasePanel/AskHelpReword/Btn_WatchReward", game.Do("click Button_Shop_help[0]", "wait 3", "click Btn_Purchase", "click Btn_AdVideo", "click Btn_AdVideo", "show"));
        // Watching the reward raises the keys from 5 to 6 and sets the item counts to 2, 1 and 1.
        string watched = game.Do("click Btn_WatchReward", "wait 0.2", "show");
        Assert.Contains("text Canvas/messagepanel/Text_Context: 獲得鑰匙和時鐘！", watched);
        Assert.Contains("text Canvas/Player_CurrencyCount: 6", watched);
        Assert.Equal(new[] { 2, 1, 1 }, GameManager.Instance.Item_Times);
        Assert.Contains("button Canvas/FailFlow_Object[2]/Btn_Close_help", game.Do("click messagepanel/Btn_Close", "show"));
        Assert.Contains("button Canvas/FailFlow_Object[3]/Btn_Back_help", game.Do("click Btn_Close_help", "show"));
        // Back on the stage the guide continues at step 2. Entering a level shows the guide there,
        // and a touch ends the flow and opens the item window.
        game.Do("click Btn_Back_help", "wait 3", "click Btn_IntoStage");
        Assert.True(Page_Stage.Instance.FailFlow_Object[2].activeSelf);
        game.Do("click Btn_EnterGame[0]", "wait 4");
        Assert.True(Page.FailFlow_Object.activeSelf);
        game.Do("touch 0 0");
        Assert.False(GameManager.Instance.isFailFlow);
        Assert.True(Page.Window_ItemPanel.activeSelf);
    }

    [Fact]
    public void WinningTheLastFreeLevelWithoutTheBookLeadsToBuyingIt()
    {
        // Five free-1 levels are saved at 1 star. Entering Btn_EnterGame[2] after switching the
        // page right opens the pack's last level, and winning it starts the book flow.
        Game game = Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 5, 1);
        game.Do("click Btn_IntoStage", "click Btn_Switch_PagesRight", "click Btn_EnterGame[2]", "wait 3.5", "touch 0 0", "click Btn_Cancel", "wait 3");
        game.Do(Then(Differences, "wait 3"));
        Assert.True(GameManager.Instance.isDLCFlow);
        Assert.Contains("button Canvas/DLCFlow_Object[0]/Button_Shop_help[1]", game.Do("click WinButton_BackStage", "wait 3", "show"));
        // The book is bought through the guided shop, each guide step checked in turn.
        game.Do("click Button_Shop_help[1]", "wait 3", "click Prefab_Books(Clone)");
        Assert.True(Page_Shop.Instance.DLCFlow_Object[1].activeSelf);
        Assert.Contains("解鎖成功", game.Do("click Btn_Buy", "wait 0.2", "show"));
        game.Do("click messagepanel/Btn_Close");
        Assert.True(Page_Shop.Instance.DLCFlow_Object[2].activeSelf);
        Assert.Contains("button Canvas/DLCFlow_Object[1]/Btn_NextPage_Help", game.Do("click Btn_Back", "wait 3", "show"));
        // Two presses of the next-page help move to dlc1-1, end the flow and show that pack
        // unlocked.
        game.Do("click Btn_NextPage_Help", "click Btn_NextPage_Help");
        Assert.False(GameManager.Instance.isDLCFlow);
        Assert.Equal("dlc1-1", GameManager.Instance.TagName);
        Assert.False(Page_Stage.Instance.mPackLayer.is_CurrentPackLock);
    }
}

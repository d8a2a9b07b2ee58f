/*
 * Drives the stage scene end to end through the Game harness. Each test puts a player on the stage
 * with Game.OnStage, sends text commands through Do or Log, and checks the text they return,
 * GameManager state and the Game.Server records. A new Game built from game.Data starts again on
 * the same saved data, which is how the tests check what lasts across a restart. The Game
 * collection makes xUnit run these tests one at a time, since they share singletons such as
 * Page_Stage.Instance and GameManager.Instance.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 7 to 14: the stage, and the rules they rest on.
[Collection("Game")]
public class StageTests
{
    /// <summary>
    /// The getter reads Page_Stage.Instance on every use, so after a second Game.OnStage in the
    /// same test it returns the new stage's layer rather than the old one.
    /// </summary>
    private static PackLayer Packs { get { return Page_Stage.Instance.mPackLayer; } }

    [Fact]
    public void ANewDayAfterAServerRestartOpensTheDailyPanelWithItsRewardTheSameDayNone()
    {
        Game game = Game.OnStage(levels: 1, stars: 3);
        // On the first day only the first of the daily panel's confirm marks is on, and the first
        // item count is 1.
        Assert.Equal(new[] { true, false }, Page_Stage.Instance.dailypanel.GetComponent<DailyPanel>().confim.Take(2).Select(c => c.gameObject.activeSelf));
        Assert.Equal(new[] { 1, 0, 0 }, GameManager.Instance.Item_Times);

        // A restart on the same day shows no daily panel and gives no second reward.
        Assert.DoesNotContain("dailypanel", new Game(data: game.Data).Do("wait 10", "click Btn_Start", "wait 4", "show"));
        Assert.Equal(new[] { 1, 0, 0 }, GameManager.Instance.Item_Times);

        // The finally block puts the server's day back so the other tests in the collection still
        // see the original day.
        Game.RestartServer(Game.Day.AddDays(1));
        try
        {
            Game next = new Game(data: game.Data);
            // The new day's start must find its saved data; a "No File" log line would mean it
            // began again from nothing.
            Assert.DoesNotContain("No File", next.Log("wait 10", "click Btn_Start", "wait 4"));
            Assert.Contains("button Canvas/dailypanel/Btn_exit", next.Do("show"));
        }
        finally
        {
            Game.RestartServer(Game.Day);
        }
        // After the new day the stars from the first day are still there, two confirm marks are
        // on, and the first item count has gone from 1 to 2.
        Assert.Equal(3, GameManager.Instance.PlayerGameData.First(d => d.Pack_Name == "free-1" && d.Level == 1).Level_Star);
        Assert.Equal(new[] { true, true, false }, Page_Stage.Instance.dailypanel.GetComponent<DailyPanel>().confim.Take(3).Select(c => c.gameObject.activeSelf));
        Assert.Equal(new[] { 2, 0, 0 }, GameManager.Instance.Item_Times);
    }

    [Fact]
    public void TheBooksWrapAndALockedOneSaysWhatOpensIt()
    {
        Game game = Game.OnStage();
        // Four Next clicks from book 0 show books 1, 2 and 3 and then wrap to 0; one Back click
        // from 0 wraps to 3. The part of each title line after ": " is compared with the pack's
        // PageName.
        string[] titles = Enumerable.Range(0, 5).Select(i => game.Do(i < 4 ? "click Btn_NextPage" : "click Btn_BackPage", "show").Split('\n').First(l => l.Contains("text_Title"))).ToArray();
        Assert.Equal(new[] { 1, 2, 3, 0, 3 }.Select(i => Game.Server.Content.Packs[i].PageName), titles.Select(t => t.Substring(t.IndexOf(": ") + 2)));
        // Book 3 is locked, so entering it opens the buy-DLC window instead of the level list.
        Assert.Contains("button Canvas/BuyDLC_Window/Btn_GoBuyDLC", game.Do("click Btn_IntoStage", "show"));

        // Next wraps back to book 0, where hard mode is still closed because normal mode is not
        // finished.
        Assert.Contains("一般模式完成後，\\n進階模式將自動開放！", game.Do("click Btn_CloseBuyDLC", "click Btn_NextPage", "click Btn_Mode_Hard", "click Btn_IntoStage", "show"));
        // The 18 stars in the message match six hard levels at three stars each, the case that
        // opens the challenge further down.
        Assert.Contains("進階模式集滿18顆星\\n即會開啟挑戰模式！", game.Do("click messagepanel/Btn_Close", "click Btn_Mode_Challenge", "click Btn_IntoStage", "show"));
    }

    [Fact]
    public void PackLocksFollowTheMode()
    {
        // Five three-star easy levels leave the pack open, but they do not earn the all-star image
        // and they do not open hard mode.
        Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 5, 3);
        Assert.False(Packs.is_CurrentPackLock);
        Assert.False(Packs.Image_AllStar.gameObject.activeSelf);
        Packs.Btn_Mode_Hard.onClick.Invoke();
        Assert.True(Packs.LockImage.activeSelf);

        // The sixth level completes the pack, which shows the all-star image and opens hard mode.
        // Challenge stays locked, the next book is open in normal mode, and the one after it is
        // locked.
        Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 6, 3);
        Assert.True(Packs.Image_AllStar.gameObject.activeSelf);
        Packs.Btn_Mode_Hard.onClick.Invoke();
        Assert.False(Packs.is_CurrentPackLock);
        Packs.Btn_Mode_Challenge.onClick.Invoke();
        Assert.True(Packs.is_CurrentPackLock);
        Packs.Btn_NextPage.onClick.Invoke();
        Packs.Btn_Mode_Normal.onClick.Invoke();
        Assert.False(Packs.is_CurrentPackLock);
        Packs.Btn_NextPage.onClick.Invoke();
        Assert.True(Packs.is_CurrentPackLock);
    }

    [Fact]
    public void TheLevelListShowsThreeLevelsAPageEachOpenOnceTheOneBeforeHasAStar()
    {
        // One level with two stars opens the second level button but not the third, and it lights
        // two of the three top stars.
        Game game = Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 1, 2);
        string page = game.Do("click Btn_IntoStage", "show");
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[1]\n", page);
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[2] (off)", page);
        Assert.Contains("text Canvas/mStageLayer/Text_StageNumber[0]: 第一話", page);
        Assert.Equal(new[] { true, true, false }, StageLayer.Instance.Image_StarTop.Select(s => s.gameObject.activeSelf));
        Assert.False(StageLayer.Instance.Image_StarMid[0].gameObject.activeSelf);

        // The level list shows three levels a page, so index 2 on the second page is level 6.
        // Level 4 there is off because level 3 has no star.
        page = game.Do("click Btn_Switch_PagesRight", "show");
        Assert.Contains("text Canvas/mStageLayer/Text_StageNumber[2]: 第六話", page);
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[0] (off)", page);
        Assert.Contains("button Canvas/mPackLayer/Btn_IntoStage", game.Do("click Btn_BackPack", "show"));
    }

    [Fact]
    public void HardLevelsOpenOnHardStars()
    {
        // Easy stars do not count in hard mode: six one-star easy levels still leave hard level 2
        // closed.
        Game game = Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 6, 1);
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[1] (off)", game.Do("click Btn_Mode_Hard", "click Btn_IntoStage", "show"));
    }

    [Fact]
    public void ALevelButtonPlaysThatLevel()
    {
        // Button index 1 plays level "2", whose map file is named from the pack and the level
        // number.
        Game game = Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 1, 1);
        Assert.Contains("scene: LoadingScene\nscene: GamePlay", game.Do("click Btn_IntoStage", "click Btn_EnterGame[1]", "wait 3"));
        Assert.Equal("2", GameManager.Instance.GameLevel);
        Assert.Equal("free-1_2.json", GameManager.Instance.MapFileName);
    }

    [Fact]
    public void SettingsKeepTheVolumeAndShowTheCredits()
    {
        Game game = Game.OnStage();
        SetupPanel setup = Page_Stage.Instance.SetupPanel.GetComponent<SetupPanel>();
        // Setting the volume slider to 0 mutes the music player and shows the mute image.
        game.Do("click Btn_IntoFooterMenu", "click Button_Setting", "slide VolumeBar 0");
        Assert.True(setup.VolumeMuteImage.gameObject.activeSelf);
        Assert.Equal(0f, GameManager.Instance.MusicPlayer.volume);
        Assert.Contains("button Canvas/SetupPanel/Window_Cast/Btn_CloseCast", game.Do("click Btn_Cast", "show"));
        Assert.DoesNotContain("SetupPanel", game.Do("click Btn_CloseCast", "click Btn_Close", "show"));

        // A restart on the same data shows the volume still at 0 and the sound slider still at 1,
        // so both settings are saved.
        string next = new Game(data: game.Data).Do("wait 10", "click Btn_Start", "wait 4", "click Btn_IntoFooterMenu", "click Button_Setting", "wait 0.1", "show");
        Assert.Contains("slider Canvas/SetupPanel/VolumeBar: 0/1\nslider Canvas/SetupPanel/SoundBar: 1/1", next);
        Assert.Equal(0f, GameManager.Instance.MusicPlayer.volume);
    }

    [Fact]
    public void LinkingFacebookBindsTheAccountThenReloadsTheStage()
    {
        Game game = Game.OnStage();
        // The FB_USER_ID environment variable is the Facebook user that the link binds to the
        // server account.
        Assert.Contains("text Canvas/messagepanel/Text_Context: 已成功綁定帳號", game.Do("click Button_FB_out", "wait 0.5", "show"));
        Assert.Equal(Environment.GetEnvironmentVariable("FB_USER_ID"), Game.Server.Account(game.UID).FacebookID);
        // After the success message, closing it reloads the stage through the loading scene, and
        // the footer menu then offers posting.
        string stage = game.Do("click messagepanel/Btn_Close", "wait 3", "click Btn_IntoFooterMenu", "show");
        Assert.Contains("scene: LoadingScene\nscene: Stage", stage);
        Assert.Contains("button Canvas/FooterMenu/Background/Button_Post", stage);
    }

    [Fact]
    public void LinkingAFacebookUserBoundElsewhereTakesOverThatAccount()
    {
        Game first = Game.OnStage(GameManager.Mode_Status.EasyMode, "free-1", 1, 2);
        string uid = first.UID, facebook = Environment.GetEnvironmentVariable("FB_USER_ID");
        first.Do("click Button_FB_out", "wait 0.5");

        Game second = Game.OnStage();
        // The first game's Facebook ID is set again so the second player links the same Facebook
        // user.
        Environment.SetEnvironmentVariable("FB_USER_ID", facebook);
        Assert.Contains("已成功綁定帳號", second.Do("click Button_FB_out", "wait 0.5", "show"));
        // That link takes over the first account: the stored UID and the star record both come
        // from the first player.
        Assert.Equal(uid, PlayerPrefs.GetString("UID"));
        Assert.Equal(2, GameManager.Instance.PlayerGameData[0].Level_Star);
    }

    [Fact]
    public void ShareAndInviteEachGiveAKeyThenMustWait()
    {
        Game game = Game.OnStage();
        game.Do("click Button_FB_out", "wait 0.5", "click messagepanel/Btn_Close", "wait 3");
        // Sharing needs a linked account, hence the link and reload first. Each share or invite
        // adds one key, taking the count from 5 to 6 and then to 7, and then starts an 8-hour
        // wait.
        string shared = game.Do("click Button_Post_out", "type InputField_ShareMessage 好玩", "click Btn_Share", "wait 0.5", "show");
        Assert.Contains("text Canvas/messagepanel/Text_Context: 獲得一把鑰匙", shared);
        Assert.Contains("text Canvas/Text_Current_Currency: 6", shared);
        Assert.Contains("你還是8小時後再來吧！", game.Do("click messagepanel/Btn_Close", "click Button_Post_out", "show"));

        Assert.Contains("text Canvas/Text_Current_Currency: 7", game.Do("click messagepanel/Btn_Close", "click Button_Invite_out", "wait 0.5", "show"));
        Assert.Contains("你還是8小時後再來吧！", game.Do("click messagepanel/Btn_Close", "click Button_Invite_out", "show"));
        Assert.Equal(7, Game.Server.Account(game.UID).ChipA);
    }

    [Fact]
    public void TheShareAndInviteWaitCountsTheHoursLeft()
    {
        Game game = Game.OnStage();
        game.Do("click Button_FB_out", "wait 0.5", "click messagepanel/Btn_Close", "wait 3");
        // The waits are read from PlayerPrefs. A share 3 hours ago leaves 8 − 3 = 5 hours, while
        // an invite 9 hours ago is past its 8 hours and gives a key.
        PlayerPrefs.SetString("FB_ShareCD", DateTime.Now.AddHours(-3).ToString());
        PlayerPrefs.SetString("FB_InviteCD", DateTime.Now.AddHours(-9).ToString());
        Assert.Contains("你還是5小時後再來吧！", game.Do("click Button_Post_out", "show"));
        Assert.Contains("獲得一把鑰匙", game.Do("click messagepanel/Btn_Close", "click Button_Invite_out", "wait 0.5", "show"));
        PlayerPrefs.SetString("FB_ShareCD", DateTime.Now.AddDays(-1).ToString());
        // A share a day ago is well past the wait, so the share panel opens again.
        Assert.Contains("button Canvas/sharePanel/Btn_Share", game.Do("click messagepanel/Btn_Close", "click Button_Post_out", "show"));
    }

    [Fact]
    public void AchievementsShowWhatWasReported()
    {
        Game game = Game.OnStage();
        // Reporting free-1 level 2 with three stars fills both its clear and its three-star
        // achievements.
        iosGameCenter.Instance.Check_Achievement("free-1", 2, 20f, 3, 5, new string[0]);
        string log = game.Log("click Btn_IntoFooterMenu", "click Btn_Acihs");
        Assert.Contains("free-1_2 100%", log);
        Assert.Contains("free-1_2_3star 100%", log);
    }

    [Fact]
    public void FullHardStarsOpenTheChallengeThroughItsIntroWindows()
    {
        // Six hard levels at three stars give the 18 hard stars that open the challenge, which
        // first shows two intro windows and then the challenge window.
        Game game = Game.OnStage(GameManager.Mode_Status.HardMode, "free-1", 6, 3);
        game.Do("click Btn_Image_ChMode01_OK", "click Btn_Image_ChMode02_OK");
        Assert.Contains("button Canvas/Window_ChallengeMode/Btn_ChallengeModeYes", game.Do("show"));
        // The third mode button only says the mode is not yet open.
        Assert.Contains("未開放！\\n敬請期待", game.Do("click Btn_Modes[2]", "show"));
        Assert.DoesNotContain("Window_ChallengeMode", game.Do("click messagepanel/Btn_Close", "click Btn_ChallengeModeNo", "show"));

        // Entering and confirming starts the challenge mode with a 30-second time bar.
        Assert.Contains("scene: GamePlay", game.Do("click Btn_IntoStage", "click Btn_ChallengeModeYes", "wait 3"));
        Assert.Equal(GameManager.Mode_Status.ChallengeMode, GameManager.Instance.CurrentModeStatus);
        Assert.Equal(30f, Page_GamePlay.Instance.Slider_TimeBar.maxValue);
    }

    [Fact]
    public void EachPackNeedsTheHardStarsOfItsOwnMapsToOpenTheChallenge()
    {
        // Even with a seventh map loaded, free-2's own six three-star hard levels are enough to
        // show its challenge intro.
        Game.WithASeventhMap(() => Game.OnStage(GameManager.Mode_Status.HardMode, "free-2", 6, 3));
        Assert.True(Packs.Image_ChMode01.activeSelf);
        Assert.Equal("free-2", GameManager.Instance.TagName);
    }

    [Fact]
    public void APacksBestChallengeTimeIsShown()
    {
        Game game = Game.OnStage();
        // The best time is put on the server and the ChMode1 flag is set. The visit to the shop
        // and back then reloads the stage so that it reads them, showing 80.5 with two decimals.
        Rennerio.GameConnect.Instance.Update_Ch_Mode1(game.UID, "free-1", "80.5", s => { });
        PlayerPrefs.SetString("ChMode1", "result");
        Assert.Contains("text Canvas/C_SaveTime: 花費總時間80.50秒", game.Do("click Btn_Currency", "wait 3", "click Btn_Back", "wait 3", "click Btn_Mode_Challenge", "show"));
    }

    [Fact]
    public void TheShopButtonOpensTheShop()
    {
        Assert.Contains("scene: LoadingScene\nscene: shop", Game.OnStage().Do("click Button_Shop", "wait 3"));
    }
}

/*
 * Runs the shop scene with a guest who starts with 5 keys, entered from the stage, and checks the
 * printed dump against the server's shop content and the account. Shop brings a guest to the shop,
 * and Books reads the lock state of each shop entry in screen order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Jobs 15 to 19: the shop, and the rules they rest on.
[Collection("Game")]
public class ShopTests
{
    private static Game Shop()
    {
        Game game = Game.OnStage();
        game.Do("click Button_Shop", "wait 3");
        return game;
    }

    /// <summary>
    /// Takes the PuzzleClip of each child of the shop layer, in order, so index 0 is the first
    /// book.
    /// </summary>
    private static PuzzleClip[] Books { get { return Enumerable.Range(0, Page_Shop.Instance.Layer.childCount).Select(i => Page_Shop.Instance.Layer.GetChild(i).GetComponent<PuzzleClip>()).ToArray(); } }

    [Fact]
    public void EveryShopItemIsABookLockedUntilBought()
    {
        string shop = Shop().Do("show");
        // Entry names follow the server's ShopItem order. The second copy of the prefab prints
        // with "#2".
        Assert.Contains("text Canvas/Layer/Prefab_Books(Clone)/Text_Name: " + Game.Server.Content.ShopItem[0].PackName, shop);
        Assert.Contains("text Canvas/Layer/Prefab_Books(Clone)#2/Text_Name: " + Game.Server.Content.ShopItem[1].PackName, shop);
        Assert.All(Books, book => Assert.True(book.Lock.gameObject.activeSelf));
        Assert.False(Page_Shop.Instance.loadingPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ABookUnlocksForKeysAndItsPackOpensOnTheStage()
    {
        Game game = Shop();
        // The first book costs 3 keys. Buying it drops the keys from 5 to 2 and unlocks it.
        Assert.Contains("text Canvas/Window_AskPanel/Text_Ask: 是否花費3把鑰匙解鎖新書?", game.Do("click Prefab_Books(Clone)", "show"));
        string bought = game.Do("click Btn_Buy", "wait 0.2", "show");
        Assert.Contains("text Canvas/messagepanel/Text_Context: 解鎖成功", bought);
        Assert.Contains("text Canvas/Player_CurrencyCount: 2", bought);
        Assert.False(Books[0].Lock.gameObject.activeSelf);

        // With 2 keys left, the second book is refused, and closing both panels removes the
        // question.
        Assert.Contains("鑰匙不足", game.Do("click messagepanel/Btn_Close", "click Prefab_Books(Clone)#2", "click Btn_Buy", "wait 0.2", "show"));
        Assert.DoesNotContain("Window_AskPanel", game.Do("click messagepanel/Btn_Close", "click Window_AskPanel/Btn_Close", "show"));

        // Back on the stage, two next-page presses reach the bought pack dlc1-1, whose level 1 can
        // be entered.
        game.Do("click Btn_Back", "wait 3", "click Btn_NextPage", "click Btn_NextPage");
        Assert.Equal("dlc1-1", GameManager.Instance.TagName);
        Assert.Contains("button Canvas/mStageLayer/Btn_EnterGame[0]", game.Do("click Btn_IntoStage", "show"));
    }

    [Fact]
    public void ABookOwnedByTheRecordsOrByTheServerIsUnlocked()
    {
        Game game = Game.OnStage();
        // dlc1-2 is owned through local records and dlc1-1 through the server account. Both books
        // show unlocked, and six dlc1-1 records are made on entering the shop.
        GameManager.Instance.Initialize_GameData(GameManager.Instance.PackJson, "dlc1-2");
        Game.Server.Account(game.UID).Packs["dlc1-1"] = 1;
        game.Do("click Button_Shop", "wait 3");
        Assert.All(Books, book => Assert.False(book.Lock.gameObject.activeSelf));
        Assert.Equal(6, GameManager.Instance.PlayerGameData.Count(d => d.Pack_Name == "dlc1-1"));
    }

    [Fact]
    public void KeysBoughtInTheStoreAreNotPaid()
    {
        Game game = Shop();
        // Store purchases fail here. Keys stay at 5 both in the game and on the server.
        string answer = game.Do("click Btn_Purchase", "click Btn_Buy5", "show");
        Assert.Contains("text Canvas/messagepanel/Text_Context: 購買失敗！\\n請檢查網路連線", answer);
        Assert.Contains("text Canvas/Player_CurrencyCount: 5", answer);
        Assert.Contains("購買失敗！", game.Do("click messagepanel/Btn_Close", "click Btn_Buy15", "show"));
        Assert.Equal(5, Game.Server.Account(game.UID).ChipA);

        // Clearing the controller leads to the same failure, and the loading panel is hidden
        // again.
        IAP.Instance.mController = null;
        Assert.Contains("購買失敗！", game.Do("click messagepanel/Btn_Close", "click Btn_Buy10", "show"));
        Assert.False(Page_Shop.Instance.loadingPanel.gameObject.activeSelf);
    }

    [Fact]
    public void AnAdGivesAKeyUnlessNoneIsReady()
    {
        Game game = Shop();
        // A ready ad raises the keys from 5 to 6. With no ad ready, only the message appears.
        string answer = game.Do("click Btn_Purchase", "click Btn_AdVideo", "wait 0.2", "show");
        Assert.Contains("text Canvas/messagepanel/Text_Context: 獲得鑰匙！", answer);
        Assert.Contains("text Canvas/Player_CurrencyCount: 6", answer);
        Advertisement.Ready = false;
        Assert.Contains("今天已領完了!\\n明天再來吧", game.Do("click messagepanel/Btn_Close", "click Btn_AdVideo", "show"));
    }

    [Fact]
    public void BackGoesToTheStage()
    {
        // Back passes through LoadingScene before Stage, in that order.
        Assert.Contains("scene: LoadingScene\nscene: Stage", Shop().Do("click Btn_Back", "wait 3"));
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using PictureHunt.Server;
using UnityEngine;
using UnityEngine.Advertisements;

// Every test class is in this one collection: the engine is one per process, so they run one at a time, and
// when they are done the data folders go.
[Xunit.CollectionDefinition("Game")]
public sealed class Games : Xunit.ICollectionFixture<Games>, IDisposable
{
    public void Dispose()
    {
        // Recursive, so this also removes the server's folder and every folder made by NewFolder,
        // since all of them sit under Folder.
        Directory.Delete(Game.Folder, true);
    }
}

// One run of the player, as a user starts it, against the server stand-in started in-process on a free
// loopback port and a fresh folder of its own; each game gets a fresh data folder unless it is handed the one of an
// earlier run.
public sealed class Game
{
    public static readonly DateTime Day = new DateTime(2026, 12, 10);
    public static readonly string Folder = Directory.CreateTempSubdirectory("picturehunt").FullName;
    /// <summary>
    /// Static initializers run in the order written, so Folder must come before this line and
    /// Server after it; otherwise NewFolder would combine a null Folder.
    /// </summary>
    private static readonly string ServerData = NewFolder();

    /// <summary>
    /// Port 0 lets the system pick a free port; Server.Address then holds the real one, which
    /// RestartServer reuses.
    /// </summary>
    public static GameServer Server { get; private set; } = GameServer.Start("http://127.0.0.1:0", Day, ServerData);
    private readonly StringWriter output = new StringWriter();

    public Game(string scene = "CompanyLogo", string data = null, string server = null)
    {
        // Earlier tests change these shared fakes (ShopTests turns ads off), so every game starts
        // from the same state.
        Advertisement.Ready = true;
        Advertisement.Outcome = ShowResult.Finished;
        FB.CancelNext = false;
        // A new Facebook user per game, so linking makes a new binding unless a test sets an
        // earlier id back.
        Environment.SetEnvironmentVariable("FB_USER_ID", "fb-" + Guid.NewGuid().ToString("N"));
        Data = data ?? NewFolder();
        Player = new Player(server ?? Url, Data, output);
        EngineHost.LoadScene(scene);
    }

    // A fresh data folder, deleted with the others when the tests end.
    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName;
    }

    // The server stopped and started again, on the same port and folder, with that date.
    public static void RestartServer(DateTime today)
    {
        // The argument reads Address from the stopped server before Server is replaced, so the
        // port stays the same.
        Server.Stop();
        Server = GameServer.Start(Server.Address, today, ServerData);
    }

    public static string Url { get { return Server.Address + "/PictureHunt/index.php"; } }

    // While the action runs, the server's free-1 has a seventh map, as when a pack gets a new level.
    public static void WithASeventhMap(Action action)
    {
        // Packs[0].Stages[0] is taken to be free-1. The list is shared by every test, so it must
        // be put back.
        List<MapInfo> maps = Server.Content.Packs[0].Stages[0].StageMap.Map;
        maps.Add(new MapInfo { MapFileName = "free-1_7.json", BundlePath = "free-1/free-1_7", Version = 1, StageMapName = "新的一話" });
        try
        {
            action();
        }
        finally
        {
            // Index 6 is the added map only if free-1 had six maps before. Doing this in finally
            // restores the shared list even when the action fails.
            maps.RemoveAt(6);
        }
    }

    public string Data { get; private set; }

    public Player Player { get; private set; }

    public string UID { get { return GameManager.Instance.PlayerUID; } }

    // The commands, as typed into the player; what it printed.
    public string Do(params string[] commands)
    {
        // Cleared first so the result holds only what these commands printed.
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Player.Command(command);
        return output.ToString();
    }

    // What the game logged (Debug.Log) while the commands ran.
    public string Log(params string[] commands)
    {
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        // The game's log is read from Console.Error. The stream is restored in finally, so a
        // failing command does not leave later output captured.
        Console.SetError(log);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    // A first start up to the title, then a guest sign-up.
    public static Game Guest()
    {
        Game game = new Game();
        // The 15 seconds cover the logo and loading, up to the title.
        game.Do("wait 15", "click Btn_Guest_Login", "wait 1");
        return game;
    }

    // A guest on the stage, the daily panel closed; first, the records of levels 1 to levels of a pack are made
    // by the game's own save calls.
    public static Game OnStage(GameManager.Mode_Status mode = GameManager.Mode_Status.EasyMode, string pack = "free-1", int levels = 0, int stars = 0)
    {
        Game game = Guest();
        GameManager manager = GameManager.Instance;
        manager.TagName = pack;
        manager.CurrentModeStatus = mode;
        // With levels 0 the loop is skipped and no record is saved.
        for (int level = 1; level <= levels; level++)
        {
            manager.GameLevel = level.ToString();
            // Save_GameData writes the fields of the current mode, so hard records need HardMode
            // set here.
            manager.Save_GameData(stars, 5, 45f);
        }
        // The mode goes back to easy whatever was saved, so the stage opens the same way for every
        // caller.
        manager.CurrentModeStatus = GameManager.Mode_Status.EasyMode;
        game.Do("click Btn_Start", "wait 4", "click dailypanel/Btn_exit");
        return game;
    }
}

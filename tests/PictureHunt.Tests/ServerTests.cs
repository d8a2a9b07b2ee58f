/*
 * Calls GameConnect and GameManager against the in-process server with no scene loaded. Wait
 * starts a call whose callback stores the answer, then runs engine frames until the answer arrives
 * or 100 have passed, so a null result means no answer came. Fresh resets the engine and the data
 * folder and, unless told otherwise, points GameConnect at the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Rennerio;
using UnityEngine;
using Xunit;

// GameConnect and GameManager against the server stand-in, with no scene: frames run until the answer is in.
[Collection("Game")]
public class ServerTests
{
    /// <summary>
    /// Port 1 on loopback, where nothing listens, so every connection to it fails.
    /// </summary>
    private const string NoServer = "http://127.0.0.1:1/PictureHunt/index.php";

    private static void Fresh(bool setUp = true)
    {
        EngineHost.Reset();
        Application.persistentDataPath = Game.NewFolder();
        if (setUp) GameConnect.Instance.SetUp(Game.Url);
    }

    private static string Wait(Action<Action<string>> call)
    {
        string answer = null;
        call(s => answer = s);
        // Each frame runs the player's step, which lets pending requests finish. The loop stops at
        // 100 frames.
        for (int i = 0; answer == null && i < 100; i++) EngineHost.Frame(Player.Step);
        return answer;
    }

    private static List<GameData> Read(string uid)
    {
        // The pack list comes from the server. The records are then read for that uid, and the
        // callback ends the wait.
        IList packs = (IList)((IDictionary)Json.Deserialize(Wait(GameConnect.Instance.DownLoadGameDataList)))["Packs"];
        GameManager.Instance.PlayerUID = uid;
        Wait(done => GameManager.Instance.Read_GameData(packs, () => done("loaded")));
        return GameManager.Instance.PlayerGameData;
    }

    [Fact]
    public void ANewGuestsRecordsAreMadeUploadedAndReadBack()
    {
        Fresh();
        IDictionary login = (IDictionary)((IDictionary)Json.Deserialize(Wait(s => GameConnect.Instance.Login(null, null, null, null, s))))["result"];
        string uid = login["UID"].ToString();
        List<GameData> made = Read(uid);

        // A new guest gets one record per map of the two free packs, 12 in all, and they reach the
        // server account.
        Assert.Equal(12, made.Count);
        Assert.Equal(new[] { "free-1", "free-2" }, made.Select(d => d.Pack_Name).Distinct());
        Assert.NotNull(Game.Server.Account(uid).PlayerData);

        string saved = JsonUtility.ToJson(new ListArrayToJson<GameData>(made));
        // A second Fresh clears the local folder, so the second read must build its records from
        // the server's copy.
        Fresh();
        Assert.Equal(saved, JsonUtility.ToJson(new ListArrayToJson<GameData>(Read(uid))));
    }

    [Fact]
    public void AnUploadedFileIsKeptAsThePlayersData()
    {
        Fresh();
        string uid = Guid.NewGuid().ToString("N"), file = Application.persistentDataPath + "/GameData.dat";
        File.WriteAllText(file, "{\"data\":[]}");
        Wait(s => GameConnect.Instance.UploadFile(uid, file, s));
        Assert.Equal(File.ReadAllBytes(file), Game.Server.Account(uid).PlayerData);
    }

    [Fact]
    public void AFailedDownloadSaysSoAndLeavesTheFileItWouldReplace()
    {
        string file = null;
        // A server that says the player's data is kept at an address where nothing answers.
        using (WebApplication elsewhere = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" }))
        {
            elsewhere.Run(context => context.Response.WriteAsync("{\"result\":true,\"URL\":\"" + NoServer + "\"}"));
            elsewhere.Start();
            // There are two ways to fail: the address itself does not answer, or a working server
            // redirects to such an address. Both answer "ErrorC" and leave the existing file as it
            // was.
            foreach (string server in new[] { NoServer, elsewhere.Urls.First() + "/index.php" })
            {
                Fresh(false);
                GameConnect.Instance.SetUp(server);
                file = Application.persistentDataPath + "/GameData.dat";
                File.WriteAllText(file, "kept");
                Assert.Equal("ErrorC", Wait(s => GameConnect.Instance.DownLoadPlayerData("uid", file, s)));
                Assert.Equal("kept", File.ReadAllText(file));
            }
        }

        string failed = null;
        // The bundle download gets no answer within the frames. Its timeout callback runs instead,
        // and the file is still untouched.
        Assert.Null(Wait(s => GameConnect.Instance.DownLoadAssetBundle(new List<string> { NoServer }, new List<string> { file }, null, s, null, () => failed = "timeout")));
        Assert.Equal("timeout", failed);
        Assert.Equal("kept", File.ReadAllText(file));
    }

    [Fact]
    public void WithoutAServerAddressEveryCallAnswersError()
    {
        // Skipping SetUp leaves no address, and each call still answers through its callback.
        Fresh(false);
        Assert.Equal("Error", Wait(s => GameConnect.Instance.Login(null, null, null, null, s)));
        Assert.Equal("Error", Wait(s => GameConnect.Instance.Download_Shop(s)));
    }
}

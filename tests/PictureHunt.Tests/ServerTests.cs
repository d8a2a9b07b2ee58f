using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Rennerio;
using UnityEngine;
using Xunit;

// GameConnect and GameManager against the server stand-in, with no scene: frames run until the answer is in.
[Collection("Game")]
public class ServerTests
{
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
        for (int i = 0; answer == null && i < 100; i++) EngineHost.Frame(Player.Step);
        return answer;
    }

    private static List<GameData> Read(string uid)
    {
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

        Assert.Equal(12, made.Count);
        Assert.Equal(new[] { "free-1", "free-2" }, made.Select(d => d.Pack_Name).Distinct());
        Assert.NotNull(Game.Server.Account(uid).PlayerData);

        string saved = JsonUtility.ToJson(new ListArrayToJson<GameData>(made));
        Fresh();
        Assert.Equal(saved, JsonUtility.ToJson(new ListArrayToJson<GameData>(Read(uid))));
    }

    [Fact]
    public void WithoutAServerAddressEveryCallAnswersError()
    {
        Fresh(false);
        Assert.Equal("Error", Wait(s => GameConnect.Instance.Login(null, null, null, null, s)));
        Assert.Equal("Error", Wait(s => GameConnect.Instance.Download_Shop(s)));
    }
}

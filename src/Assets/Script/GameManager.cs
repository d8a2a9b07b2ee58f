/*
 * Holds the player's identity, the chosen pack, level and mode, and the per-level progress records
 * in a shared singleton that other screens read and write. Read_GameData fills PlayerGameData in
 * one of two ways: it reads the downloaded save file, or, when the server reports no file, it
 * builds zeroed records for the free-1 and free-2 packs. The two Save_GameData overloads record a
 * win or a loss on the record that matches TagName and GameLevel. Seeding and both saves end in
 * WritData, which rewrites the local GameData.dat and then uploads it. LoadingSceneManager and the
 * gameplay panels fill and consume the stage fields here, such as MapFileName,
 * PlayingStageItemData, Item_Times and HintCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Facebook.MiniJSON;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
	//---------------------------------------------------------------
	[Header("Player Information")]
	//---------------------------------------------------------------
	public string PlayerUID;
	public string PlayerFBID;
    public string PlayerFBName;
    public string PlayerFBEmail;
    public int PlayerCurrency;
    public AudioSource MusicPlayer;
    /// <summary>
    /// Set in Awake to the platform download folder. LoadingSceneManager reads each level's map
    /// JSON from here.
    /// </summary>
    public string DatafolderPath;

	//---------------------------------------------------------------
	[Header("Current Stage Information")]
	//---------------------------------------------------------------
	//每次讀到的檔案
	public IList PackJson;
    //每次讀到的標籤名稱
    public string TagName;
    //當前遊戲層數

    public int StageNo;
    //每次讀到的標籤底下的關卡資訊

    public IList StageMap;
    //要下載的Bundle路徑

    public string LoadBundlePath;
    //要下載的Info檔名

    public string MapFileName;

    /// <summary>
    /// Level number kept as a string and counted from 1. Save_GameData and LoadingSceneManager
    /// parse it as an integer, so it must hold digits; for example "3" selects CurrentPlayStage[2].
    /// </summary>
    public string GameLevel;

    /// <summary>
    /// The "ErrorPoint" list that LoadingSceneManager reads from the current map JSON.
    /// </summary>
    public IList PlayingStageItemData;

    /// <summary>
    /// Assigned from the music bundle callback, which may not have run yet when the gameplay scene
    /// activates.
    /// </summary>
    public AudioClip GamePlayingBGM;

    public string[] ErrorName;


    public IList local_packs; //First_Choice_Pack local json

    public IList ShopPackInfo; //Shop_DLC json

    /// <summary>
    /// Owned counts of the three time items. ItemSelectPanel reads indexes 0, 1 and 2, so the array
    /// needs at least three entries.
    /// </summary>
    public int[] Item_Times; //玩家道具數量

    /// <summary>
    /// Map dictionaries for the chosen stage, indexed by level minus one. In challenge mode
    /// LoadingSceneManager replaces it with the matched pack's map list.
    /// </summary>
    public IList CurrentPlayStage;


    /// <summary>
    /// Number of maps in the challenge pack, set by LoadingSceneManager.
    /// </summary>
    public int StageMapcount;

    public bool isFailFlow;
    public bool isDLCFlow;

    public FailFlow CurrentFailFlow;
    public DLCFlow CurrentDLCFlow;



    public bool isReload;

	//---------------------------------------------------------------
	[Header("Server")]
	//---------------------------------------------------------------
	public string SeverURL = "http://203.0.113.10/PictureHunt/index.php";

    /// <summary>
    /// One record per pack and level. The Save_GameData overloads update only the first record
    /// whose Pack_Name and Level match.
    /// </summary>
    public List<GameData> PlayerGameData = new List<GameData>();

    public Mode_Status CurrentModeStatus;

    public Sellect_ChallengeMode CurrentChallengeMode;

    /// <summary>
    /// Raised from the upload callback in WritData, so it fires after the server replies, not when
    /// the local file is written.
    /// </summary>
    public static event Action Save_Finish;

    /// <summary>
    /// GetHintPanel increments this only in challenge mode, when a hint is bought.
    /// </summary>
    public int HintCount;
    /// <summary>
    /// Counted from 1 within the challenge pack's map list; LoadingSceneManager subtracts one
    /// before indexing.
    /// </summary>
    public int CurrentChallengeMode_Count;

    public float Challenge_GameTotalTime;
    public IList Challenge_Data;


    private void Awake() //初始化資料
    {
        Debug.Log("[GameManager] Awake : persistentDataPath : " + Application.persistentDataPath);
        // Builds the folder that downloaded map files are read from. It depends only on the
        // platform, so it is set here once.
        DatafolderPath = Application.persistentDataPath + "/Download/" + AssetBundles.Utility.GetPlatformName();
    }

    public void SetErrorName(string[] Errors)
    {
        // Allocates a new array and copies element by element, so later edits to the caller's
        // array do not change ErrorName. A null argument throws on Errors.Length.
        ErrorName = new string[Errors.Length];
        for (int i= 0; i < Errors.Length; i++)
        {
            ErrorName[i] = Errors[i];
        }
    }
    //初始化遊戲音樂
    public void InstanceAudioSource()
    {
        // Adds a new AudioSource on every call; calling this twice leaves two sources, with
        // MusicPlayer pointing at the newest.
        MusicPlayer = gameObject.AddComponent<AudioSource>();
        MusicPlayer.playOnAwake = false;
        // On first run this stores full volume, so the GetFloat below always finds a saved value.
        if (!PlayerPrefs.HasKey("Volume"))
        {
            PlayerPrefs.SetFloat("Volume", 1.0f); //Default
        }
        MusicPlayer.volume = PlayerPrefs.GetFloat("Volume");
    }
    //讀取玩家遊玩資料
    public void Read_GameData(IList list, Action finishLoad)
    {
        // The download reply chooses the path. "No File" means the server has no save, so fresh
        // records are built; any other reply is taken as success, and the local file at the same
        // path is parsed.
        Singleton<Rennerio.GameConnect>.Instance.DownLoadPlayerData(PlayerUID, Application.persistentDataPath + "/GameData" + ".dat", (string s) => {
            Debug.Log(s);
            if (s == "No File")
            {
                // Each Initialize_GameData call also runs WritData, so a new player causes two
                // writes and two uploads before finishLoad runs.
                Initialize_GameData(list, "free-1");
                Initialize_GameData(list, "free-2");
                finishLoad();
            }
            else
            {
                string json_text = Singleton<SL_JsonManager>.Instance.LoadJsonData(Application.persistentDataPath + "/GameData" + ".dat");
                Debug.Log("[texts] " + json_text);
                //讀取玩家遊戲資訊存檔
                IList IListJsonInfo = (Json.Deserialize(json_text) as IDictionary)["data"] as IList;

                foreach (IDictionary ImportGamedata in IListJsonInfo)
                {
                    GameData MyGameData = new GameData(
                        ImportGamedata["Pack_Name"].ToString(),
                        Convert.ToInt32(ImportGamedata["Stage_No"]),
                        Convert.ToInt32(ImportGamedata["Level"]),
                        Convert.ToInt32(ImportGamedata["Level_Star"]),
                        Convert.ToInt32(ImportGamedata["Level_Total"]),
                        Convert.ToInt32(ImportGamedata["Level_Pass"]),
                        Convert.ToInt32(ImportGamedata["Level_Fail"]),
                        Convert.ToInt32(ImportGamedata["Level_BestLife"]),
                        Convert.ToSingle(ImportGamedata["Level_BestTime"]),
                        ImportGamedata["First_3StarDate"].ToString(),
                        Convert.ToInt32(ImportGamedata["H_Level_Star"]),
                        Convert.ToInt32(ImportGamedata["H_Level_Total"]),
                        Convert.ToInt32(ImportGamedata["H_Level_Pass"]),
                        Convert.ToInt32(ImportGamedata["H_Level_Fail"]),
                        Convert.ToInt32(ImportGamedata["H_Level_BestLife"]),
                        Convert.ToSingle(ImportGamedata["H_Level_BestTime"]),
                        ImportGamedata["H_First_3StarDate"].ToString()
                    );
                    // Records are appended to whatever PlayerGameData already holds.
                    PlayerGameData.Add(MyGameData);
                }
                finishLoad();
            }

        });
    }
    //Free擺第一
    public void Initialize_GameData(IList list, string stage_name)
    {
        Debug.Log("[Initialize_GameData] stage_name " + stage_name);
        Debug.Log("list.Count " + list.Count);
        for (int index = 0; index < list.Count; index++)
        {
            IDictionary _pack = list[index] as IDictionary;
            IList _stages = _pack["Stages"] as IList;
            // Stages[0] is read before the name test. Every pack up to the match therefore needs a
            // non-empty Stages list.
            IDictionary dir_stage = _stages[0] as IDictionary;
            Debug.Log("[Initialize_GameData] packs[Name].ToString() " + _pack["Name"].ToString());
            if (_pack["Name"].ToString() == stage_name)
            {
                // Builds one zeroed record per map of the first stage, numbered from 1. For
                // example, a pack with 4 maps gets levels 1 to 4, all with stage number 1.
                IList _maps = (dir_stage["StageMap"] as IDictionary)["Map"] as IList;
                for (int i = 0; i < _maps.Count; i++)
                {
                    GameData data = new GameData(
                        _pack["Name"].ToString(), //Stage ID
                        1,  //stage_number
                        i + 1,   //Level
                        0,  //Level_Star
                        0,  //Level_Total
                        0,  //Level_Pass
                        0,  //Level_Fail
                        0,  //Level_BestLife
                        0,  //Level_BestTime
                        string.Empty,   //First_3StarDate
                        0, //H_Level_Star
                        0, //H_Level_Total
                        0, //H_Level_Pass
                        0, //H_Level_Fail
                        0, //H_Level_BestLife
                        0,  //H_Level_BestTime
                        string.Empty    //H_First_3StarDate
                    );
                    PlayerGameData.Add(data);
                }
                // Stops at the first pack with this name, so duplicate names seed records only
                // once.
                break;
            }
        }
        // Runs even when no pack matched, saving the list unchanged.
        WritData(); //第一次初始化
    }
    //通關
    public void Save_GameData(int starcount,int life,float time)
    {
        for (int i = 0; i < PlayerGameData.Count; i++)
        {
            // GameLevel is parsed on each pass of the loop; a non-numeric value throws before any
            // record is touched.
            int LevelNo = Convert.ToInt32(GameLevel);
            if (PlayerGameData[i].Pack_Name == TagName && PlayerGameData[i].Level == LevelNo) //Save_Data by Select World , Selected level
            {
                // Easy and hard results use separate field sets. In challenge mode the record is
                // left unchanged, but the save below still runs.
                if (CurrentModeStatus == Mode_Status.EasyMode) //Easy Mode
                {
                    if (PlayerGameData[i].Level_Star < starcount)
                    {
                        PlayerGameData[i].Level_Star = starcount;
                        // The date is stamped only when the star count rises to 3. Later 3-star
                        // clears do not raise it, so the first date is kept.
                        if (starcount == 3)
                        {
                            PlayerGameData[i].First_3StarDate =  System.DateTime.Today.ToString("yyyy/MM/dd");
                        }
                    }
                    if (PlayerGameData[i].Level_BestLife < life)
                    {
                        PlayerGameData[i].Level_BestLife = life;
                    }
                    if (PlayerGameData[i].Level_BestTime < time)
                    {
                        PlayerGameData[i].Level_BestTime = time;
                    }
                    // Total counts every attempt. For example, two wins and one loss give Total 3,
                    // Pass 2 and Fail 1.
                    PlayerGameData[i].Level_Total += 1;
                    PlayerGameData[i].Level_Pass += 1;
                }
                else if (CurrentModeStatus == Mode_Status.HardMode)
                {
                    if (PlayerGameData[i].H_Level_Star < starcount)
                    {
                        PlayerGameData[i].H_Level_Star = starcount;
                        if (starcount == 3)
                        {
                            PlayerGameData[i].H_First_3StarDate = System.DateTime.Today.ToString("yyyy/MM/dd");
                        }
                    }
                    if (PlayerGameData[i].H_Level_BestLife < life)
                    {
                        PlayerGameData[i].H_Level_BestLife = life;
                    }
                    if (PlayerGameData[i].H_Level_BestTime < time)
                    {
                        PlayerGameData[i].H_Level_BestTime = time;
                    }
                    PlayerGameData[i].H_Level_Total += 1;
                    PlayerGameData[i].H_Level_Pass += 1;
                }
                else
                {
                    Debug.Log("[GameManager]count:");
                }
                break;
            }

        }
        WritData();
    }
    /// <summary>
    /// Records a failed attempt for the current pack and level. Only the total and fail counters
    /// change, and challenge mode leaves the record untouched.
    /// </summary>
    public void Save_GameData()
    {
        for (int i = 0; i < PlayerGameData.Count; i++)
        {
            int LevelNo = Convert.ToInt32(GameLevel);
            if (PlayerGameData[i].Pack_Name == TagName && PlayerGameData[i].Level == LevelNo) //Save_Data by Select World , Selected level
            {
                if(CurrentModeStatus == Mode_Status.EasyMode) //Easy Mode
                {
                    PlayerGameData[i].Level_Total += 1;
                    PlayerGameData[i].Level_Fail += 1;
                }   
                else if (CurrentModeStatus == Mode_Status.HardMode)
                {
                    PlayerGameData[i].H_Level_Total += 1;
                    PlayerGameData[i].H_Level_Fail += 1;
                }

                
                break;
            }

        }
        WritData();
    }


    /// <summary>
    /// The JSON must be written to GameData.dat first, because the upload sends that file by its
    /// path.
    /// </summary>
    private void WritData()
    {
        //遊戲資訊傳送服務器
        var list = new ListArrayToJson<GameData>(PlayerGameData);
        Singleton<SL_JsonManager>.Instance.WriteJsonData(Application.persistentDataPath + "/GameData" + ".dat", list.ToJson());

        Singleton<Rennerio.GameConnect>.Instance.UploadPlayerData(
            PlayerUID,
            Application.persistentDataPath + "/GameData" + ".dat", (s) => {
                // Save_Finish fires whatever the upload reply is; the reply string is only logged.
                if (Save_Finish != null) Save_Finish();
                Debug.Log("[GameManager] UploadPlayerData: " + s);
            });
    }

    public enum FailFlow
    {
        LeaveGame = 0, //離開遊戲
        GotoShop = 1, //進商店
        ClickAddCurrency = 2, //進付費購入
        ClickFree = 3, //免費
        CloseMessage = 4, // 關掉提示性介面
        CloseAdsPanel = 5, //關掉廣告Panel
        BackStage = 6, //回關卡
        SelecetStage = 7, //選擇關卡
        SelectLevel = 8, //選擇地圖
        ShowHintPosition = 9 //顯示提示點
    }

    public enum DLCFlow
    {
        GotoShop = 0,
        SelectDLC = 1,
        ClickBuyStage = 2,
        Select_BuyDLC = 3,
        CloseMessage = 4,
        BackStage = 5,
        ClickNextStage = 6
    }


    /// <summary>
    /// ChallengeMode is the mode in which neither Save_GameData overload changes a record.
    /// </summary>
    public enum Mode_Status
    {
        EasyMode = 0,
        HardMode = 1,
        ChallengeMode = 2
    }

    /// <summary>
    /// Values are numbered from 1 rather than 0.
    /// </summary>
    public enum Sellect_ChallengeMode
    {
        One = 1,
        Twe = 2,
        Three = 3,
        Four = 4,
        Five = 5 
    }
}

/*
 * Stage-selection page for one pack, showing three maps per page. SetStageLayer finds the pack in
 * GameManager.PackJson whose Name equals TagName, keeps the Map list of its first stage as
 * StageInfo and draws page 1; StageInfo is null until then, and every button handler reads it.
 * ChangePage fills each slot with the map's background from its asset bundle, its episode label
 * and its name. It locks or unlocks each slot from the player's star records for the current mode.
 * An enter button stores the chosen level, map file and bundle path in GameManager and loads
 * LoadingScene with GamePlay as the target.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class StageLayer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the layer; a later instance replaces an earlier one.
    /// </summary>
    public static StageLayer Instance;
    public Image Background;
    public Image[] StageItem;
    public Button Btn_BackPack;
    public Image[] Button_Map;
    public Button[] Btn_EnterGame;
    public Text[] Text_StageNumber;
    /// <summary>
    /// Labels for map numbers 1–6; ChangePage indexes this by map number minus one, so only six
    /// maps have a label.
    /// </summary>
    string[] StageNumber = new string[6] { "第一話", "第二話", "第三話", "第四話", "第五話", "第六話" };

    public Image [] Image_Starbackground;
    public Image[] Image_StarTop;
    public Image[] Image_StarMid;
    public Image[] Image_StarButtom;

    [Header("Page Setting")]
    public int Current_Page;
    public int Total_Page;

    public Button Btn_Switch_PagesRight;
    public Button Btn_Switch_PagesLeft;

    public Text[] Content;
    public Image[] Image_Content_Background;
    public Image[] mask_image;

    public List<string> LoadBundle = new List<string>();
    /// <summary>
    /// 1-based map number shown in the top slot; the middle and bottom slots show Currentcount + 1
    /// and Currentcount + 2.
    /// </summary>
    public int Currentcount;
    private void Awake()
    {
        Instance = this;
    }

    private IList StageInfo;
    // Use this for initialization
    void Start()
    {
        Btn_BackPack.onClick.AddListener(onClick_Btn_BackPack);
        Btn_Switch_PagesRight.onClick.AddListener(onClick_Right);
        Btn_Switch_PagesLeft.onClick.AddListener(onClick_Left);
        Btn_EnterGame[0].onClick.AddListener(onClick_Btn_EnterGameTop);
        Btn_EnterGame[1].onClick.AddListener(onClick_Btn_EnterGameCenter);
        Btn_EnterGame[2].onClick.AddListener(onClick_Btn_EnterGameDown);
    }

    /// <summary>
    /// Returns to the pack layer by hiding this layer and the slot masks. It logs the keys held by
    /// UI_LoadAssetBundle, then unloads map bundles from the second StageInfo entry onward, using
    /// the same "/"-prefixed path that ChangePage loads with.
    /// </summary>
    public void onClick_Btn_BackPack() //關閉視窗
    {
        Page_Stage.Instance.SoundPlayer.Play();
        Page_Stage.Instance.mPackLayer.gameObject.SetActive(true);
        this.gameObject.SetActive(false);

        for (int i = 0; i < mask_image.Length; i++)
        {
            mask_image[i].gameObject.SetActive(false);
        }
        foreach (string k in Singleton<UI_LoadAssetBundle>.Instance.Memory_AssetBundle.Keys)
        {
            Debug.Log(k);
        }

        for (int i = 1; i < StageInfo.Count; i++)
        {
       
            Debug.Log(((IDictionary)StageInfo[i])["bundlePath"]);
            Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle("/" + ((IDictionary)StageInfo[i])["bundlePath"].ToString());
        }
        for (int i = 1; i < StageInfo.Count; i++)
        {

            Debug.Log(((IDictionary)StageInfo[i])["bundlePath"]);
            Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle("/" + ((IDictionary)StageInfo[i])["bundlePath"].ToString());
        }
    }

    public void onClick_Right()
    {
        Page_Stage.Instance.SoundPlayer.Play();
        // With Total_Page 2 and Current_Page 2, a right click only plays the sound.
        if (Current_Page == Total_Page)
        {
            return;
        }
        Current_Page++;
        ChangePage();
    }

    public void onClick_Left()
    {
        Page_Stage.Instance.SoundPlayer.Play();
        if (Current_Page == 1)
        {
            return;
        }
        Current_Page--;
        ChangePage();
    }

    /// <summary>
    /// The top slot's map is number Currentcount at StageInfo index Currentcount - 1; for example,
    /// page 2 gives Currentcount 4 and index 3.
    /// </summary>
    public void onClick_Btn_EnterGameTop()
    {
        // A fail flow still at SelectLevel advances to ShowHintPosition only from the top slot;
        // the other two slots leave it unchanged.
        if(Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.SelectLevel)
        {
            Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.ShowHintPosition;
        }

        // Calls UnloadAssetBundle for every map of the pack before the scene change.
        for (int i = 0; i < StageInfo.Count; i++)
        {

            Debug.Log(((IDictionary)StageInfo[i])["bundlePath"]);
            Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle(((IDictionary)StageInfo[i])["bundlePath"].ToString());
        }

        Page_Stage.Instance.SoundPlayer.Play();
        // GameLevel is the 1-based map number as text, and CurrentPlayStage receives the whole map
        // list of the pack.
        Singleton<GameManager>.Instance.GameLevel = Currentcount.ToString();
        Debug.Log(Singleton<GameManager>.Instance.GameLevel);
        Singleton<GameManager>.Instance.MapFileName = ((IDictionary)StageInfo[Currentcount - 1])["MapFileName"].ToString();
        Singleton<GameManager>.Instance.LoadBundlePath = ((IDictionary)StageInfo[Currentcount - 1])["bundlePath"].ToString();
        Singleton<GameManager>.Instance.CurrentPlayStage = StageInfo;
        LoadingSceneManager.TargetScene = "GamePlay";
        SceneManager.LoadScene("LoadingScene");
    }
    /// <summary>
    /// Same steps as the top slot for map Currentcount + 1 (index Currentcount), without touching
    /// the fail flow.
    /// </summary>
    public void onClick_Btn_EnterGameCenter()
    {

        for (int i = 0; i < StageInfo.Count; i++)
        {

            Debug.Log(((IDictionary)StageInfo[i])["bundlePath"]);
            Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle(((IDictionary)StageInfo[i])["bundlePath"].ToString());
        }

        Page_Stage.Instance.SoundPlayer.Play();
        Singleton<GameManager>.Instance.GameLevel = (Currentcount + 1).ToString();
        Debug.Log(Singleton<GameManager>.Instance.GameLevel);
        Singleton<GameManager>.Instance.MapFileName = ((IDictionary)StageInfo[(Currentcount + 1) - 1])["MapFileName"].ToString();
        Singleton<GameManager>.Instance.LoadBundlePath = ((IDictionary)StageInfo[(Currentcount + 1) - 1])["bundlePath"].ToString();
        Singleton<GameManager>.Instance.CurrentPlayStage = StageInfo;
        LoadingSceneManager.TargetScene = "GamePlay";
        SceneManager.LoadScene("LoadingScene");


    }
    /// <summary>
    /// Same steps for map Currentcount + 2 at index Currentcount + 1; on page 1 that is map 3 at
    /// index 2.
    /// </summary>
    public void onClick_Btn_EnterGameDown()
    {

        for (int i = 0; i < StageInfo.Count; i++)
        {

            Debug.Log(((IDictionary)StageInfo[i])["bundlePath"]);
            Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle(((IDictionary)StageInfo[i])["bundlePath"].ToString());
        }

        Page_Stage.Instance.SoundPlayer.Play();
        Singleton<GameManager>.Instance.GameLevel = (Currentcount + 2).ToString();
      Singleton<GameManager>.Instance.MapFileName = ((IDictionary)StageInfo[(Currentcount + 2) - 1])["MapFileName"].ToString();
        Singleton<GameManager>.Instance.LoadBundlePath = ((IDictionary)StageInfo[(Currentcount + 2) - 1])["bundlePath"].ToString();
        Singleton<GameManager>.Instance.CurrentPlayStage = StageInfo;
        Debug.Log(Singleton<GameManager>.Instance.GameLevel);
        LoadingSceneManager.TargetScene = "GamePlay";
        SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// StageInfo and the page counters are set only here, so this must run before the layer is
    /// used. If no pack name matches, StageInfo keeps its earlier value, which is null on a first
    /// call.
    /// </summary>
    public void SetStageLayer()
    {
        Debug.Log(Singleton<GameManager>.Instance.TagName);
        foreach (IDictionary info in Singleton<GameManager>.Instance.PackJson)
        {
            if (info["Name"].ToString() == Singleton<GameManager>.Instance.TagName)
            {
                // Only the first entry of Stages is read; its StageMap.Map list holds the maps
                // shown here, and its count is shared through StageMapcount.
                IList Stages = (IList)info["Stages"];
                IDictionary Stage1 = (IDictionary)Stages[0];
                IList Maps = (IList)((IDictionary)Stage1["StageMap"])["Map"];
                Singleton<GameManager>.Instance.StageMapcount = Maps.Count;
                StageInfo = Maps;
                break;
            }
        }
        // Integer division: 9 maps give 3 pages and 7 maps give 2.
        Total_Page = StageInfo.Count / 3;
        Debug.Log("[Total page] " + Total_Page);
        Current_Page = 1;
        ChangePage();
    }
    void ChangePage()
    {
        // Every star is cleared first because switchStarOpen only turns stars on.
        for(int i = 0; i < Image_StarTop.Length; i++)
        {
            Image_StarTop[i].gameObject.SetActive(false);
            Image_StarMid[i].gameObject.SetActive(false);
            Image_StarButtom[i].gameObject.SetActive(false);
        }
        // First map number of the page with three slots: page 1 gives 1, page 2 gives 4 and page 3
        // gives 7.
        Currentcount = ((Current_Page * Button_Map.Length) + 1) - Button_Map.Length;
        for (int i = 0; i < Button_Map.Length; i++) {

            Debug.Log( "[Currentcount] "+ (Currentcount + i));

            if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
            {
                // Collects this pack's records in PlayerGameData order. They are then indexed by
                // map number minus one, so the code expects one record per map, in map order.
                List<GameData> PackData = new List<GameData>();

                for (int index = 0; index < Singleton<GameManager>.Instance.PlayerGameData.Count; index++)
                {
                    if (Singleton<GameManager>.Instance.PlayerGameData[index].Pack_Name == Singleton<GameManager>.Instance.TagName)
                    {
                        PackData.Add(Singleton<GameManager>.Instance.PlayerGameData[index]);
                    }
                }

                Debug.Log(PackData[(Currentcount + i) - 1].Level);
                Debug.Log(PackData [(Currentcount + i) - 1].Level_Star);
                // A map other than level 1 stays locked while the record before it has no star;
                // otherwise it is enabled and shows its own stars. For example, map 5 checks
                // PackData[3], which is the record of map 4.
                if ( PackData[(Currentcount + i) - 1].Level != 1)
                {
                    if (PackData[((Currentcount + i) - 1) - 1].Level_Star <= 0)
                    {
                        Btn_EnterGame[i].interactable = false;
                    }
                    else
                    {
                        Btn_EnterGame[i].interactable = true;
                        switchStarOpen(i, PackData[(Currentcount + i) - 1].Level_Star);
                    }
                }
                else
                {
                    Btn_EnterGame[i].interactable = true;
                    switchStarOpen(i, PackData[(Currentcount + i) - 1].Level_Star);
                }
            }
            else if(Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
            {
                // Hard mode follows the same rule using H_Level_Star; in any other mode the
                // buttons keep their previous state and no stars show.
                List<GameData> PackData = new List<GameData>();

                for (int index = 0; index < Singleton<GameManager>.Instance.PlayerGameData.Count; index++)
                {
                    if (Singleton<GameManager>.Instance.PlayerGameData[index].Pack_Name == Singleton<GameManager>.Instance.TagName)
                    {
                        PackData.Add(Singleton<GameManager>.Instance.PlayerGameData[index]);
                    }
                }

                Debug.Log(PackData[(Currentcount + i) - 1].Level);
                Debug.Log(PackData[(Currentcount + i) - 1].H_Level_Star);
                if (PackData[(Currentcount + i) - 1].Level != 1)
                {
                    if (PackData[((Currentcount + i) - 1) - 1].H_Level_Star <= 0)
                    {
                        Btn_EnterGame[i].interactable = false;
                    }
                    else
                    {
                        Btn_EnterGame[i].interactable = true;
                        switchStarOpen(i, PackData[(Currentcount + i) - 1].H_Level_Star);
                    }
                }
                else
                {
                    Btn_EnterGame[i].interactable = true;
                    switchStarOpen(i, PackData[(Currentcount + i) - 1].H_Level_Star);
                }
            }
            
            Debug.Log("(((IDictionary)StageInfo[(Currentcount+j-1)])[bundlePath])" + ((IDictionary)StageInfo[(Currentcount + i) - 1])["bundlePath"]);
            // The bundle path gets a leading "/". The callback takes the bundle's "Background"
            // asset, makes a sprite covering the whole texture, and sets the slot's episode label
            // and StageMapName text.
            Singleton<LoadAssetBundle>.Instance.LoadBundle("/" + ((IDictionary)StageInfo[(Currentcount + i) - 1])["bundlePath"].ToString(), "Background", (UnityEngine.Object obj) =>
            {
                Texture2D background = obj as Texture2D;
                Button_Map[i].sprite = Sprite.Create(background, new Rect(0.0f, 0.0f, background.width, background.height), Vector2.zero);
                Text_StageNumber[i].text = StageNumber[(Currentcount + i) - 1];
                Content[i].text = ((IDictionary)StageInfo[(Currentcount + i) - 1])["StageMapName"].ToString();
            });


        }
       
    }

    /// <summary>
    /// Turns on the first starAmont star images in the row for slot 0, 1 or 2, and any other
    /// position does nothing. starAmont must not exceed the number of images in that row.
    /// </summary>
    void switchStarOpen(int position,int starAmont)
     {
        switch (position)
        {
            case 0:
                for(int i = 0;i < starAmont; i++)
                {
                        Image_StarTop[i].gameObject.SetActive(true);
                }

                break;
            case 1:
                for (int i = 0; i < starAmont; i++)
                {
                        Image_StarMid[i].gameObject.SetActive(true);
                }

                break;
            case 2:
                for (int i = 0; i < starAmont; i++)
                {
                        Image_StarButtom[i].gameObject.SetActive(true);
                }

                break;
        }
     }
 }

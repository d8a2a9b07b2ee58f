/*
 * Drives the pack-selection page, which shows one pack from GameManager.PackJson at a time.
 * Clicking a mode button or moving pages calls ChangeStages or one of the Check_Mode_* methods.
 * These recompute whether the pack is locked for the current mode from GameManager.PlayerGameData.
 * The result is stored in is_CurrentPackLock, and onClick_Btn_IntoStage reads that flag to decide
 * between entering the pack, opening the challenge window, or showing a purchase window or
 * message. The pack index lives in GameManager.StageNo, the pack name in GameManager.TagName, and
 * the mode in GameManager.CurrentModeStatus, so this layer shares all three with Page_Stage and
 * the other pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PackLayer : MonoBehaviour {

    /// <summary>
    /// Bundle path of the pack picture that is loaded now. It stays empty until the first
    /// ChangeStages call, so that call has no earlier bundle to unload.
    /// </summary>
    private string CurrentLoad_Page=string.Empty;

    public Image Backgrond;
    public Button Btn_Mode_Normal;
    public Sprite Image_Btn_Mode_Normal;
    public Sprite Image_Btn_Mode_Normal_Select;
    public Button Btn_Mode_Hard;
    public Sprite Image_Btn_Mode_Hard;
    public Sprite Image_Btn_Mode_Hard_Select;
    public Button Btn_Mode_Challenge;
    public Sprite Image_Btn_Mode_Challenge;
    public Sprite Image_Btn_Mode_Challenge_Select;
    public Button Btn_NextPage;
    public Button Btn_NextPage_Help;
    public Button Btn_BackPage;

    public Button Btn_IntoStage;
    public Button Btn_IntoStage_Book;

    public Image Image_Bookbackground;
    public Image Image_BookPicture;
    public Text text_Title;
    public Image Image_Description_Background;
    public Text text_Description;
    /// <summary>
    /// Set by the Check_Mode_* methods, and forced to false when the challenge tutorial opens in
    /// ChangeStages. onClick_Btn_IntoStage branches on it.
    /// </summary>
    public bool is_CurrentPackLock;
    public GameObject LockImage;
    public Image Locker;

    /// <summary>
    /// Number of maps in the first stage of the current pack, set in ChangeStages. The star checks
    /// treat mapcount * 3 as the full score, e.g. 6 maps need 18 stars.
    /// </summary>
    public int mapcount;

    public Image Image_AllStar;
    public Image Image_AllStar_Hard;

    public GameObject Image_ChMode01;
    public Button Btn_Image_ChMode01_OK;
    public GameObject Image_ChMode02;
    public Button Btn_Image_ChMode02_OK;
    public GameObject Image_ChMode03;

    void Start () {

        ///推出關卡畫面返回
        Btn_IntoStage.onClick.AddListener(onClick_Btn_IntoStage);
        // The book picture button and the enter button share one handler, so both behave the same.
        Btn_IntoStage_Book.onClick.AddListener(onClick_Btn_IntoStage);


        //選關卡畫面 選擇關卡
        Btn_NextPage.onClick.AddListener(OnClick_Btn_NextPage);
        // The help button advances the page the same way as the normal next button.
        Btn_NextPage_Help.onClick.AddListener(OnClick_Btn_NextPage);
        Btn_BackPage.onClick.AddListener(OnClick_Btn_BackPage);

        Btn_Mode_Normal.onClick.AddListener(OnClick_Btn_Mode_Normal);
        Btn_Mode_Hard.onClick.AddListener(OnClick_Btn_Mode_Hard);
        Btn_Mode_Challenge.onClick.AddListener(OnClick_Btn_Mode_Challenge);

        Btn_Image_ChMode01_OK.onClick.AddListener(Onclick_ChMode01_OK);
        Btn_Image_ChMode02_OK.onClick.AddListener(Onclick_ChMode02_OK);

    }
    /// <summary>
    ///  推出嗯選關卡畫面
    /// </summary>
    public void onClick_Btn_IntoStage()
    {
        // An unlocked pack opens the challenge window in challenge mode, and opens the stage list
        // in the other modes.
        if (is_CurrentPackLock == false)
        {
            if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
            {
                // Challenge mode always starts at challenge One, with the window's colour mode set
                // to 1, and returns before the fail-flow step below.
                GameManager.Instance.CurrentChallengeMode = GameManager.Sellect_ChallengeMode.One;
                Page_Stage.Instance.Window_ChallengeMode.CollorMode(1);
                Page_Stage.Instance.Window_ChallengeMode.gameObject.SetActive(true);
                return;
            }
            else
            {
                this.gameObject.SetActive(false);
                Page_Stage.Instance.mStageLayer.gameObject.SetActive(true);
                Page_Stage.Instance.mStageLayer.SetStageLayer();
            }
            // Advances the fail-flow tutorial from stage selection to level selection by swapping
            // which FailFlow_Object entry is visible.
            if(GameManager.Instance.isFailFlow)
            {
                if (GameManager.Instance.CurrentFailFlow == GameManager.FailFlow.SelecetStage)
                {
                    GameManager.Instance.CurrentFailFlow = GameManager.FailFlow.SelectLevel;
                    Page_Stage.Instance.FailFlow_Object[1].SetActive(false);
                    Page_Stage.Instance.FailFlow_Object[2].SetActive(true);
                }
            }
            return;
        }
        else
        {
            if(GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
            {
                // Every record that does not match TagName reopens the DLC window, but a later
                // match hides it again and shows the message instead. So the DLC window stays open
                // only when no record matches this pack.
                for (int i = 0; i < GameManager.Instance.PlayerGameData.Count; i++)
                {
                    if(GameManager.Instance.TagName == GameManager.Instance.PlayerGameData[i].Pack_Name)
                    {
                        Page_Stage.Instance.BuyDLC_Window.gameObject.SetActive(false);
                        Page_Stage.Instance.messagepanel.Text_Context.text = "一般模式完成後，\n進階模式將自動開放！";
                        Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
                        return;
                    }
                    else
                    {
                        Page_Stage.Instance.BuyDLC_Window.gameObject.SetActive(true);
                    }
                }
                
            }
            else if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
            { 
                Page_Stage.Instance.BuyDLC_Window.gameObject.SetActive(true);
            }
            else
            {
                // Any mode other than hard or easy lands here and gets a message about collecting
                // stars in advanced mode.
                Page_Stage.Instance.messagepanel.Text_Context.text = "進階模式集滿18顆星\n即會開啟挑戰模式！";
                Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
            }
            return;
        }
        
       
    }

    /// <summary>
    /// Applies the button sprites and lock check for the mode already stored in GameManager, then
    /// calls ChangeStages, which loads the pack at StageNo.
    /// </summary>
    public void SetUp_PackInfo()
    {
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
        {
            // The plain sprite marks the active mode and the "_Select" sprites go on the other two
            // buttons. This matches the mode click handlers.
            Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal;
            Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard_Select;
            Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge_Select;
            Check_Mode_PackisOpen();           
        }
        else if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
        {
            
            Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal_Select;
            Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard;
            Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge_Select;
            Check_Mode_HardisOpend();
            
        }
        else
        {
            Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal_Select;
            Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard_Select;
            Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge;
            Check_Mode_ChallengeOpen();
        }
        ChangeStages();
    }

    private void OnClick_Btn_Mode_Normal()
    {
        // Clicking the mode that is already active does nothing, so no lock check is repeated.
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
        {
            return;
        }
        GameManager.Instance.CurrentModeStatus = GameManager.Mode_Status.EasyMode;
        Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal;
        Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard_Select;
        Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge_Select;
        Check_Mode_PackisOpen();
        // Switching to this mode hides the C_SaveTime display, as page changes also do.
        Page_Stage.Instance.C_SaveTime.gameObject.SetActive(false);
    }
    private void OnClick_Btn_Mode_Hard()
    {
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
        {
            return;
        }
        GameManager.Instance.CurrentModeStatus = GameManager.Mode_Status.HardMode;
        Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal_Select;
        Btn_Mode_Hard.GetComponent<Image>(). sprite = Image_Btn_Mode_Hard;
        Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge_Select;
        Check_Mode_HardisOpend();
        Page_Stage.Instance.C_SaveTime.gameObject.SetActive(false);
    }
    private void OnClick_Btn_Mode_Challenge()
    {
        if(GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            return;
        }
        GameManager.Instance.CurrentModeStatus = GameManager.Mode_Status.ChallengeMode;
        Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal_Select;
        Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard_Select;
        Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge;
        // Challenge data is loaded only after the "ChMode1" key exists in PlayerPrefs.
        if (PlayerPrefs.HasKey("ChMode1"))
        {
            Page_Stage.Instance.ChallengeData();
        }
        Check_Mode_ChallengeOpen();
    }
    /// <summary>
    /// First tutorial step: switches to challenge mode, draws the buttons for it and moves on to
    /// the second tutorial image.
    /// </summary>
    private void Onclick_ChMode01_OK()
    {
        GameManager.Instance.CurrentModeStatus = GameManager.Mode_Status.ChallengeMode;
        Image_ChMode01.SetActive(false);
        Image_ChMode02.SetActive(true);
        Btn_Mode_Normal.GetComponent<Image>().sprite = Image_Btn_Mode_Normal_Select;
        Btn_Mode_Hard.GetComponent<Image>().sprite = Image_Btn_Mode_Hard_Select;
        Btn_Mode_Challenge.GetComponent<Image>().sprite = Image_Btn_Mode_Challenge;
    }
    /// <summary>
    /// Second tutorial step: picks challenge One, shows the third tutorial image and opens the
    /// challenge window.
    /// </summary>
    private void Onclick_ChMode02_OK()
    {
        GameManager.Instance.CurrentChallengeMode = GameManager.Sellect_ChallengeMode.One;
        Image_ChMode02.SetActive(false);
        Image_ChMode03.SetActive(true);
        Page_Stage.Instance.Window_ChallengeMode.gameObject.SetActive(true);
    }

    /// <summary>
    /// The pack counts as open in easy mode as soon as any PlayerGameData record carries its name.
    /// Earlier non-matching records set the lock, but the match clears it and stops the loop. With
    /// an empty list the lock state is left unchanged.
    /// </summary>
    private void Check_Mode_PackisOpen()
    {
        for (int i = 0; i < GameManager.Instance.PlayerGameData.Count; i++)
        {
            if(GameManager.Instance.TagName == GameManager.Instance.PlayerGameData[i].Pack_Name)
            {
                is_CurrentPackLock = false;
                LockImage.SetActive(false);
                break;
            }
            else
            {
                is_CurrentPackLock = true;
                LockImage.SetActive(true);
            }
        }
        Check_All_Stars();
    }
    /// <summary>
    /// Hard mode opens only when a record for this pack has a star above 0 and a Level equal to
    /// mapcount. With no record for this pack, the previous lock state stays.
    /// </summary>
    private void Check_Mode_HardisOpend()
    {
        for (int i = 0; i < GameManager.Instance.PlayerGameData.Count; i++)
        {
            if (GameManager.Instance.TagName == GameManager.Instance.PlayerGameData[i].Pack_Name)
            {
                if(GameManager.Instance.PlayerGameData[i].Level_Star > 0 && GameManager.Instance.PlayerGameData[i].Level == this.mapcount)                    
                {
                    is_CurrentPackLock = false;
                    LockImage.SetActive(false);
                    break;
                }
                else
                {
                    is_CurrentPackLock = true;
                    LockImage.SetActive(true);
                }
            }
        }
        Check_All_Stars();
    }
    private void Check_Mode_ChallengeOpen()
    {
        // Sums H_Level_Star over all records of this pack and unlocks once the running total
        // equals mapcount * 3. E.g. with 6 maps, records of 9 and 9 stars reach 18 on the second
        // record.
        int count = 0;
        for (int i = 0; i < GameManager.Instance.PlayerGameData.Count; i++)
        {
            if (GameManager.Instance.TagName == GameManager.Instance.PlayerGameData[i].Pack_Name)
            {
                count += GameManager.Instance.PlayerGameData[i].H_Level_Star;
                if (count == mapcount * 3)
                {
                    is_CurrentPackLock = false;
                    LockImage.SetActive(false);
                    break;
                }
                else
                {
                    is_CurrentPackLock = true;
                    LockImage.SetActive(true);
                }
            }
        }
        Check_All_Stars();
    }
    /// <summary>
    /// Returns true only while "ChMode1" is absent from PlayerPrefs and some pack has a full
    /// hard-mode star total. The first such pack in PackJson order becomes GameManager.TagName as a
    /// side effect.
    /// </summary>
    public bool Check_ChallengeIsOpen()
    {
        if(!PlayerPrefs.HasKey("ChMode1"))
        {
            bool isSelect = false;
            foreach (IDictionary pack in GameManager.Instance.PackJson)
            {
                int count = 0;
                // Map count is read from the first stage of each pack, the same way ChangeStages
                // sets mapcount.
                int packMapcount = ((IList)((IDictionary)((IDictionary)((IList)pack["Stages"])[0])["StageMap"])["Map"]).Count;
                for (int i = 0; i < GameManager.Instance.PlayerGameData.Count; i++)
                {
                    if (pack["Name"].ToString() == GameManager.Instance.PlayerGameData[i].Pack_Name)
                    {
                        count += GameManager.Instance.PlayerGameData[i].H_Level_Star;
                        if (count == packMapcount * 3)
                        {
                            GameManager.Instance.TagName = pack["Name"].ToString();
                            isSelect = true;
                            break;
                        }
                    }
                }
                // Stops at the first qualifying pack, so a later pack never overrides the selected
                // TagName.
                if (isSelect)
                {
                    break;
                }
            }
            return isSelect;
        }
        return false;
    }
    private void OnClick_Btn_NextPage()
    {
        GameManager.Instance.StageNo += 1;
        // During the DLC tutorial, reaching page 2 ends the flow and stores "DLCFlow" in
        // PlayerPrefs. This check runs before the wrap below, so with two packs the step from 1 to
        // 2 still ends the flow before StageNo wraps to 0.
        if (GameManager.Instance.isDLCFlow)
        {
            if (GameManager.Instance.StageNo == 2)
            {
                GameManager.Instance.isDLCFlow = false;
                Page_Stage.Instance.DLCFlow_Object[1].SetActive(false);
                PlayerPrefs.SetString("DLCFlow", "result");
            }

        }
        // Past the last pack, the page wraps around to the first.
        if (GameManager.Instance.StageNo > GameManager.Instance.PackJson.Count - 1)
        {
            GameManager.Instance.StageNo = 0;
        }
        ChangeStages();
        Page_Stage.Instance.C_SaveTime.gameObject.SetActive(false);
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            Page_Stage.Instance.ChallengeData();
        }
    }
   
    private void OnClick_Btn_BackPage()
    {
        GameManager.Instance.StageNo -= 1;
        // Before the first pack, the page wraps around to the last.
        if (GameManager.Instance.StageNo < 0)
        {
            GameManager.Instance.StageNo = GameManager.Instance.PackJson.Count - 1;
        }
        ChangeStages();
        Page_Stage.Instance.C_SaveTime.gameObject.SetActive(false);
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            Page_Stage.Instance.ChallengeData();
        }
    }
    private void ChangeStages()
    {
        // The loading panel is turned on and off within this one call, around the synchronous
        // steps. It is not tied to the bundle callback.
        Page_Stage.Instance.loadingPanel.gameObject.SetActive(true);
        IDictionary pack = (IDictionary)GameManager.Instance.PackJson[GameManager.Instance.StageNo];
        Debug.Log(pack["Name"].ToString());
        Debug.Log(pack["PageName"].ToString());
        Debug.Log(pack["PageTitle"].ToString());
        Debug.Log(pack["MapFileName"].ToString());
        // TagName must be set here, before the lock and star checks that follow, because those
        // checks compare record names with it.
        GameManager.Instance.TagName = pack["Name"].ToString();
        text_Title.text = pack["PageName"].ToString(); 
        text_Description.text = pack["PageTitle"].ToString();
        IList stages = (IList)pack["Stages"];
        IDictionary stage01 =(IDictionary)stages[0];

        IDictionary StageMap =(IDictionary)stage01["StageMap"];
        IList maps = (IList)StageMap["Map"];
        // Only the first stage's map list sets mapcount, and its first map supplies the bundle
        // path for the picture.
        mapcount = maps.Count;
        IDictionary map01 = (IDictionary)maps[0];
        string path = map01["bundlePath"].ToString();
        Debug.Log(path);
        //Load asset bundle
        if(CurrentLoad_Page != string.Empty)
        {
            // Unloads the previous pack's bundle before loading the new one. Both paths get a
            // leading "/".
            LoadAssetBundle.Instance.UnloadAssetBundle("/"+CurrentLoad_Page);
        }
        CurrentLoad_Page = path;
        LoadAssetBundle.Instance.LoadBundle("/"+path, "Background", (Object obj) =>
        {
            Texture2D texture = obj as Texture2D;
            // Wraps the loaded texture in a sprite covering the whole texture, with its pivot at
            // the bottom-left (Vector2.zero).
            Image_BookPicture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });
        // Easy-mode rules always run first. In hard or challenge mode the matching check then runs
        // and overwrites the lock state.
        Check_Mode_PackisOpen();
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
        {
            Check_Mode_HardisOpend();
        }
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            Check_Mode_ChallengeOpen();
        }
        Page_Stage.Instance.loadingPanel.gameObject.SetActive(false);
        // When the daily panel is hidden and a pack qualifies for challenge mode, this shows the
        // first challenge tutorial image and unlocks the pack. Check_ChallengeIsOpen may already
        // have changed TagName, even though the title text still shows the pack loaded above.
        if (!Page_Stage.Instance.dailypanel.gameObject.activeInHierarchy && Page_Stage.Instance.mPackLayer.Check_ChallengeIsOpen())
        {
            Page_Stage.Instance.mPackLayer.Image_ChMode01.SetActive(true);
            Page_Stage.Instance.mPackLayer.is_CurrentPackLock = false;
            Page_Stage.Instance.mPackLayer.LockImage.SetActive(false);
        }
    }

    /// <summary>
    /// Both full-star badges start hidden, so at most the badge for the current mode is shown after
    /// the total is checked.
    /// </summary>
    private void Check_All_Stars()
    {
        Image_AllStar.gameObject.SetActive(false);
        Image_AllStar_Hard.gameObject.SetActive(false);
        List<GameData> game_data_list = GameManager.Instance.PlayerGameData;
        int count = 0;
        for ( int i = 0 ; i < game_data_list.Count ;i++)
        {
            if( game_data_list[i].Pack_Name == GameManager.Instance.TagName )
            {
                // Easy mode adds Level_Star and hard mode adds H_Level_Star. Challenge mode adds
                // nothing, so its count stays 0.
                if(GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
                {
                    count = count + game_data_list[i].Level_Star;
                    Debug.Log("[Check_All_Stars]count:" + count);
                }
                else if( GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
                {
                    count = count + game_data_list[i].H_Level_Star;
                    Debug.Log("[Check_All_Stars]count:" + count);
                }
                else
                {
                    Debug.Log("[Check_All_Stars]count:" + count);
                }
            }
        }
        // E.g. with mapcount 6 and 18 stars, the easy or hard badge turns on. Challenge mode only
        // logs here.
        if( count == mapcount * 3)
        {
            if(GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.EasyMode)
            {
                Image_AllStar.gameObject.SetActive(true);
            }
            else if(GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode)
            {
                Image_AllStar_Hard.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("[Check_All_Stars]count:");
            }
                
        }
    }
}

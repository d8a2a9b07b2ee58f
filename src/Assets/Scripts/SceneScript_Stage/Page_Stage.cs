/*
 * Runs the stage-selection screen. In Awake it skins the UI with textures from the "/ui" asset
 * bundle, checks the daily login reward and asks the server for the player's challenge-mode times.
 * In Start it binds the buttons, shows any pending fail-flow or DLC-flow prompt, refreshes the
 * currency text and the Facebook bubble, and starts the click sound and the looping music. Server
 * and bundle results arrive through callbacks. These write either into the GameManager singleton
 * or straight into the child layers and panels. Every shop-type button leaves through LoadingScene
 * with "shop" as the target scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Rennerio;

/// <summary>
/// MonoBehaviour for the stage scene; the fields below are wired in the inspector, and the Header
/// attributes only group them there.
/// </summary>
public class Page_Stage : MonoBehaviour
{
    /// <summary>
    /// Static handle to the most recently awakened instance, assigned in Awake; other scripts can
    /// reach this page through it, such as to call ShowKey or ChallengeData.
    /// </summary>
    public static Page_Stage Instance;
    //基本設定
    public AudioSource SoundPlayer;
    //Header選單
    [Header("Chapter")]
    public Button Button_Shop;
    /// <summary>
    /// Extra shop buttons; only indices 0 and 1 are bound in Start and skinned in SetUI, so the
    /// array needs at least two entries.
    /// </summary>
    public Button[] Button_Shop_help;
    /// <summary>
    /// Opens the footer menu through onClick_IntoFooter; FooterMenu1 closes it again.
    /// </summary>
    public Button Btn_IntoFooterMenu;
    //盤格層
    [Header("Pack Layer")]
    public PackLayer mPackLayer;
    //菜單層
    public FooterMenu FooterMenu;
    /// <summary>
    /// Closing button for the footer; it hides FooterMenu.Background directly rather than going
    /// through a FooterMenu method.
    /// </summary>
    public Button FooterMenu1;
    //studentSelect Layer
    [Header("Stage Layer")]
    public StageLayer mStageLayer;
    //Setup Panel
    [Header("Setup Panel")]
    public GameObject SetupPanel;
    /// <summary>
    /// Daily reward panel; Awake shows or hides it depending on whether today's reward can be
    /// claimed, and SetUI skins its children through its DailyPanel component.
    /// </summary>
    public GameObject dailypanel;
    public LoadingLayer loadingPanel;
    public MassageLayer messagepanel;
    //Currency header
    [Header("Currency header")]
    public Image Image_CurrencyBackgrond;
    /// <summary>
    /// Currency button that also opens the shop; SetUI gives it a normal sprite ("buy_off") and a
    /// pressed sprite ("buy_on").
    /// </summary>
    public Button Btn_Currency;
    public Image Image_Icon_Currency;
    /// <summary>
    /// Shows GameManager.PlayerCurrency. It is written once in Start and is not refreshed elsewhere
    /// in this class.
    /// </summary>
    public Text Text_Current_Currency;
    //Share panel
    [Header("Share panel")]
    public SharePanel sharePanel;

    //失敗發生
    public GameObject[] FailFlow_Object;
    /// <summary>
    /// Prompts for the DLC flow: Start activates index 0 for the GotoShop step and index 1 for the
    /// ClickNextStage step; FailFlow_Object uses the same two-slot layout for the fail flow.
    /// </summary>
    public GameObject[] DLCFlow_Object;
    //DLC內容
    public GameObject BuyDLC_Window;
    /// <summary>
    /// Background image of the DLC purchase window, skinned from "Window_Ask"; the Yes button opens
    /// the shop and the No button hides BuyDLC_Window.
    /// </summary>
    public Image BuyDLC_Panel;
    public Button Btn_GoBuyDLC;
    public Button Btn_CloseBuyDLC;
    //FacebookKey提示
    public Image BubbleWindow;
    /// <summary>
    /// Key icon next to the Facebook bubble; it shares the "Icon_Key" sprite with the currency icon
    /// and the footer key icons.
    /// </summary>
    public Image Icon_Key;
    //挑戰模式
    public ChallengeMode Window_ChallengeMode;
    /// <summary>
    /// Shows the saved challenge time for the current stage; hidden in Awake and shown again only
    /// when ChallengeData finds a matching stage entry.
    /// </summary>
    public Text C_SaveTime;





    /// <summary>
    /// Awake runs before Start, so the singleton handle, the UI sprites, the daily item counts and
    /// the challenge-time request are all set up or in flight before Start binds buttons and reads
    /// GameManager flow state.
    /// </summary>
    void Awake()
    {
        Debug.Log(Application.persistentDataPath);
        // Publish this instance before anything else so that callbacks and other scripts can reach
        // the page.
        Instance = this;
        // Issues every texture request for this page; each one applies its sprite inside its own
        // callback.
        SetUI();


        //檢查是否領取獎勵
        if (Singleton<DailyLogin>.Instance.Check_Get_Reward())
        {
            // A reward can be claimed today: show the panel and let daily() both grant the reward
            // and refresh the item counts.
            dailypanel.SetActive(true);
            daily();
        }
        else
        {
            // Nothing to claim: keep the panel hidden and only query the current item counts so
            // that GameManager.Item_Times is still filled.
            dailypanel.SetActive(false);
            get_dailyItem();
        }

        // Hidden by default; ChallengeData re-enables it if the server data holds a time for the
        // current stage.
        C_SaveTime.gameObject.SetActive(false);
        //[  Query玩家排行的時間記錄  ]---------------------------------------------------------------
        Singleton<GameConnect>.Instance.Query_Ch_Mode1(Singleton<GameManager>.Instance.PlayerUID, delegate (string s)
        {
            Debug.Log("[Query_Ch_Mode1]s:" + s);
            // The reply is treated as a JSON array of dictionaries, each with at least "Stage" and
            // "PlayTime", and is stored on GameManager so that ChallengeData can read it later
            // too.
            Singleton<GameManager>.Instance.Challenge_Data = Json.Deserialize(s) as IList;
            // Only fill the time label now if the player is already in challenge mode; in other
            // modes the data is just kept for later.
            if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
            {
                ChallengeData();
            }
        });

    }



    /// <summary>
    /// Start relies on Awake having set Instance and started the asset and server requests;
    /// everything here works on state that GameManager carries across scenes.
    /// </summary>
    void Start()
    {
        //綁入按鈕
        Button_Shop.onClick.AddListener(onClick_Button_Shop);//開啟商店
        // Both help shop buttons, the DLC Yes button and the currency button all share the same
        // handler, so they all advance the fail/DLC flow the same way before leaving for the shop.
        Button_Shop_help[0].onClick.AddListener(onClick_Button_Shop);
        Button_Shop_help[1].onClick.AddListener(onClick_Button_Shop);
        Btn_GoBuyDLC.onClick.AddListener(onClick_Button_Shop);
        // Only hides the DLC window; it does not change the DLC flow step.
        Btn_CloseBuyDLC.onClick.AddListener(Close_BuyDLC);
        Btn_Currency.onClick.AddListener(onClick_Button_Shop);
        Btn_IntoFooterMenu.onClick.AddListener(onClick_IntoFooter);
        FooterMenu1.onClick.AddListener(onClick_CloseFooter);


        //更新貨幣顯示文字
        Text_Current_Currency.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString();//更新貨幣顯示文字

        //開啟DLC內容
        //-------------------------------------------------------------------
        if (Singleton<GameManager>.Instance.isFailFlow)
        {
            // Fail flow takes priority: if isFailFlow is set, the DLC flow is not looked at even
            // when isDLCFlow is also true.
            if (Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.GotoShop)
            {
                // Prompt for the GotoShop step; onClick_Button_Shop then moves the step on to
                // ClickAddCurrency.
                FailFlow_Object[0].SetActive(true);
            }
            else if (Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.SelecetStage)
            {
                // Prompt that leads the player to pick a stage. The step value is left unchanged
                // here.
                FailFlow_Object[1].SetActive(true);
            }
        }
        else if (Singleton<GameManager>.Instance.isDLCFlow)
        {
            // DLC flow is only checked when no fail flow is active.
            if (Singleton<GameManager>.Instance.CurrentDLCFlow == GameManager.DLCFlow.GotoShop)
            {
                DLCFlow_Object[0].SetActive(true);
                // The step is moved to SelectDLC as soon as the prompt is shown, so re-entering
                // this scene does not show the GotoShop prompt again.
                Singleton<GameManager>.Instance.CurrentDLCFlow = GameManager.DLCFlow.SelectDLC;
            }
            else if (Singleton<GameManager>.Instance.CurrentDLCFlow == GameManager.DLCFlow.ClickNextStage)
            {
                DLCFlow_Object[1].SetActive(true);
                // Resets the stage number to 0 while the player is guided to the next stage.
                Singleton<GameManager>.Instance.StageNo = 0;
            }
        }

        //[  顯示FacebookKey  ] 
        //-------------------------------------------------------------------
        ShowKey();



        //盤格層內設置
        mPackLayer.SetUp_PackInfo();

        //load Click
        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Click", delegate (UnityEngine.Object obj)
        {
            // The loaded asset is cast to AudioClip; if it is some other type, the cast yields
            // null and the click makes no sound.
            SoundPlayer.clip = obj as AudioClip;
        });
        // PlayerPrefs.GetFloat returns 0 when "Sound" has never been saved, so the click is silent
        // until a volume is stored.
        SoundPlayer.volume = PlayerPrefs.GetFloat("Sound");


        //load出場Music(Library == In Stage)
        Singleton<GameManager>.Instance.MusicPlayer.Stop();
        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Library", delegate (UnityEngine.Object obj)
        {
            // Swaps the shared GameManager music player's clip to the stage-screen track.
            Singleton<GameManager>.Instance.MusicPlayer.clip = obj as AudioClip;
        });
        // Loop is set and Play is called right after the load request, so the new track repeats
        // for as long as this scene is open.
        Singleton<GameManager>.Instance.MusicPlayer.loop = true;
        Singleton<GameManager>.Instance.MusicPlayer.Play();

    }

    // Set  (UI)紋理.
    //============================================================================================================================//
    void SetUI()
    {
        //Currency header 

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Base", delegate (UnityEngine.Object obj)
        {
            // Every callback in SetUI follows one pattern: cast the bundle asset to Texture2D and
            // wrap the whole texture in a sprite. The sprite's rect runs from (0,0) to
            // (width,height) and its pivot is Vector2.zero, the bottom-left corner.
            Texture2D texture = obj as Texture2D;
            // Background of the currency header.
            Image_CurrencyBackgrond.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });



        //---------------------------------------------------------------------------------------/
        //FooterMenu

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Achievement", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Achievements button in the footer menu.
            FooterMenu.Btn_Acihs.image.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Bubble_window", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // One sprite object is shared by the four footer bubbles and this page's own bubble;
            // indices 0 to 3 mean FooterMenu.BubbleWindow needs at least four entries.
            FooterMenu.BubbleWindow[0].sprite = mysprite;
            FooterMenu.BubbleWindow[1].sprite = mysprite;
            FooterMenu.BubbleWindow[2].sprite = mysprite;
            FooterMenu.BubbleWindow[3].sprite = mysprite;
            BubbleWindow.sprite = mysprite;

        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Key", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // The same key sprite is used for the currency icon, four footer key icons and the
            // bubble's key icon; FooterMenu.Icon_keys needs at least four entries.
            Image_Icon_Currency.sprite = mysprite;
            FooterMenu.Icon_keys[0].sprite = mysprite;
            FooterMenu.Icon_keys[1].sprite = mysprite;
            FooterMenu.Icon_keys[2].sprite = mysprite;
            FooterMenu.Icon_keys[3].sprite = mysprite;
            Icon_Key.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "buy_off", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Btn_Currency.image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "buy_on", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // A fresh SpriteState holds only pressedSprite; assigning it replaces the button's
            // whole sprite state, so any highlighted or disabled sprite set in the inspector is
            // cleared.
            SpriteState state = new SpriteState();
            state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            Btn_Currency.spriteState = state;
        });

        //--------------------------------------------------------------------------------------//
        //mPackLayer
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Background", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Backgrond.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Logo_Book", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Btn_IntoStage_Book.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Book_Background", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Image_Bookbackground.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Tab2", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Btn_IntoStage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_EasyMode_on", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite_on = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // The "on" sprite is both shown on the button now and kept in PackLayer, so PackLayer
            // can switch back to it later.
            mPackLayer.Btn_Mode_Normal.image.sprite = mysprite_on;
            mPackLayer.Image_Btn_Mode_Normal = mysprite_on;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_EasyMode_off", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // The "off" variant is only stored on PackLayer and not put on any button here.
            mPackLayer.Image_Btn_Mode_Normal_Select = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_HardMode_on", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite_on = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Sets the hard-mode sprite through GetComponent<Image>() and through Button.image,
            // then keeps it in PackLayer like the other mode buttons.
            mPackLayer.Btn_Mode_Hard.GetComponent<Image>().sprite = mysprite_on;
            mPackLayer.Btn_Mode_Hard.image.sprite = mysprite_on;
            mPackLayer.Image_Btn_Mode_Hard = mysprite_on;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_HardMode_off", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Image_Btn_Mode_Hard_Select = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_challenge_on", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite_on = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Challenge-mode button follows the same on/off storage scheme as the normal and hard
            // buttons.
            mPackLayer.Btn_Mode_Challenge.image.sprite = mysprite_on;
            mPackLayer.Image_Btn_Mode_Challenge = mysprite_on;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_challenge_off", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Image_Btn_Mode_Challenge_Select = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "lock_Pack", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // Lock image shown over packs.
            mPackLayer.Locker.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Stage_background", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mPackLayer.Image_Description_Background.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Next", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // One arrow sprite is shared by the pack page buttons and both stage page-switch
            // buttons.
            mPackLayer.Btn_NextPage.GetComponent<Image>().sprite = mysprite;
            mPackLayer.Btn_NextPage_Help.GetComponent<Image>().sprite = mysprite;
            mPackLayer.Btn_BackPage.GetComponent<Image>().sprite = mysprite;
            mStageLayer.Btn_Switch_PagesRight.GetComponent<Image>().sprite = mysprite;
            mStageLayer.Btn_Switch_PagesLeft.GetComponent<Image>().sprite = mysprite;
        });

        //--------------------------------------------------------------------------------------//
        //mStageLayer
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Back", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Back button from the stage layer to the pack layer.
            mStageLayer.Btn_BackPack.GetComponent<Image>().sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Layer_Background", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            mStageLayer.Background.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "DD01", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // Each stage tile gets its own Sprite.Create call on the same texture, so there is one
            // sprite object per tile.
            for (int i = 0; i < mStageLayer.StageItem.Length; i++)
            {
                mStageLayer.StageItem[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Star_Down", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            for (int i = 0; i < mStageLayer.Image_Starbackground.Length; i++)
            {
                // Empty-star background behind every star slot.
                mStageLayer.Image_Starbackground[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        });


        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Star_On", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // The filled-star sprite goes on every entry of the top, middle and bottom star
            // arrays, one shared sprite for all three rows.
            for (int i = 0; i < mStageLayer.Image_StarTop.Length; i++)
            {
                mStageLayer.Image_StarTop[i].sprite = mysprite;
            }
            for (int i = 0; i < mStageLayer.Image_StarMid.Length; i++)
            {
                mStageLayer.Image_StarMid[i].sprite = mysprite;
            }
            for (int i = 0; i < mStageLayer.Image_StarButtom.Length; i++)
            {
                mStageLayer.Image_StarButtom[i].sprite = mysprite;
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Storybackground", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            for (int i = 0; i < mStageLayer.Image_Content_Background.Length; i++)
            {
                // Story/content background for each entry of Image_Content_Background.
                mStageLayer.Image_Content_Background[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Shop", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // The main shop button and both help shop buttons share one sprite.
            Button_Shop.GetComponent<Image>().sprite = mysprite;
            Button_Shop_help[0].GetComponent<Image>().sprite = mysprite;
            Button_Shop_help[1].GetComponent<Image>().sprite = mysprite;
        });

        //--------------------------------------------------------------------------------------//
        //FooterMenu

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Windows_Footer", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // Background of the footer menu panel.
            FooterMenu.Icon_Menu.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Setting", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            FooterMenu.Button_Setting.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_CaptureShar", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Share/post button inside the footer and its copy outside it use one sprite.
            FooterMenu.Button_Post.GetComponent<Image>().sprite = mysprite;
            FooterMenu.Button_Post_out.image.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Invert", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Invite button inside the footer and its copy outside it use one sprite.
            FooterMenu.Button_Invite.GetComponent<Image>().sprite = mysprite;
            FooterMenu.Button_Invite_out.image.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_FB", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             // Facebook button inside the footer and its copy outside it use one sprite.
             FooterMenu.Btn_FB.GetComponent<Image>().sprite = mysprite;
             FooterMenu.Button_FB_out.image.sprite = mysprite;
         });

        //--------------------------------------------------------------------------------------//
        //SetupPanel

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Board", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // The board sprite backs both the setup window and the share window.
            SetupPanel.GetComponent<SetupPanel>().SetupWindows.sprite = mysprite;
            sharePanel.Window.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Volume", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // Music volume icon in the setup panel.
            SetupPanel.GetComponent<SetupPanel>().VolumeIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Sound", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // Sound-effect icon in the setup panel.
            SetupPanel.GetComponent<SetupPanel>().SoundIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Bar_Down", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            SetupPanel.GetComponent<SetupPanel>().VolumeBarBG.sprite = mysprite;
            // Both slider backgrounds (volume and sound) share one sprite.
            SetupPanel.GetComponent<SetupPanel>().SoundBarBG.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Bar", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            SetupPanel.GetComponent<SetupPanel>().VolumeBarFill.sprite = mysprite;
            // Both slider fills share one sprite.
            SetupPanel.GetComponent<SetupPanel>().SoundBarFill.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "MuteIcon", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            SetupPanel.GetComponent<SetupPanel>().VolumeMuteImage.sprite = mysprite;
            // Mute indicator for both sliders.
            SetupPanel.GetComponent<SetupPanel>().SoundMuteImage.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Knob", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            SetupPanel.GetComponent<SetupPanel>().VolumeHandle.sprite = mysprite;
            // Slider handle for both sliders.
            SetupPanel.GetComponent<SetupPanel>().SoundHandle.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Language", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            SetupPanel.GetComponent<SetupPanel>().LanguageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Close_N", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Normal close sprite is shared by the setup panel's two close buttons and the share
            // panel's close button.
            SetupPanel.GetComponent<SetupPanel>().Btn_Close.image.sprite = mysprite;
            SetupPanel.GetComponent<SetupPanel>().Btn_CloseCast.image.sprite = mysprite;
            sharePanel.Btn_Close.image.sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Close_P", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            SpriteState state = new SpriteState();
            state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Pressed close sprite for the same three buttons; as with every SpriteState here, it
            // replaces their whole sprite state.
            SetupPanel.GetComponent<SetupPanel>().Btn_Close.spriteState = state;
            SetupPanel.GetComponent<SetupPanel>().Btn_CloseCast.spriteState = state;
            sharePanel.Btn_Close.spriteState = state;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Common_Icon", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Background behind the language selector.
             SetupPanel.GetComponent<SetupPanel>().Language_Background.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Change_off", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             // Left and right language arrows share the normal sprite.
             SetupPanel.GetComponent<SetupPanel>().Btn_LanguageChangeRight.image.sprite = mysprite;
             SetupPanel.GetComponent<SetupPanel>().Btn_LanguageChangeLeft.image.sprite = mysprite;
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Change_on", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             SpriteState state = new SpriteState();
             state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             // Pressed sprite for both language arrows.
             SetupPanel.GetComponent<SetupPanel>().Btn_LanguageChangeRight.spriteState = state;
             SetupPanel.GetComponent<SetupPanel>().Btn_LanguageChangeLeft.spriteState = state;
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Cast", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Cast image in the setup panel.
             SetupPanel.GetComponent<SetupPanel>().Image_Cast.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Common", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             // Generic button sprite shared by the setup panel's cast button and the share panel's
             // share button.
             SetupPanel.GetComponent<SetupPanel>().Btn_Cast.GetComponent<Image>().sprite = mysprite;
             sharePanel.Btn_Share.image.sprite = mysprite;
         });


        //--------------------------------------------------------------------------------------//
        //Footer  

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Footer", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Footer-open button on the main page.
             Btn_IntoFooterMenu.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        //--------------------------------------------------------------------------------------//
        //DailyLogin  
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "IconDaily_Background", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Background of the daily login panel's icon.
             dailypanel.GetComponent<DailyPanel>().Icon_Background.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        // "Btn_Close_N" is requested again here, this time for the daily panel's exit button.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Close_N", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             dailypanel.GetComponent<DailyPanel>().Btn_exit.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        // Pressed close sprite for the daily panel's exit button, set as a new SpriteState.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Close_P", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             SpriteState state = new SpriteState();
             state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             dailypanel.GetComponent<DailyPanel>().Btn_exit.spriteState = state;
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_DailyBackground", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Background tile for every daily reward slot.
             for (int i = 0; i < dailypanel.GetComponent<DailyPanel>().Icon_Daily.Length; i++)
             {
                 dailypanel.GetComponent<DailyPanel>().Icon_Daily[i].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             }
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Day", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Day badge for every daily slot.
             for (int i = 0; i < dailypanel.GetComponent<DailyPanel>().Icon_Day.Length; i++)
             {
                 dailypanel.GetComponent<DailyPanel>().Icon_Day[i].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             }
         });

        // One request per day label, with asset names built from the index, e.g. seven labels
        // request "Number1_1" through "Number1_7".
        for (int i = 0; i < dailypanel.GetComponent<DailyPanel>().IconDayWord.Length; i++)
        {
            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Number1_" + (i + 1), delegate (UnityEngine.Object obj)
            {
                Texture2D texture = obj as Texture2D;
                dailypanel.GetComponent<DailyPanel>().IconDayWord[i].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            });
        }

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeI", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            // Reward icons for the first time item; indices 0 and 1 mean IconProps_1 needs at
            // least two entries, and the same holds for IconProps_2 and IconProps_3 below.
            dailypanel.GetComponent<DailyPanel>().IconProps_1[0].GetComponent<Image>().sprite = mysprite;
            dailypanel.GetComponent<DailyPanel>().IconProps_1[1].GetComponent<Image>().sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeII", delegate (UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            dailypanel.GetComponent<DailyPanel>().IconProps_2[0].GetComponent<Image>().sprite = mysprite;
            dailypanel.GetComponent<DailyPanel>().IconProps_2[1].GetComponent<Image>().sprite = mysprite;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeIII", delegate (UnityEngine.Object obj)
           {
               Texture2D texture = obj as Texture2D;
               Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
               dailypanel.GetComponent<DailyPanel>().IconProps_3[0].GetComponent<Image>().sprite = mysprite;
               dailypanel.GetComponent<DailyPanel>().IconProps_3[1].GetComponent<Image>().sprite = mysprite;
           });

        // Day-seven reward shows the key icon; "Icon_Key" is requested a second time here for this
        // slot.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Key", delegate (UnityEngine.Object obj)
           {
               Texture2D texture = obj as Texture2D;
               Sprite mysprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
               dailypanel.GetComponent<DailyPanel>().IconProps_Day7.GetComponent<Image>().sprite = mysprite;
           });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Receive", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // "Received" mark for every daily slot.
             for (int i = 0; i < dailypanel.GetComponent<DailyPanel>().confim.Length; i++)
             {
                 dailypanel.GetComponent<DailyPanel>().confim[i].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             }
         });

        //--------------------------------------------------------------------------------------//
        //DLC  
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Window_Ask", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Background for the DLC purchase prompt.
             BuyDLC_Panel.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Yes_off", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Yes button (go to shop) normal sprite; the pressed sprite follows as a SpriteState.
             Btn_GoBuyDLC.gameObject.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Yes_ON", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             SpriteState state = new SpriteState();
             state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             Btn_GoBuyDLC.spriteState = state;

         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "No_off", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // No button (close prompt) normal sprite; the pressed sprite follows as a
             // SpriteState.
             Btn_CloseBuyDLC.gameObject.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "NO_ON", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             SpriteState state = new SpriteState();
             state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
             Btn_CloseBuyDLC.spriteState = state;

         });

        //--------------------------------------------------------------------------------------//
        //Star33
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Medal_02", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Medal for the normal-mode all-stars display.
             mPackLayer.Image_AllStar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Medal_01", delegate (UnityEngine.Object obj)
         {
             Texture2D texture = obj as Texture2D;
             // Medal for the hard-mode all-stars display. This is the last request before the
             // "/ui" bundle is unloaded, after every request in SetUI has been issued.
             mPackLayer.Image_AllStar_Hard.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
         });

        //卸除所有貼圖
        //===================================
        Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");

    }

    //--------------------------------------------------------------------------------------//

    void onClick_Btn_Right()
    {
        // Plays the click clip loaded in Start.
        SoundPlayer.Play();
    }
    void onClick_Btn_Left()
    {
        // Plays the click clip loaded in Start.
        SoundPlayer.Play();
    }

    //開商店
    public void onClick_Button_Shop()
    {
        // Before leaving, advances whichever guided flow is active; the fail flow again takes
        // priority over the DLC flow, as in Start.
        if (Singleton<GameManager>.Instance.isFailFlow)
        {
            if (Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.GotoShop)
            {
                // Moves the fail flow from GotoShop to ClickAddCurrency, so the shop scene can
                // carry on with the next step.
                Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.ClickAddCurrency;
            }
        }
        else if (Singleton<GameManager>.Instance.isDLCFlow)
        {
            if (Singleton<GameManager>.Instance.CurrentDLCFlow == GameManager.DLCFlow.GotoShop)
            {
                // Only applies when the step is still GotoShop at click time; Start already
                // advances that step to SelectDLC when the prompt appears.
                Singleton<GameManager>.Instance.CurrentDLCFlow = GameManager.DLCFlow.SelectDLC;
            }
        }

        // The loading scene reads this static target, so it must be set before LoadScene is
        // called.
        LoadingSceneManager.TargetScene = "shop";
        // Leaves this scene, so this page's pending callbacks and listeners go away with it.
        SceneManager.LoadScene("LoadingScene");
    }



    //===================================================================================================
    //界面切換


    void onClick_IntoFooter()
    {
        // Click sound first, then the footer opens through FooterMenu.show.
        SoundPlayer.Play();
        FooterMenu.show();
    }

    void onClick_CloseFooter()
    {
        SoundPlayer.Play();
        // Closing only deactivates the footer's background object.
        FooterMenu.Background.SetActive(false);
    }


    //===================================================================================================
    //[  daily  ]---------------------------------------------------------------
    private void daily()
    {
        //每日登入獎勵-------------------------------------------
        Singleton<GameManager>.Instance.Item_Times = new int[3];
        // The array is replaced with zeros before the request. Anything that reads Item_Times
        // before the callback sees 0 for all three items.
        Singleton<DailyLogin>.Instance.Update_Reward(delegate (string s)
        {
            // Logs the raw server reply.
            Debug.Log(s);
            // Reply is expected to be a JSON object; the three counts are read from fixed keys
            // into slots 0, 1 and 2.
            IDictionary dir = Json.Deserialize(s) as IDictionary;
            // Convert.ToInt32 handles the numeric types MiniJSON produces (long or double); a
            // missing key or a non-dictionary reply would throw here.
            Singleton<GameManager>.Instance.Item_Times[0] = System.Convert.ToInt32(dir["TimeItemICount"]);
            Singleton<GameManager>.Instance.Item_Times[1] = System.Convert.ToInt32(dir["TimeItemIICount"]);
            Singleton<GameManager>.Instance.Item_Times[2] = System.Convert.ToInt32(dir["TimeItemIIICount"]);
        });
        //-----------------------------------------------------------------------
    }

    //[  get_dailyItem  ]---------------------------------------------------------------
    private void get_dailyItem()
    {
        // Same reset as in daily(): the counts read as zero until QueryItme's callback runs.
        Singleton<GameManager>.Instance.Item_Times = new int[3];

        // Read-only query of the current item counts, used when no reward is claimable today.
        Singleton<DailyLogin>.Instance.QueryItme(delegate (string s)
        {
            // Same JSON shape and key names as in daily(), so both paths leave Item_Times laid out
            // the same way.
            IDictionary dir = Json.Deserialize(s) as IDictionary;
            Singleton<GameManager>.Instance.Item_Times[0] = System.Convert.ToInt32(dir["TimeItemICount"]);
            Singleton<GameManager>.Instance.Item_Times[1] = System.Convert.ToInt32(dir["TimeItemIICount"]);
            Singleton<GameManager>.Instance.Item_Times[2] = System.Convert.ToInt32(dir["TimeItemIIICount"]);
        });
    }




    //===================================================================================================
    //關DLC
    void Close_BuyDLC()
    {
        // Hides the DLC purchase window.
        BuyDLC_Window.gameObject.SetActive(false);
    }

    //[  顯示FacebookKey  ]---------------------------------------------------------------
    public void ShowKey()
    {
        // Without a Facebook login the bubble is always hidden and neither cooldown is checked.
        if (!Singleton<FacebookUse>.Instance.isFacebookLogin)
        {
            BubbleWindow.gameObject.SetActive(false);
            // Early exit so the cooldown checks below run only for logged-in players.
            return; //未登入
        }

        //小提示
        if (PlayerPrefs.HasKey("FB_ShareCD"))
        {
            // The saved value is parsed with Convert.ToDateTime under the current culture, and the
            // elapsed time is measured from it to now.
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_ShareCD"));
            // Cooldown of eight hours: for example 9h gives Hours 9, true; 30h gives Days 1, true;
            // 7h59m gives Days 0 and Hours 7, false.
            if (span.Days >= 1 || span.Hours >= 8)
            {
                // Share cooldown has passed, so the bubble invites the player to share again.
                BubbleWindow.gameObject.SetActive(true);
            }
            else
            {
                BubbleWindow.gameObject.SetActive(false);
            }

        }
        else
        {
            // Never shared, so the bubble is shown.
            BubbleWindow.gameObject.SetActive(true);
        }

        //小提示
        if (PlayerPrefs.HasKey("FB_InviteCD"))
        {
            // Second check for the invite cooldown; it runs after the share check and builds on
            // its result.
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_InviteCD"));
            if (span.Days >= 1 || span.Hours >= 8)
            {
                // Only turns the bubble on when it is not already active, so a bubble shown by the
                // share check stays on.
                if (BubbleWindow.gameObject.activeInHierarchy == false)
                {
                    BubbleWindow.gameObject.SetActive(true);
                }
            }
            else
            {
                // The invite is still cooling down. The bubble is set inactive only when it
                // already isn't active in the hierarchy, so a bubble the share check turned on
                // stays visible.
                if (BubbleWindow.gameObject.activeInHierarchy == false)
                {
                    BubbleWindow.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Never invited: turn the bubble on if the share check left it off.
            if (BubbleWindow.gameObject.activeInHierarchy == false)
            {
                BubbleWindow.gameObject.SetActive(true);
            }
        }

    }


    //===========================================
    public void ChallengeData()
    {
        // Starts from an empty, hidden label, so a stage with no saved time shows nothing.
        C_SaveTime.text = string.Empty;
        C_SaveTime.gameObject.SetActive(false);
        // Walks the list stored by Awake's challenge query, so that query's callback must have run
        // first; each entry is cast to IDictionary.
        foreach (IDictionary dir in Singleton<GameManager>.Instance.Challenge_Data)
        {
            // Entries are matched by comparing the entry's "Stage" value, as a string, with
            // GameManager.TagName; if several match, the last one wins.
            if (Singleton<GameManager>.Instance.TagName == (dir["Stage"].ToString()))
            {
                C_SaveTime.gameObject.SetActive(true);
                Debug.Log("[List_Stage]dir:" + dir["Stage"]);
                // PlayTime is shown with two decimals, e.g. 12.5 becomes "12.50", between the
                // Chinese prefix and the "秒" (seconds) suffix.
                C_SaveTime.text = "花費總時間" + Convert.ToSingle(dir["PlayTime"]).ToString("f2") + "秒";
            }
        }
    }





}

/*
 * Runs one round of a find-the-differences scene: it skins the UI from asset bundles, builds
 * lookup tables for the paired difference spots on two copies of one picture, and drives play
 * through a status state machine. Start picks the stage bundle, then either begins the round at
 * once in challenge mode or shows an item window whose handlers (OnClick_CancelItem,
 * OnClick_UserItem) call GameStartSetting, which fills the spots from stage data and enters
 * CountDown. Every status change goes through the Change_CurrentStatus event, which OnEnable
 * subscribes to MainGamePlay_Change_CurrentStatus, and Update counts down the timer and turns
 * touches into hits or misses only while Playing. Server replies for hints, time items and
 * continues, plus the GameManager save callback, lead on to countdown, result, replay or scene
 * loads. State is shared through the GameManager singleton, PlayerPrefs and two dictionaries keyed
 * by spot object name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Rennerio;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene controller for the play page; other scripts reach it through the static Instance and call
/// its public handlers from dialog buttons.
/// </summary>
public class Page_GamePlay : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened instance of this component.
	/// </summary>
	public static Page_GamePlay Instance;
    public Image Background;

    /// <summary>
    /// Values handled by the switch in MainGamePlay_Change_CurrentStatus; Update runs the timer,
    /// touch handling and idle countdown only in Playing, so every other value freezes the round.
    /// </summary>
    public enum Game_Status
    {
        CountDown,
        Playing,
        Pause,
        GetHint,
        GameOverAdd,
        Result
    }

    [Header("Game Audio")]
	public AudioClip WinSound;
	public AudioClip LoseSound;
	/// <summary>
	/// One source is shared by the click, correct and wrong sounds; each play swaps its clip, so a
	/// new sound cuts off the previous one.
	/// </summary>
	public AudioSource SoundPlayer;
    
    [Header("GamePlay Status")]
	public Game_Status CurrentStatus;
    /// <summary>
    /// Read by GameManager_Save_Finish to choose the next step ("RePlay", "BackStage", "Win" or
    /// "Lose") and cleared there after use.
    /// </summary>
    public string SaveStatus;

	[Space(10)]
    public int LifeCount = 5;
	[Space(10)]
	public int FoundErrorCount;
	public int ErrorCount;

    /// <summary>
    /// Seconds of play without a new touch before the hint icon starts flashing; reset to 10 on
    /// every touch and after each flash.
    /// </summary>
    public float NoTouchTime = 10;

    [Header("InGame-Obj")]
	public Image[] Check_Pictures;
    public AudioClip Sound_Click;
    public AudioClip Sound_Right;
    public AudioClip Sound_Error;
    /// <summary>
    /// Progress markers, one per difference; their count sets how many spot names Start and
    /// GameStartSetting build and fill.
    /// </summary>
    public Image[] Seeds;

    [Header("Header")]
    public GameObject Clock;
    public Slider Slider_TimeBar;
    public Image Time_Fill;
    /// <summary>
    /// Life markers; their count is the number of lives given at round start.
    /// </summary>
    public Image[] Hearts;
	
	[Header("Dialog")]
    public Anima_CountDown CountDownPanel;
	public PauseLayer PausePanel;
	public ResultLayer ResultPanel;
    public LoadingLayer loadingPanel;
    public GetHintPanel getHintPanel;
    public GameoverViewAds GameOverViewAdsPanel;
    public MassageLayer massagePanel;

    /// <summary>
    /// False at each GameStartSetting and set true after a paid or ad-watched continue; when true,
    /// running out of time or lives goes straight to Result instead of offering another continue.
    /// </summary>
    public bool hasViewORCast;

    [Header("Button")]
    public Button Btn_Pause;
    public Button Btn_Hint;
    public Image Hint_Sprite;
    /// <summary>
    /// Arms the idle flash: Update starts TextColor only while this is true, and TextColor clears
    /// it for the duration so the coroutine is not started again every frame.
    /// </summary>
    public bool NoTouch = false;
    public GameObject Window_ItemPanel;
    public Image Icon_Item;
    public Image[] Icon_Clock;
    public GameObject FailFlow_Object;

    public GameObject NoviceTeachingPanel;
    public GameObject Text_taps;

    /// <summary>
    /// Raised directly with no null check, so it relies on the handler that OnEnable subscribes.
    /// </summary>
    public event System.Action<Game_Status> Change_CurrentStatus;

    /// <summary>
    /// Key is the spot object name, for example "ErrorPoint1_Item" for the first seed; value is the
    /// pair of matching transforms, [0] under the first picture and [1] under the second. Built
    /// once in Start.
    /// </summary>
    public Dictionary<string,Transform[]> ErrorPoint_TB = new Dictionary<string,Transform[]>();
    /// <summary>
    /// Same keys as ErrorPoint_TB; true once that spot has been found, which stops a spot counting
    /// twice and lets Get_Hint pick only unfound spots.
    /// </summary>
    public Dictionary<string, bool> ErrorPoint_IsFind = new Dictionary<string, bool>();

    /// <summary>
    /// Runs before Start, so the UI skin requests in SetUI go out before any stage content is
    /// requested.
    /// </summary>
    void Awake()
    {
        Instance = this;
        SetUI();
        NoTouch = true;
    }

	// Use this for initialization
	void Start() 
	{
        // The GetHint status opens the purchase panel only while this is 0, so clearing it here
        // allows a hint in the new round.
        Singleton<GameManager>.Instance.HintCount = 0;

        // Each callback replaces the clip field when its bundle object arrives; the "as" cast
        // yields null if the loaded object is not an AudioClip.
        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Win", (obj) =>
        {
            WinSound = obj as AudioClip;
        });

        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Lose", (obj) =>
        {
            LoseSound = obj as AudioClip;
        });

        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Click", (obj) =>
        {
            Sound_Click = obj as AudioClip;
        });
        
        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "FindCorrect", (obj) =>
        {
            Sound_Right = obj as AudioClip;
        });

        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "FindError", (obj) =>
        {
            Sound_Error = obj as AudioClip;
        });

        // PlayerPrefs.GetFloat returns 0 when the key is missing, so an unset "Sound" preference
        // leaves effects muted.
        SoundPlayer.volume = PlayerPrefs.GetFloat("Sound");
		
        // Builds both spot tables; for i = 0 the name is "ErrorPoint1_Item". Dictionary.Add throws
        // on a repeated key, so the tables are built only here and RePlayGame resets their values
        // instead of rebuilding them.
        for(int i = 0; i < Seeds.Length; i++)
        {
            string ObjName = "ErrorPoint" + (i + 1) + "_Item";
            Transform[] TB = new Transform[] { Check_Pictures[0].transform.FindChild(ObjName).transform , Check_Pictures[1].transform.FindChild(ObjName).transform };

            ErrorPoint_TB.Add(ObjName, TB);

            ErrorPoint_IsFind.Add(ObjName, false);
        }
        

        // Stage entries are 1-based in both counters: challenge mode uses
        // CurrentChallengeMode_Count - 1, other modes parse GameLevel, so GameLevel "3" selects
        // entry 2.
        if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            // The chosen entry's "bundlePath" is stored on GameManager so GameStartSetting,
            // BackStage and NextGame all use the same stage bundle.
            string bundlePath = ((IDictionary)Singleton<GameManager>.Instance.CurrentPlayStage[Singleton<GameManager>.Instance.CurrentChallengeMode_Count - 1])["bundlePath"].ToString();
            
            Singleton<GameManager>.Instance.LoadBundlePath = bundlePath;

            // The same background texture goes on both pictures; Vector2.zero puts the sprite
            // pivot at its bottom-left corner.
            Singleton<LoadAssetBundle>.Instance.LoadBundle("/" + bundlePath, "Background", (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                Check_Pictures[0].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                Check_Pictures[1].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            });
            // Challenge mode skips onboarding and the item window and begins the countdown
            // straight away.
            GameStartSetting();
        }
        else
        {
            string bundlePath = ((IDictionary)Singleton<GameManager>.Instance.CurrentPlayStage[int.Parse(Singleton<GameManager>.Instance.GameLevel) - 1])["bundlePath"].ToString();
            
            Singleton<GameManager>.Instance.LoadBundlePath = bundlePath;

            Singleton<LoadAssetBundle>.Instance.LoadBundle("/" + bundlePath, "Background", (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                Check_Pictures[0].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                Check_Pictures[1].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            });
        }

        // Other modes show at most one intro first: the fail-flow panel if GameManager flags it,
        // else the tutorial if "FirstTimePlay" has never been stored; each of the three paths ends
        // with the item window open.
        if (Singleton<GameManager>.Instance.CurrentModeStatus != GameManager.Mode_Status.ChallengeMode)
        {
            if (Singleton<GameManager>.Instance.isFailFlow)
            {
                FailFlow_Object.SetActive(true);
                StartCoroutine(CloseFailFlow());
            }
            else if(!PlayerPrefs.HasKey("FirstTimePlay"))
            {
                NoviceTeachingPanel.SetActive(true);
                StartCoroutine(Close_NoviceTeachingPanel());
            }
            else
            {
                Window_ItemPanel.SetActive(true);
            }
        }
        
        // Listeners are added once here; both handlers play the click sound before acting.
        Btn_Pause.onClick.AddListener(OnClick_Pause);
		Btn_Hint.onClick.AddListener(OnClick_Hint);
	}

    /// <summary>
    /// Waits one second, so touches in that first second do not dismiss the tutorial, then shows
    /// the tap prompt and polls each frame until any touch exists.
    /// </summary>
    IEnumerator Close_NoviceTeachingPanel()
    {
        yield return new WaitForSeconds(1f);

        Text_taps.SetActive(true);

        while(true)
        {
            if(Input.touchCount > 0)
            {
                break;
            }

            yield return null;
        }

        // Only the presence of the key is checked in Start, so the tutorial shows on the first
        // play alone whatever value is stored.
        PlayerPrefs.SetString("FirstTimePlay", "true");
        NoviceTeachingPanel.SetActive(false);
        Window_ItemPanel.SetActive(true);
    }

    /// <summary>
    /// Same one-second delay and touch poll as the tutorial; afterwards it clears GameManager's
    /// fail-flow flag and records the "FailFlow" key, and PlayerPrefs.Save writes it to storage at
    /// once.
    /// </summary>
    IEnumerator CloseFailFlow()
    {
        yield return new WaitForSeconds(1f);

        while (true)
        {
            if (Input.touchCount > 0)
            {
                break;
            }

            yield return null;
        }

        FailFlow_Object.SetActive(false);
        Singleton<GameManager>.Instance.isFailFlow = false;
        PlayerPrefs.SetString("FailFlow", "done");
        PlayerPrefs.Save();

        Window_ItemPanel.SetActive(true);
    }

    /// <summary>
    /// Paired with OnDisable; Save_Finish is a static GameManager event, so removing the handler
    /// there keeps it from firing on this scene's object once it is disabled.
    /// </summary>
    void OnEnable()
    {
        Change_CurrentStatus += MainGamePlay_Change_CurrentStatus;
        GameManager.Save_Finish += GameManager_Save_Finish;
    }

    /// <summary>
    /// Requests every skin texture from the "/ui" bundle and builds sprites for the matching
    /// images; for buttons the "_off" texture becomes the normal image and the "_on" texture
    /// becomes the pressed sprite.
    /// </summary>
    void SetUI()
    {
        // Countdown textures are numbered from 1, so slot 0 asks for "CountDown_1".
        for(int i = 0; i < CountDownPanel.Sprite_Countdown.Length; i++)
        {
            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "CountDown_" + (i + 1) , (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                CountDownPanel.Sprite_Countdown[i] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            });
        }
        

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Background1", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Background.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        // The off texture becomes each seed's starting image and is handed to SeedsAnimation as
        // its first sprite; the on texture below is its second sprite, and ChangeSprite is started
        // on a seed when a spot is found.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "ErrorPoint_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            for (int i = 0; i < Seeds.Length; i++)
            {
                Seeds[i].GetComponent<SeedsAnimation>().Set_Sprite1(sp);

                Seeds[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "ErrorPoint_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            for (int i = 0; i < Seeds.Length; i++)
            {
                Seeds[i].GetComponent<SeedsAnimation>().Set_Sprite2(sp);
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Time_Bar", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Slider_TimeBar.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Time_Fill", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Time_Fill.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        // Hearts start on Life_ON and receive Life_OFF as HeartAnimation's second sprite;
        // Trigger_TouchEvent starts ChangeSprite on a heart for each miss.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_ON", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            for (int i = 0; i < Hearts.Length; i++)
            {
                Hearts[i].GetComponent<HeartAnimation>().Set_Sprite1(sp);
                Hearts[i].sprite = sp;
            }

        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_OFF", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            for (int i = 0; i < Hearts.Length; i++)
            {
                Hearts[i].GetComponent<HeartAnimation>().Set_Sprite2(sp);
            }

        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Pause_OFF", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Btn_Pause.image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        // A new SpriteState sets only pressedSprite, so any highlighted or disabled sprite set on
        // the button before is replaced by null.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Pause_ON", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            Btn_Pause.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TIME_ICON", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Clock.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_end_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.WinButton_BackStage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_end_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            ResultPanel.WinButton_BackStage.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_next_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.WinButton_Next.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_next_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            ResultPanel.WinButton_Next.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_return_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.WinButton_Replay.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Win_return_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            ResultPanel.WinButton_Replay.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Book_Win", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.Icon_Book_Win.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Shine", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.Icon_Shine.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });
        
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "star", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            for (int i = 0; i < ResultPanel.Star.Length; i++)
            {
                ResultPanel.Star[i].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Book_Lose", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.LoseScreen.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Lose_end_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.LoseButton_BackStage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Lose_end_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            ResultPanel.LoseButton_BackStage.spriteState = ss;
        });
        
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Lose_return_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.LoseButton_Replay.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Lose_return_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            ResultPanel.LoseButton_Replay.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "winner", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.Icon_WinStar.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Lose", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            ResultPanel.Icon_LoseStar.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });
        
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Puase_Background", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.PauseWindows.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_IconTitle", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.PauseTitle.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_IconTitle2", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.Pause_IconTitle2.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_continued_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.Btn_Continue.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_continued_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            PausePanel.Btn_Continue.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_return_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.Btn_RePlay.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_return_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            PausePanel.Btn_RePlay.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_end_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            PausePanel.Btn_BackStage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Pause_end_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            PausePanel.Btn_BackStage.spriteState = ss;
        });

        // One board texture is the window background for the hint, continue and item dialogs.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Board", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
            getHintPanel.HintWindow.sprite = sp;
            GameOverViewAdsPanel.Windows.sprite = sp;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Window.sprite = sp;
        });

        // One pair of textures skins every dialog button: "button_off" as the normal image and
        // "button_on" below as the pressed sprite.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "button_off", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
            getHintPanel.Btn_Cost.image.sprite = sp;
            getHintPanel.Btn_Cancel.image.sprite = sp;
            GameOverViewAdsPanel.Btn_Ads.image.sprite = sp;
            GameOverViewAdsPanel.Btn_Cancel.image.sprite = sp;
            GameOverViewAdsPanel.Btn_Cost.image.sprite = sp;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_OK.image.sprite = sp;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_Cancel.image.sprite = sp;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "button_on", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            SpriteState ss = new SpriteState();
            ss.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

            getHintPanel.Btn_Cost.spriteState = ss;
            getHintPanel.Btn_Cancel.spriteState = ss;
            GameOverViewAdsPanel.Btn_Ads.spriteState = ss;
            GameOverViewAdsPanel.Btn_Cancel.spriteState = ss;
            GameOverViewAdsPanel.Btn_Cost.spriteState = ss;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_OK.spriteState = ss;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_Cancel.spriteState = ss;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Base", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
            getHintPanel.Icon_Base.sprite = sp;
            GameOverViewAdsPanel.Label_key.sprite = sp;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Key", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
            getHintPanel.Icon_Key.sprite = sp;
            GameOverViewAdsPanel.Icon_key.sprite = sp;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Hintground", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Btn_Hint.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_Hint", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Hint_Sprite.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            
        });

        // The three time-item buttons share one background; their clock icons come from TimeI,
        // TimeII and TimeIII, in Clock slots 0 to 2.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Hintground1", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_TimeI.image.sprite = sp;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_TimeII.image.sprite = sp;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Btn_TimeIII.image.sprite = sp;
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeI", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Clock[0].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeII", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Clock[1].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TimeIII", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().Clock[2].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        // Every entry of the item panel's Points array gets the same bubble sprite.
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TalkWindows_source", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

            for (int i = 0; i < Window_ItemPanel.GetComponent<ItemSelectPanel>().Points.Length; i++)
            {
                Window_ItemPanel.GetComponent<ItemSelectPanel>().Points[i].GetComponent<Image>().sprite = sp;
            }
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "TalkWindows", (obj) =>
        {
            Texture2D texture = obj as Texture2D;
            Window_ItemPanel.GetComponent<ItemSelectPanel>().MessageBox.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        });

        // Unloaded as soon as all requests are made; RePlayGame, Cost_GameOver and
        // HandleShowResult later request "/ui" textures again.
        Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");
    }

	// Update is called once per frame
	void Update () 
	{
        // Only the first touch is read, and only in the frame it begins, so one held finger counts
        // once; each such touch also restarts the idle countdown.
        if(CurrentStatus == Game_Status.Playing)
        {
            if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                Trigger_TouchEvent(Input.touches[0].position);

                NoTouchTime = 10;
                NoTouch = true;   
            }

            // The bar drains by unscaledDeltaTime, so Time.timeScale does not slow it; at about 60
            // fps a 60-second bar loses roughly 0.0167 per frame. On reaching 0 the status leaves
            // Playing, so this branch fires once.
            if(Slider_TimeBar.value > 0) 
            {
                Slider_TimeBar.value -= Time.unscaledDeltaTime;
            } 
            else 
            {
                // With a continue already used the round ends; otherwise the continue offer opens.
                if(hasViewORCast)
                {
                    Change_CurrentStatus(Game_Status.Result);
                }
                else
                {
                    Change_CurrentStatus(Game_Status.GameOverAdd);
                }
            }
        }

        if(CurrentStatus == Game_Status.Playing)
        {
            // Unlike the bar, the idle countdown uses scaled deltaTime.
            NoTouchTime -= Time.deltaTime;
        }
        
        // Checked in every status, but NoTouchTime only falls while Playing, and NoTouch is false
        // while a flash runs.
        if(NoTouchTime <= 0 && NoTouch )
        {
            StartCoroutine( TextColor());
        }
         
	}

    //NoTouch 時間文字變色
    IEnumerator TextColor()
    {
        // Toggles the hint icon between white and mid-gray while count goes 0 to 6, which is seven
        // toggles 0.3 s apart, about 2.1 s; it ends on white and re-arms the idle countdown at 10
        // s.
        int count = 0;
        NoTouch = false;
        
        while(count <= 6)
        {
            if(Hint_Sprite.GetComponent<Image>().color == Color.white)
            {
                Hint_Sprite.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else
            {
                Hint_Sprite.GetComponent<Image>().color = Color.white;
            }
            count++;
            yield return new WaitForSeconds(0.3f);
        }

        Hint_Sprite.GetComponent<Image>().color = Color.white;
        NoTouchTime = 10;
        NoTouch = true;

        yield return null;
    }

    /// <summary>
    /// AddTimesID 0 means no time item; 1 to 3 add 10, 20 or 30 seconds outside challenge mode and
    /// show the matching clock icon. Resets the item icons, music clip, timer, lives, counters and
    /// markers, fills the spots from stage data, then enters CountDown.
    /// </summary>
    void GameStartSetting(int AddTimesID = 0)
    {
        Icon_Item.gameObject.SetActive(false);

        for(int i = 0; i < Icon_Clock.Length; i++)
        {
            Icon_Clock[i].gameObject.SetActive(false);
        }

        // The gameplay track is loaded here but not started; the CountDown status plays it.
        Singleton<GameManager>.Instance.MusicPlayer.Stop();
        Singleton<GameManager>.Instance.MusicPlayer.clip = Singleton<GameManager>.Instance.GamePlayingBGM;
        Singleton<GameManager>.Instance.MusicPlayer.loop = false;

        if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            // Challenge rounds get 30 seconds and ignore AddTimesID.
            Slider_TimeBar.maxValue = 30f;
        }
        else
        {
            // Example: AddTimesID 2 gives 60 + 20 = 80 seconds and shows Icon_Clock[1].
            Slider_TimeBar.maxValue = 60f;

            if (AddTimesID == 1)
            {
                Slider_TimeBar.maxValue += 10;
                Icon_Item.gameObject.SetActive(true);
                Icon_Clock[0].gameObject.SetActive(true);
            }
            else if (AddTimesID == 2)
            {
                Slider_TimeBar.maxValue += 20;
                Icon_Item.gameObject.SetActive(true);
                Icon_Clock[1].gameObject.SetActive(true);
            }
            else if (AddTimesID == 3)
            {
                Slider_TimeBar.maxValue += 30;
                Icon_Item.gameObject.SetActive(true);
                Icon_Clock[2].gameObject.SetActive(true);
            }
        }

        // The bar starts full at whatever maximum was chosen above.
        Slider_TimeBar.value = Slider_TimeBar.maxValue;
        
        //失誤數值設定
        LifeCount = Hearts.Length;
        // Cleared together with LifeCount so Trigger_TouchEvent's indexes into Seeds and Hearts
        // start from the first and last entries.
        FoundErrorCount = 0;
        ErrorCount = 0;

        for(int i = 0; i < Hearts.Length; i++)
        {
            Hearts[i].gameObject.SetActive(true);
        }

        for(int i = 0; i < Seeds.Length; i++)
        {
            Seeds[i].gameObject.SetActive(true);
        }

        //產生關卡不重複號碼
        int[] RandomID = new int[Singleton<GameManager>.Instance.PlayingStageItemData.Count];
		// Identity order, so outside hard and challenge modes spot N uses stage entry N-1.
		for (int i = 0; i < RandomID.Length; i++)
		{
			RandomID [i] = i;
		}
        
        // Each position is swapped with a random one drawn from the whole array; Random.Range with
        // int arguments excludes its upper bound, so j stays in range and the result is still a
        // permutation.
        if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.HardMode ||
           Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
		{

			for (int i = 0; i < RandomID.Length; i++)
			{
				int j = UnityEngine.Random.Range(0, RandomID.Length);
				int tmp = RandomID[j];
				RandomID[j] = RandomID[i];
				RandomID[i] = tmp;
			}

		}


        // Sprite names in spot order, handed to GameManager.SetErrorName after the loop.
        string[] ErrorNames = new string[Seeds.Length];
        //生成圖片和點位置及範圍
        for (int i = 0; i < Seeds.Length; i++)
		{
			// Reads one stage entry per seed, so the stage data needs at least Seeds.Length
			// entries; if RandomID starts with 3, spot 1 uses entry 3.
			IDictionary dir = (IDictionary)Singleton<GameManager>.Instance.PlayingStageItemData[RandomID[i]];

			string ObjName = "ErrorPoint" + (i + 1) + "_Item" ;

            Debug.Log(dir["SpriteName"].ToString());

            Debug.Log("[ObjName]:" + ObjName);

            ErrorNames[i] = dir["SpriteName"].ToString();

            // The spot sprite goes only on the copy under picture 0, while both copies get the
            // same position and size; Convert.ToSingle accepts whatever numeric type the parsed
            // data holds.
            Singleton<LoadAssetBundle>.Instance.LoadBundle("/" + Singleton<GameManager>.Instance.LoadBundlePath, dir["SpriteName"].ToString(), (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                ErrorPoint_TB[ObjName][0].GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                ErrorPoint_TB[ObjName][0].GetComponent<ErrorPointClick>().Set(Convert.ToSingle(dir["PositionX"]), Convert.ToSingle(dir["PositionY"]), Convert.ToSingle(dir["ImageSizeX"]), Convert.ToSingle(dir["ImageSizeY"]));
                ErrorPoint_TB[ObjName][1].GetComponent<ErrorPointClick>().Set(Convert.ToSingle(dir["PositionX"]), Convert.ToSingle(dir["PositionY"]), Convert.ToSingle(dir["ImageSizeX"]), Convert.ToSingle(dir["ImageSizeY"]));
            });
        }
        Singleton<GameManager>.Instance.SetErrorName(ErrorNames);

        // Allows one continue offer in the new round.
        hasViewORCast = false;

        // Entering CountDown starts the music and the countdown panel, whose callback then
        // switches to Playing.
        Change_CurrentStatus(Game_Status.CountDown);
    }
    	
	/// <summary>
	/// Converts the screen point through the main camera and casts a zero-length 2D ray, which hits
	/// the collider under that point.
	/// </summary>
	void Trigger_TouchEvent(Vector3 triggerPosition)
	{
        Vector2 position = Camera.main.ScreenToWorldPoint(triggerPosition);

		RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero);
		
		if (hit.collider != null) 
		{
            var point = hit.transform.GetComponent<ErrorPointClick>();

            if(point != null)
            {
                Debug.Log("[name]:" + point.name);

                // Only objects named like a table key are real differences; any other
                // ErrorPointClick hit counts as a miss.
                if (ErrorPoint_TB.ContainsKey(point.name))
                {
                    // A spot already found is ignored, with no sound and no penalty.
                    if (!ErrorPoint_IsFind[point.name])
                    {
                        Debug.Log("[name1]:" + point.name);

                        SoundPlayer.clip = Sound_Right;
                        SoundPlayer.Play();

                        ErrorPoint_IsFind[point.name] = true;

                        // The seed for the current count is animated before the increment, so the
                        // first find animates Seeds[0].
                        StartCoroutine(Seeds[FoundErrorCount].GetComponent<SeedsAnimation>().ChangeSprite());
                        FoundErrorCount++;

                        // Both copies animate so the spot is marked on both pictures.
                        ErrorPoint_TB[point.name][0].GetComponent<ErrorPointClick>().Play_Anime(triggerPosition);
                        ErrorPoint_TB[point.name][1].GetComponent<ErrorPointClick>().Play_Anime(triggerPosition);


                        // The round is won at five found spots regardless of how many seeds exist.
                        if (FoundErrorCount == 5)
                        {
                            Change_CurrentStatus(Game_Status.Result);
                        }
                    }
                }
                else
                {
                    Debug.Log("[name2]:" + point.name);

                    SoundPlayer.clip = Sound_Error;
                    SoundPlayer.Play();

                    point.Play_Anime(position);

                    // Decremented first, so with five hearts the first miss gives LifeCount 4 and
                    // animates Hearts[4], dimming from the end.
                    LifeCount--;
                    StartCoroutine(Hearts[LifeCount].GetComponent<HeartAnimation>().ChangeSprite());
                    ErrorCount++;

                    // Losing the last life follows the same continue rule as the timer running out
                    // in Update.
                    if (LifeCount == 0)
                    {
                        if(hasViewORCast)
                        {
                            Change_CurrentStatus(Game_Status.Result);
                        }
                        else
                        {
                            Change_CurrentStatus(Game_Status.GameOverAdd);
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Started on each entry to Playing. The first loop waits until fewer than 10 seconds remain
    /// and plays the clock sound once; the second swings the clock between +5 and -5 degrees about
    /// every 0.0625 s. Both loops end when the status leaves Playing, leaving the last angle in
    /// place.
    /// </summary>
    IEnumerator ClockAlert()
    {
        float ClockWiggleAngle = 5;
        
        while (CurrentStatus == Game_Status.Playing)
        {
            if (Slider_TimeBar.value < 10)
            {
                Clock.GetComponent<AudioSource>().Play();
                break;
            }
            yield return null;
        }

        while (CurrentStatus == Game_Status.Playing)
        {
            if (Slider_TimeBar.value < 10)
            {
                ClockWiggleAngle = -ClockWiggleAngle;
                Clock.transform.rotation = Quaternion.Euler(0, 0, ClockWiggleAngle);
                yield return new WaitForSeconds(0.0625F);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stores the status first so Update and running coroutines see it, then starts the side
    /// effects for that status.
    /// </summary>
    void MainGamePlay_Change_CurrentStatus(Game_Status status)
    {
        CurrentStatus = status;
        switch (CurrentStatus)
        {
	        case Game_Status.Playing:
                StartCoroutine(ClockAlert());
	            break;

            // Starts the music each time, which also makes a continue restart it from the
            // countdown.
            case Game_Status.CountDown:


                Singleton<GameManager>.Instance.MusicPlayer.Play();

                CountDownPanel.gameObject.SetActive(true);

                CountDownPanel.PlayCountDown(()=>
                {
                    CountDownPanel.gameObject.SetActive(false);
                    Change_CurrentStatus(Game_Status.Playing);
                });

	            break;

	        // The bar does not drain because Update acts only in Playing; Continue_Play resumes.
	        case Game_Status.Pause:
                Singleton<GameManager>.Instance.MusicPlayer.Pause();
                Clock.GetComponent<AudioSource>().Pause();
                
		        ShowPauseWindow();
	            break;

            // Only one hint purchase per round: with HintCount 0 the panel opens showing the
            // player's currency, otherwise a notice in massagePanel opens. Timer and touches stay
            // frozen until Close_Hint returns to Playing.
            case Game_Status.GetHint:
                Singleton<GameManager>.Instance.MusicPlayer.Pause();

                if (Singleton<GameManager>.Instance.HintCount == 0)
                {
                    getHintPanel.Content.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString();
                    getHintPanel.gameObject.SetActive(true);
                }
                else
                {
                    massagePanel.Text_Context.text = "已經使用過了!\n不能再使用了";
                    massagePanel.gameObject.SetActive(true);
                }
                break;
            
            // Challenge mode goes straight to its result screen with no continue; other modes open
            // the continue dialog showing the key balance.
            case Game_Status.GameOverAdd:

                if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
                {
                    ResultPanel.Challenge_showResult();
                }
                else
                {
                    GameOverViewAdsPanel.Text_keyAmount.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString();
                    GameOverViewAdsPanel.gameObject.SetActive(true);
                }

                break;

	        // Music and clock sound stop at once; the result panel opens after a short delay.
	        case Game_Status.Result:

                Singleton<GameManager>.Instance.MusicPlayer.Stop();
                Clock.GetComponent<AudioSource>().Stop();
                
		        StartCoroutine(ShowResultWindow());
	            break;
        }
    }

    /// <summary>
    /// Acts only while the loading panel is showing, then hides it and follows the step named by
    /// SaveStatus.
    /// </summary>
    void GameManager_Save_Finish()
    {
        if (loadingPanel.gameObject.activeInHierarchy)
        {
            loadingPanel.gameObject.SetActive(false);

            switch (SaveStatus)
            {
                case "RePlay":
                    RePlayGame();
                    break;

                case "BackStage":

                    BackStage();
                    break;

                case "Win":
                    if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
                    {
                        ResultPanel.Challenge_showWin();
                    }
                    else
                    {
                        ResultPanel.show_Win();

                        // For the "free-1" and "free-2" tags on the last stage of the list,
                        // compared as strings, and when "DLCFlow" has never been stored, the
                        // server is asked about "dlc1-1"; a reply result of "0", or no result at
                        // all, sets GameManager to the shop flow before the win panel is shown
                        // again.
                        if (Singleton<GameManager>.Instance.TagName == "free-1" || Singleton<GameManager>.Instance.TagName == "free-2")
                        {
                            if (Singleton<GameManager>.Instance.GameLevel == Singleton<GameManager>.Instance.CurrentPlayStage.Count.ToString())
                            {
                                if (!PlayerPrefs.HasKey("DLCFlow"))
                                {
                                    loadingPanel.gameObject.SetActive(true);

                                    Singleton<GameConnect>.Instance.CheckStageChipCount(Singleton<GameManager>.Instance.PlayerUID, "dlc1-1",
                                    (s) =>
                                    {
                                        loadingPanel.gameObject.SetActive(false);

                                        var json = (IDictionary)Facebook.MiniJSON.Json.Deserialize(s);

                                        if (json.Contains("result"))
                                        {
                                            if (json["result"].ToString() == "0")
                                            {
                                                Singleton<GameManager>.Instance.CurrentDLCFlow = GameManager.DLCFlow.GotoShop;
                                                Singleton<GameManager>.Instance.isDLCFlow = true;

                                            }

                                            ResultPanel.show_Win();
                                        }
                                        else
                                        {
                                            Singleton<GameManager>.Instance.CurrentDLCFlow = GameManager.DLCFlow.GotoShop;
                                            Singleton<GameManager>.Instance.isDLCFlow = true;
                                            
                                            ResultPanel.show_Win();
                                        }
                                    });
                                }
                                else
                                {
                                    ResultPanel.show_Win();
                                }
                            }
                            else
                            {
                                ResultPanel.show_Win();
                            }
                        }
                        else
                        {
                            ResultPanel.show_Win();
                        }
                    }
                    break;

                case "Lose":
                    if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
                    {
                        ResultPanel.Challenge_showLose();
                    }
                    else
                    {
                        ResultPanel.show_Lose();
                    }
                    
                    break;
            }

            // Cleared so a later save callback, even with the loading panel up, matches no case.
            SaveStatus = string.Empty;
        }
    }

    /// <summary>
    /// Public entry point that runs the resume coroutine.
    /// </summary>
    public void Continue_Play()
    {
        StartCoroutine(_Continue_Play());
    }

    /// <summary>
    /// Hides the pause panel and waits 0.05 s before restarting the music and returning to Playing,
    /// which also starts a fresh ClockAlert.
    /// </summary>
    IEnumerator _Continue_Play()
    {
        PausePanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        Singleton<GameManager>.Instance.MusicPlayer.Play();
        Change_CurrentStatus(Game_Status.Playing);
    }


    void ShowPauseWindow()
	{
		PausePanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Waits 0.8 s so the final find or miss animation can play before the result panel opens.
	/// </summary>
	IEnumerator ShowResultWindow()
	{
		yield return new WaitForSeconds(0.8f);

        if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            ResultPanel.Challenge_showResult();
        }
        else
        {
            ResultPanel.Show_Result();
        }
    }

    void OnClick_Pause()
    {
        SoundPlayer.clip = Sound_Click;
        SoundPlayer.Play();
        

        Change_CurrentStatus(Game_Status.Pause);
    }

    /// <summary>
    /// The click sound plays even when the hint is blocked during the fail flow.
    /// </summary>
    void OnClick_Hint()
    {
        SoundPlayer.clip = Sound_Click;
        SoundPlayer.Play();

        if(Singleton<GameManager>.Instance.isFailFlow)
        {
            return;
        }

        Change_CurrentStatus(Game_Status.GetHint);
    }

    /// <summary>
    /// Hides the result and pause panels, then resets heart and seed images, spot state, timer and
    /// lives, and reopens the item window. FoundErrorCount and ErrorCount are reset only when the
    /// item window's handlers call GameStartSetting.
    /// </summary>
    public void RePlayGame()
    {
        if(ResultPanel.gameObject.activeInHierarchy)
        {
            ResultPanel.gameObject.SetActive(false);
        }

        if(PausePanel.gameObject.activeInHierarchy)
        {
            PausePanel.gameObject.SetActive(false);
        }

        //Reset
        for (int i = 0; i < Hearts.Length; i++)
        {
            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_ON", (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                Hearts[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                Hearts[i].GetComponent<Image>().SetNativeSize();
            });
        }

        for (int i = 0; i < Seeds.Length; i++)
        {
            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "ErrorPoint_off", (obj) =>
            {
                Texture2D texture = obj as Texture2D;
                Seeds[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                Seeds[i].GetComponent<Image>().SetNativeSize();
            });
        }

       // Rebuilds each key from its number, so the table's keys must be ErrorPoint1_Item up to
       // ErrorPointN_Item with no gaps.
       for(int i = 0; i < ErrorPoint_TB.Count; i++)
       {
            string ObjName = "ErrorPoint" + (i + 1) + "_Item";
            ErrorPoint_TB[ObjName][0].GetComponent<ErrorPointClick>().Reset();
            ErrorPoint_TB[ObjName][1].GetComponent<ErrorPointClick>().Reset();
            ErrorPoint_IsFind[ObjName] = false;
       }

        Slider_TimeBar.value = Slider_TimeBar.maxValue;
        LifeCount = Hearts.Length;

        Window_ItemPanel.SetActive(true);
    }

    /// <summary>
    /// Unloads the stage and UI bundles and goes to the loading scene with "Stage" as its target.
    /// </summary>
    public void BackStage()
    {
        Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle(Singleton<GameManager>.Instance.LoadBundlePath);

        Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");

        LoadingSceneManager.TargetScene =  "Stage";
        SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Advances the challenge counter or the level, so GameLevel "3" becomes "4", then reloads
    /// through the loading scene; TargetScene is not set here.
    /// </summary>
    public void NextGame()
    {
        Singleton<LoadAssetBundle>.Instance.UnloadAssetBundle(Singleton<GameManager>.Instance.LoadBundlePath);

        Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");

        if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            Singleton<GameManager>.Instance.CurrentChallengeMode_Count = Singleton<GameManager>.Instance.CurrentChallengeMode_Count + 1;
        }
        else
        {
            Singleton<GameManager>.Instance.GameLevel = (int.Parse(Singleton<GameManager>.Instance.GameLevel) + 1).ToString();
        }

        SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Removes both handlers added in OnEnable.
    /// </summary>
    void OnDisable()
    {
        Change_CurrentStatus -= MainGamePlay_Change_CurrentStatus;
        GameManager.Save_Finish -= GameManager_Save_Finish;
    }


    /// <summary>
    /// Public entry point that runs the close coroutine.
    /// </summary>
    public void Close_Hint()
    {
        StartCoroutine(_Close_Hint());
    }

    /// <summary>
    /// Hides whichever of the hint and notice panels is open, waits 0.05 s, restarts the music and
    /// resumes play unless the round has already reached Result.
    /// </summary>
    IEnumerator _Close_Hint()
    {
        if(getHintPanel.gameObject.activeInHierarchy)
        {
            getHintPanel.gameObject.SetActive(false);
        }

        if(massagePanel.gameObject.activeInHierarchy)
        {
             massagePanel.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.05f);
        Singleton<GameManager>.Instance.MusicPlayer.Play();

        if(CurrentStatus != Game_Status.Result)
        {
            Change_CurrentStatus(Game_Status.Playing);
        }
    }

    /// <summary>
    /// Asks the server to buy a hint. A reply holding "result" means too few keys and shows a
    /// notice, also clearing HintCount in challenge mode. A reply holding "ChipA" carries the new
    /// balance, and a random unfound spot is revealed on both pictures.
    /// </summary>
    public void Get_Hint()
    {
        loadingPanel.gameObject.SetActive(true);

        Singleton<GameConnect>.Instance.PurchaseHint(Singleton<GameManager>.Instance.PlayerUID , (s) =>
        {

            Debug.Log(s);

            loadingPanel.gameObject.SetActive(false);

            var json = (IDictionary)Facebook.MiniJSON.Json.Deserialize(s);

            if (json.Contains("result"))
            {
                Debug.Log("no chip");
                massagePanel.gameObject.SetActive(true);
                massagePanel.Text_Context.text = "鑰匙不足";

                if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
                {
                    Singleton<GameManager>.Instance.HintCount = 0;
                }
            }
            else if (json.Contains("ChipA"))
            {
                Singleton<GameManager>.Instance.PlayerCurrency = Convert.ToInt32(json["ChipA"]);

                List<string> Remaining = new List<string>();


                foreach (var key in ErrorPoint_IsFind.Keys)
                {
                    if(!ErrorPoint_IsFind[key])
                    {
                        Remaining.Add(key);
                    }
                }

                string FindName = string.Empty;

                // Random.Range(0, Count) excludes Count, so with three unfound spots it picks
                // index 0, 1 or 2.
                if(Remaining.Count > 1)
                {
                    FindName = Remaining[UnityEngine.Random.Range(0, Remaining.Count)];
                }
                else
                {
                    FindName = Remaining[0];
                }

                ErrorPoint_TB[FindName][0].GetComponent<ErrorPointClick>().Hints();
                ErrorPoint_TB[FindName][1].GetComponent<ErrorPointClick>().Hints();

                // Closing the hint panel resumes play.
                Close_Hint();
            }
        });
    }

    /// <summary>
    /// Starts the round with no time bonus.
    /// </summary>
    public void OnClick_CancelItem()
    {
        Window_ItemPanel.SetActive(false);
        loadingPanel.gameObject.SetActive(false);
        GameStartSetting(0);
    }

    /// <summary>
    /// CurrentSelect (1 to 3) is sent to the server; on success it is both the AddTimesID for
    /// GameStartSetting and, minus one, the index of the local item count to reduce. A "False"
    /// result shows a shortage notice and keeps the window open.
    /// </summary>
    public void OnClick_UserItem()
    {
        loadingPanel.gameObject.SetActive(true);

        Singleton<GameConnect>.Instance.Use_Time_Item(Singleton<GameManager>.Instance.PlayerUID, Window_ItemPanel.GetComponent<ItemSelectPanel>().CurrentSelect,
                                            (s) =>
                                            {
                                                loadingPanel.gameObject.SetActive(false);

                                                Debug.Log("[OnClick_UserItem]: " + s);

                                                var json = (IDictionary)Facebook.MiniJSON.Json.Deserialize(s);
                                                Debug.Log(json["result"].ToString());
                                                if (json["result"].ToString() == "False")
                                                {
                                                    massagePanel.gameObject.SetActive(true);
                                                    massagePanel.Text_Context.text = "道具數量不足";
                                                }
                                                else
                                                {
                                                    Window_ItemPanel.SetActive(false);
                                                    // Example: selecting 2 lowers Item_Times[1] by one
                                                    // and starts an 80-second round.
                                                    Singleton<GameManager>.Instance.Item_Times[Window_ItemPanel.GetComponent<ItemSelectPanel>().CurrentSelect - 1]--;
                                                    GameStartSetting(Window_ItemPanel.GetComponent<ItemSelectPanel>().CurrentSelect);
                                                }
                                            });
    }
    
    /// <summary>
    /// Buys a continue with keys. A reply holding "result" means too few keys; one holding "ChipA"
    /// gives the new balance, one life back up to 5, 30 seconds if the timer had run out, redrawn
    /// hearts and a fresh countdown, with no further continue offered this round.
    /// </summary>
    public void Cost_GameOver()
    {
        loadingPanel.gameObject.SetActive(true);

        Singleton<GameConnect>.Instance.PurchaseGameOver(Singleton<GameManager>.Instance.PlayerUID , (s) =>
        {
            loadingPanel.gameObject.SetActive(false);

            Debug.Log("[cost gameover] " + s);

            var json = (IDictionary)Facebook.MiniJSON.Json.Deserialize(s);

            if (json.Contains("result"))
            {
                Debug.Log("no chip");
                massagePanel.gameObject.SetActive(true);
                massagePanel.Text_Context.text = "鑰匙不足";
            }
            else if (json.Contains("ChipA"))
            {
                //扣除鑰匙
                Singleton<GameManager>.Instance.PlayerCurrency = Convert.ToInt32(json["ChipA"]);
                
                //增加愛心
                if (LifeCount < 5)
                {
                    LifeCount++;
                }

                //增加時間
                if (Slider_TimeBar.value <= 0)
                {
                    Slider_TimeBar.value = 30;
                }

                // Hearts with index below LifeCount are lit and the rest dimmed; reviving from 0
                // lives lights Hearts[0] only.
                for (int i = 0; i < Hearts.Length; i++)
                {
                    if (LifeCount - 1 >= i)
                    {
                        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_ON", (obj) =>
                        {
                            Texture2D texture = obj as Texture2D;
                            Hearts[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                            Hearts[i].GetComponent<Image>().SetNativeSize();
                        });
                    }
                    else
                    {
                        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_OFF", (obj) =>
                        {
                            Texture2D texture = obj as Texture2D;
                            Hearts[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                            Hearts[i].GetComponent<Image>().SetNativeSize();
                        });
                    }
                }

                GameOverViewAdsPanel.gameObject.SetActive(false);
                hasViewORCast = true;
                Change_CurrentStatus(Game_Status.CountDown);
            }
        });
    }

    /// <summary>
    /// Shows the rewarded ad only when that placement is ready; otherwise nothing happens and the
    /// dialog stays open.
    /// </summary>
    public void View_Ads()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {

            var options = new ShowOptions { resultCallback = HandleShowResult };

            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Only a finished ad earns the continue; after the server call returns, the reply text is not
    /// examined and the same revive as Cost_GameOver follows. Skipped or failed ads leave the
    /// dialog open.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                loadingPanel.gameObject.SetActive(true);

                Singleton<GameConnect>.Instance.PurchaseGameOverAds(Singleton<GameManager>.Instance.PlayerUID, (s) =>
                {
                    loadingPanel.gameObject.SetActive(false);

                    if (LifeCount < 5)
                    {
                        LifeCount++;
                    }

                    //增加時間
                    if (Slider_TimeBar.value <= 0)
                    {
                        Slider_TimeBar.value = 30;
                    }

                    for (int i = 0; i < Hearts.Length; i++)
                    {
                        if (LifeCount - 1 >= i)
                        {
                            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_ON", (obj) =>
                            {
                                Texture2D texture = obj as Texture2D;
                                Hearts[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                                Hearts[i].GetComponent<Image>().SetNativeSize();
                            });
                        }
                        else
                        {
                            Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Life_OFF", (obj) =>
                            {
                                Texture2D texture = obj as Texture2D;
                                Hearts[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                                Hearts[i].GetComponent<Image>().SetNativeSize();
                            });
                        }
                    }

                    GameOverViewAdsPanel.gameObject.SetActive(false);
                    hasViewORCast = true;
                    Change_CurrentStatus(Game_Status.CountDown);
                });
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    /// <summary>
    /// Declining the continue ends the round through the Result status.
    /// </summary>
    public void Close_View_Ads()
    {
        GameOverViewAdsPanel.gameObject.SetActive(false);
        Change_CurrentStatus(Game_Status.Result);
    }
}

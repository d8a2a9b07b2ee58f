/*
 * Builds and runs the shop screen. It skins its images and buttons from the "/ui" asset bundle,
 * adds one pack entry per item in GameManager.ShopPackInfo, and shows the player's currency. Awake
 * sets the static Instance and calls SetUI. Start then loads the click sound, wires the buttons,
 * builds the pack list and turns on a guide object for the current fail or DLC flow step.
 * Build_Books_ProduceList sets isCheckingStageCount and shows the loading panel, and Update keeps
 * that panel up until InitStageChipCount is zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class Page_Shop : MonoBehaviour {
  
  /// <summary>
  /// Points to the shop page whose Awake ran last; each new Awake overwrites it.
  /// </summary>
  public static Page_Shop Instance;

  /// <summary>
  /// Holds the click clip loaded in Start; onClick_Purchase plays it.
  /// </summary>
  public AudioSource SoundPlayer;

  public Button Btn_Back;
  public Button Btn_Back_help;
  public Image Shop_Background;
  public Image Back;
  public Image Icon_Key;
  public Image Icon_KeyBackground;
  public Button Btn_Purchase;

	[Header("Load Use Panel")]
	public GameObject Window_AskPanel;
	public LoadingLayer loadingPanel;
	public MassageLayer messagepanel;

	//Player
	public Text Player_CurrencyCount;

	[Header("Book")]
	public Transform Layer;
	public GameObject Prefab_Books;

	[Header("Panel")]

	public GameObject PurchasePanel;


	/// <summary>
	/// True from Build_Books_ProduceList until Update sees InitStageChipCount at zero. While it is
	/// true, Update sets the loading panel's visibility every frame.
	/// </summary>
	private bool isCheckingStageCount;

	/// <summary>
	/// Starts as the number of ShopPackInfo entries, and the loading panel hides only once this is
	/// zero. Because it is public, it can be changed from outside this class.
	/// </summary>
	public int InitStageChipCount;

  //Fail Flow Object
  public GameObject[] FailFlow_Object;
  /// <summary>
  /// Guide objects for flow steps. Start uses index 0 of each array, and onClick_Purchase swaps
  /// FailFlow_Object index 0 for index 1, so FailFlow_Object needs at least two entries while the
  /// fail flow runs.
  /// </summary>
  public GameObject[] DLCFlow_Object;


	/// <summary>
	/// SetUI runs here, before Start, so the sprite loads are requested before the buttons are
	/// wired and the pack list is built.
	/// </summary>
	void Awake () {
    Instance = this;
    SetUI();
	}

  void Start()
  {
    //Audio
    Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Click", (UnityEngine.Object obj) =>
    {
      // The volume below is set without waiting for this callback. The as-cast leaves clip null if
      // the loaded object is not an AudioClip.
      SoundPlayer.clip = obj as AudioClip;
    });

    // Reads the saved sound volume; with no saved key PlayerPrefs.GetFloat returns 0, so the click
    // plays silently.
    SoundPlayer.volume = PlayerPrefs.GetFloat("Sound");

    Btn_Back.onClick.AddListener(OnClick_Back);
    // Both back buttons share one handler, so the flow step advances in OnClick_Back whichever one
    // is pressed.
    Btn_Back_help.onClick.AddListener(OnClick_Back);
    Btn_Purchase.onClick.AddListener(onClick_Purchase);
    // Building the list also raises the loading panel. This happens before the currency text and
    // guide objects are set.
    Build_Books_ProduceList();

    // The currency text is set once, when the page starts.
    Player_CurrencyCount.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString();

    //Fail Flow UI
    if (Singleton<GameManager>.Instance.isFailFlow)
    {
      // The fail flow is checked first, so the DLC guide shows only when the fail flow is off.
      // Within each flow the guide appears at a single step: ClickAddCurrency here, SelectDLC
      // below.
      if (Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.ClickAddCurrency)
      {
        FailFlow_Object[0].SetActive(true);
      }
    }
    else if (Singleton<GameManager>.Instance.isDLCFlow)
    {
      if (Singleton<GameManager>.Instance.CurrentDLCFlow == GameManager.DLCFlow.SelectDLC)
      {
        DLCFlow_Object[0].SetActive(true);
      }
    }
  }

	void Update () {
		// While checking, the panel stays visible each frame until the counter is zero; then it is
		// hidden once and checking stops. Example: with 3 packs, the panel stays up until
		// InitStageChipCount holds 0.
		if(isCheckingStageCount)
		{
			if(InitStageChipCount == 0){
				isCheckingStageCount = false;
				loadingPanel.gameObject.SetActive(false);
			}
			else{
				loadingPanel.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Each LoadBundle call names a texture in "/ui". Its callback wraps the whole texture in a
	/// sprite pivoted at the bottom-left (Vector2.zero) and assigns it. The off/up textures become
	/// a button's normal image, and the on/down textures become its pressed sprite.
	/// </summary>
	void SetUI(){
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Shop_background", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Shop_Background.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Button_Back", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Back.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      // A second sprite is created from the same texture for the help back button.
      Btn_Back_help.image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Key", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Icon_Key.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Base", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Icon_KeyBackground.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });

		//Button change
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "buy_off", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Btn_Purchase.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "buy_on", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      // A fresh SpriteState carries only the pressed sprite, so assigning it clears any
      // highlighted, selected or disabled sprites the button had.
      SpriteState Btn_Purchase_spriteState = new SpriteState();
      Btn_Purchase_spriteState.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      Btn_Purchase.spriteState = Btn_Purchase_spriteState;
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Window_Ask", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Background.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Yes_off", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      // One sprite object is shared by the ask panel's buy button and the purchase panel's
      // watch-reward button.
      Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Btn_Buy.GetComponent<Image>().sprite = sprite;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_WatchReward.image.sprite = sprite;
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Yes_ON", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      SpriteState yes_up_state = new SpriteState();
      yes_up_state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

      // The same pressed state goes to both confirm buttons, so they look alike when pressed.
      Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Btn_Buy.spriteState = yes_up_state;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_WatchReward.spriteState = yes_up_state;

    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "No_off", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Btn_Close.GetComponent<Image>().sprite = sprite;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_CancelWatch.image.sprite = sprite;
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "NO_ON", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      SpriteState no_up_state = new SpriteState();
      no_up_state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

      // The close and cancel buttons of the two panels share the same pressed state, as the
      // confirm buttons do.
      Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Btn_Close.spriteState = no_up_state;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_CancelWatch.spriteState = no_up_state;
    });

    //Shop_PurchasePanel_UI
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_shop_bottom", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      PurchasePanel.GetComponent<PurchasePanel>().Windows.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "shop_close_up", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Close.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Close_help.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "shop_close_down", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      SpriteState close_down_state = new SpriteState();
      close_down_state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

      PurchasePanel.GetComponent<PurchasePanel>().Btn_Close.spriteState = close_down_state;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Close_help.spriteState = close_down_state;
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_shop_frame", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      // Each frame icon gets its own Sprite built from the shared texture; an empty Icon_Board
      // array leaves nothing to set.
      for (int i = 0; i < PurchasePanel.GetComponent<PurchasePanel>().Icon_Board.Length; i++)
      {
        PurchasePanel.GetComponent<PurchasePanel>().Icon_Board[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      }
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_shop_key", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      for (int i = 0; i < PurchasePanel.GetComponent<PurchasePanel>().Icon_Key.Length; i++)
      {
        PurchasePanel.GetComponent<PurchasePanel>().Icon_Key[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      }
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_coin", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      for (int i = 0; i < PurchasePanel.GetComponent<PurchasePanel>().CurrencyIcon.Length; i++)
      {
        PurchasePanel.GetComponent<PurchasePanel>().CurrencyIcon[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      }
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_shop_Ads", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_AdVideo.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });

    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Icon_Board", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      PurchasePanel.GetComponent<PurchasePanel>().Image_Background_AskHelpReward.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "button_off", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      // The three buy buttons share one normal sprite and, in the next callback, one pressed
      // state.
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy5.image.sprite = sprite;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy10.image.sprite = sprite;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy15.image.sprite = sprite;
    });
    Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "button_on", (UnityEngine.Object obj) =>
    {
      Texture2D texture = obj as Texture2D;
      SpriteState button5_down_state = new SpriteState();
      button5_down_state.pressedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy5.spriteState = button5_down_state;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy10.spriteState = button5_down_state;
      PurchasePanel.GetComponent<PurchasePanel>().Btn_Buy15.spriteState = button5_down_state;
  
    });

    Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");
  }

	//Button function
	void OnClick_Back() {
    // The flow advances only when it is at its BackStage step: the fail flow goes to SelecetStage
    // and the DLC flow to ClickNextStage. Other steps are left unchanged, and the fail flow takes
    // precedence.
    if (Singleton<GameManager>.Instance.isFailFlow)
    {
      if (Singleton<GameManager>.Instance.CurrentFailFlow == GameManager.FailFlow.BackStage)
      {
        Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.SelecetStage;
      }
    }
    else if (Singleton<GameManager>.Instance.isDLCFlow)
    {
      if (Singleton<GameManager>.Instance.CurrentDLCFlow == GameManager.DLCFlow.BackStage)
      {
        Singleton<GameManager>.Instance.CurrentDLCFlow = GameManager.DLCFlow.ClickNextStage;
      }
    }
    // TargetScene is set before the scene change, so the value is in place when LoadingScene
    // starts.
    LoadingSceneManager.TargetScene = "Stage";
    SceneManager.LoadScene("LoadingScene");
	}

  void onClick_Purchase()
  {
    SoundPlayer.Play();
    PurchasePanel.SetActive(true);
    // In the fail flow, the step becomes ClickFree whatever it was, and the guide switches from
    // FailFlow_Object[0] to [1]. Outside it, the panel just opens; the DLC flow is not touched
    // here.
    if (Singleton<GameManager>.Instance.isFailFlow)
    {
      Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.ClickFree;
      FailFlow_Object[0].SetActive(false);
      FailFlow_Object[1].SetActive(true);
    }
  }

	//Function
	//Book
	public void Build_Books_ProduceList(){
		// The flag and panel go up before any entry is built. With an empty ShopPackInfo the
		// counter is 0, so Update hides the panel on the next frame.
		isCheckingStageCount = true;
		loadingPanel.gameObject.SetActive(true);
		InitStageChipCount = Singleton<GameManager>.Instance.ShopPackInfo.Count;
		for(int i=0; i < Singleton<GameManager>.Instance.ShopPackInfo.Count; i++){
			// Each pack gets a new prefab instance parented under Layer.
			GameObject CloneBooks = Instantiate(Prefab_Books, Layer);
			// Keeps the instance's local x and y but sets z to 0, and resets its scale to 1 under
			// the new parent.
			CloneBooks.transform.localPosition = new Vector3(CloneBooks.transform.localPosition.x, CloneBooks.transform.localPosition.y, 0);
			CloneBooks.transform.localScale = Vector3.one;
			// Each entry is read as a dictionary with PackName and PackId keys. Both values go to
			// PuzzleClip.Set as strings, and a missing or null value fails at ToString.
			IDictionary shopItem = (IDictionary)Singleton<GameManager>.Instance.ShopPackInfo[i];
			CloneBooks.GetComponent<PuzzleClip>().Set(shopItem["PackName"].ToString(), shopItem["PackId"].ToString());
		}
	}

}

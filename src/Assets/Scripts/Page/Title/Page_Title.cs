/*
 * Runs the title screen as a small state machine. Each step raises Change_Page_Status, whose
 * handler ChangeStatus records CurrentStatus and calls the matching step method. A UID saved in
 * PlayerPrefs leads straight to Login; without one, the guest and Facebook buttons start a guest
 * or Facebook registration, and the Facebook login and player-info callbacks feed back into the
 * machine. After login or registration, game data, daily-login info and shop info are fetched in
 * that order through server callbacks. The chain ends in LoadSence, which shows the Start button
 * that opens the Stage through the loading scene. An empty login response or a failed or cancelled
 * Facebook login shows the message layer and returns to WaitLoginType.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rennerio;
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections;
using System;

public class Page_Title : MonoBehaviour
{ 
    /// <summary>
    /// States of the title flow. The normal success path is Login or Register, then LoadDailyInfo,
    /// then LoadShopInfo, then LoadSence.
    /// </summary>
    public enum TitleStatus
    {           
        WaitLoginType,
        Register,
        Login,
        LoadSence,
        LoadDailyInfo,
        LoadShopInfo,
        LoginError
    }

    /// <summary>
    /// ChangeStatus is the only handler, attached in Start and removed in OnDisable. Raising this
    /// event with no handler attached throws a NullReferenceException.
    /// </summary>
    public event Action<TitleStatus> Change_Page_Status;

    public AudioSource SoundPlayer;
    [Header("Background")]
    public Image Logo_Book;
    public Image Logo_Title;
    public Image Logo_scope;
    [Header("Button Login and Play")]
    public Button Btn_Guest_Login;
    public Button Btn_Facebook_Login;
    public Button Btn_Start;

    /*******************/
    public TitleStatus CurrentStatus;
    /// <summary>
    /// Shown with an error text when a connection fails or a Facebook login does not succeed.
    /// </summary>
    public MassageLayer messageLayer;
    /*******************/
    void Awake()
    {
        Singleton<IAP>.Instance.InitializeIAP();

        // These are static events on FacebookUse, so they keep this page referenced until
        // OnDisable removes the handlers.
        FacebookUse.Callback_FBLogin += FB_Login_Callback;
        FacebookUse.Callback_GatPlayerInfo += FacebookUse_Callback_GatPlayerInfo;

        Singleton<GameManager>.Instance.InstanceAudioSource();

        // Starts loading the logo and button artwork. Each sprite is assigned in its own load
        // callback.
        SetUI();

        /***** FB *****/
        Singleton<FacebookUse>.Instance.Init();

        /**** IOS Game Center *****/
        Singleton<iosGameCenter>.Instance.GameCenterLogin((bool reuslt) =>
        {
            Debug.Log(reuslt);
        });
    }

    // Use this for initialization
    void Start()
    {
        // The click clip is assigned only inside the callback, so SoundPlayer has no clip until
        // the callback runs.
        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Click", (UnityEngine.Object obj) =>
        {
            SoundPlayer.clip = obj as AudioClip;
        });

        // On first run the sound volume defaults to 1, the top of AudioSource's 0 to 1 volume
        // range. The stored value is then applied on every launch.
        if(!PlayerPrefs.HasKey("Sound"))
        {
            PlayerPrefs.SetFloat("Sound",1);
        }
        SoundPlayer.volume = PlayerPrefs.GetFloat("Sound");


        // Stops whatever the shared music player was playing before the looping title track is
        // requested and played.
        Singleton<GameManager>.Instance.MusicPlayer.Stop();

        Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", "Title", (UnityEngine.Object obj) =>
        {
            Singleton<GameManager>.Instance.MusicPlayer.clip = obj as AudioClip;
        });
        Singleton<GameManager>.Instance.MusicPlayer.loop = true;

        Singleton<GameManager>.Instance.MusicPlayer.Play();

        Btn_Guest_Login.onClick.AddListener(OnClick_Btn_Guest_Login);
        Btn_Facebook_Login.onClick.AddListener(OnClick_Btn_Facebook_Login);
        Btn_Start.onClick.AddListener(OnClick_Btn_Start);

        // Must come before the next line; otherwise the first raise would have no handler.
        Change_Page_Status += ChangeStatus;

        Change_Page_Status(TitleStatus.WaitLoginType);
    }

    /// <summary>
    /// Removes the handlers that Awake and Start attached.
    /// </summary>
    private void OnDisable()
    {
        Change_Page_Status -= ChangeStatus;
        FacebookUse.Callback_FBLogin -= FB_Login_Callback;
        FacebookUse.Callback_GatPlayerInfo -=FacebookUse_Callback_GatPlayerInfo;
    }

    /****************/

    void SetUI()
    {
        // Each texture becomes a sprite covering the whole texture, with its pivot at the
        // bottom-left corner (Vector2.zero).
        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "logo_book", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Logo_Book.sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "logo_title", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Logo_Title.sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "clogo_scope", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Logo_scope.sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });


        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_START_OFF", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Btn_Start.GetComponent<Image>().sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Btn_START_ON", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            // A new SpriteState replaces the button's whole state, so only the pressed sprite is
            // set on it; the other state sprites are left empty.
            var _spriteState = new SpriteState();
            _spriteState.pressedSprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
            Btn_Start.spriteState = _spriteState;
        });


        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "FB_Login_OFF", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Btn_Facebook_Login.GetComponent<Image>().sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "FB_Login_ON", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            var _spriteState = new SpriteState();
            _spriteState.pressedSprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
            Btn_Facebook_Login.spriteState = _spriteState;
        });



        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Guest_Login_OFF", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            Btn_Guest_Login.GetComponent<Image>().sprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
        });

        Singleton<UI_LoadAssetBundle>.Instance.LoadBundle("/ui", "Guest_Login_ON", (UnityEngine.Object obj) =>
        {
            var _tex2d = obj as Texture2D;
            var _spriteState = new SpriteState();
            _spriteState.pressedSprite = Sprite.Create(_tex2d, new Rect(0, 0, _tex2d.width, _tex2d.height), Vector2.zero);
            Btn_Guest_Login.spriteState = _spriteState;
        });

        Singleton<UI_LoadAssetBundle>.Instance.UnloadAssetBundle("/ui");

    }


    /// <summary>
    /// Step methods raise the event again from inside their callbacks or directly. Transitions can
    /// therefore nest in one call chain, and CurrentStatus always holds the latest state. Unlisted
    /// values do nothing.
    /// </summary>
    void ChangeStatus(TitleStatus status)
    {
        CurrentStatus = status;

        switch (status)
        {
            case TitleStatus.WaitLoginType:
                WaitLoginType();
                break;
            case TitleStatus.Register:
                Register();
                break;
            case TitleStatus.Login:
                Login();
                break;
            case TitleStatus.LoadSence:
                LoadSence();
                break;
            case TitleStatus.LoadDailyInfo:
                LoadDailyInfo();
                break;
            case TitleStatus.LoadShopInfo:
                LoadShopInfo();
                break;

            case TitleStatus.LoginError:
                LoginError();
                break;
            default:

                break;
        }
    }

    void WaitLoginType()
    {
        // A stored UID means this device registered before. The login buttons stay hidden and
        // Login runs at once.
        if (PlayerPrefs.HasKey("UID"))
        {
                Btn_Facebook_Login.gameObject.SetActive(false);
                Btn_Guest_Login.gameObject.SetActive(false);

                Singleton<GameManager>.Instance.PlayerUID = PlayerPrefs.GetString("UID");

                Change_Page_Status(TitleStatus.Login);
        }
        else
        {
            Btn_Facebook_Login.gameObject.SetActive(true);
            Btn_Guest_Login.gameObject.SetActive(true);
        }
    }

    void Register()
    {
        // A null PlayerFBID means no Facebook player info was gathered, so the account is created
        // as a guest.
        if (Singleton<GameManager>.Instance.PlayerFBID == null) //Guest Register
        {
            // The response is JSON whose "result" object carries the new UID and the ChipA
            // currency.
            Singleton<GameConnect>.Instance.Login( null, null, null, null, (string s) =>
            {
                Debug.Log(s);

                var dict = Json.Deserialize(s) as System.Collections.IDictionary;

                var resultDict = dict["result"] as System.Collections.IDictionary;

                Singleton<GameManager>.Instance.PlayerUID = resultDict["UID"].ToString();
                // Saving the UID makes the next launch take the automatic Login path in
                // WaitLoginType.
                PlayerPrefs.SetString("UID", resultDict["UID"].ToString());

                // Convert.ToInt32 accepts the numeric types MiniJSON produces. For example, a
                // ChipA of 1500 becomes 1500; a value outside the int range throws.
                Singleton<GameManager>.Instance.PlayerCurrency = Convert.ToInt32(resultDict["ChipA"]);

                // Only after game data is read does the flow move on to daily info. The callback
                // calls ChangeStatus directly, which has the same effect as raising the event
                // while ChangeStatus is the only handler.
                Singleton<GameManager>.Instance.Read_GameData( Singleton<GameManager>.Instance.PackJson , () => ChangeStatus(TitleStatus.LoadDailyInfo));

            });

        }
        else //FB Register
        {
            // The Facebook id, name and email were filled in by FacebookUse_Callback_GatPlayerInfo
            // before this state was entered.
            Singleton<GameConnect>.Instance.Login( null, Singleton<GameManager>.Instance.PlayerFBID, Singleton<GameManager>.Instance.PlayerFBName,Singleton<GameManager>.Instance.PlayerFBEmail, (string s) =>
            {
                var dict = Json.Deserialize(s) as System.Collections.IDictionary;

                var resultDict = dict["result"] as System.Collections.IDictionary;

                Singleton<GameManager>.Instance.PlayerUID = resultDict["UID"].ToString();
                PlayerPrefs.SetString("UID", resultDict["UID"].ToString());

                Singleton<GameManager>.Instance.PlayerCurrency = Convert.ToInt32(resultDict["ChipA"]);

                Singleton<GameManager>.Instance.Read_GameData( Singleton<GameManager>.Instance.PackJson , () => ChangeStatus(TitleStatus.LoadDailyInfo));

            });
        }
    }

    void Login()
    {
        Singleton<GameConnect>.Instance.Login(Singleton<GameManager>.Instance.PlayerUID, null, null, null, (string s) =>
        {
            // An empty response counts as a connection failure. LoginError hands control back to
            // WaitLoginType, which starts Login again when a UID is stored.
            if(s == string.Empty)
            {
                messageLayer.Text_Context.text = "連線錯誤！請檢查網路連線";
                messageLayer.gameObject.SetActive(true);
                Change_Page_Status(TitleStatus.LoginError);
            }
            else
            {
                var dict = Json.Deserialize(s) as System.Collections.IDictionary;

                var resultDict = dict["result"] as System.Collections.IDictionary;

                // The server returns the Facebook fields for every account. An empty FacebookID
                // marks a guest account and is checked below.
                Singleton<GameManager>.Instance.PlayerFBID = resultDict["FacebookID"].ToString();
                Singleton<GameManager>.Instance.PlayerFBName = resultDict["Name"].ToString();
                Singleton<GameManager>.Instance.PlayerFBEmail = resultDict["Email"].ToString();
                Singleton<GameManager>.Instance.PlayerCurrency = Convert.ToInt32(resultDict["ChipA"]);

                Singleton<GameManager>.Instance.Read_GameData( Singleton<GameManager>.Instance.PackJson , ()=>
                {
                    // Guests go straight on. Facebook accounts first refresh their Facebook info,
                    // and the player-info callback then continues to LoadDailyInfo, because
                    // CurrentStatus is Login here rather than WaitLoginType.
                    if(Singleton<GameManager>.Instance.PlayerFBID == string.Empty)
                    {
                        Change_Page_Status(TitleStatus.LoadDailyInfo);
                    }
                    else
                    {
                        if(Singleton<FacebookUse>.Instance.isFacebookLogin){
                            Singleton<FacebookUse>.Instance.GetPlayerInfo();

                        }
                        else
                        {
                            Singleton<FacebookUse>.Instance.Login();
                        }
                    }
                });
            }
        });
    }

    void LoadSence()
    {
        // This is the final state: the login buttons are hidden and only Start remains.
        Btn_Facebook_Login.gameObject.SetActive(false);
        Btn_Guest_Login.gameObject.SetActive(false);
        Btn_Start.gameObject.SetActive(true);
    }

    void LoadShopInfo()
    {
        Singleton<GameConnect>.Instance.Download_Shop((string s) =>
        {
            Debug.Log("[download shop]"+ s);
            // The "shopItem" list is kept as raw dictionaries, each logged here by its PackId and
            // PackName.
            Singleton<GameManager>.Instance.ShopPackInfo = (Json.Deserialize(s) as System.Collections.IDictionary)["shopItem"] as System.Collections.IList;
            foreach(System.Collections.IDictionary dict in Singleton<GameManager>.Instance.ShopPackInfo)
            {
                Debug.Log("PackId:"+dict["PackId"]+"  PackName:"+dict["PackName"]);
            }

            Change_Page_Status(TitleStatus.LoadSence);
        });
    }

    void LoadDailyInfo()
    {
        // The daily-info response for this UID is handed to DailyLogin before the shop data is
        // requested.
        Singleton<GameConnect>.Instance.QueryDailyInfo(Singleton<GameManager>.Instance.PlayerUID,(string s) =>
        {
            Debug.Log(s);
            var _dict = Json.Deserialize(s) as System.Collections.IDictionary;

            Singleton<DailyLogin>.Instance.Set(_dict);

            Change_Page_Status(TitleStatus.LoadShopInfo);
        });
    }

    void LoginError()
    {
        
        // Returning to WaitLoginType either shows the login buttons again or, with a UID stored,
        // retries Login.
        Change_Page_Status(TitleStatus.WaitLoginType);
    }



    private void OnClick_Btn_Guest_Login()
    {
        // A stored UID means the account already exists, so the guest button logs in instead of
        // registering again.
        if (PlayerPrefs.HasKey("UID"))
        {
            Singleton<GameManager>.Instance.PlayerUID = PlayerPrefs.GetString("UID");
            Change_Page_Status(TitleStatus.Login);
        }
        else
        {
            Change_Page_Status(TitleStatus.Register);
        }
    }

    private void OnClick_Btn_Facebook_Login()
    {
        if (PlayerPrefs.HasKey("UID"))
        {
            Singleton<GameManager>.Instance.PlayerUID = PlayerPrefs.GetString("UID");
            Change_Page_Status(TitleStatus.Login);
        }
        else
        {
            // The outcome arrives in FB_Login_Callback. On success, the player-info callback moves
            // to Register because the status is still WaitLoginType.
            Singleton<FacebookUse>.Instance.Login();
        }


    }

    private void OnClick_Btn_Start()
    {
        // The loading scene opens with Stage set as its target scene.
        LoadingSceneManager.TargetScene = "Stage";
        SceneManager.LoadScene("LoadingScene");
    }
    /****************/
    #region FB Login CallBack
    void FB_Login_Callback(IResult result)
    {
        // Success is judged by FacebookUse's login flag, not by the result. Fetching the player
        // info continues the flow in FacebookUse_Callback_GatPlayerInfo.
        if (Singleton<FacebookUse>.Instance.isFacebookLogin)
        {
            Singleton<FacebookUse>.Instance.GetPlayerInfo();
        }
        else
        {
            if (result.Cancelled)
            {
                // The status changes first, so WaitLoginType has already run by the time the
                // message is filled in and shown.
                Change_Page_Status(TitleStatus.LoginError);
                messageLayer.Text_Context.text = "玩家取消登入";
                messageLayer.gameObject.SetActive(true);
            }
            else
            {
                Change_Page_Status(TitleStatus.LoginError);
                messageLayer.Text_Context.text = "連線錯誤！請檢查網路連線";
                messageLayer.gameObject.SetActive(true);
            }
        }
    }

    void FacebookUse_Callback_GatPlayerInfo(System.Collections.IDictionary dir)
    {
        Singleton<GameManager>.Instance.PlayerFBID = dir["id"].ToString();
        Singleton<GameManager>.Instance.PlayerFBName = dir["name"].ToString();

        // Email may be absent from the dictionary. In that case PlayerFBEmail keeps whatever value
        // it held before.
        if(dir.Contains("email"))
        {
            Singleton<GameManager>.Instance.PlayerFBEmail =  dir["email"].ToString();
        }

        // WaitLoginType here means a fresh sign-in from the Facebook button, so a new account is
        // registered. From the Login path, the flow moves on to LoadDailyInfo instead.
        if (CurrentStatus == TitleStatus.WaitLoginType)
        {
            Change_Page_Status(TitleStatus.Register);
        }
        else
        {
            Change_Page_Status(TitleStatus.LoadDailyInfo);
        }
        }


    #endregion
}

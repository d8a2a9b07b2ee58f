/*
 * Drives a footer bar of settings, Game Center, Facebook login, share and invite buttons, and
 * grants a reward key after a share or invite the server confirms. Awake subscribes four handlers
 * to static FacebookUse events, and OnDisable removes them. Share and invite each have an
 * eight-hour cooldown stored as a timestamp string in PlayerPrefs, and the same check decides both
 * button clicks and the red bubble badges. Linking Facebook runs a chain: login, then player info,
 * then an account update on the server, then a save-data download, which may switch the local
 * player to another UID and replace its game records.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Facebook.Unity;
using Facebook.MiniJSON;
using System;
using System.IO;
using System.Collections.Generic;

public class FooterMenu : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recently awakened footer, so other scripts can reach it without a
	/// scene lookup.
	/// </summary>
	public static FooterMenu Instance;
    public GameObject Background;
	public Image Icon_Menu;
	public Button Button_Setting;
	public Button Button_Post;
	public Button Button_Invite;
	public Button Btn_FB;
	public Button Btn_Acihs;
    public Button Button_Post_out;
    public Button Button_Invite_out;
    public Button Button_FB_out;
    /// <summary>
    /// Indices 0 and 2 are the share badges and 1 and 3 the invite badges, one of each for the
    /// inner and the "_out" button sets, so the array needs at least four entries.
    /// </summary>
    public Image[] BubbleWindow;
    public Image[] Icon_keys;

	void Awake ()
	{
		Instance = this;

		// Handlers go on static events, so they outlive this object unless OnDisable removes them.
		FacebookUse.Callback_AppRequest += FacebookUse_Callback_AppRequest;
		FacebookUse.Callback_PostShare += FacebookUse_Callback_PostShare;
		FacebookUse.Callback_LinkFBLogin += FacebookUse_Callback_LinkFBLogin;
		FacebookUse.Callback_GatPlayerInfo += FacebookUse_Callback_GatPlayerInfo;
	}

	void FacebookUse_Callback_PostShare (bool b)
	{
		// The share flow gets here whatever the outcome, so the loading panel is hidden first on
		// both the success and the failure path.
		Page_Stage.Instance.loadingPanel.gameObject.SetActive (false);

		if (b)
		{
			push.startAlarm (Application.productName, Application.productName, "免費鑰匙大方送，快來九藏請喝碴一同回味喵窩", 720, Application.productName);

			// The server decides whether the reward is granted; only a reply holding "ChipA"
			// counts as success, and its value replaces the local currency rather than adding to
			// it.
			Singleton<Rennerio.GameConnect>.Instance.Verify_Ads (Singleton<GameManager>.Instance.PlayerUID, delegate(string s)
			{
				IDictionary dir = (IDictionary)Json.Deserialize (s);

				if (dir.Contains ("ChipA"))
				{
					Singleton<GameManager>.Instance.PlayerCurrency = System.Convert.ToInt32 (dir ["ChipA"]);

					Page_Stage.Instance.Text_Current_Currency.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString ();

					// Starts the eight-hour share cooldown that OnClick_Post, show and
					// Check_Bubble read back.
					PlayerPrefs.SetString("FB_ShareCD", System.DateTime.Now.ToString());

                    BubbleWindow[0].gameObject.SetActive(false);
                    BubbleWindow[2].gameObject.SetActive(false);

					Page_Stage.Instance.messagepanel.Text_Context.text= "獲得一把鑰匙";
					Page_Stage.Instance.messagepanel.gameObject.SetActive (true);
                    Page_Stage.Instance.ShowKey();

                    Page_Stage.Instance.sharePanel.Close();
				}
				else
				{
                    Page_Stage.Instance.messagepanel.Text_Context.text = "分享失敗！請檢查網路連線";
                    Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
                }
			});


		}
		else
		{
            Page_Stage.Instance.messagepanel.Text_Context.text = "分享失敗！請檢查網路連線";
            Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
		}
	}

	void FacebookUse_Callback_AppRequest (IAppRequestResult obj)
	{
		Debug.Log (obj.RawResult);

		// A cancelled or failed invite dialog is ignored silently, with no message and no
		// cooldown.
		if (obj.Cancelled || !string.IsNullOrEmpty (obj.Error))
		{
		}
		else
		{
			push.startAlarm (Application.productName, Application.productName, "免費鑰匙大方送，快來九藏請喝碴一同回味喵窩", 720, Application.productName);

			Singleton<Rennerio.GameConnect>.Instance.Verify_Ads (Singleton<GameManager>.Instance.PlayerUID, delegate(string s)
			{
				IDictionary dir = (IDictionary)Json.Deserialize (s);

				if (dir.Contains ("ChipA"))
				{
					Singleton<GameManager>.Instance.PlayerCurrency = System.Convert.ToInt32 (dir ["ChipA"]);

					Page_Stage.Instance.Text_Current_Currency.text = Singleton<GameManager>.Instance.PlayerCurrency.ToString ();

					Page_Stage.Instance.messagepanel.Text_Context.text= "獲得一把鑰匙";
					Page_Stage.Instance.messagepanel.gameObject.SetActive (true);

					// Starts the invite cooldown; unlike the share path, the timestamp is saved
					// after the message panel opens, which makes no difference because all of this
					// runs in one callback.
					PlayerPrefs.SetString("FB_InviteCD", System.DateTime.Now.ToString());

                    Page_Stage.Instance.ShowKey();

                    BubbleWindow[1].gameObject.SetActive(false);
                    BubbleWindow[3].gameObject.SetActive(false);
				}
				else
				{
					Page_Stage.Instance.messagepanel.Text_Context.text= "邀請好友失敗！請檢查網路連線";
					Page_Stage.Instance.messagepanel.gameObject.SetActive (true);
				}
			});
		}
	}

	/// <summary>
	/// Listeners are added here rather than in Awake, so the buttons react only once Start has run;
	/// the "_out" buttons share the same handlers as the inner ones.
	/// </summary>
	void Start ()
	{
		Button_Setting.onClick.AddListener (OnClick_Setup);
		Button_Post.onClick.AddListener (OnClick_Post);
		Button_Invite.onClick.AddListener (OnClick_Invite);
		Btn_FB.onClick.AddListener (OnClick_FB_Connect);
		Btn_Acihs.onClick.AddListener (OnClick_Btn_Acihs);
        Button_FB_out.onClick.AddListener(OnClick_FB_Connect);
        Button_Post_out.onClick.AddListener(OnClick_Post);
        Button_Invite_out.onClick.AddListener(OnClick_Invite);

        // The login state at Start picks which set is visible: the connect buttons when logged
        // out, the share and invite buttons when logged in. Badges are refreshed only in the
        // logged-in case.
        if (Singleton<FacebookUse>.Instance.isFacebookLogin)
		{
            Btn_FB.gameObject.SetActive(false);
            Button_Invite.gameObject.SetActive(true);
            Button_Post.gameObject.SetActive(true);

            Button_FB_out.gameObject.SetActive(false);
            Button_Invite_out.gameObject.SetActive(true);
            Button_Post_out.gameObject.SetActive(true);

            Check_Bubble();
        }
        else
		{
            Btn_FB.gameObject.SetActive(true);
            Button_Invite.gameObject.SetActive(false);
            Button_Post.gameObject.SetActive(false);

            Button_FB_out.gameObject.SetActive(true);
            Button_Invite_out.gameObject.SetActive(false);
            Button_Post_out.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Removes the same four handlers Awake added, so callbacks stop reaching a disabled footer.
	/// </summary>
	void OnDisable ()
	{
		FacebookUse.Callback_AppRequest -= FacebookUse_Callback_AppRequest;
		FacebookUse.Callback_PostShare -= FacebookUse_Callback_PostShare;
		FacebookUse.Callback_LinkFBLogin -= FacebookUse_Callback_LinkFBLogin;
		FacebookUse.Callback_GatPlayerInfo -= FacebookUse_Callback_GatPlayerInfo;
	}

	void OnClick_Btn_Acihs ()
	{
		Singleton<iosGameCenter>.Instance.OpenService ();
	}

	void OnClick_Setup ()
	{
        Page_Stage.Instance.SoundPlayer.Play();

        Page_Stage.Instance.SetupPanel.SetActive (true);
	}

	void OnClick_Post ()
	{
        Page_Stage.Instance.SoundPlayer.Play();

        if (PlayerPrefs.HasKey("FB_ShareCD"))
        {
            // The timestamp was written with DateTime.Now.ToString and is parsed back with
            // Convert.ToDateTime, so the result is the time elapsed since the last rewarded share.
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_ShareCD"));

            // Checking Days as well as Hours matters because TimeSpan.Hours wraps at 24: after 1
            // day 2 hours, Hours is 2, but Days is 1, so the panel still opens.
            if (span.Days >= 1 || span.Hours >= 8)
            {
                Page_Stage.Instance.sharePanel.Show();
            }
            else
            {
                // The remaining wait is rounded from whole elapsed hours: after 5h30m, Hours is 5,
                // so the message says 3.
                Page_Stage.Instance.messagepanel.Text_Context.text = "你還是" + (8 - span.Hours).ToString() + "小時後再來吧！";
                Page_Stage.Instance.messagepanel.gameObject.SetActive(true);

            }
        }
        else
        {
            Page_Stage.Instance.sharePanel.Show();
        }
	}

	void OnClick_Invite ()
	{
		// Same eight-hour rule as OnClick_Post, but it goes straight to the Facebook app request,
		// with no share panel and no click sound.
		if (PlayerPrefs.HasKey ("FB_InviteCD"))
		{
			TimeSpan span = DateTime.Now - Convert.ToDateTime (PlayerPrefs.GetString ("FB_InviteCD"));

			if (span.Days >= 1 || span.Hours >= 8)
			{
				Singleton<FacebookUse>.Instance.AppRequest ();
			}
			else
			{
				Page_Stage.Instance.messagepanel.Text_Context.text= "你還是"+(8-span.Hours).ToString()+"小時後再來吧！";
				Page_Stage.Instance.messagepanel.gameObject.SetActive (true);

			}



		}
		else
		{
			Singleton<FacebookUse>.Instance.AppRequest ();
		}
	}

	void OnClick_FB_Connect ()
	{
		// Login runs asynchronously; the loading panel stays up until
		// FacebookUse_Callback_LinkFBLogin fails or the account chain below finishes.
		Singleton<FacebookUse>.Instance.LinkFacebook ();
		Page_Stage.Instance.loadingPanel.gameObject.SetActive (true);
	}

    /// <summary>
    /// Shows the footer and turns on each pair of badges whose action is off cooldown or has never
    /// been used; a missing key counts as available.
    /// </summary>
    public void show()
    {
        Background.SetActive(true);

        


        if (PlayerPrefs.HasKey("FB_ShareCD"))
        {
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_ShareCD"));

            if (span.Days >= 1 || span.Hours >= 8)
            {
                BubbleWindow[0].gameObject.SetActive(true);
                BubbleWindow[2].gameObject.SetActive(true);
            }
            else
            {
                BubbleWindow[0].gameObject.SetActive(false);
                BubbleWindow[2].gameObject.SetActive(false);

            }
        }
        else
        {
            BubbleWindow[0].gameObject.SetActive(true);
            BubbleWindow[2].gameObject.SetActive(true);
        }

        if (PlayerPrefs.HasKey("FB_InviteCD"))
        {
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_InviteCD"));

            if (span.Days >= 1 || span.Hours >= 8)
            {
                BubbleWindow[1].gameObject.SetActive(true);
                BubbleWindow[3].gameObject.SetActive(true);
            }
            else
            {
                BubbleWindow[1].gameObject.SetActive(false);
                BubbleWindow[3].gameObject.SetActive(false);

            }

        }
        else
        {
            BubbleWindow[1].gameObject.SetActive(true);
            BubbleWindow[3].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Gives the badges the same result as show without turning on the background; Start calls it
    /// only for players already logged in.
    /// </summary>
    void Check_Bubble()
    {
        if (PlayerPrefs.HasKey("FB_ShareCD"))
        {
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_ShareCD"));

            if (span.Days >= 1 || span.Hours >= 8)
            {
                BubbleWindow[0].gameObject.SetActive(true);
                BubbleWindow[2].gameObject.SetActive(true);
            }
            else
            {
                BubbleWindow[0].gameObject.SetActive(false);
                BubbleWindow[2].gameObject.SetActive(false);

            }
        }
        else
        {
            BubbleWindow[0].gameObject.SetActive(true);
            BubbleWindow[2].gameObject.SetActive(true);
        }

        if (PlayerPrefs.HasKey("FB_InviteCD"))
        {
            TimeSpan span = DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FB_InviteCD"));

            if (span.Days >= 1 || span.Hours >= 8)
            {
                BubbleWindow[1].gameObject.SetActive(true);
                BubbleWindow[3].gameObject.SetActive(true);
            }
            else
            {
                BubbleWindow[1].gameObject.SetActive(false);
                BubbleWindow[3].gameObject.SetActive(false);

            }

        }
        else
        {
            BubbleWindow[1].gameObject.SetActive(true);
            BubbleWindow[3].gameObject.SetActive(true);
        }
    }


	void FacebookUse_Callback_LinkFBLogin (ILoginResult result)
	{
		// On a cancelled or failed login, the chain stops here; on success, control continues in
		// FacebookUse_Callback_GatPlayerInfo once player info arrives.
		if (result.Cancelled || !string.IsNullOrEmpty (result.Error))
		{
			Page_Stage.Instance.loadingPanel.gameObject.SetActive (false);

			Page_Stage.Instance.messagepanel.Text_Context.text= "FB 登入已取消";
			Page_Stage.Instance.messagepanel.gameObject.SetActive (true);
		}
		else
		{
			Singleton<FacebookUse>.Instance.GetPlayerInfo ();
		}
	}

	void FacebookUse_Callback_GatPlayerInfo (IDictionary dir)
	{
		// "id" and "name" are indexed directly, while "email" is read only when present, so a
		// previous PlayerFBEmail value stays if the reply has none.
		Singleton<GameManager>.Instance.PlayerFBID = dir["id"].ToString();
		Singleton<GameManager>.Instance.PlayerFBName = dir["name"].ToString();

		if (dir.Contains ("email"))
		{
			Singleton<GameManager>.Instance.PlayerFBEmail = dir["email"].ToString();
		}

		Singleton<Rennerio.GameConnect>.Instance.UpdateFacebookAccount (Singleton<GameManager>.Instance.PlayerUID, Singleton<GameManager>.Instance.PlayerFBID, Singleton<GameManager>.Instance.PlayerFBName, Singleton<GameManager>.Instance.PlayerFBEmail, delegate (string s)
		{
			Debug.Log("[FacebookUse]: "+s);

			IDictionary secondDir = (IDictionary)Json.Deserialize (s);
			// The reply must hold a "result" object; its "UID" names the server account now tied
			// to this Facebook ID, and it may differ from the local PlayerUID.
			IDictionary result = (IDictionary)secondDir ["result"];

			// The save file for that UID is written to GameData.dat in persistentDataPath, and the
			// handler below reads it back from there.
			Singleton<Rennerio.GameConnect>.Instance.DownLoadPlayerData (result ["UID"].ToString(), Application.persistentDataPath+"/GameData.dat", delegate(string downloadMessage) {

				Debug.Log("[Download player data] "+downloadMessage);
				// A matching UID means the Facebook account was bound to the current player, so
				// local records are kept and only a reload is flagged.
				if(result ["UID"].ToString() == Singleton<GameManager>.Instance.PlayerUID)
				{
					Debug.Log("[FacebookUse] same uid");
					Singleton<GameManager>.Instance.isReload=true;
					Page_Stage.Instance.loadingPanel.gameObject.SetActive (false);

					Page_Stage.Instance.messagepanel.Text_Context.text= "已成功綁定帳號";
					Page_Stage.Instance.messagepanel.gameObject.SetActive (true);
				}
				else
				{
					Debug.Log("[FacebookUse] not same uid");
					// A different UID means Facebook already belonged to another account: the UID
					// is persisted, currency comes from the account reply, and the downloaded file
					// replaces every local game record.
					PlayerPrefs.SetString ("UID", result ["UID"].ToString ());
					Singleton<GameManager>.Instance.PlayerUID = PlayerPrefs.GetString ("UID");
					Singleton<GameManager>.Instance.PlayerCurrency = System.Convert.ToInt32 (result ["ChipA"]);
					PlayerPrefs.Save ();

					string gamesData = Singleton<SL_JsonManager>.Instance.LoadJsonData (Application.persistentDataPath+"/GameData.dat");

					Debug.Log("[FacebookUser] "+gamesData);

					// The file is expected to be JSON whose "data" is a list of records; each is
					// converted field by field into a GameData in constructor order.
					IList recordsList = (IList)((IDictionary)Json.Deserialize (gamesData)) ["data"];

					// Cleared before the loop so the downloaded records replace the old list
					// instead of being appended to it.
					Singleton<GameManager>.Instance.PlayerGameData.Clear ();

					foreach (IDictionary recordItem in recordsList)
					{
						GameData item = new GameData (
							                recordItem ["Pack_Name"].ToString (),
							                System.Convert.ToInt32 (recordItem ["Stage_No"]),
							                System.Convert.ToInt32 (recordItem ["Level"]),
							                System.Convert.ToInt32 (recordItem ["Level_Star"]),
							                System.Convert.ToInt32 (recordItem ["Level_Total"]),
							                System.Convert.ToInt32 (recordItem ["Level_Pass"]),
							                System.Convert.ToInt32 (recordItem ["Level_Fail"]),
							                System.Convert.ToInt32 (recordItem ["Level_BestLife"]),
							                System.Convert.ToSingle (recordItem ["Level_BestTime"]),
							                recordItem ["First_3StarDate"].ToString (),
							                System.Convert.ToInt32 (recordItem ["H_Level_Star"]),
							                System.Convert.ToInt32 (recordItem ["H_Level_Total"]),
							                System.Convert.ToInt32 (recordItem ["H_Level_Pass"]),
							                System.Convert.ToInt32 (recordItem ["H_Level_Fail"]),
							                System.Convert.ToInt32 (recordItem ["H_Level_BestLife"]),
							                System.Convert.ToSingle (recordItem ["H_Level_BestTime"]),
							                recordItem ["H_First_3StarDate"].ToString ());

						Singleton<GameManager>.Instance.PlayerGameData.Add (item);
					}

					Singleton<GameManager>.Instance.isReload=true;

					Page_Stage.Instance.loadingPanel.gameObject.SetActive (false);

					Page_Stage.Instance.messagepanel.Text_Context.text= "已成功綁定帳號";
					Page_Stage.Instance.messagepanel.gameObject.SetActive (true);
				}

				// This runs after either branch above, so a "No File" download deletes any stale
				// GameData.dat and rebuilds default data for the "free-1" and "free-2" packs.
				if (downloadMessage == "No File")
				{
					if (File.Exists (Application.persistentDataPath+"/GameData.dat"))
					{
						File.Delete (Application.persistentDataPath+"/GameData.dat");
					}

					Singleton<GameManager>.Instance.Initialize_GameData (Singleton<GameManager>.Instance.PackJson, "free-1");
					Singleton<GameManager>.Instance.Initialize_GameData (Singleton<GameManager>.Instance.PackJson, "free-2");
				}
			});


		});



	}
}

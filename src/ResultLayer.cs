/*
 * Shows the end-of-round result panels for normal and challenge play. Exactly five found errors
 * counts as a win; anything else is a loss. After choosing win or lose, the code plays the
 * matching sound and saves or reports progress through the game manager. In normal play,
 * Show_Result computes a star rating, and show_Win animates whatever the shared starcount holds
 * when it is called. In challenge play, each stage's elapsed time is added to a running total;
 * after the last stage of mode One, that total is submitted and stars animate from the reply
 * callback. Every button handler resets starcount and routes back into Page_GamePlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Facebook.MiniJSON;
using UnityEngine.SceneManagement;

public class ResultLayer : MonoBehaviour {

	[Header("Win Button Group")]
	public GameObject WinScreen;
	public TweenScale[] Star;
	public Button WinButton_Next;
	public Button WinButton_Replay;
	public Button WinButton_BackStage;
	public Image Icon_WinStar,Icon_Book_Win,Icon_Shine;

	[Header("Lose Button Group")]
	public GameObject LoseScreen;
	public Button LoseButton_Replay;
	public Button LoseButton_BackStage;
	public Image Icon_Book_Lose,Icon_LoseStar;

	[Header("Challenge Win Button Group")]
	public GameObject Challenge_WinPanel;
	public TweenScale[] ChallengeStar;
	public Button Btn_ChallengeWinNext;
	public Button Btn_ChallengeWinReplay;
	public Button Btn_ChallengeWinBackStage;
	public Text TimeText,ContentText;

	[Header("Challenge Lose Button Group")]
	public GameObject Challenge_LosePanel;
	public Button Btn_ChallengeLostReplay;
	public Button Btn_ChallengeLostBackStage;
	public Text TimeLostText;

	public Image FailFlow;

	/// <summary>
	/// Star rating from 1 to 3, written by Show_Result or the challenge reply callback and read by
	/// show_Win; the click handlers reset it to 0.
	/// </summary>
	int starcount;

	/// <summary>
	/// The normal and challenge button groups share the same three handlers, so mode-specific
	/// behaviour lives inside the handlers. Challenge_showWin later sets the final visibility of
	/// the challenge win buttons.
	/// </summary>
	void Awake(){
		WinButton_Next.onClick.AddListener (OnClick_Next);
		WinButton_Replay.onClick.AddListener (OnClick_Replay);
		WinButton_BackStage.onClick.AddListener (OnClick_BackStage);
		LoseButton_Replay.onClick.AddListener (OnClick_Replay);
		LoseButton_BackStage.onClick.AddListener (OnClick_BackStage);

		Btn_ChallengeWinNext.onClick.AddListener(OnClick_Next);
		Btn_ChallengeWinReplay.onClick.AddListener(OnClick_Replay);
		Btn_ChallengeWinBackStage.onClick.AddListener(OnClick_BackStage);
		Btn_ChallengeLostReplay.onClick.AddListener(OnClick_Replay);
		Btn_ChallengeLostBackStage.onClick.AddListener(OnClick_BackStage);

		Btn_ChallengeWinBackStage.gameObject.SetActive (false);
		Btn_ChallengeWinReplay.gameObject.SetActive (false);
		Btn_ChallengeWinReplay.gameObject.SetActive (false);
	}

	/// <summary>
	/// Reads FoundErrorCount, LifeCount and the timer slider, so it must run after the round ends.
	/// Stars are scaled to zero first so that their tween grows them from nothing.
	/// </summary>
	public void Show_Result(){
		gameObject.SetActive (true);
		for (var i = 0; i < Star.Length; i++) {
			Star [i].transform.localScale = Vector3.zero;
		}
		Debug.Log ("star" + Star[0]);
		// mission complete
		if(Page_GamePlay.Instance.FoundErrorCount == 5)
		{
			Singleton<GameManager>.Instance.MusicPlayer.clip = Page_GamePlay.Instance.WinSound;
			starcount = 1;
			// GameLevel is held as a string, and int.Parse throws if it is not numeric. When the
			// level equals StageMapcount, it is the last stage and there is no next level to
			// offer.
			if (int.Parse (Singleton<GameManager>.Instance.GameLevel) == Singleton<GameManager>.Instance.StageMapcount)
			{
				WinButton_Next.gameObject.SetActive (false);
			}

			// calulate star
			if (Page_GamePlay.Instance.LifeCount >= 3) {
				starcount += 1;
			}

			if (Page_GamePlay.Instance.Slider_TimeBar.value > 30f) {
				starcount += 1;
			}

			Page_GamePlay.Instance.loadingPanel.gameObject.SetActive (true);
			Page_GamePlay.Instance.SaveStatus = "Win";
			// The win save passes stars, lives and the slider value; the lose branch uses the
			// overload without arguments.
			Singleton<GameManager>.Instance.Save_GameData(starcount,Page_GamePlay.Instance.LifeCount,Page_GamePlay.Instance.Slider_TimeBar.value);
		}
        // mission failed
		else{
			Singleton<GameManager>.Instance.MusicPlayer.clip = Page_GamePlay.Instance.LoseSound;
			Page_GamePlay.Instance.loadingPanel.gameObject.SetActive (true);
			Page_GamePlay.Instance.SaveStatus = "Lose";
			Singleton<GameManager>.Instance.Save_GameData();
		}

		// Both branches set the clip, so it is played once here.
		Singleton<GameManager>.Instance.MusicPlayer.Play ();
	}
		
	public void Challenge_showResult()
	{
		
		gameObject.SetActive (true);

		// mission complete
		if (Page_GamePlay.Instance.FoundErrorCount == 5) {
			Singleton<GameManager>.Instance.MusicPlayer.clip = Page_GamePlay.Instance.WinSound;
			// While stages remain, this stage's time is the slider's maxValue minus its value, and
			// it is added to the running total. For example, StageMapcount 5 and count 2 give
			// remainedStage 3.
			if (Singleton<GameManager>.Instance.CurrentChallengeMode_Count < Singleton<GameManager>.Instance.StageMapcount) { // --------Challenge mode
				int remainedStage = Singleton<GameManager>.Instance.StageMapcount - Singleton<GameManager>.Instance.CurrentChallengeMode_Count;
				float time = Page_GamePlay.Instance.Slider_TimeBar.maxValue - Page_GamePlay.Instance.Slider_TimeBar.value;
				Singleton<GameManager>.Instance.Challenge_GameTotalTime += time;
				ContentText.text = "通過了第" + Singleton<GameManager>.Instance.CurrentChallengeMode_Count + "關!" + "還有" + remainedStage + "關";
				TimeText.text = "消耗時間:" + time.ToString("f2") + "秒";
			} else {
				float time = Page_GamePlay.Instance.Slider_TimeBar.maxValue - Page_GamePlay.Instance.Slider_TimeBar.value;
				// On the last stage, only mode One adds the time and submits; other modes leave
				// the total unchanged here.
				if (Singleton<GameManager>.Instance.CurrentChallengeMode == GameManager.Sellect_ChallengeMode.One) {  
				
				
					Singleton<GameManager>.Instance.Challenge_GameTotalTime += time;
					Singleton<Rennerio.GameConnect>.Instance.Update_Ch_Mode1(Singleton<GameManager>.Instance.PlayerUID, Singleton<GameManager>.Instance.TagName, Singleton<GameManager>.Instance.Challenge_GameTotalTime.ToString(), (s) =>
					{
						// The reply is a JSON string. If it contains ChipA, that value replaces
						// PlayerCurrency rather than adding to it.
						IDictionary returnData = (IDictionary)Json.Deserialize(s);
						Debug.Log("[Challenge_showResult]s:" + s);
						if (returnData.Contains("ChipA"))
						{
							Page_GamePlay.Instance.massagePanel.gameObject.SetActive(true);
							Page_GamePlay.Instance.massagePanel.Text_Context.text = "獲得鑰匙";
							Singleton<GameManager>.Instance.PlayerCurrency = System.Convert.ToInt32(returnData["ChipA"]);
						}
						ContentText.text = "挑戰模式一完美過關!";
						TimeText.text = "總消耗時間:" + Singleton<GameManager>.Instance.Challenge_GameTotalTime.ToString("f2") + "秒";

						for (var i = 0; i < ChallengeStar.Length; i++)
						{
							ChallengeStar[i].transform.localScale = Vector3.zero;
						}
						// Lower total time earns more stars: under 90 gives 3, from 90 to under
						// 120 gives 2, and 120 or more gives 1. For example, 100 seconds gives 1 +
						// 0 + 1 = 2.
						starcount = 1;

						if (Singleton<GameManager>.Instance.Challenge_GameTotalTime < 90)
						{
							starcount += 1;
						}

						if (Singleton<GameManager>.Instance.Challenge_GameTotalTime < 120)
						{
							starcount += 1;
						}

						StartCoroutine(_Show_Result(starcount));
					});
				}
			}

			// This runs at once, without waiting for the server reply. Challenge_showWin hides the
			// loading panel again, and the stars appear only when the callback fires.
			Page_GamePlay.Instance.loadingPanel.gameObject.SetActive (true);
			Page_GamePlay.Instance.SaveStatus = "Win";
			Challenge_showWin ();
		} else {
			Singleton<GameManager>.Instance.MusicPlayer.clip = Page_GamePlay.Instance.LoseSound;
			// The displayed total includes this stage, but Challenge_GameTotalTime itself is not
			// increased on a loss.
			float time = Page_GamePlay.Instance.Slider_TimeBar.maxValue - Page_GamePlay.Instance.Slider_TimeBar.value;
			float totaltime = time + Singleton<GameManager>.Instance.Challenge_GameTotalTime;		

			Page_GamePlay.Instance.loadingPanel.gameObject.SetActive (true);
			Page_GamePlay.Instance.SaveStatus = "Lose";
			Challenge_showLose ();
			TimeLostText.text = "總消耗時間:" + totaltime.ToString("f2") + "秒";
		}

		Singleton<GameManager>.Instance.MusicPlayer.Play ();
	}

	public void show_Win(){
		WinScreen.SetActive (true);
		LoseScreen.SetActive (false);
		StartCoroutine (_Show_Result (starcount));
		// Elapsed time for the achievement check is maxValue minus value, each rounded to two
		// decimals before subtracting.
		Singleton<iosGameCenter>.Instance.Check_Achievement (Singleton<GameManager>.Instance.TagName,System.Convert.ToInt32(Singleton<GameManager>.Instance.GameLevel),(float)(System.Math.Round(Page_GamePlay.Instance.Slider_TimeBar.maxValue,2) - System.Math.Round(Page_GamePlay.Instance.Slider_TimeBar.value,2)),starcount,Page_GamePlay.Instance.LifeCount,Singleton<GameManager>.Instance.ErrorName);
	}

	public void show_Lose(){
		WinScreen.SetActive (false);
		LoseScreen.SetActive (true);
		// Applies only when no FailFlow preference key exists; this method never writes that key
		// itself.
		if (!PlayerPrefs.HasKey ("FailFlow")) {
			Singleton<GameManager>.Instance.isFailFlow = true;
			Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.LeaveGame;
			FailFlow.gameObject.SetActive (true);
		}
	}
	public void Challenge_showWin()
	{
		Challenge_WinPanel.SetActive(true);
		Challenge_LosePanel.SetActive(false);
		 
		// Mid-run stages offer only Next; the final stage offers only Back and Replay.
		if (Singleton<GameManager>.Instance.CurrentChallengeMode_Count < Singleton<GameManager>.Instance.StageMapcount)
		{
			Btn_ChallengeWinBackStage.gameObject.SetActive(false);
			Btn_ChallengeWinReplay.gameObject.SetActive(false);
			Btn_ChallengeWinNext.gameObject.SetActive(true);
		}
		else
		{
			Btn_ChallengeWinBackStage.gameObject.SetActive(true);
			Btn_ChallengeWinReplay.gameObject.SetActive(true);
			Btn_ChallengeWinNext.gameObject.SetActive(false);
		}

		Page_GamePlay.Instance.loadingPanel.gameObject.SetActive(false);
	}

	public void Challenge_showLose()
	{
		Challenge_WinPanel.SetActive(false);
		Challenge_LosePanel.SetActive(true);
		Page_GamePlay.Instance.loadingPanel.gameObject.SetActive(false);
	}


	/// <summary>
	/// Waits 0.15 s, then 0.5 s before each star, so three stars finish at 1.65 s. A count of 0
	/// shows none, and counts above 3 still stop at three.
	/// </summary>
	IEnumerator _Show_Result(int StarAmount) {
		yield return new WaitForSeconds (0.15f);
		if (StarAmount >= 1) {
			yield return new WaitForSeconds (0.5f);
			Show_Star (0);
		}
		if (StarAmount >= 2) {
			yield return new WaitForSeconds (0.5f);
			Show_Star (1);
		}
		if (StarAmount >= 3) {
			yield return new WaitForSeconds (0.5f);
			Show_Star (2);
		}
		yield return null;
	}

	/// <summary>
	/// The current mode decides which star array animates; index must be within that array.
	/// </summary>
	void Show_Star(int index) {
		if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode) {
			ChallengeStar [index].Play ();
		} else {
			Star [index].Play ();
		}
	}


	#region Listener

	void OnClick_Replay() {
		Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
		Page_GamePlay.Instance.SoundPlayer.Play ();

		starcount = 0;
		if (Singleton<GameManager>.Instance.CurrentModeStatus != GameManager.Mode_Status.ChallengeMode) {
			Page_GamePlay.Instance.RePlayGame();
		} else {
			// A challenge replay restarts from stage 1 with a zero total and reloads LoadingScene
			// instead of replaying in place.
			Singleton<GameManager>.Instance.CurrentChallengeMode_Count = 1;
			Singleton<GameManager>.Instance.Challenge_GameTotalTime = 0;
			SceneManager.LoadScene ("LoadingScene");
		}
	}
	void OnClick_Next() {
		Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
		Page_GamePlay.Instance.SoundPlayer.Play ();

		starcount = 0;
		Page_GamePlay.Instance.NextGame ();
	}
	void OnClick_BackStage() {
		Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
		Page_GamePlay.Instance.SoundPlayer.Play ();

		starcount = 0;
		// If the fail flow is active, leaving through this button switches its step to GotoShop.
		if (Singleton<GameManager>.Instance.isFailFlow) {
			Singleton<GameManager>.Instance.CurrentFailFlow = GameManager.FailFlow.GotoShop;
		}
		Page_GamePlay.Instance.BackStage ();
		// The challenge total is cleared after BackStage, so the next challenge run starts from
		// zero.
		if (Singleton<GameManager>.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode) {
			Singleton<GameManager>.Instance.Challenge_GameTotalTime = 0;
		}
	}

	#endregion
}

/*
 * A pause menu that passes its replay, back-to-stage and continue buttons to
 * Page_GamePlay.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseLayer : MonoBehaviour {

	public Image PauseWindows;
	public Image PauseTitle;
	public Button Btn_RePlay;
	public Button Btn_BackStage;
	public Button Btn_Continue;
	public Image Pause_IconTitle2;

	void Start () {
		Btn_RePlay.onClick.AddListener(OnClick_RePlay);
		Btn_BackStage.onClick.AddListener(OnClick_BackStage);
		Btn_Continue.onClick.AddListener(OnClick_Continue);
	}

	void OnClick_RePlay(){
		// SaveStatus is set first. In challenge mode the run restarts by resetting the count to 1
		// and the total time to 0, then reloading LoadingScene; other modes replay in place.
		Page_GamePlay.Instance.SaveStatus = "RePlay";
		if(Singleton<GameManager>.Instance.CurrentModeStatus != GameManager.Mode_Status.ChallengeMode){
			Page_GamePlay.Instance.RePlayGame();
		}else{
			Singleton<GameManager>.Instance.CurrentChallengeMode_Count = 1;
			Singleton<GameManager>.Instance.Challenge_GameTotalTime = 0;
			SceneManager.LoadScene ("LoadingScene");
		}
	}

	void OnClick_BackStage(){
		// Records BackStage as the save status before leaving the game.
		Page_GamePlay.Instance.SaveStatus = "BackStage";
		Page_GamePlay.Instance.BackStage();
	}

	public void OnClick_Continue(){
		Page_GamePlay.Instance.Continue_Play();
	}
}

/*
 * Drives the challenge-mode selection window. It has five mode buttons: only the first sets a mode
 * on the GameManager singleton and highlights itself, while the others open the stage page's
 * message panel. The Yes button records first use in PlayerPrefs, resets the challenge counters
 * and loads the gameplay scene through the loading scene. The No button records first use and
 * closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChallengeMode : MonoBehaviour {

    public Image Window_ChallengeMode;

    public Button[] Btn_Modes;

    public Text text;

    public Button Btn_ChallengeModeYes;
    public Button Btn_ChallengeModeNo;

	// Use this for initialization
	void Start () {
        // Btn_Modes needs at least five entries, or these lines throw.
        Btn_Modes[0].onClick.AddListener(OnClick_BtnOne);
        Btn_Modes[1].onClick.AddListener(OnClick_BtnTwe);
        Btn_Modes[2].onClick.AddListener(OnClick_BtnThree);
        Btn_Modes[3].onClick.AddListener(OnClick_BtnFour);
        Btn_Modes[4].onClick.AddListener(OnClick_BtnFive);
        Btn_ChallengeModeYes.onClick.AddListener(OnClick_Btn_Mode_ChallengeYes);
        Btn_ChallengeModeNo.onClick.AddListener(OnClick_Btn_Mode_ChallengeNo);
	}

    void OnClick_BtnOne()
    {
        Singleton<GameManager>.Instance.CurrentChallengeMode = GameManager.Sellect_ChallengeMode.One;
        text.text = "挑戰一:連續模式";
        CollorMode(1);
    }
    void OnClick_BtnTwe()
    {
        Page_Stage.Instance.messagepanel.Text_Context.text = "未開放！\n敬請期待";
        Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
    }
    void OnClick_BtnThree()
    {
        Page_Stage.Instance.messagepanel.Text_Context.text = "未開放！\n敬請期待";
        Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
    }
    void OnClick_BtnFour()
    {
        Page_Stage.Instance.messagepanel.Text_Context.text = "未開放！\n敬請期待";
        Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
    }

    void OnClick_BtnFive()
    {
        Page_Stage.Instance.messagepanel.Text_Context.text = "未開放！\n敬請期待";
        Page_Stage.Instance.messagepanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Tints the buttons so only the 1-based mode is white. Mode 1 makes Btn_Modes[0] white and the
    /// rest gray, while 0 or a value above the array length leaves every button gray.
    /// </summary>
    public void CollorMode(int mode)
    {
        for (int i = 1; i <= Btn_Modes.Length; i++)
        {
            if (i == mode)
            {
                Btn_Modes[i - 1].GetComponent<Image>().color = Color.white;
            }
            else
            {
                Btn_Modes[i - 1].GetComponent<Image>().color = Color.gray;
            }
        }
    }

    public void OnClick_Btn_Mode_ChallengeYes()
    {
        if (PlayerPrefs.HasKey("ChMode1") == false)
        {
            PlayerPrefs.SetString("ChMode1", "result");
            //目錄:挑戰模式不在閃黃光
            Page_Stage.Instance.mPackLayer.GetComponent<PackLayer>().Image_ChMode03.SetActive(false);
        }
        // The count starts at 1 and the total time at 0 for each new run, before the scene switch.
        Singleton<GameManager>.Instance.CurrentChallengeMode_Count = 1;
        Singleton<GameManager>.Instance.Challenge_GameTotalTime = 0;
        LoadingSceneManager.TargetScene = "GamePlay";
        SceneManager.LoadScene("LoadingScene");
    }

    public void OnClick_Btn_Mode_ChallengeNo()
    {
        if (PlayerPrefs.HasKey("ChMode1") == false)
        {
            // The key is set whichever button is pressed, so either choice ends the first-time
            // state.
            PlayerPrefs.SetString("ChMode1", "result");
        }
        Singleton<GameManager>.Instance.CurrentChallengeMode = GameManager.Sellect_ChallengeMode.One;
        Window_ChallengeMode.gameObject.SetActive(false);
    }
}

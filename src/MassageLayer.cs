/*
 * Handles closing a message popup and picks one follow-up from global game state, checked in
 * priority order: fail flow, DLC flow, reload, company error, then open hints in challenge mode.
 * Only the first matching flag's branch runs, and the popup hides itself afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rennerio;

public class MassageLayer : MonoBehaviour
{
    public Image Window;
    public Text Text_Context;
    public Button Btn_Close;

    /// <summary>
    /// When set, closing tears down the game connection and goes through the loading scene to the
    /// company logo scene.
    /// </summary>
    public bool iscompanyError;
    // Use this for initialization
    void Start()
    {
        Btn_Close.onClick.AddListener(OnClick_Close);
    }

    void OnClick_Close()
    {
        if (GameManager.Instance.isFailFlow)//遊戲中故事挑戰失敗流程
        {
            if (GameManager.Instance.CurrentFailFlow == GameManager.FailFlow.CloseMessage)//關閉失敗視窗流程
            {
                // The fail flow advances only from its close-message step; any other step leaves
                // the state untouched.
                GameManager.Instance.CurrentFailFlow = GameManager.FailFlow.CloseAdsPanel;
                Page_Shop.Instance.FailFlow_Object[2].SetActive(true);
            }
        }
        else if (GameManager.Instance.isDLCFlow)
        {
            if (GameManager.Instance.CurrentDLCFlow == GameManager.DLCFlow.CloseMessage)
            {
                GameManager.Instance.CurrentDLCFlow = GameManager.DLCFlow.BackStage;
                Page_Shop.Instance.DLCFlow_Object[1].SetActive(false);
                Page_Shop.Instance.DLCFlow_Object[2].SetActive(true);
            }
        }
        else if (GameManager.Instance.isReload)
        {
            // The flag is cleared before loading so the reload happens once per popup.
            GameManager.Instance.isReload = false;
            LoadingSceneManager.TargetScene = "Stage";
            SceneManager.LoadScene("LoadingScene");
        }
        else if (iscompanyError)
        {
            iscompanyError = false;
            GameConnect.Instance.Destory();
            LoadingSceneManager.TargetScene = "CompanyLogo";
            SceneManager.LoadScene("LoadingScene");
        }
        else if (GameManager.Instance.HintCount >= 1 && GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            Page_GamePlay.Instance.Close_Hint();
        }
        


        // This runs after whichever branch matched, or when none did.
        gameObject.SetActive(false);
    }
}

/*
 * Handles the hint-purchase dialog. Both buttons play the click sound through Page_GamePlay's
 * player, then either request a hint or close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetHintPanel : MonoBehaviour {

    public Image HintWindow;
    public Image Icon_Base, Icon_Key;
    public Button Btn_Cost, Btn_Cancel;
    public Text Content;

    // Use this for initialization
    void Start ()
    {
        Btn_Cost.onClick.AddListener(OnClick_Cost);
        Btn_Cancel.onClick.AddListener(OnClick_Cancel);
    }

    public void OnClick_Cost()
    {
        Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
        Page_GamePlay.Instance.SoundPlayer.Play();
        Page_GamePlay.Instance.Get_Hint();
        // The purchase is counted in GameManager.HintCount only in challenge mode, after Get_Hint
        // has run.
        if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
        {
            GameManager.Instance.HintCount++;
        }
    }
    public void OnClick_Cancel()
    {
        Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
        Page_GamePlay.Instance.SoundPlayer.Play();
        Page_GamePlay.Instance.Close_Hint();
    }
}

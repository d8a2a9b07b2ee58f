/*
 * Wires the game-over panel's three buttons to Page_GamePlay: pay to continue, watch an ad, or
 * close. Each handler first plays the shared click sound by swapping the clip on Page_GamePlay's
 * SoundPlayer, then passes the choice on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameoverViewAds : MonoBehaviour {

    public Image Windows;
    public Image Label_key;
    public Image Icon_key;
    public Text Text_keyAmount;
    public Button Btn_Cost, Btn_Ads, Btn_Cancel;
    // Use this for initialization
    void Start ()
    {
        // Listeners are added in Start, so the buttons do nothing before this component's first
        // frame.
        Btn_Ads.onClick.AddListener(OnClick_Ads);
        Btn_Cost.onClick.AddListener(OnClick_Cost);
        Btn_Cancel.onClick.AddListener(OnClick_Cancel);
    }
    void OnClick_Cost()
    {
        Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
        Page_GamePlay.Instance.SoundPlayer.Play();
        Page_GamePlay.Instance.Cost_GameOver();
    }
    void OnClick_Ads()
    {
        Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
        Page_GamePlay.Instance.SoundPlayer.Play();
        Page_GamePlay.Instance.View_Ads();
    }
    void OnClick_Cancel()
    {
        Page_GamePlay.Instance.SoundPlayer.clip = Page_GamePlay.Instance.Sound_Click;
        Page_GamePlay.Instance.SoundPlayer.Play();
        Page_GamePlay.Instance.Close_View_Ads();
    }
}

/*
 * Shows the daily login rewards. It marks one stamp per claimed day, plays the scale tween on the
 * newest stamp and then reveals the exit button. The exit button closes the panel and, when the
 * challenge is open, unlocks the challenge pack.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DailyPanel : MonoBehaviour {

    public Image Icon_Background;
    public Image[] Icon_Daily;

    public Image[] Icon_Day;
    public Image[] IconDayWord;
    public Image[] IconProps_1;
    public Image[] IconProps_2;
    public Image[] IconProps_3;
    public Image IconProps_Day7;

    public TweenScale[] confim;

    public Button Btn_exit;

	// Use this for initialization
	void Start () {
        Btn_exit.onClick.AddListener(onClick_Btn_exit);

        // RewardCount must be between 1 and confim.Length, since _Show_Result indexes confim at
        // RewardCount - 1.
        for (int i = 0; i < Singleton<DailyLogin>.Instance.RewardCount; i++)
        {
            confim[i].gameObject.SetActive(true);
        }

        StartCoroutine(_Show_Result(Singleton<DailyLogin>.Instance.RewardCount));
	}

    void onClick_Btn_exit()
    {
        Page_Stage.Instance.dailypanel.SetActive(false);
        if (Page_Stage.Instance.mPackLayer.Check_ChallengeIsOpen())
        {
            Page_Stage.Instance.mPackLayer.Image_ChMode01.SetActive(true);
            Page_Stage.Instance.mPackLayer.is_CurrentPackLock = false;
            Page_Stage.Instance.mPackLayer.LockImage.SetActive(false);
        }
    }

    /// <summary>
    /// With dayAmount 3, stamps 0 to 2 are already active, stamp 2 plays its tween after 0.5
    /// seconds, and the exit button appears 0.8 seconds later.
    /// </summary>
    IEnumerator _Show_Result(int dayAmount)
    {
        yield return new WaitForSeconds(0.5f);
        confim[dayAmount - 1].gameObject.SetActive(true);
        Show_confim(dayAmount - 1);
        yield return new WaitForSeconds(0.8f);
        Btn_exit.gameObject.SetActive(true);
        yield return null;
    }

    void Show_confim(int index)
    {
        confim[index].Play();
    }
}

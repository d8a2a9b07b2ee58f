/*
 * Status panel for the startup download: a message with animated dots, a progress slider, and a
 * row of cat images that appear as the slider fills. Show starts the dot loop and showDownload
 * starts the cat loop. FinishUpdate ends the dot loop and shows every cat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Panel_DownloadPanel : MonoBehaviour {

    public GameObject[] ProgressCat;

    public Slider Slider_DownloadProgress;
    public Text Text_DownloadMessage;

    public string CurrentMessage;

    /// <summary>
    /// Guards PlayDownload so that repeated Show calls run only one dot loop.
    /// </summary>
    private bool isPlaying;

    /// <summary>
    /// Starts true. Once FinishUpdate clears it, the dot loop ends, and since nothing sets it back,
    /// later Show calls do not animate.
    /// </summary>
    private bool isPlaying_Loading = true;

    void Start()
    {
    }

    public void setMessage(string Message)
    {
        // Updating CurrentMessage makes a running dot loop cycle on the new text.
        CurrentMessage = Message;
        Text_DownloadMessage.text = Message;
    }

    public void Show(string _setMessage)
    {
        gameObject.SetActive(true);
        CurrentMessage = _setMessage;
        Text_DownloadMessage.text = CurrentMessage;
        StartCoroutine(PlayDownload());
    }

    /// <summary>
    /// 讀進度條
    /// </summary>
    /// <param name="setDownloadMessage">進度條文字</param>
    public void showDownload(string setDownloadMessage)
    {
        Slider_DownloadProgress.gameObject.SetActive(true);
        Slider_DownloadProgress.value = 0;
        CurrentMessage = setDownloadMessage;
        Text_DownloadMessage.text = setDownloadMessage;
        StartCoroutine(PlayDownload_Cats());
    }

    /// <summary>
    /// 關閉進度條
    /// </summary>
    public void Close_ProgressBar()
    {
        Slider_DownloadProgress.gameObject.SetActive(false);
    }

    //停止更新
    public void FinishUpdate(string _setMessage)
    {
        // The dot loop checks this flag only after its one-second wait, so the text set here is
        // left in place.
        isPlaying_Loading = false;
        Text_DownloadMessage.text = _setMessage;

        for (int i = 0; i < ProgressCat.Length; i++)
        {
            ProgressCat[i].SetActive(true);
        }

    }

    IEnumerator PlayDownload()
    {
        if (isPlaying) yield break;
        isPlaying = true;

        while (isPlaying_Loading == true)
        {
            // Cycles through "msg", "msg.", "msg..", "msg..." and back to "msg", one step per
            // second.
            if (Text_DownloadMessage.text == CurrentMessage + "...")
            {
                Text_DownloadMessage.text = CurrentMessage;
            }
            else
            {
                Text_DownloadMessage.text += ".";
            }
            yield return new WaitForSeconds(1.0f);
        }
        yield return null;
        isPlaying = false;
    }


    /// <summary>
    /// 進度貓顯示
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayDownload_Cats()
    {

        // Needs at least seven ProgressCat entries. Hides every cat, then each frame shows cats by
        // fill ratio: value 0.5 of maxValue 1 gives 0.5, which shows cats 0 to 3. Cats stay shown
        // once active.
        for (int i = 0; i < ProgressCat.Length; i++)
        {
            ProgressCat[i].SetActive(false);
        }

        while (true)
        {
            float percentage = Slider_DownloadProgress.value / Slider_DownloadProgress.maxValue;

            if (percentage > 0.1f)
            {
                ProgressCat[0].SetActive(true);
            }
            if (percentage > 0.15f)
            {
                ProgressCat[1].SetActive(true);
            }
            if (percentage > 0.30f)
            {
                ProgressCat[2].SetActive(true);
            }
            if (percentage > 0.45f)
            {
                ProgressCat[3].SetActive(true);
            }
            if (percentage > 0.60f)
            {
                ProgressCat[4].SetActive(true);
            }
            if (percentage > 0.75f)
            {
                ProgressCat[5].SetActive(true);
            }
            if (percentage > 0.9f)
            {
                ProgressCat[6].SetActive(true);
            }
            if (percentage > 1.0f)
            {
                break;
            }
            yield return null;
        }
    }
}

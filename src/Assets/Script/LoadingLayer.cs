/*
 * Shows a 60-second countdown slider for as long as the loading layer is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingLayer : MonoBehaviour {
    public Image Window;
    public Slider Slider_LoadingTime;
    public Image Loading_Time;
    public Text TextTitle;

    void OnEnable()
    {
        // Resets to full on each enable. The coroutine then subtracts real seconds per frame, so
        // the bar empties after 60 seconds even when timeScale is 0.
        Slider_LoadingTime.maxValue = 60;
        Slider_LoadingTime.value = Slider_LoadingTime.maxValue;
        StartCoroutine(Anima_LodingStep());
    }

    IEnumerator Anima_LodingStep()
    {
        while (gameObject.activeSelf)
        {
            Slider_LoadingTime.value = Slider_LoadingTime.value - Time.unscaledDeltaTime;
            yield return null;
        }
    }
}

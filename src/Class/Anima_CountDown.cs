/*
 * Plays a four-step countdown on one UI Image. Each step shows the next sprite from
 * Sprite_Countdown at its native size and scales it over PlayLength by sampling PlayCurve; after
 * the last step the caller's callback runs. PlayCountDown starts the coroutine on this component.
 * Time advances with unscaled delta time, so the scaling keeps its pace whatever Time.timeScale
 * is.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Anima_CountDown : MonoBehaviour
{
    public Image Image_Self;

    /// <summary>
    /// Needs at least four sprites: indices 0 to 3 are shown in order, and the last one is drawn
    /// larger.
    /// </summary>
    public Sprite[] Sprite_Countdown;

    public float PlayLength;
    float CurrentPlayTime;

    /// <summary>
    /// Multiplies elapsed time, so a step lasts about PlayLength / AnimePlay_Speed real seconds;
    /// for example, PlayLength 1 and speed 2 give roughly half a second per step.
    /// </summary>
    public float AnimePlay_Speed;
    public AnimationCurve PlayCurve;

    public void PlayCountDown(Action Finish_Callback)
    {
        StartCoroutine(_PlayCountDown(Finish_Callback));
    }

    IEnumerator _PlayCountDown(Action Finish_Callback)
    {
        //1
        CurrentPlayTime = 0;

        Image_Self.sprite = Sprite_Countdown[0];
        Image_Self.transform.localScale = Vector3.zero;
        Image_Self.SetNativeSize();

        yield return new WaitForSeconds(0.5f);

        while (CurrentPlayTime < PlayLength)
        {
            CurrentPlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;
            float scaleSize = PlayCurve.Evaluate(CurrentPlayTime / PlayLength);
            Image_Self.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
            yield return null;
        }

        //2
        CurrentPlayTime = 0;
        Image_Self.sprite = Sprite_Countdown[1];
        Image_Self.SetNativeSize();

        while (CurrentPlayTime < PlayLength)
        {
            CurrentPlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;
            float scaleSize = PlayCurve.Evaluate(CurrentPlayTime / PlayLength);
            Image_Self.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
            yield return null;
        }

        //3
        CurrentPlayTime = 0;
        Image_Self.sprite = Sprite_Countdown[2];
        Image_Self.SetNativeSize();

        while (CurrentPlayTime < PlayLength)
        {
            CurrentPlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;
            float scaleSize = PlayCurve.Evaluate(CurrentPlayTime / PlayLength);
            Image_Self.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
            yield return null;
        }

        //4 GO
        CurrentPlayTime = 0;
        Image_Self.sprite = Sprite_Countdown[3];
        Image_Self.SetNativeSize();

        while (CurrentPlayTime < PlayLength)
        {
            CurrentPlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;
            float scaleSize = PlayCurve.Evaluate(CurrentPlayTime / PlayLength);
            // The final step uses 1.5 times the curve value, so a curve peak of 1 makes the last
            // sprite 1.5 times its native size.
            Image_Self.transform.localScale = new Vector3(scaleSize * 1.5f, scaleSize * 1.5f, scaleSize * 1.5f);
            yield return null;
        }

        Finish_Callback();
    }


}

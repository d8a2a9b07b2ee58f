/*
 * Animates this object's scale. Play resets the scale to From and starts a coroutine. Each frame,
 * the coroutine adds unscaled delta time times AnimePlay_Speed to the elapsed time. It then
 * samples Anima_Curve at the elapsed fraction of AnimePlayTime and scales To by that value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class TweenScale : MonoBehaviour
{

    public Vector3 From;

    public Vector3 To;

    public float AnimePlayTime;

    public float CurrentAnimePlayTime;

    public AnimationCurve Anima_Curve;

    public float AnimePlay_Speed = 1;
        
    public void Play()
    {

        CurrentAnimePlayTime = 0;
        transform.localScale = From;

        StartCoroutine(_Play());
    }
    IEnumerator _Play()
    {
        // If AnimePlayTime is zero or less, the loop never runs and the scale stays at From.
        while (CurrentAnimePlayTime < AnimePlayTime)
        {
            // Unscaled time keeps the tween running while Time.timeScale is 0. A speed of 2
            // finishes in half of AnimePlayTime.
            CurrentAnimePlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;

            // The fraction is 0 to 1 but can pass 1 on the last frame. For example, a 0.5 s tween
            // at 0.48 s plus a 0.04 s frame samples the curve at 1.04.
            float _scaleSize = Anima_Curve.Evaluate(CurrentAnimePlayTime / AnimePlayTime);

            transform.localScale = new Vector3(_scaleSize * To.x, _scaleSize * To.y, _scaleSize * To.z);

            yield return null;
        }
    }
}

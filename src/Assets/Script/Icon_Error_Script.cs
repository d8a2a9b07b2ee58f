/*
 * Plays a one-shot scale animation on the error icon, reading each frame's scale from an
 * AnimationCurve over normalized time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Icon_Error_Script : MonoBehaviour {
    public AnimationCurve TimePlay;
    public Image Sprite_Self;
    public float AnimeTimeLength;
    public float CurrentAnimePlayTime;
    public float AnimePlay_Speed;

    // Use this for initialization
    void Start () {
        StartCoroutine(PlayeScale());
	}

    IEnumerator PlayeScale()
    {
        while (CurrentAnimePlayTime < AnimeTimeLength)
        {
            // Uses unscaled time, so the effect runs even when Time.timeScale is 0. For example,
            // AnimeTimeLength 1 and speed 2 finish in 0.5 real seconds.
            CurrentAnimePlayTime += Time.unscaledDeltaTime * AnimePlay_Speed;
            float scaleSize = TimePlay.Evaluate(CurrentAnimePlayTime / AnimeTimeLength);
            Sprite_Self.transform.localScale = new Vector3(scaleSize,scaleSize,scaleSize);
            yield return null;
        }
    }
}

/*
 * Keeps two heart sprites and swaps the gameplay heart at index LifeCount to the second one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeartAnimation : MonoBehaviour {
    public Sprite[] Self;
    public void Set_Sprite1(Sprite sprite1)
    {
        // This replaces the array, so Set_Sprite1 must run before Set_Sprite2 or the second sprite
        // is lost.
        Self = new Sprite[2];
        Self[0] = sprite1;
    }

    public void Set_Sprite2(Sprite sprite2)
    {
        Self[1] = sprite2;
    }

    public IEnumerator ChangeSprite()
    {
        Page_GamePlay.Instance.Hearts[Page_GamePlay.Instance.LifeCount].GetComponent<Image>().sprite = Self[1];
        Page_GamePlay.Instance.Hearts[Page_GamePlay.Instance.LifeCount].GetComponent<Image>().SetNativeSize();
        yield return null;
    }
}

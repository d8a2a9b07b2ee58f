/*
 * Drives one clickable region over a picture. Objects named Picture_Top or Picture_Bottom act as
 * background, and a click there spawns a short-lived error icon at the click point. Any other
 * object is a target whose child icon, loaded from the ui bundle, fills in when Play_Anime hits
 * it. Set places and sizes the target and clears its found flag, and Hints blinks the icon until
 * it is found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPointClick : MonoBehaviour
{
    public BoxCollider2D ClickRange;

    Image IconRight;

    bool IsBackground;

    //Get componnet
    void Awake()
    {
        ClickRange = GetComponent<BoxCollider2D>();

        if (gameObject.name == "Picture_Top" || gameObject.name == "Picture_Bottom")
        {
            IsBackground = true;
        }
        else
        {
            IconRight = transform.GetChild(0).GetComponent<Image>();
            IconRight.fillAmount = 0;

            UI_LoadAssetBundle.Instance.LoadBundle("/ui", "O", (obj) =>
            {
                Texture2D tex2D = obj as Texture2D;
                IconRight.sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), Vector2.zero);
            });
        }


    }

    bool isFind;
    public void Set(float x, float y, float width, float height)
    {
        isFind = false;

        transform.localPosition = new Vector3(x, y,transform.localPosition.z);
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        // The collider is 15 units wider and taller than the rect; for example, a 40 by 30 target
        // gets a 55 by 45 hit box.
        ClickRange.size = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x + 15, gameObject.GetComponent<RectTransform>().sizeDelta.y + 15);
    }

    //Clickable event
    public void Play_Anime(Vector2 position)
    {
        if (!IsBackground)
        {
            isFind = true;
            IconRight.fillAmount = 0;
            StartCoroutine(_Play_RightAnime());
        }
        else{_Play_WorngAnime(position);}
    }

    //play anime.
    IEnumerator _Play_RightAnime()
    {
        while (IconRight.fillAmount < 1)
        {
            // Fills at 3 per unscaled second, so the icon completes in about a third of a second
            // even when Time.timeScale is 0.
            IconRight.fillAmount += Time.unscaledDeltaTime * 3;
            yield return null;
        }
    }

    void _Play_WorngAnime(Vector3 Triggerposition)
    {
        GameObject prefab = Instantiate(Resources.Load("Icon/Icon_Error") as GameObject);

        UI_LoadAssetBundle.Instance.LoadBundle("/ui", "X", (obj) =>
        {
            Texture2D tex2D = obj as Texture2D;
            prefab.GetComponent<Image>().sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), Vector2.zero);
        });

        prefab.transform.SetParent(GameObject.Find("Canvas").transform);
        prefab.transform.localScale = Vector3.zero;
        prefab.GetComponent<RectTransform>().position = Triggerposition;

        Destroy(prefab, .8f);
    }

    public void Reset()
    {
        IconRight.fillAmount = 0;
    }

    public void Hints()
    {
        StartCoroutine(show_Hint());
    }

    IEnumerator show_Hint()
    {
        int count = 0;

        // Blinks six times, 0.15 s on and 0.15 s off, about 1.8 s in all. The found flag is
        // checked only between blinks, and after the sixth blink the icon is left empty.
        while (!isFind)
        {
            if (count == 6)
            {
                IconRight.fillAmount = 0;
                break;
            }
            else
            {
                IconRight.fillAmount = 1;
                yield return new WaitForSeconds(0.15f);
                IconRight.fillAmount = 0;
                yield return new WaitForSeconds(0.15f);
            }

            count++;
        }
    }
}

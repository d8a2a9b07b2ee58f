/*
 * Lets the player pick one of three time items. For the current choice it shows a marker, a
 * description and the owned count, and it passes OK or Cancel to Page_GamePlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectPanel : MonoBehaviour {
    public Image Window;
    public Button Btn_TimeI, Btn_TimeII, Btn_TimeIII;
    public GameObject[] Points;
    public Button Btn_OK, Btn_Cancel;
    public Text Text_ItemDescript, Text_Amount;
    public Image MessageBox;
    /// <summary>
    /// The choice is 1, 2 or 3 for the three time items, while Points and Item_Times use indexes 0,
    /// 1 and 2.
    /// </summary>
    public int CurrentSelect = 1;
    public Image[] Clock;

    // Use this for initialization
    void Start () {
        Btn_TimeI.onClick.AddListener(OnClick_TimeI);
        Btn_TimeII.onClick.AddListener(OnClick_TimeII);
        Btn_TimeIII.onClick.AddListener(OnClick_TimeIII);
        Btn_OK.onClick.AddListener(OnClick_Ok);
        Btn_Cancel.onClick.AddListener(OnClick_Cancel);

    }
    void OnEnable()
    {
        // Re-selects the first item each time the panel is shown, so the markers and texts match a
        // choice before any click.
        OnClick_TimeI();
    }

    void OnClick_Ok()
    {
        Page_GamePlay.Instance.OnClick_UserItem();
    }

    void OnClick_Cancel()
    {
        Page_GamePlay.Instance.OnClick_CancelItem();
    }

    void OnClick_TimeI()
    {
        // Turns on only marker 0 and hides the rest. The other two handlers do the same for
        // markers 1 and 2, so Points needs at least three entries.
        for (int i = 0; i < Points.Length; i++)
        {
            if (i == 0)
            {
                Points[i].SetActive(true);
            }
            else
            {
                Points[i].SetActive(false);
            }
        }
        Text_ItemDescript.text = "增加時間10秒.";
        // The count is read from GameManager.Item_Times at the moment of selection, so the shown
        // number refreshes only on a new choice or when the panel is enabled again.
        Text_Amount.text = "數量 : " + GameManager.Instance.Item_Times[0];
        CurrentSelect = 1;
    }

    void OnClick_TimeII()
    {
        for (int i = 0; i < Points.Length; i++)
        {
            if (i == 1)
            {
                Points[i].SetActive(true);
            }
            else
            {
                Points[i].SetActive(false);
            }
        }
        Text_ItemDescript.text = "增加時間20秒.";
        Text_Amount.text = "數量 : " + GameManager.Instance.Item_Times[1];
        CurrentSelect = 2;
    }

    void OnClick_TimeIII()
    {
        for (int i = 0; i < Points.Length; i++)
        {
            if (i == 2)
            {
                Points[i].SetActive(true);
            }
            else
            {
                Points[i].SetActive(false);
            }
        }
        Text_ItemDescript.text = "增加時間30秒.";
        Text_Amount.text = "數量 : " + GameManager.Instance.Item_Times[2];
        CurrentSelect = 3;
    }

}

/*
 * Represents one picture pack in the shop and decides whether its lock overlay is shown. Set
 * stores the pack and calls CheckBuying, which asks the server how many chips the player owns for
 * that pack; locally held game data or a positive server count unlocks the clip. A locked clip
 * opens the shared buying panel on click, passing itself so that panel can remove the lock after a
 * purchase. Each finished check decrements Page_Shop's InitStageChipCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.MiniJSON;
using Rennerio;

public class PuzzleClip : MonoBehaviour
{
    public Button Btn_Self;
    public string Name;
    public string ProductName;
    public Image Lock;
    public Text Text_Name;

    public void Set(string name, string productName)
    {
        //Ex:Sky
        Name = name;
        ProductName = productName;

        // Set calls CheckBuying immediately, so every Set sends a fresh server request.
        Text_Name.text = name;

        CheckBuying();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void CheckBuying()
    {
        GameConnect.Instance.CheckStageChipCount(GameManager.Instance.PlayerUID, ProductName, (s) => {

            bool hasStage = false;
            Debug.Log("[CheckBuying]" + s);

            // The loop ends with hasStage true as soon as any entry's Pack_Name equals
            // ProductName, and false if none does or the list is empty.
            foreach (GameData Data in GameManager.Instance.PlayerGameData)
            {
                if (Data.Pack_Name == ProductName)
                {
                    hasStage = true;
                    break;
                }
                else
                {
                    hasStage = false;
                }
            }

            // When the pack already has local game data the server response is not parsed at all.
            if (hasStage)
            {
                Lock.gameObject.SetActive(false);
            }
            else
            {
                IDictionary dir = (IDictionary)Json.Deserialize(s);
                int result = Convert.ToInt32(dir["result"]);

                //如果有購買該畫則直接設為False
                if (result > 0)
                {
                    Lock.gameObject.SetActive(false);
                    GameManager.Instance.Initialize_GameData(GameManager.Instance.PackJson, ProductName);
                }
                else
                {
                    //預設都鎖上
                    Lock.gameObject.SetActive(true);

                    Btn_Self.onClick.AddListener(OnClick_Self);
                }
            }
            Debug.Log("[hasStage] " + hasStage);
            // This runs on every branch, once per completed check.
            Page_Shop.Instance.InitStageChipCount--;
        });
    }

    private void OnClick_Self()
    {
        // A clip whose lock is hidden ignores clicks, so owned packs never open the buying panel.
        if(Lock.gameObject.activeInHierarchy == false)
        {
            return;
        }

        // In the DLC guide, choosing a clip at the SelectDLC step advances to ClickBuyStage and
        // swaps guide object 0 for object 1.
        if (GameManager.Instance.isDLCFlow && GameManager.Instance.CurrentDLCFlow == GameManager.DLCFlow.SelectDLC)
        {
            Page_Shop.Instance.DLCFlow_Object[0].SetActive(false);
            Page_Shop.Instance.DLCFlow_Object[1].SetActive(true);
            GameManager.Instance.CurrentDLCFlow = GameManager.DLCFlow.ClickBuyStage;
        }

        Debug.Log("[Name]:" + Name);
        Page_Shop.Instance.Window_AskPanel.gameObject.SetActive(true);
        Page_Shop.Instance.Window_AskPanel.GetComponent<PuzzleClipBuyingPanel>().Set(Name, ProductName, this);
    }
}

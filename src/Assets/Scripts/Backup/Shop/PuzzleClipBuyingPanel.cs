/*
 * Shared confirmation panel for unlocking a picture pack with keys. A PuzzleClip calls Set with
 * its pack and itself; Set looks up the price in ShopPackInfo for the prompt, and OnClick_Buy asks
 * the server to spend the keys. On success the new key total and the pack's game data are applied
 * and the clip's lock is hidden through the stored reference. Both buttons also advance the DLC
 * guide flow when it is at the ClickBuyStage step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.MiniJSON;
using Facebook.Unity;
using Rennerio;

public class PuzzleClipBuyingPanel : MonoBehaviour
{
    public Image Background;

    public string Name;
    public string ProductName;

    public Text Text_Ask;

    [Header("Button Group")]
    public Button Btn_Buy;
    public Button Btn_Close;

    public PuzzleClip Current_Select_Object;

    // Start is called before the first frame update
    void Start()
    {
        Btn_Buy.onClick.AddListener(OnClick_Buy);
        Btn_Close.onClick.AddListener(OnClick_Close);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Set(string name, string productName, PuzzleClip SelectObject)
    {
        Name = name;
        ProductName = productName;
        Current_Select_Object = SelectObject;

        // Every entry whose PackId matches rewrites the prompt, so with duplicates the last one
        // wins; with no match the prompt keeps its previous text.
        foreach (IDictionary PackInfo in GameManager.Instance.ShopPackInfo)
        {
            if(PackInfo["PackId"].ToString() == productName)
            {
                Text_Ask.text = string.Format("是否花費{0}把鑰匙解鎖新書?", PackInfo["price"]);
            }
        }
    }

    private void OnClick_Buy()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        Page_Shop.Instance.loadingPanel.gameObject.SetActive(true);
        // Current_Select_Object must already be set by Set, because the success branch hides its
        // lock.
        GameConnect.Instance.BuyChip(GameManager.Instance.PlayerUID, ProductName,(s) => {

            Page_Shop.Instance.loadingPanel.gameObject.SetActive(false);

            Debug.Log(s);

            IDictionary dir = (IDictionary)Json.Deserialize(s);

            // A "result" key is treated as a not-enough-keys reply and is checked before "ChipA";
            // a reply with neither key only hides the loading panel.
            if (dir.Contains("result"))
            {
                Page_Shop.Instance.messagepanel.Text_Context.text = "鑰匙不足";
                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
            }
            //有網路才有接值
            else if (dir.Contains("ChipA"))
            {
                // A successful purchase during the DLC guide's ClickBuyStage step moves it on to
                // CloseMessage.
                if (GameManager.Instance.isDLCFlow && GameManager.Instance.CurrentDLCFlow == GameManager.DLCFlow.ClickBuyStage)
                {
                    GameManager.Instance.CurrentDLCFlow = GameManager.DLCFlow.CloseMessage;
                }

                // "ChipA" is the server's remaining key total and replaces PlayerCurrency
                // outright.
                GameManager.Instance.PlayerCurrency = Convert.ToInt32(dir["ChipA"]);
                Page_Shop.Instance.Player_CurrencyCount.text = GameManager.Instance.PlayerCurrency.ToString();

                GameManager.Instance.Initialize_GameData(GameManager.Instance.PackJson, ProductName);

                Page_Shop.Instance.messagepanel.Text_Context.text = "解鎖成功";
                Current_Select_Object.Lock.gameObject.SetActive(false);
                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
        
        });
    }

    private void OnClick_Close()
    {
        // Cancelling at the ClickBuyStage step moves the DLC guide to BackStage and swaps guide
        // object 1 for object 2.
        if (GameManager.Instance.isDLCFlow && GameManager.Instance.CurrentDLCFlow == GameManager.DLCFlow.ClickBuyStage)
        {
            GameManager.Instance.CurrentDLCFlow = GameManager.DLCFlow.BackStage;
            Page_Shop.Instance.DLCFlow_Object[1].SetActive(false);
            Page_Shop.Instance.DLCFlow_Object[2].SetActive(true);
        }

        Page_Shop.Instance.SoundPlayer.Play();
        Page_Shop.Instance.Window_AskPanel.gameObject.SetActive(false);
    }
}

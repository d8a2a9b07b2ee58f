/*
 * Drives the shop's key-purchase panel, offering three in-app purchase tiers and a rewarded video
 * that grants keys. Store results arrive through the static IAP events, which are subscribed only
 * while the panel is enabled, and each successful receipt or ad view is verified by GameConnect
 * before the server's "ChipA" value replaces the player's currency. When GameManager is in its
 * fail flow, the ad button and the close buttons instead step a guided sequence forward by
 * switching CurrentFailFlow and toggling entries of Page_Shop.FailFlow_Object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine;
using Facebook.MiniJSON;
using UnityEngine.UI;
using Rennerio;

public class PurchasePanel : MonoBehaviour {

    public Image Windows;

    public Image[] Icon_Board;
    public Image[] Icon_Key;
    public Image[] CurrencyIcon;

    public Button Btn_AdVideo;
    public Button Btn_Buy5;
    public Button Btn_Buy10;
    public Button Btn_Buy15;
    public Button Btn_Close;
    public Button Btn_Close_help;

    public GameObject AskHelpReword;
    public Image Image_Background_AskHelpReward;
    public Button Btn_WatchReward;
    public Button Btn_CancelWatch;

    /// <summary>
    /// Both close buttons share one handler, so the fail-flow step check in OnClick_Close applies
    /// to either.
    /// </summary>
    void Start () {
        Btn_AdVideo.onClick.AddListener(OnClick_AdVideo);
        Btn_Buy5.onClick.AddListener(OnClick_Buy5);
        Btn_Buy10.onClick.AddListener(OnClick_Buy10);
        Btn_Buy15.onClick.AddListener(OnClick_Buy15);
        Btn_Close.onClick.AddListener(OnClick_Close);

        Btn_Close_help.onClick.AddListener(OnClick_Close);

        Btn_WatchReward.onClick.AddListener(OnClick_Btn_WatchReward);
        Btn_CancelWatch.onClick.AddListener(OnClick_Btn_CancelWatch);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means purchase results that arrive while the
    /// panel is hidden are not handled by this panel.
    /// </summary>
    private void OnEnable()
    {
        IAP.FinishPurchase += IAP_FinishPurchase;
        IAP.FailPurchase += IAP_FailPurchase;
    }

    private void Update()
    {
        // Escape acts exactly like pressing a close button, including the fail-flow step change.
        if(Input.GetKeyDown(KeyCode.Escape) && gameObject.activeSelf)
        {
            OnClick_Close();
        }
    }

    private void OnClick_AdVideo()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        // In the fail flow the ad is not shown directly; the help prompt appears first, and its
        // watch button plays the ad after setting the flow step.
        if (GameManager.Instance.isFailFlow)
        {
            Page_Shop.Instance.FailFlow_Object[1].SetActive(false);
            AskHelpReword.gameObject.SetActive(true);
            return;
        }

        // The not-ready branch shows the same message as a failed show in HandleShowResult.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
            Page_Shop.Instance.messagepanel.Text_Context.text = "今天已領完了!\n明天再來吧";
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // The loading panel stays up until Verify_Ads calls back; a skipped ad never shows
                // it.
                Page_Shop.Instance.loadingPanel.gameObject.SetActive(true);

                //看廣告送鑰匙和碎片
                GameConnect.Instance.Verify_Ads(GameManager.Instance.PlayerUID, (s) => {

                    Page_Shop.Instance.loadingPanel.gameObject.SetActive(false);

                    Debug.Log(s);

                    IDictionary dir = (IDictionary)Json.Deserialize(s);

                    //有網路才有接值
                    if (dir.Contains("ChipA"))
                    {
                        if (GameManager.Instance.isFailFlow)
                        {
                            // In the fail flow a second request refreshes the three time-item
                            // counts, and the currency from the first response, still held by the
                            // closure, is applied only once this second reply arrives.
                            GameConnect.Instance.UpdateForFail(GameManager.Instance.PlayerUID, (s_) => {

                                Debug.Log(s_);

                                IDictionary IDir = (IDictionary)Json.Deserialize(s_);

                                // The three Item_Times slots are filled in order from the I, II
                                // and III counts of the response.
                                GameManager.Instance.Item_Times[0] = Convert.ToInt32(IDir["TimeItemICount"]);
                                GameManager.Instance.Item_Times[1] = Convert.ToInt32(IDir["TimeItemIICount"]);
                                GameManager.Instance.Item_Times[2] = Convert.ToInt32(IDir["TimeItemIIICount"]);

                                GameManager.Instance.PlayerCurrency = Convert.ToInt32(dir["ChipA"]);
                                Page_Shop.Instance.Player_CurrencyCount.text = GameManager.Instance.PlayerCurrency.ToString();
                                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                                Page_Shop.Instance.messagepanel.Text_Context.text = "獲得鑰匙和時鐘！";
                            });
                        }
                        else
                        {
                            GameManager.Instance.PlayerCurrency = Convert.ToInt32(dir["ChipA"]);
                            Page_Shop.Instance.Player_CurrencyCount.text = GameManager.Instance.PlayerCurrency.ToString();
                            Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                            Page_Shop.Instance.messagepanel.Text_Context.text = "獲得鑰匙！";
                        }  
                    }
                });
                break;

            case ShowResult.Skipped:
                break;

            case ShowResult.Failed:
                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                Page_Shop.Instance.messagepanel.Text_Context.text = "今天已領完了!\n明天再來吧";
                break;
        }
    }

    private void OnClick_Buy5()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        //購買5把金鑰
        Page_Shop.Instance.loadingPanel.gameObject.SetActive(true);
        // With no store controller, the failure handler runs at once so the loading panel opened
        // just above is hidden again.
        if (IAP.Instance.mController == null)
        {
            IAP_FailPurchase();
            return;
        }
        // The tier bought is chosen purely by position in the controller's product list: Buy5
        // takes index 0, Buy10 index 1, Buy15 index 2, so that list's order must match the
        // buttons.
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[0]);
    }

    private void OnClick_Buy10()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        //購買10把金鑰
        Page_Shop.Instance.loadingPanel.gameObject.SetActive(true);
        if (IAP.Instance.mController == null)
        {
            IAP_FailPurchase();
            return;
        }
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[1]);
    }

    private void OnClick_Buy15()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        Page_Shop.Instance.loadingPanel.gameObject.SetActive(true);
        if (IAP.Instance.mController == null)
        {
            IAP_FailPurchase();
            return;
        }
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[2]);
    }

    /// <summary>
    /// Called by the IAP event with the store receipt; GameConnect verifies it with the server and
    /// only then is the currency credited.
    /// </summary>
    private void IAP_FinishPurchase(string recetip)
    {
        //正確購買時需呼叫 實現加值機制
        GameConnect.Instance.Verify_Store(GameManager.Instance.PlayerUID, recetip, (s) =>
        {
            Page_Shop.Instance.loadingPanel.gameObject.SetActive(false);

            Debug.Log("[IAP_FinishPurchase]:\n" + s);

            // The server's "ChipA" is taken as the new total and overwrites PlayerCurrency rather
            // than being added to it.
            IDictionary dir = (IDictionary)Json.Deserialize(s);

            //有網路才有接值
            if (dir.Contains("ChipA"))
            {
                GameManager.Instance.PlayerCurrency = Convert.ToInt32(dir["ChipA"]);
                Page_Shop.Instance.Player_CurrencyCount.text = GameManager.Instance.PlayerCurrency.ToString();

                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                Page_Shop.Instance.messagepanel.Text_Context.text = "購買成功！";
            }
            else
            {
                Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
                Page_Shop.Instance.messagepanel.Text_Context.text = "購買失敗！\n請檢查網路連線";
            }
        });
    }

    /// <summary>
    /// Shared by the store's failure event and the missing-controller check; it shows the failure
    /// message and hides the loading panel.
    /// </summary>
    private void IAP_FailPurchase()
    {
        Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
        Page_Shop.Instance.messagepanel.Text_Context.text = "購買失敗！\n請檢查網路連線";

        Page_Shop.Instance.loadingPanel.gameObject.SetActive(false);
    }

    private void OnClick_Close()
    {
        Page_Shop.Instance.SoundPlayer.Play();

        
        // Only at the CloseAdsPanel step does closing advance the fail flow to BackStage, swapping
        // guide object 2 for object 3; at other steps the panel simply closes.
        if(GameManager.Instance.isFailFlow && GameManager.Instance.CurrentFailFlow == GameManager.FailFlow.CloseAdsPanel)
        {
            GameManager.Instance.CurrentFailFlow = GameManager.FailFlow.BackStage;

            Page_Shop.Instance.FailFlow_Object[3].SetActive(true);
            Page_Shop.Instance.FailFlow_Object[2].SetActive(false);
        }
        gameObject.SetActive(false);
    }

    private void OnClick_Btn_WatchReward()
    {
        // The flow step is set before the ad plays, so it is CloseMessage whether or not the ad is
        // ready or finishes.
        GameManager.Instance.CurrentFailFlow = GameManager.FailFlow.CloseMessage;

        AskHelpReword.SetActive(false);
        Page_Shop.Instance.SoundPlayer.Play();

        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Page_Shop.Instance.messagepanel.gameObject.SetActive(true);
            Page_Shop.Instance.messagepanel.Text_Context.text = "今天已領完了!\n明天再來吧";
        }
    }

    private void OnClick_Btn_CancelWatch()
    {
        // Declining the ad moves the fail flow to CloseAdsPanel and shows guide object 2, which
        // OnClick_Close later replaces with object 3.
        GameManager.Instance.CurrentFailFlow = GameManager.FailFlow.CloseAdsPanel;
        Page_Shop.Instance.FailFlow_Object[2].SetActive(true);
        AskHelpReword.SetActive(false);
    }

    private void OnDisable()
    {
        IAP.FinishPurchase -= IAP_FinishPurchase;
        IAP.FailPurchase -= IAP_FailPurchase;
    }
}

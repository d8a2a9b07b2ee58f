/*
 * Connects the in-app purchase singleton to three buy buttons and forwards each purchase receipt
 * to the server for verification.
 */
using UnityEngine;
using UnityEngine.UI;
using Rennerio;

public class IAPUI : MonoBehaviour {
    public Button Btn_Puzzle01, Btn_Puzzle02, Btn_Puzzle03;

    // Use this for initialization
    void Start () {
        GameConnect.Instance.SetUp("http://203.0.113.11/PictureHunter/index.php");

        // Handlers are attached before InitializeIAP, so FinishInit cannot be raised before this
        // listener exists.
        IAP.FinishInit += IAP_FinishInit;
        IAP.FinishPurchase += IAP_FinishPurchase;
        IAP.FailPurchase += IAP_FailPurchase;

        IAP.Instance.InitializeIAP();
    }

    void OnDisable()
    {
        // These events are static, so the handlers are removed on disable; otherwise the singleton
        // keeps calling into this component.
        IAP.FinishInit -= IAP_FinishInit;
        IAP.FinishPurchase -= IAP_FinishPurchase;
        IAP.FailPurchase -= IAP_FailPurchase;
    }

    void IAP_FinishInit()
    {
        // Buy buttons are wired only once the store is ready, because their handlers use
        // IAP.Instance.mController.
        Btn_Puzzle01.onClick.AddListener(OnClick_Buy_Puzzle01);
        Btn_Puzzle02.onClick.AddListener(OnClick_Buy_Puzzle02);
        Btn_Puzzle03.onClick.AddListener(OnClick_Buy_Puzzle03);
    }

    void IAP_FinishPurchase(string recetip)
    {
        // The receipt string is passed unchanged; the reply is only logged.
        GameConnect.Instance.Verify_Store(string.Empty, recetip, (string s) => {
            Debug.Log("[Verify_Store]" + s);
        });
    }

    void IAP_FailPurchase()
    {

    }

    void OnClick_Buy_Puzzle01()
    {
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[0]);
    }

    void OnClick_Buy_Puzzle02()
    {
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[1]);
    }

    void OnClick_Buy_Puzzle03()
    {
        IAP.Instance.mController.InitiatePurchase(IAP.Instance.mController.products.all[2]);
    }
}

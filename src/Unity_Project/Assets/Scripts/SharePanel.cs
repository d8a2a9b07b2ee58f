/*
 * Share dialog: Show clears the message field and opens the panel, and the share button shows the
 * stage loading panel and posts the message through FacebookUse. The close button only hides the
 * panel, while Close also clears the field.
 */
using UnityEngine;
using UnityEngine.UI;
public class SharePanel : MonoBehaviour
{

    public Image Window;
    public Button Btn_Share;
    public Button Btn_Close;
    public InputField InputField_ShareMessage;

    // Use this for initialization
    void Start()
    {
        Btn_Share.onClick.AddListener(OnClick_Btn_Share);
        Btn_Close.onClick.AddListener(OnClick_Btn_Close);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        InputField_ShareMessage.text = string.Empty;
    }
    void OnClick_Btn_Share()
    {
        Page_Stage.Instance.loadingPanel.gameObject.SetActive(true);
        string message = string.Empty;
        // Text equal to the prompt string counts as no message, so an empty string is posted.
        if (InputField_ShareMessage.text != "輸入分享的話")
        {
            message = InputField_ShareMessage.text;
        }
        Singleton<FacebookUse>.Instance.Post_Share(message);
    }

    void OnClick_Btn_Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        InputField_ShareMessage.text = string.Empty;
    }
}

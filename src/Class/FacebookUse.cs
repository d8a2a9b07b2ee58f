/*
 * Wraps the Facebook Unity SDK for login, profile lookup, app invites and photo sharing, and
 * reports each result through a static event that listeners subscribe to. Init must run before the
 * other calls use FB. Login and LinkFacebook request the same read permissions but raise different
 * events, so each flow reaches only its own listeners. Sharing first logs in with publish
 * permission and only then uploads an image from the ui bundle with the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

public class FacebookUse : Singleton<FacebookUse> {

    //登入
    public static event Action<ILoginResult> Callback_FBLogin;
    public static event Action<ILoginResult> Callback_LinkFBLogin;

    //取得玩家資料
    public static event Action<IDictionary> Callback_GatPlayerInfo;

    public static event Action<IAppRequestResult> Callback_AppRequest;

    public static event Action<bool> Callback_PostShare;

    public bool isFacebookLogin { get { return FB.IsLoggedIn; } }

    void Start()
    {

    }

    public void Init()
    {
        FB.Init(InitCallback, OnHideUnity);
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                
            }
        }
        else
        {
            
        }
    }

    /// <summary>
    /// The SDK calls this when its overlay hides or shows the game. Time.timeScale goes to 0 while
    /// the game is hidden and back to 1 when it is shown, overwriting any other time scale.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    //登入
    public void Login()
    {
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
        {
            if (Callback_FBLogin != null) Callback_FBLogin(result);
        });
    }

    //取得玩家資料
    public void GetPlayerInfo()
    {
        FB.API("me?fields=id,name,email", HttpMethod.GET, GetMeResultCallback);
    }

    void GetMeResultCallback(IResult result)
    {
        // The raw response is JSON, and MiniJSON turns it into a dictionary keyed by the returned
        // field names.
        IDictionary dict =  (IDictionary)Facebook.MiniJSON.Json.Deserialize(result.RawResult);

        Debug.Log(result.RawResult);
        if (Callback_GatPlayerInfo != null) Callback_GatPlayerInfo(dict);
    }

    //發送邀請
    public void AppRequest()
    {
        var callback = new FacebookDelegate<IAppRequestResult>((IAppRequestResult result) =>
        {
            if (Callback_AppRequest != null) Callback_AppRequest(result);
        });

        FB.AppRequest(
            "小喵請喝碴",
            null,
            null,
            null,
            null,
            String.Empty,
            String.Empty,
            callback
        );
    }

    //FB分享
    public void Post_Share(string post_message)
    {
        var permlist = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(permlist, (ILoginResult result) =>
        {
            Debug.Log("Post_Share login cancelled: " + result.Cancelled + " error: " + result.Error);
            // A cancelled login or any error text ends the share with false, and nothing is
            // uploaded.
            if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
            {
                if (Callback_PostShare != null) Callback_PostShare(false);
            }
            else
            {
                _Post_Share(post_message);
            }
        });
    }

    void _Post_Share(string post_message)
    {
        string addPostMessage = string.Format("\n\n下載連結: \n\niOS: {0} \nAndroid: {1}",
                                               "https://apps.example/ios/app-0001",
                                               "https://apps.example/android/app-0001");
        post_message += addPostMessage;

        // Random.Range with int bounds excludes the upper one, so one of CM_1 to CM_5 is picked.
        UI_LoadAssetBundle.Instance.LoadBundle("/ui", "CM_" + UnityEngine.Random.Range(1, 6), (obj) =>
        {
            Texture2D tex2D = obj as Texture2D;

            // The bundle texture, not a screen capture, is encoded to PNG and sent as the image
            // field of the /me/photos POST.
            byte[] screenshot = tex2D.EncodeToPNG();
            WWWForm wwwForm = new WWWForm();
            // The message field is left out when the text still equals the fixed prompt string, so
            // that prompt itself is never posted.
            if (post_message != "想說些什麼？") wwwForm.AddField("message", post_message);
            wwwForm.AddBinaryData("image", screenshot, "Draneria.png");

            FB.API("/me/photos", HttpMethod.POST, (IGraphResult result) =>
            {
                Debug.Log(result.RawResult);
                // No result is reported when no listener is subscribed.
                if (Callback_PostShare != null)
                {
                    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
                    {
                        Callback_PostShare(false);
                    }
                    else
                    {
                        Callback_PostShare(true);
                    }
                }

            }, wwwForm);
        });
    }


    //連結FB
    public void LinkFacebook()
    {
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
        {
            if (Callback_LinkFBLogin != null) Callback_LinkFBLogin(result);
        });
    }

}

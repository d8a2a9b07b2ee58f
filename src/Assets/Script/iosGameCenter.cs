/*
 * Wraps Unity's Social API: sign-in passes its success to the callback. Clearing a level reports
 * full progress on the achievement tag_level, plus tag_level_3star when stars is exactly 3. The
 * results are only logged.
 */
using System;
using UnityEngine;

public class iosGameCenter : Singleton<iosGameCenter>
{
    //登入Game Center
    public void GameCenterLogin(Action<bool> callback)
    {
        Social.localUser.Authenticate(callback);
    }

    //回報成就: 過關, 三星過關
    public void Check_Achievement(string tag, int level, float clearTime, int stars, int life, string[] errorNames)
    {
        Social.ReportProgress(tag + "_" + level, 100, (bool result) =>
        {
            Debug.Log("[Check_Achievement] " + tag + "_" + level + " : " + result);
        });

        if (stars == 3)
        {
            Social.ReportProgress(tag + "_" + level + "_3star", 100, (bool result) =>
            {
                Debug.Log("[Check_Achievement] " + tag + "_" + level + "_3star : " + result);
            });
        }
    }

    //開啟成就頁面
    public void OpenService()
    {
        Social.ShowAchievementsUI();
    }
}

/*
 * Loads the scene named in the static TargetScene in the background while a progress bar eases
 * toward the real progress. For the GamePlay scene, activation waits until the level's map JSON
 * has been read into GameManager and the music bundle load has started. The bar is then filled to
 * 1, and the scene is allowed to activate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class LoadingSceneManager : MonoBehaviour {
    /// <summary>
    /// Must be set before this scene starts, because Start begins loading it at once.
    /// </summary>
    public static string TargetScene;
    public Slider ProgressBar_Loading;
    public Image ProgressBarFill;
    float DisplayProgress = 0;
    public IList StageInfo;

    void Awake()
    {
        
    }

	// Use this for initialization
	void Start () {
        StartCoroutine(LoadAsync());
    }

    void SetUI()
    {
       
    }
    

    IEnumerator LoadAsync()
    {

        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(TargetScene);
        async.allowSceneActivation = false;
        float toProgress = 0;
        // With activation held back, Unity stops reporting progress at 0.9, so this loop ends
        // there. The bar climbs 0.015 per frame, about 60 frames from 0 to 0.9.
        while (async.progress < 0.9f)
        {
            toProgress = async.progress;
            while (DisplayProgress < toProgress)
            {
                DisplayProgress += 0.015f;
                ProgressBar_Loading.value = DisplayProgress;
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
        toProgress = 1;
        Debug.Log(TargetScene);
        if (TargetScene == "GamePlay")
        {
            string mapPaths;
            if (GameManager.Instance.CurrentModeStatus == GameManager.Mode_Status.ChallengeMode)
            {
                // Precondition: a pack named TagName must exist in PackJson. Otherwise StageInfo
                // is not set and the lookups below fail.
                foreach (IDictionary dir in GameManager.Instance.PackJson) //遍尋標籤
                {
                    if (dir["Name"].ToString() == GameManager.Instance.TagName) //找到標籤
                    {
                        IList _Stages = dir["Stages"] as IList; //取得該標籤下所有Stage
                        IDictionary StageMaps = _Stages[0] as IDictionary; //目前只會有一個，所以固定index[0]
                        IList Maps = (StageMaps["StageMap"] as IDictionary)["Map"] as IList; //找到目標Stage下所有資料
                        GameManager.Instance.StageMapcount = Maps.Count;
                        StageInfo = Maps;
                        break;
                    }
                }
                // CurrentChallengeMode_Count counts from 1, so a count of 2 picks the second map.
                GameManager.Instance.MapFileName = (StageInfo[GameManager.Instance.CurrentChallengeMode_Count-1] as IDictionary)["MapFileName"].ToString();
                GameManager.Instance.LoadBundlePath = (StageInfo[GameManager.Instance.CurrentChallengeMode_Count - 1] as IDictionary)["bundlePath"].ToString();
                GameManager.Instance.CurrentPlayStage = StageInfo;
                mapPaths = (GameManager.Instance.CurrentPlayStage[GameManager.Instance.CurrentChallengeMode_Count - 1] as IDictionary)["MapFileName"].ToString();
            }
            else
            {
                 // Outside challenge mode the map comes from CurrentPlayStage at GameLevel minus
                 // one; for example, "1" reads index 0.
                 mapPaths = (GameManager.Instance.CurrentPlayStage[int.Parse(GameManager.Instance.GameLevel) - 1] as IDictionary)["MapFileName"].ToString();
            }
            
            GameManager.Instance.MapFileName = mapPaths;
            string texts = Singleton<SL_JsonManager>.Instance.LoadJsonData(GameManager.Instance.DatafolderPath + "/" + GameManager.Instance.MapFileName);
            Debug.Log("[text]:" + texts);
            // The map file must be a JSON object with an "ErrorPoint" list, which becomes the
            // level's item data.
            GameManager.Instance.PlayingStageItemData = (Json.Deserialize(texts) as IDictionary)["ErrorPoint"] as IList; //取得物件位置
            // The callback assigns the BGM later; the activation below does not wait for it.
            Singleton<Audio_LoadAssetBundle>.Instance.LoadBundle("/music", GameManager.Instance.TagName, (Object obj) => {
                GameManager.Instance.GamePlayingBGM = obj as AudioClip;
            });
        }
        // Finishes the bar up to 1 before the scene may switch.
        while (DisplayProgress < toProgress)
        {
            DisplayProgress += 0.015f;
            ProgressBar_Loading.value = DisplayProgress;
            yield return new WaitForEndOfFrame();
        }
        async.allowSceneActivation = true;
    }

    
}

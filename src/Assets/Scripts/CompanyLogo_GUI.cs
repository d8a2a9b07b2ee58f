/*
 * Runs the startup sequence as a chain of states. Each step but the last ends by invoking the
 * ChangeStartUpStatus delegate with the next state, and the handler records that state and starts
 * its work. The order is logo animation, server setup, UI bundle check, audio bundle check, stage
 * data check, then the Title scene through the loading scene. Bundle and stage downloads share the
 * DataURL and SavePath lists, which must line up index for index as URL and save-path pairs. A
 * download failure shows the message layer with a network error, and no further state is entered.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Facebook.MiniJSON;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CompanyLogo_GUI : MonoBehaviour {

    /// <summary>
    /// The last state passed to CompanyLogo_GUI_ChangeStatus.
    /// </summary>
    public StartUpStatus mCurrentStatus;

    public enum StartUpStatus
    {
        CompanyAnimation,
        CheckGameVersion,
        DownloadUI,
        DownloadAudio,
        CheckServerData,
        LoadSence
    }


    /// <summary>
    /// Assigned in Awake; with more than one component, the last one to awake is kept.
    /// </summary>
    public static CompanyLogo_GUI Instance;

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable. Unity runs OnEnable before Start, so the
    /// handler is attached when Start first invokes it.
    /// </summary>
    public Action<StartUpStatus> ChangeStartUpStatus;

    public TweenScale[] Image_CompanyLogo;

    public Panel_DownloadPanel                          mPanel_DownloadPanel;

    private int UI_Version;
    private int Audio_Version;

    /// <summary>
    /// Parallel lists: entry i of DataURL downloads to entry i of SavePath. UI and audio downloads
    /// clear them on completion, while stage requests append to them until DownloadServerStageData
    /// sends the whole batch.
    /// </summary>
    private List<string> DataURL = new List<string>();
    private List<string> SavePath = new List<string>();

    public MassageLayer messagelayer;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ChangeStartUpStatus(StartUpStatus.CompanyAnimation);
    }

    void OnEnable()
    {
        ChangeStartUpStatus += CompanyLogo_GUI_ChangeStatus;
    }

    /// <summary>
    /// Every state change passes through here, and each case starts work whose callback or
    /// coroutine later invokes the delegate with the next state.
    /// </summary>
    public void CompanyLogo_GUI_ChangeStatus(StartUpStatus status)
    {
        mCurrentStatus = status;
        switch (status)
        {
            case StartUpStatus.CompanyAnimation:
                StartCoroutine(ShowCompanyLogo());
                break;
            case StartUpStatus.CheckGameVersion:
                mPanel_DownloadPanel.Show("檢查遊戲版本");
                CheckGameVersion();
                break;
            case StartUpStatus.DownloadUI:
                DownloadUI();
                break;
            case StartUpStatus.DownloadAudio:
                DownloadAudio();
                break;
            case StartUpStatus.CheckServerData:
                DownloadGameDataList();
                break;
            case StartUpStatus.LoadSence:
                mPanel_DownloadPanel.FinishUpdate("更新完成");
                StartCoroutine(LoadSence());
                break;
        }
    }

    /// <summary>
    /// Starts the two logo tweens 0.8 seconds apart, then waits 2 seconds, so the version check
    /// begins about 3.6 seconds after Start.
    /// </summary>
    IEnumerator ShowCompanyLogo()
    {
        mPanel_DownloadPanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.8f);
        Image_CompanyLogo[0].gameObject.SetActive(true);
        Image_CompanyLogo[0].Play();
        yield return new WaitForSeconds(0.8f);
        Image_CompanyLogo[1].gameObject.SetActive(true);
        Image_CompanyLogo[1].Play();
        yield return new WaitForSeconds(2.0f);
        ChangeStartUpStatus(StartUpStatus.CheckGameVersion);
    }

    void OnDisable()
    {
        ChangeStartUpStatus -= CompanyLogo_GUI_ChangeStatus;
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    /// <summary>
    /// Either result of SetUp leads to the UI check; the second SetUp call happens only when the
    /// first returns false.
    /// </summary>
    void CheckGameVersion()
    {

        if (Singleton<Rennerio.GameConnect>.Instance.SetUp(Singleton<GameManager>.Instance.SeverURL))
        {
            Debug.Log("go to download ui");
            ChangeStartUpStatus(StartUpStatus.DownloadUI);
        }
        else if (Singleton<Rennerio.GameConnect>.Instance.SetUp(Singleton<GameManager>.Instance.SeverURL) == false)
        {
            ChangeStartUpStatus(StartUpStatus.DownloadUI);
        }
    }

    void DownloadUI()
    {
        mPanel_DownloadPanel.setMessage("檢查介面資源包");

        // The data folder must exist before any bundle is saved into it.
        if (!Directory.Exists(Singleton<GameManager>.Instance.DatafolderPath))
        {
            Directory.CreateDirectory(Singleton<GameManager>.Instance.DatafolderPath);
        }

        Singleton<Rennerio.GameConnect>.Instance.DownloadUI_URL(AssetBundles.Utility.GetPlatformName(), s =>
        {
            // An empty response counts as a network failure: the error message is shown and the
            // chain halts without a state change.
            if (s == string.Empty)
            {
                messagelayer.iscompanyError = true;
                messagelayer.Text_Context.text = "網路連線失敗!\n請檢查網路";
                messagelayer.gameObject.SetActive(true);
                return;
            }

            Debug.Log("[UI Version] " + s);
            UI_Version = Convert.ToInt32(((Dictionary<string, object>)Json.Deserialize(s))["version"]);

            Debug.Log("[UI Version] " + UI_Version);

            // Downloads when the bundle file or its manifest is missing, or when the stored
            // version differs. PlayerPrefs.GetInt returns 0 for a missing key, so a first run
            // never matches a nonzero server version.
            if (File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/ui") && File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/ui.manifest"))
            {
                Debug.Log("UI file exist");
                if (PlayerPrefs.GetInt("UI_Version") != UI_Version)
                {
                    DownloadServerUIAssetBundle(s);
                }
                else
                {
                    ChangeStartUpStatus(StartUpStatus.DownloadAudio);
                }
            }
            else
            {
                DownloadServerUIAssetBundle(s);
            }
        });
    }

    void DownloadServerUIAssetBundle(string s)
    {
        mPanel_DownloadPanel.showDownload("下載介面資源包");

        // The response's DownloadPath holds the bundleFile and bundleManifest URLs. Each file is
        // saved in the data folder under its last path segment, so a URL ending in "a/b/ui"
        // becomes DatafolderPath + "/ui".
        Dictionary<string, object> dir = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(s))["DownloadPath"];

        DataURL.Add(dir["bundleFile"].ToString());
        SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + (dir["bundleFile"].ToString().Split('/'))[(dir["bundleFile"].ToString().Split('/')).Length - 1]);

        DataURL.Add(dir["bundleManifest"].ToString());
        SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + (dir["bundleManifest"].ToString().Split('/'))[(dir["bundleManifest"].ToString().Split('/')).Length - 1]);

        // The per-file callback is empty; the progress callback drives the slider directly.
        Singleton<Rennerio.GameConnect>.Instance.DownLoadAssetBundle(DataURL, SavePath, singleFile => { }, whole =>
        {
            DataURL.Clear();
            SavePath.Clear();
            mPanel_DownloadPanel.Close_ProgressBar();
            // The version is stored only after the whole download succeeds, so an interrupted
            // download repeats on the next start.
            PlayerPrefs.SetInt("UI_Version", UI_Version);
            ChangeStartUpStatus(StartUpStatus.DownloadAudio);
        }, progress =>
        {
            Debug.Log("[download progress UI] " + progress);
            mPanel_DownloadPanel.Slider_DownloadProgress.value = progress;
        }, () =>
        {
            messagelayer.iscompanyError = true;
            messagelayer.Text_Context.text = "網路連線失敗!\n請檢查網路";
            messagelayer.gameObject.SetActive(true);
        });
    }

    void DownloadAudio()
    {
        mPanel_DownloadPanel.setMessage("檢查音樂資源包");

        Singleton<Rennerio.GameConnect>.Instance.DownloadMusic_URL(AssetBundles.Utility.GetPlatformName(), s =>
        {
            // Runs the same check as the UI step, against the music and music.manifest files and
            // the Audio_Version key; a match skips straight to the stage data check.
            Audio_Version = Convert.ToInt32(((Dictionary<string, object>)Json.Deserialize(s))["version"]);
            if (File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/music") && File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/music.manifest"))
            {
                if (PlayerPrefs.GetInt("Audio_Version") != Audio_Version)
                {
                    DownloadServerAudioAssetBnundle(s);
                }
                else
                {
                    ChangeStartUpStatus(StartUpStatus.CheckServerData);
                }
            }
            else
            {
                DownloadServerAudioAssetBnundle(s);
            }
        });
    }

    /// <summary>
    /// Mirrors DownloadServerUIAssetBundle with the audio version and the next state, using the
    /// shared lists that the UI step cleared on success.
    /// </summary>
    void DownloadServerAudioAssetBnundle(string s)
    {
        mPanel_DownloadPanel.showDownload("下載音樂資源包");

        Dictionary<string, object> dir = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(s))["DownloadPath"];

        DataURL.Add(dir["bundleFile"].ToString());
        SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + (dir["bundleFile"].ToString().Split('/'))[(dir["bundleFile"].ToString().Split('/')).Length - 1]);

        DataURL.Add(dir["bundleManifest"].ToString());
        SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + (dir["bundleManifest"].ToString().Split('/'))[(dir["bundleManifest"].ToString().Split('/')).Length - 1]);

        Singleton<Rennerio.GameConnect>.Instance.DownLoadAssetBundle(DataURL, SavePath, singleFile => { }, whole =>
        {
            DataURL.Clear();
            SavePath.Clear();
            mPanel_DownloadPanel.Close_ProgressBar();
            PlayerPrefs.SetInt("Audio_Version", Audio_Version);
            ChangeStartUpStatus(StartUpStatus.CheckServerData);
        }, progress =>
        {
            mPanel_DownloadPanel.Slider_DownloadProgress.value = progress;
        }, () =>
        {
            messagelayer.iscompanyError = true;
            messagelayer.Text_Context.text = "網路連線失敗!\n請檢查網路";
            messagelayer.gameObject.SetActive(true);
        });
    }

    void DownloadGameDataList()
    {
        mPanel_DownloadPanel.setMessage("檢查遊戲資源包");
        Singleton<Rennerio.GameConnect>.Instance.DownLoadGameDataList(s =>
        {
            Debug.Log("[DownloadGameDataList] " + s);
            // The server's Packs list is kept on GameManager, where InitData and UpdateData read
            // it. A missing Pack.txt means there is no local record, so every stage is fetched;
            // otherwise only changed stages are.
            Singleton<GameManager>.Instance.PackJson = (List<object>)(((Dictionary<string, object>)Json.Deserialize(s))["Packs"]);
            if (File.Exists(Application.persistentDataPath + "/Pack.txt") == false)
            {
                Debug.Log("init data");
                StartCoroutine(InitData(s));
            }
            else
            {
                Debug.Log("update data");
                StartCoroutine(UpdateData(s));
            }
        });
    }

    /// <summary>
    /// For each pack, reads the map list of its first Stages entry and requests URLs for every map
    /// in turn. Each request uses version 0, the pack's Name and a 1-based level, with the folder
    /// taken from the first segment of bundlePath, so "p1/s1.bundle" gives "p1".
    /// </summary>
    IEnumerator InitData(string txt)
    {
        mPanel_DownloadPanel.showDownload("資料更新中");

        for (int i = 0; i < Singleton<GameManager>.Instance.PackJson.Count; i++)
        {
            Dictionary<string, object> dir = (Dictionary<string, object>)Singleton<GameManager>.Instance.PackJson[i];
            Dictionary<string, object> stages = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)Singleton<GameManager>.Instance.PackJson[i])["Stages"])[0];
            List<object> stageMap = (List<object>)((Dictionary<string, object>)stages["StageMap"])["Map"];

            for (int j = 0; j < stageMap.Count; j++)
            {
                // Yielding on StartCoroutine waits for each request to finish, so entries are
                // appended to the lists in stage order.
                yield return StartCoroutine(GetServerStageDataURL(((Dictionary<string, object>)stageMap[j])["bundlePath"].ToString().Split('/')[0], 0, dir["Name"].ToString(), j + 1));
            }
        }

        DownloadServerStageData(txt);
    }

    IEnumerator UpdateData(string txt)
    {
        mPanel_DownloadPanel.showDownload("資料更新中");

        // Pack.txt holds the server JSON saved after the last complete stage download; it is
        // compared with the fresh list by pack index and map index.
        string local_pack = Singleton<SL_JsonManager>.Instance.LoadJsonData(Application.persistentDataPath + "/Pack.txt");

        List<object> local_packs = (List<object>)(((Dictionary<string, object>)Json.Deserialize(local_pack))["Packs"]);

        for (int i = 0; i < Singleton<GameManager>.Instance.PackJson.Count; i++)
        {
            Dictionary<string, object> server_pack = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)Singleton<GameManager>.Instance.PackJson[i])["Stages"])[0];
            List<object> server_stageMap = (List<object>)((Dictionary<string, object>)server_pack["StageMap"])["Map"];
            Dictionary<string, object> dir = (Dictionary<string, object>)Singleton<GameManager>.Instance.PackJson[i];

            if (i < local_packs.Count)
            {
                Dictionary<string, object> local_stages = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)local_packs[i])["Stages"])[0];
                List<object> local_stageMap = (List<object>)((Dictionary<string, object>)local_stages["StageMap"])["Map"];

                for (int j = 0; j < server_stageMap.Count; j++)
                {
                    if (j < local_stageMap.Count)
                        Debug.Log(((Dictionary<string, object>)local_stageMap[j])["Version"].ToString());
                    Debug.Log("-----");
                    Debug.Log(((Dictionary<string, object>)server_stageMap[j])["Version"].ToString());
                    Debug.Log("-----");
                    Debug.Log(((Dictionary<string, object>)server_stageMap[j])["bundlePath"].ToString());
                    Debug.Log("-----");
                    Debug.Log(((Dictionary<string, object>)server_stageMap[j])["MapFileName"].ToString());

                    // A stage is fetched when the local map has no entry at that index, its
                    // Version string differs, or its bundle or map file is missing under the data
                    // folder.
                    if ((j >= local_stageMap.Count) || (((Dictionary<string, object>)local_stageMap[j])["Version"].ToString() != ((Dictionary<string, object>)server_stageMap[j])["Version"].ToString()) || (File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/" + ((Dictionary<string, object>)server_stageMap[j])["bundlePath"].ToString()) == false) || (File.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/" + ((Dictionary<string, object>)server_stageMap[j])["MapFileName"].ToString()) == false))
                    {
                        yield return StartCoroutine(GetServerStageDataURL(((Dictionary<string, object>)server_stageMap[j])["bundlePath"].ToString().Split('/')[0], 0, dir["Name"].ToString(), j + 1));
                    }
                }
            }
            else
            {
                // Packs beyond the local count are new and are fetched in full.
                for (int j = 0; j < server_stageMap.Count; j++)
                {
                    yield return StartCoroutine(GetServerStageDataURL(((Dictionary<string, object>)server_stageMap[j])["bundlePath"].ToString().Split('/')[0], 0, dir["Name"].ToString(), j + 1));
                }
            }
        }

        // With nothing queued, the download is skipped and the scene loads directly.
        if (DataURL.Count > 0)
            DownloadServerStageData(txt);
        else
        {
            mPanel_DownloadPanel.Close_ProgressBar();
            ChangeStartUpStatus(StartUpStatus.LoadSence);
        }

    }

    /// <summary>
    /// Makes sure the folder exists, asks the server for one stage's URLs and appends three pairs.
    /// The bundle and manifest are saved into the folder and the StageSetting file into the data
    /// root, each named by its last URL segment.
    /// </summary>
    IEnumerator GetServerStageDataURL(string folderName, int version, string stage_No, int level)
    {
        bool isDone = false;

        if (!Directory.Exists(Singleton<GameManager>.Instance.DatafolderPath + "/" + folderName))
        {
            Directory.CreateDirectory(Singleton<GameManager>.Instance.DatafolderPath + "/" + folderName);
        }

        Singleton<Rennerio.GameConnect>.Instance.DownLoadAssetBundleURL(AssetBundles.Utility.GetPlatformName(), version, stage_No, level.ToString(), s =>
        {
            Debug.Log("[s] " + s);
            Dictionary<string, object> dir = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(s))["DownloadPath"];

            DataURL.Add(dir["bundleFile"].ToString());
            SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + folderName + "/" + (dir["bundleFile"].ToString().Split('/'))[(dir["bundleFile"].ToString().Split('/')).Length - 1]);

            DataURL.Add(dir["bundleManifest"].ToString());
            SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + folderName + "/" + (dir["bundleManifest"].ToString().Split('/'))[(dir["bundleManifest"].ToString().Split('/')).Length - 1]);

            DataURL.Add(dir["StageSetting"].ToString());
            SavePath.Add(Singleton<GameManager>.Instance.DatafolderPath + "/" + (dir["StageSetting"].ToString().Split('/'))[(dir["StageSetting"].ToString().Split('/')).Length - 1]);

            // Polling isDone each frame keeps the caller's yield waiting until this callback has
            // appended its entries; if the callback never runs, the coroutine never ends.
            isDone = true;
        });

        while (!isDone) yield return null;
    }

    void DownloadServerStageData(string txt)
    {
        // The slider counts files: maxValue is the number of queued files and counts is the number
        // finished.
        int counts = 0;
        mPanel_DownloadPanel.Slider_DownloadProgress.maxValue = DataURL.Count;
        Singleton<Rennerio.GameConnect>.Instance.DownLoadAssetBundle(DataURL, SavePath, single =>
        {
            mPanel_DownloadPanel.Slider_DownloadProgress.value++;
            counts++;
            Debug.Log(mPanel_DownloadPanel.Slider_DownloadProgress.value);
            Debug.Log("[counts]:" + counts);
        }, whole =>
        {
            // Pack.txt is written only after every file arrives, so a failed batch keeps the old
            // record and UpdateData picks out the same stages on the next start.
            StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/Pack.txt", false);

            writer.Write(txt);
            writer.Close();
            mPanel_DownloadPanel.Close_ProgressBar();
            ChangeStartUpStatus(StartUpStatus.LoadSence);
        }, progress =>
        {
            // Sets the slider to counts plus the current progress, whatever it was before; with
            // counts 3 and progress 0.5 the value becomes 3.5.
            float subt = progress - mPanel_DownloadPanel.Slider_DownloadProgress.value + counts;
            mPanel_DownloadPanel.Slider_DownloadProgress.value += subt;
        }, () =>
        {
            messagelayer.iscompanyError = true;
            messagelayer.Text_Context.text = "網路連線失敗!\n請檢查網路";
            messagelayer.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Waits 1.2 seconds after FinishUpdate has set the finished message, then names Title as the
    /// target and loads the loading scene.
    /// </summary>
    IEnumerator LoadSence()
    {
        yield return new WaitForSeconds(1.2f);
        LoadingSceneManager.TargetScene = "Title";
        SceneManager.LoadScene("LoadingScene");
    }
}

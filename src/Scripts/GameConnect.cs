/*
 * Sends the client's requests to one game server. Each request method first checks that a server
 * address has been set, then starts a coroutine that posts a form whose "action" field picks the
 * server operation, and passes the raw response text to the caller's callback. The only shared
 * state is ServerAddress, which SetUp writes once, so SetUp must run before any request. Until
 * then each method gives its callback an error string at once and sends nothing. Replies arrive in
 * later frames, and a few coroutines go further by following a URL from the first reply and
 * writing the downloaded bytes to local files.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Facebook.MiniJSON;
using System;

namespace Rennerio
{
    public class GameConnect : Singleton<GameConnect>
    {
        /// <summary>
        /// Empty means not configured. Every request method compares against string.Empty before
        /// sending, and SetUp only writes while the field is still empty.
        /// </summary>
        private string ServerAddress = string.Empty;

        /// <summary>
        /// Sets the address only when the field is still empty, returning true. Later calls return
        /// false and keep the first address. An empty argument returns true but leaves the field
        /// unset, so SetUp("") followed by SetUp(url) gives true, then true, and only the second
        /// call takes effect.
        /// </summary>
        public bool SetUp(string ServerIP)
        {
            if(ServerAddress == string.Empty)
            {
                ServerAddress = ServerIP;
                return true;
            }
            return false;
        }

        public void Destory()
        {
            // Unity's Destroy on gameObject removes the whole GameObject this component is
            // attached to, not just this component.
            Destroy(this.gameObject);
        }


        public void Login(string UID = null, string FacebookID = null, string Name = null, string Email = null, Action<string> Callback = null)
        {
            // Returns at once and the reply comes through Callback in a later frame. With no
            // address set, Callback gets "Error" synchronously and no coroutine starts.
            if(ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Login(UID, FacebookID, Name, Email, Callback));
        }


        IEnumerator _Login(string UID = null, string FacebookID = null, string Name = null, string Email = null, System.Action<string> Callback = null)
        {
            
            WWWForm form = new WWWForm();

            // A field is added only when its argument is non-null, so the server sees just what
            // the caller supplied; Login(uid) sends action and UID only.
            form.AddField("action", "Login");

            if (UID != null )
            {
                form.AddField("UID", UID);
            }

            if (FacebookID != null)
            {
                form.AddField("FacebookID", FacebookID);
            }

            if (Name != null)
            {
                form.AddField("Name", Name);
            }

            if (Email != null)
            {
                form.AddField("Email", Email);
            }

            // Giving WWW a form makes it send a POST to ServerAddress.
            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Debug.Log(www.text);

            // The body goes to the caller unparsed, so interpreting success or failure is left to
            // the callback.
            Callback(www.text);
           
        }

        public void UpdateFacebookAccount(string UID, string FacebookID, string Name, string Email, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_UpdateFacebookAccount(UID, FacebookID, Name, Email,Callback));
        }

        IEnumerator _UpdateFacebookAccount(string UID, string FacebookID, string Name, string Email, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Unlike Login, all four values are added unconditionally, with no null checks.
            form.AddField("action", "UpdateFacebookAccount");

            form.AddField("UID", UID);

            form.AddField("FacebookID", FacebookID);
            
            form.AddField("Name", Name);
            
            form.AddField("Email", Email);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        

        public void UploadFile(string UID, string filePath, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            // Reads the whole file synchronously, so an unreadable path throws here in the
            // caller's call, before any request or callback.
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);

            StartCoroutine(_UploadFile(UID, fileData, Callback));

        }

        private IEnumerator _UploadFile(string UID,byte[] fileData , Action<string> Callback)
        {

            WWWForm form = new WWWForm();

            // Uses the same action as UploadPlayerData. Here the binary part also carries the
            // explicit file name saveFile.
            form.AddField("action", "Upload_PlayerData");

            form.AddField("UID", UID);
        
            // Adds the bytes as a multipart file field named saveFile.
            form.AddBinaryData("saveFile", fileData, "saveFile"); 
            
            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void DownLoadGameDataList(Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }


            StartCoroutine(_DownLoadGameDataList(Callback));
        }

        /// <summary>
        /// Makes two requests in sequence: the reply to the first is used as the URL of the second,
        /// and only the second body reaches Callback.
        /// </summary>
        IEnumerator _DownLoadGameDataList(Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "Download_GameData");

            form.AddField("FileIndex", "PackList");

            // Includes the running build's Application.version string with the pack-list request.
            form.AddField("version", Application.version);

            WWW www = new WWW(ServerAddress, form);

            yield return www;


            // The first reply's whole text is used as the address, so it must be a bare URL with
            // nothing around it. This second request carries no form, so it is a GET.
            WWW www2 = new WWW(www.text);

            yield return www2;

            Callback(www2.text);
        }

        public void DownLoadAssetBundleURL(string platform,int version, string StageIndex, string PictureIndex, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }
            
            StartCoroutine(_DownLoadAssetBundleURL(platform, version,  StageIndex,  PictureIndex, Callback));
        }

        IEnumerator _DownLoadAssetBundleURL(string platform, int version,string StageIndex, string PictureIndex, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "Download_GameData");

            form.AddField("FileIndex", "getStageFile");

            form.AddField("platform", platform);

            // version is an int here and goes through AddField's int overload, unlike the version
            // string sent for the pack list.
            form.AddField("version", version);

            form.AddField("StageIndex", StageIndex);

            // PictureIndex travels under the field name PlayStage, not under its own name.
            form.AddField("PlayStage", PictureIndex);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }



        public void DownLoadAssetBundle(List<string> DownloadURL = null, List<string> SavePath = null, Action<string> CallbackDownLoad = null, Action<string> CallbackFinsih = null , Action<float> CallbackCurrentDownload_Progress = null,Action isTimeOut = null)
        {
            if (ServerAddress == string.Empty)
            {
                // The missing-address case is reported only through CallbackFinsih, as "Error".
                CallbackFinsih("Error");
                return;
            }
            StartCoroutine(_DownLoadAssetBundle( DownloadURL,  SavePath, CallbackDownLoad, CallbackFinsih , CallbackCurrentDownload_Progress,isTimeOut));
        }
        

        /// <summary>
        /// Downloads each URL in order, one at a time, writing DownloadURL[i] to SavePath[i], so
        /// SavePath needs at least as many entries as DownloadURL. A timeout or download error ends
        /// the whole run: later files are skipped and CallBackFinish is not called. An empty URL
        /// list reaches CallBackFinish straight away.
        /// </summary>
        IEnumerator _DownLoadAssetBundle( List<string> DownloadURL = null, List<string> SavePath = null, Action<string> CallbackDownLoad = null, Action<string> CallBackFinish = null , Action<float> CallbackCurrentDownload_Progress = null,  Action isTimeOut = null)
        {
            
            for (int i = 0; i < DownloadURL.Count; i++)
            {
                // Both values restart for every file. timeoutcount is seconds without useful
                // progress, and timeprogress is the highest progress seen so far.
                float timeoutcount = 0;
                float timeprogress = 0;

              
                WWW www = new WWW(DownloadURL[i]);

                // Stall timing happens only inside this loop. Without a progress callback, a
                // stalled download simply waits at yield return www with no time limit.
                if(CallbackCurrentDownload_Progress != null)
                {
                    while (www.progress < 1)
                    {
                        // Progress moved, but the timer resets only while the device reports some
                        // network reachability. With none it keeps counting even though bytes
                        // arrived.
                        if (www.progress > timeprogress)
                        {
                            timeprogress = www.progress;
                            if (Application.internetReachability != NetworkReachability.NotReachable)
                            {
                                timeoutcount = 0;
                            }
                            else
                            {
                                // Counting needs an isTimeOut handler; without one the timer never
                                // grows and no timeout fires.
                                if (isTimeOut != null)
                                {
                                    timeoutcount += Time.deltaTime;
                                    Debug.Log("[timeoutcount1]:" + timeoutcount);

                                    // The limit is 30 seconds of summed Time.deltaTime. At 60 fps,
                                    // a download stuck at 0.4 adds about 1/60 per frame and times
                                    // out after roughly 1800 frames.
                                    if (timeoutcount >= 30)
                                    {
                                        isTimeOut();
                                        // Ends the coroutine outright: the current file is not
                                        // written and no further callbacks run.
                                        yield break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Progress did not advance since the last check, so the timer grows
                            // whatever the network state.
                            if (isTimeOut != null)
                            {
                                timeoutcount += Time.deltaTime;
                                Debug.Log("[timeoutcount2]:" + timeoutcount);

                                if (timeoutcount >= 30)
                                {
                                    isTimeOut();
                                    yield break;
                                }
                            }
                        }
                        // Reported every frame, stalled ones included, so the same value can
                        // repeat. Values are per file and start again from 0 for each URL.
                        CallbackCurrentDownload_Progress(www.progress);
                        // Waits one frame before checking progress again.
                        yield return null;
                    }
                }

                // If the progress loop ran until progress reached 1, the request is already
                // finished. Without a progress callback, this is the only wait.
                yield return www;

                // A download error is also reported through isTimeOut, and the run stops; the
                // error text itself is not passed on.
                if (!string.IsNullOrEmpty(www.error))
                {
                    if (isTimeOut != null) isTimeOut();
                    yield break;
                }

                // Any existing file at the save path is deleted, then replaced by the downloaded
                // bytes.
                if (File.Exists(SavePath[i]))
                {

                    File.Delete(SavePath[i]);
                }

                File.WriteAllBytes(SavePath[i], www.bytes);

                // Reports a 1-based count of saved files, for example "fin 2" after the second
                // URL.
                if(CallbackDownLoad != null)
                    CallbackDownLoad("fin " +(i + 1));
            }

            // Reached only after every file has been downloaded and saved.
            if(CallBackFinish != null)
                CallBackFinish("finish download");
        

            yield return null;
        }



        public void Verify_Store(string UID, string Receipt, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Verify_Store(UID, Receipt, Callback));
        }

        IEnumerator _Verify_Store(string UID, string Receipt, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "verify_store");

            // Posts the UID and the receipt string exactly as given, under the field name receipt.
            form.AddField("UID", UID);

            form.AddField("receipt", Receipt);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void Verify_Ads(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Verify_Ads(UID,  Callback));
        }

        IEnumerator _Verify_Ads(string UID,Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Sends only the UID with action verify_Ads.
            form.AddField("action", "verify_Ads");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        public void BuyChip(string UID, string ChipID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_BuyChip(UID, ChipID, Callback));
        }

        IEnumerator _BuyChip(string UID, string ChipID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Sends the UID and ChipID under their own names.
            form.AddField("action", "BuyChip");

            form.AddField("UID", UID);

            form.AddField("ChipID", ChipID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        public void CheckStageChipCount(string UID, string ChipID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_CheckStageChipCount(UID, ChipID, Callback));
        }

        IEnumerator _CheckStageChipCount(string UID, string ChipID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "QueryChipCount");

            form.AddField("UID", UID);

            // ChipID is sent under the field name PID, with action QueryChipCount.
            form.AddField("PID", ChipID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void DownloadUI_URL(string platform, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_DownloadUI_URL(platform, Callback));
        }

        IEnumerator _DownloadUI_URL(string platform, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "DownloadUI");

            // Only the platform string is sent. Unlike the pack-list request, no second request
            // follows, so Callback gets the first reply itself.
            form.AddField("platform", platform);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void DownloadMusic_URL(string platform, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_DownloadMusic_URL(platform, Callback));
        }

        IEnumerator _DownloadMusic_URL(string platform, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "DownloadMusic");

            // Same shape as the UI request, differing only in action DownloadMusic.
            form.AddField("platform", platform);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void UploadPlayerData(string UID, string filePath, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            // Same synchronous file read as UploadFile, so an unreadable path throws before any
            // request.
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);

            StartCoroutine(_UploadPlayerData(UID, fileData, Callback));

        }

        IEnumerator _UploadPlayerData(string UID, byte[] fileData, Action<string> Callback)
        {

            WWWForm form = new WWWForm();

            form.AddField("action", "Upload_PlayerData");

            form.AddField("UID", UID);

            // The binary part is named saveFile without UploadFile's explicit file name, so
            // WWWForm supplies its default file name.
            form.AddBinaryData("saveFile", fileData);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        public void DownLoadPlayerData(string UID, string SavePath, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                // A missing address is reported as "ErrorC" here rather than "Error", the same
                // string this method's other failures use.
                Callback("ErrorC");
                return;
            }
            



            StartCoroutine(_DownLoadPlayerData(UID, SavePath, Callback));
        }

        /// <summary>
        /// Callback receives one of three results: "ErrorC" for an unparsed reply or a failed file
        /// fetch, "No File" when the server's result is not true, and "done" once the file is
        /// saved. The first reply is JSON that points at a second URL holding the file itself.
        /// </summary>
        IEnumerator _DownLoadPlayerData(string UID, string SavePath,Action<string> Callback)
        {
            Debug.Log("UID" + UID);

            WWWForm form = new WWWForm();

            form.AddField("action", "Download_PlayerData");

            form.AddField("UID", UID);


            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Debug.Log("www.text" + www.text);

            
            // Expects a JSON object with result and URL entries; a null result is answered with
            // ErrorC below.
            IDictionary dir = (IDictionary)Json.Deserialize(www.text);

            if (dir == null)
            {
                Callback("ErrorC");

                yield break;
            }

            Debug.Log(dir["result"].ToString());

            // The test is on text. A JSON boolean true deserializes to a bool whose ToString is
            // "True", and the string "True" also passes; false, "true" or anything else gives "No
            // File".
            if (dir["result"].ToString() != "True")
            {
                
                Callback("No File");

                yield break;

            }
                

            Debug.Log("download file");

            Debug.Log(dir["URL"].ToString());

            // Fetches the URL from the reply with a plain GET; its bytes become the save file.
            WWW www2 = new WWW(dir["URL"].ToString());

            yield return www2;

            if (!string.IsNullOrEmpty(www2.error))
            {
                Callback("ErrorC");

                yield break;
            }

            // The local save is replaced only after a successful fetch, so after any earlier
            // failure the old file stays in place.
            if (File.Exists(SavePath))
            {

                File.Delete(SavePath);
            }
            

            File.WriteAllBytes(SavePath, www2.bytes);
                

            Callback("done");
        }

        //mode2

        public void PurchaseHint(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_PurchaseHint(UID, Callback));
        }

        IEnumerator _PurchaseHint(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Posts only the UID, with action Hint.
            form.AddField("action", "Hint");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void PurchaseGameOver(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_PurchaseGameOver(UID, Callback));
        }

        IEnumerator _PurchaseGameOver(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Posts only the UID, with action GameOver.
            form.AddField("action", "GameOver");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void PurchaseGameOverAds(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_PurchaseGameOverAds(UID, Callback));
        }

        IEnumerator _PurchaseGameOverAds(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Posts only the UID, with action GameOverAds.
            form.AddField("action", "GameOverAds");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        //mode2


        public void Download_Shop(Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Download_Shop(Callback));
        }

        IEnumerator _Download_Shop(Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Needs no player identifier: the form carries only the action field.
            form.AddField("action", "Download_ShopInfo");

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void QueryDailyInfo(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_QueryDailyInfo(UID, Callback));
        }

        IEnumerator _QueryDailyInfo(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Posts only the UID, with action QueryDailyInfo.
            form.AddField("action", "QueryDailyInfo");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void Update_QueryDailyInfo(string UID, int RewardCount, string LastRewardDate, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Update_QueryDailyInfo( UID,  RewardCount,  LastRewardDate, Callback));
        }

        IEnumerator _Update_QueryDailyInfo(string UID, int RewardCount, string LastRewardDate, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // The action sent is UpdateDailyInfo, not the method's own name.
            form.AddField("action", "UpdateDailyInfo");

            form.AddField("UID", UID);

            // RewardCount goes through AddField's int overload. LastRewardDate is sent as the
            // caller's string, unchanged and in whatever format it uses.
            form.AddField("RewardCount", RewardCount);

            form.AddField("LastRewardDate", LastRewardDate);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }


        public void Use_Time_Item(string UID, int ItemID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Use_Time_Item(UID, ItemID, Callback));
        }

        IEnumerator _Use_Time_Item(string UID, int ItemID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "UseTimeItem");

            form.AddField("UID", UID);
            
            // ItemID is sent through the int overload of AddField.
            form.AddField("ItemID", ItemID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        public void QueryUserItme(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_QueryUserItme(UID, Callback));
        }

        IEnumerator _QueryUserItme(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "QueryUserItem");

            form.AddField("UID", UID);


            WWW www = new WWW(ServerAddress, form);

            yield return www;

            // Logs the raw reply before handing it on.
            Debug.Log(www.text);

            Callback(www.text);
        }

        public void UpdateForFail(string UID, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_UpdateForFail(UID, Callback));
        }

        IEnumerator _UpdateForFail(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // The action sent is FailFlow, which differs from the method name.
            form.AddField("action", "FailFlow");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }



        //Mode1清單

        public void Query_Ch_Mode1(string UID, Action<string>Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Query_Ch_Mode1(UID, Callback));
        }

        IEnumerator _Query_Ch_Mode1(string UID, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            // Posts only the UID, with action Query_Ch_Mode1.
            form.AddField("action", "Query_Ch_Mode1");

            form.AddField("UID", UID);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

        public void Update_Ch_Mode1(string UID, string tagName, string Time, Action<string> Callback)
        {
            if (ServerAddress == string.Empty)
            {
                Callback("Error");
                return;
            }

            StartCoroutine(_Update_Ch_Mode1(UID, tagName, Time, Callback));
        }

        IEnumerator _Update_Ch_Mode1(string UID,string tagName, string Time, Action<string> Callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("action", "Update_Ch_Mode1");

            form.AddField("UID", UID);

            form.AddField("tagName", tagName);

            // Time here is the string parameter, which hides UnityEngine.Time inside this method.
            form.AddField("Time", Time);

            WWW www = new WWW(ServerAddress, form);

            yield return www;

            Callback(www.text);
        }

    }
}//namespace

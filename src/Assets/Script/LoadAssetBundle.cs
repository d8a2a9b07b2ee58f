/*
 * Each subclass is a separate singleton with its own cache. A bundle file is opened from
 * GameManager's data folder on its first request and kept open, so later loads reuse it, and the
 * asset goes to the callback at once. Unload(false) frees the bundle but keeps assets already
 * loaded from it, and the name can then be loaded again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//讀取下載的資源包, 開啟後保留到卸除為止
public class LoadAssetBundle<T> : Singleton<T> where T : MonoBehaviour
{
    public Dictionary<string, AssetBundle> Memory_AssetBundle = new Dictionary<string, AssetBundle>();

    public void LoadBundle(string bundle, string asset, Action<UnityEngine.Object> callback)
    {
        if (!Memory_AssetBundle.ContainsKey(bundle))
        {
            Memory_AssetBundle.Add(bundle, AssetBundle.LoadFromFile(GameManager.Instance.DatafolderPath + bundle));
        }

        callback(Memory_AssetBundle[bundle].LoadAsset(asset));
    }

    public void UnloadAssetBundle(string bundle)
    {
        if (Memory_AssetBundle.ContainsKey(bundle))
        {
            Memory_AssetBundle[bundle].Unload(false);
            Memory_AssetBundle.Remove(bundle);
        }
    }
}

//地圖資源包
public class LoadAssetBundle : LoadAssetBundle<LoadAssetBundle>
{
}

//介面資源包
public class UI_LoadAssetBundle : LoadAssetBundle<UI_LoadAssetBundle>
{
}

//音樂資源包
public class Audio_LoadAssetBundle : LoadAssetBundle<Audio_LoadAssetBundle>
{
}

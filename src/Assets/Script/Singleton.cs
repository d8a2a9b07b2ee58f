/*
 * Instance returns the cached T, else the first T found in the loaded scenes, else a new object
 * named after T that survives scene loads. Unity's == null also treats a destroyed instance as
 * missing.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    //唯一實例: 場景中已有的, 否則新建一個跨場景保留的物件
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    _instance = obj.AddComponent<T>();
                    DontDestroyOnLoad(obj);
                }
            }
            return _instance;
        }
    }
}

using System;
using UnityEngine;

public class Testing : MonoBehaviour
{
    public Testing()
    {
    }

    void Start()
    {
        Singleton<Rennerio.GameConnect>.Instance.SetUp("http://203.0.113.10/SamplePictureHunt/index.php");

        Rennerio.GameConnect connect = Singleton<Rennerio.GameConnect>.Instance;

        Action<string> callback = (string s) =>
        {
            Debug.Log(s);
        };

        connect.Login("sample-uid-01", null, null, null, callback);
    }

    void Update()
    {
    }
}

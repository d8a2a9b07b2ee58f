/*
 * On start, points the shared GameConnect at a server, then logs a test login's reply.
 */
using UnityEngine;

public class Testing : MonoBehaviour
{
    void Start()
    {
        Singleton<Rennerio.GameConnect>.Instance.SetUp("http://203.0.113.10/SamplePictureHunt/index.php");

        // Runs after SetUp; otherwise Login would answer "Error" without sending anything.
        Singleton<Rennerio.GameConnect>.Instance.Login("sample-uid-01", null, null, null, (string s) =>
        {
            Debug.Log(s);
        });
    }

    void Update()
    {
    }
}

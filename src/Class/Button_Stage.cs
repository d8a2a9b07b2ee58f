/*
 * Wires the button's click to store "GamePlay" in LoadingSceneManager.TargetScene, then load the
 * scene named "LoadingScene".
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_Stage : MonoBehaviour {

    public Button Button_Self;

    void Start()
    {
        Button_Self.onClick.AddListener(Onclick_LoadScene);
    }

	public void Onclick_LoadScene()
	{
        LoadingSceneManager.TargetScene = "GamePlay";
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
    }
}

// Stand-in for the Unity engine: scene loading. A load takes effect at the end of the frame: every object not
// kept by DontDestroyOnLoad is destroyed, then the host's builder for that name builds the new scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            EngineHost.Pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation(sceneName);
            EngineHost.Loading.Add(op);
            return op;
        }
    }
}

// Stand-in for Unity's event system: the scripts only name the namespace, which needs a type to exist.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}

// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are the builders the host registered.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal EngineHost.SceneData data;
        public bool isLoaded { get { return data != null && data.loaded; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineHost.QueueLoad(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return EngineHost.QueueLoad(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return EngineHost.Unload(sceneName); }
        public static Scene GetSceneByName(string name) { return new Scene { data = EngineHost.FindScene(name) }; }
    }
}

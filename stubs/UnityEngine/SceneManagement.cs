// Stand-in for Unity's scene management: scenes are what the builder the host registered under their name creates.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// This stub's Scene offers only name and isLoaded, unlike Unity's, which also has IsValid,
    /// buildIndex and more.
    /// </summary>
    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.scenes.Count;

        public static Scene GetSceneAt(int index) => new Scene { data = Engine.scenes[index] };

        public static Scene GetSceneByName(string name) => new Scene { data = Engine.scenes.Find(s => s.name == name) };

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.QueueSceneLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.QueueSceneUnload(sceneName);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded");
                return false;
            }
            Engine.activeScene = scene.data;
            return true;
        }
    }
}

// Stand-in for UnityEngine.SceneManagement.SceneManager, Scene and LoadSceneMode (Unity engine): scenes have no content; a load clears the scene objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene load treats the objects already there.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>A scene, known by name only.</summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>Loads scenes at the start of the next frame: a Single load destroys every object not kept with DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        private static Scene s_active = new Scene("Boot");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_active;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation { isDone = false };
            Engine.s_pendingScene = () =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    Engine.UnloadScene();
                }
                s_active = new Scene(sceneName);
                operation.isDone = true;
                sceneLoaded?.Invoke(s_active, mode);
            };
            return operation;
        }
    }
}

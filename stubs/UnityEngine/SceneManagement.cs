// Stand-in for Unity's UnityEngine.SceneManagement: the sceneLoaded and sceneUnloaded events that
// scripts subscribe to. Nothing loads another scene here, so neither is raised.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene
    {
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        internal static void ResetState()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

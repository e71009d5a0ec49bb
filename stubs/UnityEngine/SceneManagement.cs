// Stand-in for Unity's UnityEngine.SceneManagement: one active scene by name. LoadScene destroys the
// objects not kept by DontDestroyOnLoad, raises sceneUnloaded for the old scene and sceneLoaded for
// the new one (Additive only raises sceneLoaded). The scenes' own content is made by the host.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_Handle;

        internal Scene(string name, int handle)
        {
            m_Name = name;
            m_Handle = handle;
        }

        public string name
        {
            get { return m_Name; }
        }

        public int handle
        {
            get { return m_Handle; }
        }
    }

    public static class SceneManager
    {
        const string FirstSceneName = "Main";
        static int s_NextHandle = 1;
        static Scene s_Active = new Scene(FirstSceneName, s_NextHandle++);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene loaded = new Scene(sceneName, s_NextHandle++);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = s_Active;
                Engine.DestroyRoots(false);
                s_Active = loaded;
                UnityAction<Scene> unloaded = sceneUnloaded;
                if (unloaded != null)
                {
                    unloaded(old);
                }
            }
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(loaded, mode);
            }
        }

        internal static void ResetState()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            s_Active = new Scene(FirstSceneName, s_NextHandle++);
        }
    }
}

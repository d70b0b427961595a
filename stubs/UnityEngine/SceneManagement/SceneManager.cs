// Stand-in for UnityEngine.SceneManagement's Scene, SceneManager and LoadSceneMode (one scene: loading switches its name and raises sceneLoaded).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            active = new Scene(sceneName);
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null) handler(active, LoadSceneMode.Single);
        }

        // Scenes are known here only by build index, which stands in for the name.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex.ToString());
            return new AsyncOperation { isDone = true };
        }
    }
}

// Stand-in for UnityEngine.SceneManagement's Scene, SceneManager and LoadSceneMode (one scene: loading switches its name and raises sceneLoaded).
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }

        // The objects at the top of the hierarchy, inactive ones too.
        public GameObject[] GetRootGameObjects() { return GameObject.All.Where(g => g.transform.parent == null).ToArray(); }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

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

// Stand-in for Unity's UnityEngine.SceneManagement: LoadScene swaps the scene at the end of the frame
// and raises sceneLoaded, so the host can build that scene's objects (scene files are not rebuilt).
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = string.Empty };
        static string requested;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { requested = sceneName; }
        public static Scene GetActiveScene() { return active; }

        internal static void ResetScenes() { active = new Scene { name = string.Empty }; requested = null; }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, then raises sceneLoaded.</summary>
        internal static void SwapIfRequested()
        {
            if (requested == null) return;
            var name = requested;
            requested = null;
            foreach (var go in World.objects.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad) World.DestroyNow(go);
            active = new Scene { name = name };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

// Stand-in for UnityEngine.SceneManagement: the host's SceneManager.Builder makes a scene's objects by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; } // scenes are numbered in the order they are first loaded

        // The scene's root objects, inactive ones too (DontDestroyOnLoad ones are not the scene's).
        public GameObject[] GetRootGameObjects() => Engine.objects.Where(g => !g.destroyed && !g.persistent && g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        public static Action<string> Builder;
        static readonly List<string> names = new List<string>();
        static Scene active;
        static string next;
        static AsyncOperation operation;

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame (asked between frames: of the next one), or at once for the first scene.
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame || active.name != null) next = sceneName;
            else Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => operation = new AsyncOperation { scene = sceneName };

        internal static void Step()
        {
            if (next != null)
            {
                string n = next;
                next = null;
                Load(n);
            }
            else if (operation != null && operation.allowSceneActivation)
            {
                AsyncOperation op = operation;
                operation = null;
                Load(op.scene);
            }
        }

        static void Load(string sceneName)
        {
            Engine.Unload();
            if (!names.Contains(sceneName)) names.Add(sceneName);
            active = new Scene { name = sceneName, buildIndex = names.IndexOf(sceneName) };
            Engine.defer++;
            try { Builder?.Invoke(sceneName); }
            finally { Engine.defer--; }
            Engine.Flush();
            Engine.Broadcast("OnLevelWasLoaded", active.buildIndex);
        }

        internal static void Reset()
        {
            names.Clear();
            active = default;
            next = null;
            operation = null;
        }
    }
}

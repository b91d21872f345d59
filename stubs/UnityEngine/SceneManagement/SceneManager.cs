// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes are recipes the host registers.
using System.Collections.Generic;
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Recipe[]> scenes = new Dictionary<string, Recipe[]>();
        private static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: registers a scene's root objects.</summary>
        public static void RegisterScene(string name, params Recipe[] roots)
        {
            scenes[name] = roots;
        }

        /// <summary>
        /// Until a Single load runs, this gives a scene with a null name, while Unity always has
        /// its loaded startup scene active.
        /// </summary>
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>Loads at the end of the current frame (at once when no frame runs), as the engine does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Check(sceneName))
            {
                Engine.Defer(() => Load(sceneName, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>Progresses over the following frames; with allowSceneActivation false it waits at 0.9.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName))
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.step = () =>
            {
                // Progress climbs a fixed 0.3 per frame (0.3, 0.6, then 0.9 through the cap), and
                // the scene loads on a later step; Unity's progress instead tracks the real
                // loading work.
                if (op.progress < 0.9f)
                {
                    op.progress = System.Math.Min(0.9f, op.progress + 0.3f);
                    return false;
                }
                if (!op.allowSceneActivation)
                {
                    return false;
                }
                Load(sceneName, mode);
                return true;
            };
            Engine.AddOperation(op);
            return op;
        }

        private static bool Check(string sceneName)
        {
            if (scenes.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        /// <summary>Destroys every root not kept with DontDestroyOnLoad, builds the scene's roots, then raises sceneLoaded.</summary>
        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.Objects())
                {
                    if (go.transform.parent == null && !go.asset && !go.dontDestroyOnLoad)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
            }
            Recipe[] roots = scenes[sceneName];
            Scene scene = new Scene(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            Engine.Build(() =>
            {
                List<GameObject> built = new List<GameObject>();
                foreach (Recipe r in roots)
                {
                    built.Add(r.Build(null, false));
                }
                return built;
            }, built => built);
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            active = default(Scene);
        }
    }
}

// Stands in for Unity's UnityEngine.SceneManagement so this project's code runs without the engine.
// Engine scenes are not written: the host registers a builder for each scene index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        private static int? pending;

        /// <summary> The index of the scene that was built last, or -1. </summary>
        public static int loadedSceneIndex { get; private set; } = -1;

        /// <summary> Host: registers the code that builds scene index. </summary>
        public static void RegisterScene(int index, Action builder)
        {
            builders[index] = builder;
        }

        /// <summary> Loads the scene at the next frame, as Unity does. </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.ContainsKey(sceneBuildIndex))
                throw new ArgumentException("Scene with build index " + sceneBuildIndex + " is not registered.");
            pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (pending == null)
                return;
            int index = pending.Value;
            pending = null;
            foreach (var root in Engine.roots.ToList())
                if (!root.keptOnLoad)
                    Engine.DestroyNow(root);
            loadedSceneIndex = index;
            builders[index]();
        }

        internal static void ClearPending()
        {
            pending = null;
            loadedSceneIndex = -1;
        }
    }
}

// Plain stand-in for Unity's SceneManagement (scenes the host registers by name and build index) so that the game's scripts run without the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> _scenes = new();
        private static Scene _active = new Scene { buildIndex = -1 };
        private static int _pending = -1;

        /// <summary>Raised after the scene's objects are built and awake, before their Start.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in: the build index is the registration order; build creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) => _scenes.Add((name, build));

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            int index = _scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
            LoadScene(index);
        }

        /// <summary>At the end of the current frame, as Unity does; at once when called outside a frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= _scenes.Count)
                throw new ArgumentException($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been registered.");
            _pending = sceneBuildIndex;
            if (!Host.InFrame) LoadPending();
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene with Awake/OnEnable deferred until it is complete.</summary>
        internal static void LoadPending()
        {
            if (_pending < 0) return;
            int index = _pending;
            _pending = -1;
            foreach (GameObject go in Host.Objects.ToArray())
                if (go.transform.parent is null && !go._dontDestroy) Host.DestroyNow(go);
            _active = new Scene { name = _scenes[index].name, buildIndex = index };
            Host.BeginDefer();
            try
            {
                _scenes[index].build();
            }
            finally
            {
                Host.EndDefer();
            }
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
            Host.FlushDestroys();
        }

        internal static void ResetState()
        {
            _scenes.Clear();
            _active = new Scene { buildIndex = -1 };
            _pending = -1;
            sceneLoaded = null;
        }
    }
}

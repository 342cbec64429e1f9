/*
 * Stand-in for the Unity engine (not Unity itself): scene loading keeps only the names of the
 * loaded scenes; the first is the active one.
 */
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<string> _loaded = new List<string>();

        public static int sceneCount => _loaded.Count;

        public static Scene GetActiveScene() => new Scene { name = _loaded.Count > 0 ? _loaded[0] : "" };

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                _loaded.Clear();
            _loaded.Add(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }
    }
}

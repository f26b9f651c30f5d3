// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are built by the program's
// scene setup through the stand-in's sceneBuilder.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Stand-in extra: builds the named scene's objects; set by the scene setup.</summary>
        public static Action<string> sceneBuilder;

        /// <summary>Carried out at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            EngineLoop.pendingLoads.Add((sceneName, mode));

        /// <summary>Destroys the objects of the first loaded scene of that name at once; nothing if
        /// none is loaded.</summary>
        public static bool UnloadScene(string sceneName)
        {
            var scene = EngineLoop.scenes.Find(s => s.name == sceneName);
            if (scene != null) {
                EngineLoop.unload(scene);
            }
            return scene != null;
        }
    }
}

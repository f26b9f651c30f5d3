// Stand-in for the Unity engine: the player loop. Loads scenes through the scene setup, sends
// Awake, Start, FixedUpdate, Update and OnDisable (found by reflection, private ones too, as Unity
// does), runs coroutines, destroys objects at the end of the frame and advances simulated time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class LoadedScene
        {
            public string name;
            public readonly List<GameObject> objects = new List<GameObject>();
        }

        /// <summary>Simulated seconds a frame.</summary>
        public static float step = 0.02f;
        public static bool quitRequested;

        internal static int frameCount;
        internal static readonly LoadedScene dontDestroyOnLoad = new LoadedScene { name = "DontDestroyOnLoad" };
        internal static readonly List<LoadedScene> scenes = new List<LoadedScene>();
        internal static readonly List<(string, LoadSceneMode)> pendingLoads = new List<(string, LoadSceneMode)>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static LoadedScene building;

        /// <summary>Where new objects go: the scene being built, else the last loaded one.</summary>
        internal static LoadedScene currentScene
        {
            get {
                if (building == null && scenes.Count == 0) {
                    scenes.Add(new LoadedScene { name = "" });
                }
                return building ?? scenes[scenes.Count - 1];
            }
        }

        /// <summary>Every scene object, in load order.</summary>
        internal static IEnumerable<GameObject> sceneObjects() => dontDestroyOnLoad.objects.Concat(scenes.SelectMany(s => s.objects));

        internal static void moveToScene(GameObject go, LoadedScene scene)
        {
            foreach (Transform t in go.transform.subtree()) {
                t.gameObject.scene?.objects.Remove(t.gameObject);
                t.gameObject.scene = scene;
                scene?.objects.Add(t.gameObject);
            }
        }

        /// <summary>Awake at once, or after the scene build when added during one; never on assets.</summary>
        internal static void componentAdded(MonoBehaviour mb)
        {
            if (mb.gameObject.scene != null) {
                behaviours.Add(mb);
                awake(mb);
            }
        }

        internal static void awake(MonoBehaviour mb)
        {
            if (!mb.awoken && building == null && !mb.destroyed && mb.gameObject.scene != null && mb.gameObject.activeInHierarchy) {
                mb.awoken = true;
                send(mb, "Awake");
            }
        }

        /// <summary>Calls the message method the behaviour's class (or a base class) declares; an
        /// exception is logged.</summary>
        internal static void send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method)) {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try {
                method?.Invoke(mb, null);
            }
            catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>OnDisable for the awake, enabled behaviours of an active object and its children.</summary>
        internal static void disableTree(GameObject go)
        {
            if (go.scene == null || !go.activeInHierarchy) {
                return;
            }
            foreach (Transform t in go.transform.subtree().Where(t => t.gameObject.activeInHierarchy).ToList()) {
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList()) {
                    if (mb.awoken && mb.enabled) {
                        send(mb, "OnDisable");
                    }
                }
            }
        }

        static void destroyNow(Object obj)
        {
            if (obj.destroyed) {
                return;
            }
            if (obj is Component c) {
                if (c is MonoBehaviour mb && mb.awoken && mb.isActiveAndEnabled) {
                    send(mb, "OnDisable");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var go = (GameObject)obj;
            disableTree(go);
            go.transform.parentTransform?.children.Remove(go.transform);
            foreach (Transform t in go.transform.subtree().ToList()) {
                t.gameObject.scene?.objects.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(comp => comp.destroyed = true);
            }
        }

        internal static void unload(LoadedScene scene)
        {
            scene.objects.Where(go => go.transform.parent == null).ToList().ForEach(destroyNow);
            scenes.Remove(scene);
        }

        static void loadScenes()
        {
            while (pendingLoads.Count > 0) {
                var (name, mode) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (mode == LoadSceneMode.Single) {
                    scenes.ToList().ForEach(unload);
                }
                building = new LoadedScene { name = name };
                scenes.Add(building);
                int first = behaviours.Count;
                try {
                    SceneManager.sceneBuilder?.Invoke(name);
                }
                catch (Exception e) {
                    Debug.LogException(e);
                }
                building = null;
                behaviours.Skip(first).ToList().ForEach(awake);
            }
        }

        static bool live(MonoBehaviour mb) => !mb.destroyed && mb.gameObject.scene != null && mb.isActiveAndEnabled;

        internal static bool startsPending => behaviours.Any(mb => mb.awoken && !mb.started && live(mb));

        static void sendAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList()) {
                if (mb.started && live(mb)) {
                    send(mb, message);
                }
            }
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate, Update, coroutines, destruction,
        /// then time advances and the frame's input is cleared.</summary>
        public static void RunFrame()
        {
            // Destroys asked for between frames (typed input) take effect before the loads they
            // came with, as they would at the end of the frame Unity handled the input in.
            destroyPending();
            Transform.moved = false;
            loadScenes();
            behaviours.RemoveAll(mb => mb.destroyed);
            foreach (MonoBehaviour mb in behaviours.ToList()) {
                if (mb.awoken && !mb.started && live(mb)) {
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            sendAll("FixedUpdate");
            sendAll("Update");
            foreach (Coroutine co in coroutines.ToList()) {
                if (co.done) {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) {
                    // Stopped, not finished: a coroutine waiting on it never resumes, as in Unity.
                    coroutines.Remove(co);
                }
                else if (co.ready) {
                    co.step();
                }
            }
            coroutines.RemoveAll(co => co.done);
            destroyPending();
            frameCount++;
            Input.clear();
        }

        static void destroyPending()
        {
            while (pendingDestroy.Count > 0) {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                list.ForEach(destroyNow);
            }
        }

        /// <summary>At least one frame, then frames while coroutines run, scenes wait to load,
        /// behaviours wait to start or an object moved in the last frame (at most 100000).</summary>
        public static void RunUntilIdle()
        {
            int frames = 0;
            do {
                RunFrame();
            } while (++frames < 100000 && !quitRequested && (coroutines.Count > 0 || pendingLoads.Count > 0 || startsPending || Transform.moved));
        }

        /// <summary>Destroys every scene object (without messages), drops pending loads and resets
        /// time, input and the stand-in's static state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects()) {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            scenes.Clear();
            dontDestroyOnLoad.objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingLoads.Clear();
            pendingDestroy.Clear();
            building = null;
            frameCount = 0;
            quitRequested = false;
            Input.clear();
            PlayerPrefs.reset();
            Screen.reset();
            QualitySettings.reset();
            AudioListener.volume = 1;
            ConsoleDevice.hovered = null;
        }
    }
}

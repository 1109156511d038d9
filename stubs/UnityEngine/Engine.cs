// Stand-in for the Unity engine: the world, the frame, scenes, resources, time and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: scenes, assets and frames.</summary>
    public static class Engine
    {
        /// <summary>Names the builder that lays out a scene when it is loaded.</summary>
        public static void AddScene(string name, Action build) => World.sceneBuilders[name] = build;

        /// <summary>Puts an asset where Resources.Load finds it.</summary>
        public static void AddAsset(string path, Object asset) => World.assets[path] = asset;

        /// <summary>A prefab: an object outside every scene, which only copies bring to life.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.sceneRef = default;
            return go;
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            World.StartPass();
            World.fixedAccumulator += deltaTime;
            while (World.fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                World.fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                World.CallAll("FixedUpdate");
            }
            Time.deltaTime = deltaTime;
            World.StartPass();
            World.CallAll("Update");
            foreach (Coroutine co in World.coroutines.ToArray())
            {
                // Only a destroyed owner ends a routine in this stub. Unity also stops an object's
                // coroutines when that object is deactivated, while here they keep stepping.
                if (co.done || !co.owner)
                    World.coroutines.Remove(co);
                else if (co.frame < Time.frameCount && Time.time >= co.resumeTime - 1e-5f)
                    co.Step();
            }
            foreach (GameObject go in World.LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Animation a)
                        a.Advance(deltaTime);
                    else if (c is AudioSource s)
                        s.Advance(deltaTime);
                }
            }
            World.CallAll("LateUpdate");
            // IK runs after LateUpdate in this stub, whereas Unity runs its animation update, with
            // OnAnimatorIK, between Update and LateUpdate.
            foreach (GameObject go in World.LiveObjects())
            {
                if (go.GetComponent<Animator>() is Animator animator)
                {
                    animator.NewPose();
                    go.SendMessage("OnAnimatorIK", 0);
                }
            }
            GUI.labels.Clear();
            World.CallAll("OnGUI");
            foreach (var pending in World.pendingDestroys.ToArray())
            {
                if (pending.time <= Time.time + 1e-5f)
                {
                    World.pendingDestroys.Remove(pending);
                    Object.DestroyImmediate(pending.obj);
                }
            }
        }

        /// <summary>Empties the whole world: every object, scene, asset, routine and the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in World.all)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            World.all.Clear();
            World.coroutines.Clear();
            World.pendingDestroys.Clear();
            World.sceneBuilders.Clear();
            World.assets.Clear();
            World.buildScene = null;
            World.activeScene = new Scene(++World.sceneCount, "");
            World.fixedAccumulator = 0f;
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0f;
            Time.frameCount = 0;
            GUI.labels.Clear();
        }
    }

    internal static class World
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        internal static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int sceneCount = 1, deferAwake;
        internal static Scene activeScene = new Scene(1, ""), dontDestroyScene = new Scene(-1, "DontDestroyOnLoad");
        internal static Scene? buildScene;
        internal static float fixedAccumulator;

        internal static GameObject[] LiveObjects() => all.FindAll(g => g.InWorld && g.activeInHierarchy).ToArray();

        /// <summary>Awakes every live component that has not been awoken yet.</summary>
        internal static void Wake()
        {
            if (deferAwake > 0)
                return;
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.awoken && !c.destroyed && go.activeInHierarchy)
                    {
                        c.awoken = true;
                        Invoke(c, "Awake");
                    }
                }
            }
        }

        internal static void StartPass() => CallAll("Start", false);

        internal static void CallAll(string method, bool started = true)
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enabled && c.awoken && c.started == started && !c.destroyed && go.activeInHierarchy)
                    {
                        c.started = true;
                        Invoke(c, method);
                    }
                }
            }
        }

        /// <summary>Calls a method of the component by name, as the engine's messages do.</summary>
        internal static void Invoke(Component c, string name, object value = null)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = Array.Find(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly),
                        x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null)
                return;
            try
            {
                ParameterInfo[] p = m.GetParameters();
                m.Invoke(c, p.Length == 0 ? null : new[] { value ?? (p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void LoadScene(string name, bool additive)
        {
            if (!sceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the game's build");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in all.ToArray())
                {
                    if (go.transform.parent == null && go.InWorld && !go.sceneRef.Equals(dontDestroyScene))
                        go.DestroyNow();
                }
            }
            Scene scene = new Scene(++sceneCount, name);
            if (!additive)
                activeScene = scene;
            Scene? previous = buildScene;
            buildScene = scene;
            deferAwake++;
            try
            {
                build();
            }
            finally
            {
                deferAwake--;
                buildScene = previous;
            }
            Wake();
            if (additive)
                return;
            // Unity passes the scene's build index. Here the level is the scene's position among
            // the names given to AddScene, in the dictionary's key order.
            int level = new List<string>(sceneBuilders.Keys).IndexOf(name);
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enabled && c.awoken && !c.destroyed && go.activeInHierarchy)
                        Invoke(c, "OnLevelWasLoaded", level);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>The host's asset at the path, else the shipped Resources/path.txt, else null.</summary>
        public static Object Load(string path)
        {
            if (World.assets.TryGetValue(path, out Object asset))
                return asset;
            // Only a .txt file on disk is found, and always as a TextAsset. Unity's Resources.Load
            // finds any asset type placed in a Resources folder.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }

    public static class Application
    {
        public static string loadedLevelName => World.activeScene.name;
        public static void LoadLevelAdditive(string name) => World.LoadScene(name, true);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public string name { get; }
        internal Scene(int handle, string name) { this.handle = handle; this.name = name; }
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at once in this stub, while Unity finishes SceneManager.LoadScene in
        /// the next frame. Code after this call therefore already sees the new scene's objects
        /// here.
        /// </summary>
        public static void LoadScene(string sceneName) => World.LoadScene(sceneName, false);
        /// <summary>
        /// Any object's scene is set here without a check, but Unity's MoveGameObjectToScene
        /// accepts only root objects.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.sceneRef = scene;
    }
}

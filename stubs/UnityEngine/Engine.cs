// Stand-in for the Unity engine's player loop: the scene's objects, life-cycle messages by method
// name (Awake, OnEnable, Start, Update), coroutines, fixed 1/30 s frames of game time, delayed
// destruction, scene loading through scenes the host registers, and a reset so that nothing leaks
// from one run (or test) to the next.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by this fixed step, whereas Unity's frame time varies
        /// with the device.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, UnityEngine.Object>> s_DestroyQueue = new List<KeyValuePair<float, UnityEngine.Object>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        static string s_PendingScene;
        static AsyncOperation s_PendingOperation;
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Each exception a game script threw (the engine logs it and goes on, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string LoadedScene { get; private set; } = string.Empty;
        public static bool QuitRequested { get; internal set; }
        internal static bool QuitCancelled;
        static bool s_QuitSent;

        public static IEnumerable<GameObject> AllObjects { get { return Objects.Where(o => !o.m_Destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        /// <summary>Runs an action at the start of the next frame (plug-in replies, ad callbacks).</summary>
        public static void NextFrame(Action action) { s_NextFrame.Add(action); }

        /// <summary>Forgets every object, coroutine, scene, input and setting held in memory.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects) go.m_Destroyed = true;
            foreach (Component c in Components) c.m_Destroyed = true;
            Objects.Clear();
            Components.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_Scenes.Clear();
            s_NextFrame.Clear();
            s_PendingScene = null;
            s_PendingOperation = null;
            Exceptions.Clear();
            LoadedScene = string.Empty;
            QuitRequested = false;
            QuitCancelled = false;
            s_QuitSent = false;
            Time.Reset();
            Input.Device.Reset();
            PlayerPrefs.Forget();
            Resources.Forget();
            SceneObjects.Reset();
            Physics.Reset();
            ResetHooks?.Invoke();
        }

        /// <summary>Stand-ins of other libraries register their own reset here.</summary>
        public static event Action ResetHooks;

        /// <summary>Loads a registered scene at once (the host's start).</summary>
        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene " + name + " is registered");
                return;
            }
            foreach (GameObject go in Objects.Where(o => !o.m_Destroyed && o.transform.parent == null && !o.m_KeepOnLoad).ToList())
                DestroyNow(go);
            LoadedScene = name;
            Debug.Log("Loaded scene " + name);
            build();
        }

        internal static AsyncOperation RequestScene(string name)
        {
            AsyncOperation op = new AsyncOperation();
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene " + name + " is registered");
                return op;
            }
            s_PendingScene = name;
            s_PendingOperation = op;
            return op;
        }

        /// <summary>One frame: queued replies, Start, Update, coroutines, triggers, end of frame.</summary>
        public static void Step()
        {
            List<Action> next = s_NextFrame.ToList();
            s_NextFrame.Clear();
            foreach (Action a in next) Guard(a);

            foreach (MonoBehaviour mb in Live().Where(m => !m.m_Started).ToList())
                if (mb.isActiveAndEnabled && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start", null, false);
                }
            foreach (MonoBehaviour mb in Live().ToList())
                if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, "Update", null, false);
            RunCoroutines(false);
            // Triggers are checked once a frame, after Update and coroutines, whereas Unity sends
            // trigger messages from its physics step, which runs before Update.
            Physics.CheckTriggers();
            RunCoroutines(true);

            foreach (var entry in s_DestroyQueue.Where(e => e.Key <= Time.time).ToList())
            {
                s_DestroyQueue.Remove(entry);
                DestroyNow(entry.Value);
            }
            // A requested scene loads only here, at the end of the frame's Step, and its operation
            // reports done from then on.
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                AsyncOperation op = s_PendingOperation;
                s_PendingScene = null;
                LoadScene(scene);
                op.m_Done = true;
            }
            Time.Advance();
            Input.Device.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>
        /// A quit from the OS or from Application.Quit: sends OnApplicationQuit to every behaviour
        /// (once a run) and writes PlayerPrefs; answers whether the run ends, that is no script
        /// called Application.CancelQuit during this quit.
        /// </summary>
        public static bool Quit()
        {
            QuitCancelled = false;
            if (!s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour mb in Live().ToList()) Send(mb, "OnApplicationQuit", null, false);
            }
            PlayerPrefs.Save();
            if (QuitCancelled && !QuitRequested) return false;
            QuitRequested = true;
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live().ToList()) Send(mb, "OnApplicationPause", paused, false);
        }

        static IEnumerable<MonoBehaviour> Live() { return Components.OfType<MonoBehaviour>().Where(m => !m.m_Destroyed); }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a method by name, with the value when it takes a parameter.</summary>
        internal static object Invoke(MonoBehaviour mb, string name, object value, bool log)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                if (log) Debug.LogError("No method " + name + " on " + mb.GetType().Name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            return m.Invoke(mb, args);
        }

        internal static void Send(MonoBehaviour mb, string name, object value, bool log)
        {
            if (FindMethod(mb.GetType(), name) == null && !log) return;
            try
            {
                object result = Invoke(mb, name, value, log);
                if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (go.m_IsAsset) return c;
            Components.Add(c);
            if (fill) SceneObjects.Fill(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake", null, false);
            }
            if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null, false);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Wake(mb);
            foreach (Transform child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            // Deactivation stops the behaviours' coroutines but sends no OnDisable, unlike Unity,
            // which calls OnDisable on each enabled behaviour.
            foreach (Component c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) StopCoroutines(mb, r => true);
            foreach (Transform child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyLater(UnityEngine.Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<float, UnityEngine.Object>(Time.time + t, obj));
        }

        /// <summary>
        /// Removes the object at once, as Unity's DestroyImmediate does, not at the end of the
        /// frame as Unity's Destroy does.
        /// </summary>
        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Component comp && !(obj is Transform)) DestroyComponent(comp);
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            // Destroying a component sends no OnDisable or OnDestroy here, unlike Unity.
            if (c is MonoBehaviour mb && mb.m_Awoken) StopCoroutines(mb, r => true);
            c.m_Destroyed = true;
            Components.Remove(c);
            if (!(c is Transform)) c.gameObject.m_Components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Name = name };
            c.m_Stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.m_Done = true;
                return c;
            }
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds s) return Time.time >= s.m_Until;
            if (w is Coroutine inner) return inner.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return c.m_WaitFrame < Time.frameCount;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
                if (!c.m_Done && Ready(c, endOfFrame)) Advance(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    more = false;
                    c.m_Stack.Clear();
                }
                if (!more)
                {
                    if (c.m_Stack.Count > 0) c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.m_Done = true;
                        s_Coroutines.Remove(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds s) s.m_Until = Time.time + s.m_Seconds;
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                return;
            }
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>
    /// Has only isDone, unlike Unity's AsyncOperation, which also reports progress and can hold
    /// back scene activation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
    }
}

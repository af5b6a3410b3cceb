// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): plain objects kept in one scene list, with Unity's "destroyed equals
// null" rule, life-cycle messages found by name, and the scene stand-in rules of SceneObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        readonly int m_Id = s_NextId++;
        internal bool m_Destroyed;
        string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsNull(this)); }

        public override int GetHashCode() { return m_Id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Stubs.Engine.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            Stubs.Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        /// <summary>
        /// An Object that is neither a GameObject nor a Component, such as a loaded TextAsset,
        /// makes Clone throw an ArgumentException in this stub, unlike Unity, which copies it.
        /// </summary>
        public static Object Instantiate(Object original) { return Stubs.SceneObjects.Clone(original); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            return Stubs.Engine.Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_KeepOnLoad;
        internal bool m_IsAsset;
        /// <summary>Stands in for an authored scene or prefab object: see Stubs.SceneObjects.</summary>
        internal bool m_OnDemand;
        public int layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Components.Add(new Transform { m_GameObject = this });
            if (!asset) Stubs.Engine.Objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Stubs.Engine.Activate(this);
            else if (was && !now) Stubs.Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            return Stubs.Engine.AddComponent(this, type, m_OnDemand);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            Component c = m_Components.FirstOrDefault(x => !x.m_Destroyed && type.IsInstanceOfType(x));
            // On an on-demand object, a missing component whose type carries MadeOnGet is added
            // and returned, unlike Unity, which returns null.
            if (c == null && m_OnDemand && Stubs.SceneObjects.IsMadeOnGet(type)) c = AddComponent(type);
            return c;
        }

        public T[] GetComponents<T>() { return m_Components.Where(x => !x.m_Destroyed).OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) return;
            list.AddRange(go.m_Components.Where(x => !x.m_Destroyed).OfType<T>());
            foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }

        public static GameObject Find(string name)
        {
            return Stubs.Engine.Objects.FirstOrDefault(o => !o.m_Destroyed && o.activeInHierarchy && Stubs.SceneObjects.PathEndsWith(o.transform, name));
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<MonoBehaviour> receivers = m_Components.OfType<MonoBehaviour>()
                .Where(mb => !mb.m_Destroyed && Stubs.Engine.FindMethod(mb.GetType(), methodName) != null).ToList();
            if (receivers.Count == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            foreach (MonoBehaviour mb in receivers) Stubs.Engine.Send(mb, methodName, value, false);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject?.transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                // Enabling sends OnEnable, but disabling sends no OnDisable in this stub, unlike
                // Unity, which calls OnDisable when an active behaviour is disabled.
                if (value && this is MonoBehaviour mb && mb.m_Awoken && gameObject.activeInHierarchy)
                    Stubs.Engine.Send(mb, "OnEnable", null, false);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Stubs.Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Stubs.Engine.Invoke(this, methodName, value, true) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            return Stubs.Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Stubs.Engine.StopCoroutines(this, c => c.m_Name == methodName); }

        public void StopAllCoroutines() { Stubs.Engine.StopCoroutines(this, c => true); }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == this) return;
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) position = world;
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Stubs.Engine.Activate(gameObject);
            else if (was && !now) Stubs.Engine.Deactivate(gameObject);
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public Vector3 position
        {
            // Parent rotation and scale are ignored, unlike Unity: a child at local (1,0,0) under
            // a parent at (5,0,0) that is rotated 90 degrees or scaled by 2 is at (6,0,0) here.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Quaternion rotation
        {
            // Rotations are composed by adding Euler angles, unlike Unity, which multiplies
            // quaternions, so nested rotations about different axes can differ from Unity's
            // result.
            get { return m_Parent == null ? localRotation : Quaternion.Euler(m_Parent.rotation.eulerAngles + localRotation.eulerAngles); }
            set { localRotation = m_Parent == null ? value : Quaternion.Euler(value.eulerAngles - m_Parent.rotation.eulerAngles); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = current.m_Children.FirstOrDefault(c => c.gameObject.name == part);
                if (next == null)
                {
                    // A missing child is made when this transform's object is on-demand, even if
                    // the intermediate object is not, unlike Unity, which returns null.
                    if (!gameObject.m_OnDemand) return null;
                    next = Stubs.SceneObjects.MakeChild(current, part).transform;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
    }
}

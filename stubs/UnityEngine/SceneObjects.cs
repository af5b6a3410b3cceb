// Stand-in for what the game's scenes and prefabs (not in the repository) would have held: objects
// the host makes through here stand in for authored ones. Their null serialized fields get child
// objects carrying the field's type (arrays and lists: empty, as Unity leaves them), Transform.Find makes a missing child, and GetComponent of an
// NGUI widget or Animator adds a missing one. Also prefabs (Resources.Load of a GameObject: a blank
// object carrying the components the host registered for its path) and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    /// <summary>Marks a stand-in component type that GetComponent adds on an authored object.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class MadeOnGetAttribute : Attribute { }

    public static class SceneObjects
    {
        /// <summary>Which of the game's own component types a field of that type gets made (the host's choice).</summary>
        public static Func<Type, bool> MakesGameType = t => false;

        /// <summary>The concrete type for a field typed with a base class, by field name (m_UIUpgrade -> UIUpgrade).</summary>
        public static readonly Dictionary<string, Type> ConcreteFields = new Dictionary<string, Type>();

        static readonly List<KeyValuePair<string, Type[]>> s_PrefabComponents = new List<KeyValuePair<string, Type[]>>();

        internal static void Reset()
        {
            MakesGameType = t => false;
            ConcreteFields.Clear();
            s_PrefabComponents.Clear();
        }

        /// <summary>Prefabs loaded from a path starting with this one carry these components.</summary>
        public static void RegisterPrefab(string pathPrefix, params Type[] components)
        {
            s_PrefabComponents.Add(new KeyValuePair<string, Type[]>(pathPrefix, components));
        }

        /// <summary>A root object of the scene standing in for an authored one.</summary>
        public static GameObject Create(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name) { m_OnDemand = true };
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Adds a component to a new authored object, filling its fields before Awake.</summary>
        public static T Add<T>(string name = null, Transform parent = null) where T : Component
        {
            return Create(name ?? typeof(T).Name, parent).AddComponent<T>();
        }

        internal static GameObject MakeChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name) { m_OnDemand = true };
            go.transform.SetParent(parent, false);
            return go;
        }

        internal static bool IsMadeOnGet(Type type)
        {
            return type.GetCustomAttribute<MadeOnGetAttribute>() != null;
        }

        internal static bool PathEndsWith(Transform t, string path)
        {
            string[] parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject.name != parts[i]) return false;
            return true;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetCustomAttribute<HideInInspector>() != null) continue;
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
                }
        }

        static string ChildName(FieldInfo f)
        {
            return f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
        }

        /// <summary>Gives each null serialized field of the component its stand-in object.</summary>
        internal static void Fill(object owner, Transform holder = null)
        {
            holder = holder ?? ((Component)owner).transform;
            foreach (FieldInfo f in SerializedFields(owner.GetType()))
            {
                object value = f.GetValue(owner);
                Type type = f.FieldType;
                if (value is UnityEngine.Object uo ? uo : value != null)
                {
                    if (!(value is UnityEngine.Object) && IsSerializableClass(type)) Fill(value, holder);
                    continue;
                }
                if (type.IsArray) f.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(type));
                else if (type == typeof(GameObject)) f.SetValue(owner, MakeChild(holder, ChildName(f)));
                else if (type == typeof(Transform)) f.SetValue(owner, MakeChild(holder, ChildName(f)).transform);
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    Type made = ConcreteFields.TryGetValue(f.Name, out Type concrete) && type.IsAssignableFrom(concrete) ? concrete
                        : type.Assembly == typeof(SceneObjects).Assembly || MakesGameType(type) ? type : null;
                    if (made != null && !made.IsAbstract) f.SetValue(owner, MakeChild(holder, ChildName(f)).AddComponent(made));
                }
                else if (IsSerializableClass(type))
                {
                    object inner = Activator.CreateInstance(type);
                    f.SetValue(owner, inner);
                    Fill(inner, MakeChild(holder, ChildName(f)).transform);
                }
            }
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && type != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(type)
                && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type);
        }

        internal static GameObject MakePrefab(string path, string name)
        {
            GameObject prefab = new GameObject(name, true) { m_OnDemand = true };
            foreach (var entry in s_PrefabComponents.Where(e => path.StartsWith(e.Key)))
                foreach (Type t in entry.Value)
                    if (prefab.GetComponent(t) == null) prefab.AddComponent(t);
            return prefab;
        }

        /// <summary>Instantiate: a copy of the object and its children, with references inside it pointed at the copies.</summary>
        internal static UnityEngine.Object Clone(UnityEngine.Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyHierarchy(source, null, map, "(Clone)");
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            foreach (Component c in map.Values.OfType<Component>().ToList())
                if (c.gameObject.m_OnDemand && !(c is Transform)) Fill(c);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return original is GameObject ? copy : (UnityEngine.Object)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map, string suffix)
        {
            GameObject copy = new GameObject(source.name + suffix) { m_OnDemand = source.m_OnDemand, layer = source.layer };
            copy.m_ActiveSelf = parent != null && source.m_ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in source.m_Components.Where(x => !(x is Transform) && !x.m_Destroyed))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.m_GameObject = copy;
                copy.m_Components.Add(made);
                Engine.Components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.m_Children.ToList()) CopyHierarchy(child.gameObject, copy.transform, map, string.Empty);
            if (parent == null) copy.m_ActiveSelf = source.m_ActiveSelf;
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "m_Awoken" || f.Name == "m_Started") continue;
                    object v = f.GetValue(from);
                    if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    f.SetValue(to, v);
                }
        }
    }
}

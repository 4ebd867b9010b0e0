// Stand-in for the Unity engine (not Unity itself): its objects, components and the player loop,
// enough for the game's scripts to run in a plain .NET process. Nothing is rendered. The stand-in
// plays an Android phone (Application.platform), the platform the game is built for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's objects in memory. GameObjects hold their components, and Transforms keep
    /// parent and child lists. EngineLoop keeps the scene list, calls the scripts' Awake, Start,
    /// Update and OnGUI by reflection, and carries out destroys when they are due.
    /// </summary>
    public class Object
    {
        internal bool m_Destroyed;

        /// <summary>
        /// Each object stores its own name. Attach copies the GameObject's name onto each component
        /// once, so renaming a GameObject later leaves its components' names unchanged, while in
        /// Unity a component's name is always its GameObject's name.
        /// </summary>
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = (object)a == null || a.m_Destroyed;
            var bNull = (object)b == null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>
        /// Clones the GameObject (or the component's GameObject) with its children and components.
        /// Fields that pointed at parts of the original point at the clone's parts.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<GameObject>();
            foreach (var go in root.Hierarchy())
            {
                var copy = new GameObject(go, map);
                clones.Add(copy);
            }
            foreach (var comp in map.Values.OfType<Component>().ToList())
            {
                for (var type = comp.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var val = field.GetValue(comp) as Object;
                        Object mapped;
                        if ((object)val != null && map.TryGetValue(val, out mapped))
                        {
                            field.SetValue(comp, mapped);
                        }
                    }
                }
                comp.OnCloned(map);
            }
            clones[0].transform.m_Parent = null;
            foreach (var copy in clones)
            {
                EngineLoop.Add(copy);
            }
            // Awake is called on every cloned script, even on inactive GameObjects, while Unity
            // waits until the object is activated. The clone also keeps the original's name, while
            // Unity appends "(Clone)".
            foreach (var comp in map.Values.OfType<MonoBehaviour>().ToList())
            {
                EngineLoop.Call(comp, "Awake");
            }
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null)
            {
                EngineLoop.DestroyLater(obj, Time.time + t);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.SceneObjects().Where(g => g.activeInHierarchy)
                             .SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_InScene;
        private bool m_Active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            EngineLoop.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        internal GameObject(GameObject original, Dictionary<Object, Object> map)
        {
            name = original.name;
            m_Active = original.m_Active;
            map[original] = this;
            foreach (var comp in original.m_Components)
            {
                var copy = (Component)comp.Copy();
                copy.gameObject = this;
                m_Components.Add(copy);
                map[comp] = copy;
            }
            transform = (Transform)map[original.transform];
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes here: no OnEnable, OnDisable or deferred Awake is called, unlike
        /// Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            m_Active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var comp = Attach(type);
            EngineLoop.Call(comp, "Awake");
            return comp;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.m_Children.ToList())
            {
                foreach (var go in child.gameObject.Hierarchy())
                {
                    yield return go;
                }
            }
        }

        private Component Attach(Type type)
        {
            var comp = (Component)Activator.CreateInstance(type);
            comp.gameObject = this;
            comp.name = name;
            m_Components.Add(comp);
            return comp;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        internal virtual void OnCloned(Dictionary<Object, Object> map)
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, while in Unity setting enabled calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && !m_Destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            m_Started = false;
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        private Quaternion m_Rotation = Quaternion.identity;

        /// <summary>
        /// Each Transform stores its position as given, so moving a parent leaves its children
        /// where they were, unlike Unity's world position, which follows the parent.
        /// </summary>
        public Vector3 position { get; set; }

        public Quaternion rotation
        {
            get { return m_Rotation; }
            // A zero quaternion (new Quaternion()) is taken as no rotation.
            set { m_Rotation = value.x == 0 && value.y == 0 && value.z == 0 && value.w == 0 ? Quaternion.identity : value; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public void SetParent(Transform p)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public void Rotate(Vector3 eulers)
        {
            rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void LookAt(Vector3 target)
        {
            rotation = Quaternion.LookRotation(target - position);
        }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            m_Children = m_Children.Select(c => (Transform)map[c]).ToList();
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect { get; set; }
    }

    /// <summary>
    /// The stand-in's own driver of the player loop (not Unity API): the example and the tests step
    /// frames with it, as the engine would.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        public static bool QuitRequested;

        public static void Reset()
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Destroys.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            QuitRequested = false;
            Input.Clear();
            GUI.Labels.Clear();
            PlayerPrefs.Reset();
        }

        /// <summary>
        /// One frame: Start for scripts that have not started, Update, OnGUI, then the destroys that
        /// are due.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Behaviours())
            {
                if (!b.m_Started && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in Behaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Call(b, "Update");
                }
            }
            GUI.Labels.Clear();
            foreach (var b in Behaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Call(b, "OnGUI");
                }
            }
            Input.Clear();
            foreach (var d in s_Destroys.Where(d => d.Value <= Time.time).ToList())
            {
                s_Destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        /// <summary>
        /// Takes an object and its children out of the scene, as a prefab asset: Instantiate of it
        /// makes a scene object.
        /// </summary>
        public static void ToAsset(GameObject go)
        {
            foreach (var g in go.Hierarchy())
            {
                g.m_InScene = false;
                s_Objects.Remove(g);
            }
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return s_Objects.ToList();
        }

        internal static void Add(GameObject go)
        {
            go.m_InScene = true;
            s_Objects.Add(go);
        }

        internal static void DestroyLater(Object obj, float time)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void Call(Component comp, string method)
        {
            var mb = comp as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            var key = comp.GetType().FullName + "." + method;
            MethodInfo info;
            if (!s_Methods.TryGetValue(key, out info))
            {
                for (var type = comp.GetType(); info == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[key] = info;
            }
            if (info == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start written as an IEnumerator never runs its
                // body here, while Unity runs such a Start as a coroutine.
                info.Invoke(comp, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in one script is logged and the frame goes on.
                Console.Error.WriteLine(e.InnerException);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return s_Objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
        }

        private static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.transform.SetParent(null);
                foreach (var g in go.Hierarchy().ToList())
                {
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(c => c.m_Destroyed = true);
                    s_Objects.Remove(g);
                }
            }
            var comp = obj as Component;
            if ((object)comp != null)
            {
                comp.m_Destroyed = true;
                comp.gameObject.m_Components.Remove(comp);
            }
        }
    }
}

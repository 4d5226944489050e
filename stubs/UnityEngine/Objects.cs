// Stand-in for the Unity engine, written from the calls in src/: objects, game objects, components
// and the lifecycle messages the engine sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        /// <summary>
        /// Equals compares references only, so a destroyed object never Equals null here, unlike
        /// the == operator above and unlike Unity, whose Equals treats a destroyed object as null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the bare name, where Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

        public static T Instantiate<T>(T original) where T : Object { return Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Cloner.Instantiate(original, parent); }

        /// <summary>Components of the type on active game objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.ActiveComponents(typeof(T)).Cast<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.gameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                    return false;
                Transform parent = m_Transform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            m_ActiveSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component;
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform)
                    return m_Transform;
                component = m_Transform.ReplaceWithRectTransform();
                return component;
            }
            component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Cloner.FillSerializedDefaults(component);
            m_Components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>Depth first over this object and its active children.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            Collect(this, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> result)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                    result.Add(t);
            }
            for (int i = 0; i < go.m_Transform.childCount; i++)
                Collect(go.m_Transform.GetChild(i).gameObject, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any string works as a tag here, where Unity throws for a tag not defined in the
            // project; an unknown tag simply matches nothing.
            return Engine.AllGameObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.m_Transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        // Lifecycle bookkeeping of the stand-in.
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_Live;

        internal virtual bool IsEnabledSelf { get { return true; } }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Engine.RefreshLive(this);
            }
        }

        internal bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        internal override bool IsEnabledSelf { get { return m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// The host's side of the stand-in: Step advances one frame. Message methods (Awake, OnEnable,
    /// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnCollisionEnter) are found by
    /// name on the most derived type that declares them, whatever their access.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static double s_FixedAccumulator;
        private static bool s_InFrame;

        internal static bool InFrame { get { return s_InFrame; } }

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_GameObjects.Where(go => !go.m_Destroyed).ToList();
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components.ToList())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }

        /// <summary>Advances one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            s_InFrame = true;
            Input.BeginFrame();
            FlushStarts();

            double scaled = deltaTime * Time.timeScale;
            s_FixedAccumulator += scaled;
            // Nothing caps the steps as Unity's Time.maximumDeltaTime does, so a deltaTime of 1
            // with a fixedDeltaTime of 0.02 runs 50 FixedUpdate and physics steps in this one
            // call. The 1e-7 slack lets an accumulator left just short of a step by float rounding
            // still run that step.
            while (Time.timeScale > 0f && s_FixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.EndFixedStep();
            }

            Time.BeginFrame(deltaTime);
            FlushStarts();
            Broadcast("Update");
            Broadcast("LateUpdate");
            UI.Graphic.RebuildAll();
            FlushDestroys();
            SceneManagement.SceneManager.FinishFrame();
            Input.EndFrame();
            s_InFrame = false;
        }

        private static void Broadcast(string message)
        {
            foreach (GameObject go in s_GameObjects.ToList())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components.ToList())
                {
                    if (c.m_Live && c.m_Started)
                        Send(c, message);
                }
            }
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (s_Messages.TryGetValue((type, message), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                if (found != null)
                    break;
            }
            s_Messages[(type, message)] = found;
            return found;
        }

        internal static void Send(Component c, string message, object argument = null)
        {
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c.gameObject.activeInHierarchy)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                RefreshLive(c);
            }
        }

        /// <summary>Sends Awake, OnEnable or OnDisable to the object and its children after the
        /// object's active state changed.</summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToList())
            {
                if (c.m_Destroyed)
                    continue;
                if (active && !c.m_Awoken && go.activeInHierarchy)
                {
                    c.m_Awoken = true;
                    Send(c, "Awake");
                }
                RefreshLive(c);
            }
            foreach (Transform child in go.m_Transform.Children.ToList())
                RefreshHierarchy(child.gameObject);
        }

        internal static void RefreshLive(Component c)
        {
            bool live = c.m_Awoken && !c.m_Destroyed && c.IsEnabledSelf && c.gameObject.activeInHierarchy;
            if (live == c.m_Live)
                return;
            c.m_Live = live;
            if (live)
            {
                if (!c.m_Started)
                    s_PendingStarts.Add(c);
                Send(c, "OnEnable");
            }
            else
            {
                Send(c, "OnDisable");
            }
        }

        private static void FlushStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                List<Component> pending = s_PendingStarts.ToList();
                s_PendingStarts.Clear();
                foreach (Component c in pending)
                {
                    if (c.m_Live && !c.m_Started)
                    {
                        c.m_Started = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (ReferenceEquals(obj, null))
                return;
            if (s_InFrame)
                s_PendingDestroys.Add(obj);
            else
                DestroyNow(obj);
        }

        private static void FlushDestroys()
        {
            List<Object> pending = s_PendingDestroys.ToList();
            s_PendingDestroys.Clear();
            foreach (Object obj in pending)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.m_Transform.Children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList())
                    DestroyComponent(c);
                go.m_Transform.DetachFromParent();
                go.m_Destroyed = true;
                s_GameObjects.Remove(go);
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform takes its whole game object with it here, while Unity
                // refuses to destroy a Transform and logs an error.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (c.m_Live)
            {
                c.m_Live = false;
                Send(c, "OnDisable");
            }
            if (c.m_Awoken)
                Send(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        /// <summary>Destroys every object at once, for a scene load.</summary>
        internal static void DestroyAll()
        {
            foreach (GameObject go in s_GameObjects.ToList())
            {
                if (ReferenceEquals(go.m_Transform.parent, null))
                    DestroyNow(go);
            }
            s_GameObjects.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
        }
    }
}

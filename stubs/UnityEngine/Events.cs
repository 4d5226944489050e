// Stand-in for the Unity engine, written from the calls in src/: UnityEvent, pointer events that
// the host sends to a control, and scene loading by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToList())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToList())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        /// <summary>
        /// Send never sets this, so handlers always get null here; Unity fills it from the camera
        /// of the press raycast.
        /// </summary>
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>Host: sends a pointer event at a screen position to the handlers on a control, as
    /// the event system would.</summary>
    public static class PointerInput
    {
        public static void Down(GameObject control, Vector2 position) { Send<IPointerDownHandler>(control, position, (h, e) => h.OnPointerDown(e)); }
        public static void Drag(GameObject control, Vector2 position) { Send<IDragHandler>(control, position, (h, e) => h.OnDrag(e)); }
        public static void Up(GameObject control, Vector2 position) { Send<IPointerUpHandler>(control, position, (h, e) => h.OnPointerUp(e)); }
        public static void Click(GameObject control, Vector2 position) { Send<IPointerClickHandler>(control, position, (h, e) => h.OnPointerClick(e)); }

        private static void Send<T>(GameObject control, Vector2 position, Action<T, PointerEventData> send)
        {
            if (!control.activeInHierarchy)
                return;
            PointerEventData eventData = new PointerEventData { position = position };
            // Only handlers on the control itself are called; Unity's event system also looks up
            // through the parents for a handler.
            foreach (Component handler in control.m_Components.Where(c => c is T && c is Behaviour b && b.enabled).ToList())
                send((T)(object)handler, eventData);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>The host registers each scene by name with the code that builds it. Loading
    /// destroys every object and builds the scene again, at the end of the frame when called
    /// during one.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static string s_Active = "";
        private static string s_Pending;

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        public static Scene GetActiveScene() { return new Scene { name = s_Active }; }

        public static void LoadScene(string sceneName)
        {
            // An unregistered name throws here; Unity logs an error instead.
            if (!s_Scenes.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
            s_Pending = sceneName;
            // Outside a frame the scene is rebuilt at once; Unity always finishes loading in a
            // later frame.
            if (!Engine.InFrame)
                FinishFrame();
        }

        internal static void FinishFrame()
        {
            if (s_Pending == null)
                return;
            string name = s_Pending;
            s_Pending = null;
            Engine.DestroyAll();
            s_Active = name;
            s_Scenes[name]();
        }
    }
}

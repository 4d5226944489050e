// Stand-in for the Unity engine, written from the calls in src/: UI graphics whose meshes the
// canvas rebuild fills, images, texts and canvas groups. Nothing is drawn; the meshes are kept.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class CanvasGroup : Component
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        internal readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        internal readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Vertices.Count; } }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) { m_Vertices.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++)
                AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    /// <summary>The canvas rebuild (at the end of each frame) calls OnPopulateMesh for a graphic that
    /// is new or whose rect, colour or serialized fields changed, and keeps what it made.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        private string m_BuiltSignature;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The mesh of the last rebuild.</summary>
        public IReadOnlyList<UIVertex> vertices { get; private set; } = new UIVertex[0];
        public IReadOnlyList<int> triangles { get; private set; } = new int[0];

        protected virtual void Start() { }

        /// <summary>
        /// The base here only clears, so a graphic that does not override it gets an empty mesh.
        /// Unity's base Graphic fills one quad over its rect in its colour.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        private string Signature()
        {
            StringBuilder signature = new StringBuilder();
            Rect r = rectTransform.rect;
            signature.Append(r.width).Append(',').Append(r.height).Append(',').Append(rectTransform.pivot).Append(',').Append(m_Color);
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                signature.Append(',').Append(f.GetValue(this));
            return signature.ToString();
        }

        /// <summary>
        /// This stub rebuilds a graphic only when its rect size, pivot, colour or public instance
        /// fields change. Unity instead rebuilds graphics marked dirty through SetVerticesDirty.
        /// </summary>
        internal static void RebuildAll()
        {
            foreach (Graphic graphic in Object.FindObjectsOfType<Graphic>())
            {
                if (!graphic.m_Live || !graphic.m_Started)
                    continue;
                string signature = graphic.Signature();
                if (signature == graphic.m_BuiltSignature)
                    continue;
                graphic.m_BuiltSignature = signature;
                VertexHelper vh = new VertexHelper();
                graphic.OnPopulateMesh(vh);
                graphic.vertices = vh.m_Vertices.ToArray();
                graphic.triangles = vh.m_Indices.ToArray();
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

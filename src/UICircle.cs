/*
 * Draws a ring as 360 one-degree quads between an outer and an inner radius, with the graphic's
 * colour. Each quad joins the previous angle's outer and inner points to the current ones, and the
 * full 0..1 UV square is mapped onto every slice. With ExecuteInEditMode, Start and the mesh also
 * run in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UICircle : MaskableGraphic
{
	protected override void Start()
	{
		m_UVs[0] = new Vector2(0, 1);
		m_UVs[1] = new Vector2(1, 1);
		m_UVs[2] = new Vector2(1, 0);
		m_UVs[3] = new Vector2(0, 0);
	}

	public float thickness = 2;
	private UIVertex[] m_UIVertices = new UIVertex[4];
	private Vector2[] m_UVs = new Vector2[4];
	private Vector2[] m_VertPositions = new Vector2[4];

	protected override void OnPopulateMesh(VertexHelper vertexHelper)
	{
		vertexHelper.Clear();

		// The radius is negative pivot.x times the width, so adding thickness shrinks its size.
		// For example, with pivot 0.5, width 100 and thickness 2, the radii are -50 and -48, which
		// gives a 2-unit ring whose outer edge reaches the rect sides.
		float outer = -rectTransform.pivot.x * rectTransform.rect.width;
		float inner = -rectTransform.pivot.x * rectTransform.rect.width + thickness;

		float cos = outer * Mathf.Cos(0);
		float sin = outer * Mathf.Sin(0);
		Vector2 lastOuterVector = new Vector2(cos, sin);

		cos = inner * Mathf.Cos(0);
		sin = inner * Mathf.Sin(0);
		Vector2 lastInnerVector = new Vector2(cos, sin);

		for (int i = 0; i < 360; i++)
		{
			float rad = Mathf.Deg2Rad * (i + 1);
			float curCos = Mathf.Cos(rad);
			float curSin = Mathf.Sin(rad);
			m_VertPositions[0] = lastOuterVector;
			m_VertPositions[1] = new Vector2(outer * curCos, outer * curSin);
			m_VertPositions[2] = new Vector2(inner * curCos, inner * curSin);
			m_VertPositions[3] = lastInnerVector;

			for (int j = 0; j < 4; j++)
			{
				m_UIVertices[j].color = color;
				m_UIVertices[j].position = m_VertPositions[j];
				m_UIVertices[j].uv0 = m_UVs[j];
			}

			int count = vertexHelper.currentVertCount;

			vertexHelper.AddVert(m_UIVertices[0]);
			vertexHelper.AddVert(m_UIVertices[1]);
			vertexHelper.AddVert(m_UIVertices[2]);
			vertexHelper.AddVert(m_UIVertices[3]);

			// Vertex order is last outer, current outer, current inner, last inner, and these two
			// triangles split that quad along its 0-2 diagonal.
			vertexHelper.AddTriangle(count, count + 2, count + 1);
			vertexHelper.AddTriangle(count, count + 3, count + 2);

			lastOuterVector = m_VertPositions[1];
			lastInnerVector = m_VertPositions[2];
		}
	}
}

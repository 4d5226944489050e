/*
 * Draws a V shape: two thick arms that start at the pivot and open upward at plus and minus
 * viewAngle / 2 from the vertical. The arms are two quads that share their two apex points. Arm
 * height along y is pivot.x times the rect width, and each arm's end points sit thickness / 2 to
 * either side of its centre line, measured perpendicular to the arm.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIView : MaskableGraphic
{
    /// <summary>
    /// Full opening angle in degrees. The apex and arm math stays finite only for values strictly
    /// between 0 and 180.
    /// </summary>
    public float viewAngle = 60;
    public float thickness = 2f;

    private UIVertex[] m_UIVertices = new UIVertex[4];
    private Vector2[] m_UVs = new Vector2[4];
    private Vector2[] m_VertPositions = new Vector2[4];



    protected override void Start()
    {
        m_UVs[0] = new Vector2(0, 1);
        m_UVs[1] = new Vector2(1, 1);
        m_UVs[2] = new Vector2(1, 0);
        m_UVs[3] = new Vector2(0, 0);
    }
    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        vertexHelper.Clear();

        float width = rectTransform.pivot.x * rectTransform.rect.width;
        float angle = viewAngle / 2;

        float offset = thickness / 2;

        //Convert to radians
        float angleRad = angle * Mathf.Deg2Rad;

        //Calculate the coordinates of the outer vertex
        float cos = Mathf.Cos(angleRad);
        float sin = Mathf.Sin(angleRad);
        float tan = Mathf.Tan(angleRad);

        // Example: viewAngle 60 and a 100-wide rect with pivot x 0.5 give y = 50 and x = tan 30° ×
        // 50 ≈ 28.87, so the arms end at (±28.87, 50).
        float x = tan * width;
        float y = width;

        Vector2 leftPointPos = new Vector2(-x, y);
        Vector2 rightPointPos = new Vector2(x, y);

        //Calculate the coordinates of the inner vertices
        float r = offset / sin; //r: The length between the inner vertices and the outer vertices
        // Both edges of an arm cross the vertical axis at r = (thickness / 2) / sin(half angle)
        // from the apex. With thickness 2 and 30 degrees, r = 2, so the quads share (0, 2) and (0,
        // -2) and meet in a sharp point.
        Vector2 topInnerPointPos = new Vector2(0, r);
        Vector2 bootomInnerPointPos = new Vector2(0, -r);

        // A horizontal shift of dx at the arm's end moves its edge thickness / 2 away from the
        // arm, measured perpendicular to it; in the example dx = 1 / cos 30° ≈ 1.155.
        float dx = offset / cos;
        Vector2 leftOuterInnerPointPos = new Vector2(leftPointPos.x - dx, y);
        Vector2 leftInnerInnerPointPos = new Vector2(leftPointPos.x + dx, y);
        Vector2 rightInnerInnerPointPos = new Vector2(rightPointPos.x + dx, y);
        Vector2 rightOuterInnerPointPos = new Vector2(rightPointPos.x - dx, y);

        // Right arm: one edge runs from the lower apex point to x + dx, the other from the upper
        // apex point to x - dx.
        m_VertPositions[0] = rightInnerInnerPointPos;
        m_VertPositions[1] = bootomInnerPointPos;
        m_VertPositions[2] = topInnerPointPos;
        m_VertPositions[3] = rightOuterInnerPointPos;

        for (int vertIndex = 0; vertIndex < 4; vertIndex++)
        {
            m_UIVertices[vertIndex].color = this.color;
            m_UIVertices[vertIndex].position = m_VertPositions[vertIndex];
            m_UIVertices[vertIndex].uv0 = m_UVs[vertIndex];
        }

        int index = vertexHelper.currentVertCount;

        vertexHelper.AddVert(m_UIVertices[0]);
        vertexHelper.AddVert(m_UIVertices[1]);
        vertexHelper.AddVert(m_UIVertices[2]);
        vertexHelper.AddVert(m_UIVertices[3]);

        // Two triangles, 0-1-2 and 2-3-0, fill the quad, and the UVs stretch the whole texture
        // over each arm.
        vertexHelper.AddTriangle(index + 0, index + 1, index + 2);
        vertexHelper.AddTriangle(index + 2, index + 3, index + 0);

        // The left arm mirrors the right one and reuses the same apex points, so the arms join
        // without a seam.
        m_VertPositions[0] = bootomInnerPointPos;
        m_VertPositions[1] = leftOuterInnerPointPos;
        m_VertPositions[2] = leftInnerInnerPointPos;
        m_VertPositions[3] = topInnerPointPos;

        for (int vertIndex = 0; vertIndex < 4; vertIndex++)
        {
            m_UIVertices[vertIndex].color = this.color;
            m_UIVertices[vertIndex].position = m_VertPositions[vertIndex];
            m_UIVertices[vertIndex].uv0 = m_UVs[vertIndex];
        }

        index = vertexHelper.currentVertCount;

        vertexHelper.AddVert(m_UIVertices[0]);
        vertexHelper.AddVert(m_UIVertices[1]);
        vertexHelper.AddVert(m_UIVertices[2]);
        vertexHelper.AddVert(m_UIVertices[3]);

        vertexHelper.AddTriangle(index + 0, index + 1, index + 2);
        vertexHelper.AddTriangle(index + 2, index + 3, index + 0);
    }
}

/*
 * Draws a frame of width thickness around the rect by emitting four edge quads in turn: bottom,
 * right, top, left. OnPopulateMesh computes the outer and inner bottom-left corners relative to
 * the pivot, and every other corner comes from mirroring them with cornerSign, so the corners
 * match the rect only when the pivot is centred. CreateTriangle hands its new corners back through
 * ref, and the next call starts its quad from them, so the call order forms a closed loop.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIRectangle : MaskableGraphic
{
    public float thickness = 2;

    private UIVertex[] m_UIVertices = new UIVertex[4];
    /// <summary>
    /// The same four UVs, filled in Start, are used on every edge quad, so the whole texture is
    /// stretched along each side.
    /// </summary>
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

        float outerWidth = -rectTransform.pivot.x * rectTransform.rect.width;
        float outerHeight = -rectTransform.pivot.y * rectTransform.rect.height;
        // The inner corner is the outer corner moved thickness inward on both axes. A 100 by 50
        // rect with pivot (0.5, 0.5) and thickness 2 gives outer (-50, -25) and inner (-48, -23).
        float innerWidth = -rectTransform.pivot.x * rectTransform.rect.width + thickness;
        float innerHeight = -rectTransform.pivot.y * rectTransform.rect.height + thickness;

        Vector2 prevOuterPos = new Vector2(outerWidth, outerHeight);
        Vector2 prevInnerPos = new Vector2(innerWidth, innerHeight);

        Vector2 cornerSign;

        //If the direction is counterclockwise
        cornerSign = new Vector2(-1, 1);
        // Sign (-1, 1) mirrors across x, giving outer (50, -25) and inner (48, -23), so this quad
        // is the bottom edge.
        CreateTriangle(vertexHelper,
            outerWidth, outerHeight, innerWidth, innerHeight,
            ref prevOuterPos, ref prevInnerPos,
            cornerSign);
        cornerSign = new Vector2(-1, -1);
        CreateTriangle(vertexHelper,
            outerWidth, outerHeight, innerWidth, innerHeight,
            ref prevOuterPos, ref prevInnerPos,
            cornerSign);
        cornerSign = new Vector2(1, -1);
        CreateTriangle(vertexHelper,
            outerWidth, outerHeight, innerWidth, innerHeight,
            ref prevOuterPos, ref prevInnerPos,
            cornerSign);

        cornerSign = new Vector2(1, 1);
        CreateTriangle(vertexHelper,
            outerWidth, outerHeight, innerWidth, innerHeight,
            ref prevOuterPos, ref prevInnerPos,
            cornerSign);
    }

    private void CreateTriangle
        (VertexHelper vertexHelper,
        float outerWidth, float outerHeight, float innerWidth, float innerHeight,
        ref Vector2 prevOuterPos, ref Vector2 prevInnerPos,
        Vector2 cornerSign)
    {
        //outerPos
        m_VertPositions[0] = prevOuterPos;
        m_VertPositions[1] = new Vector2(outerWidth * cornerSign.x, outerHeight * cornerSign.y);
        //innerPos
        m_VertPositions[2] = new Vector2(innerWidth * cornerSign.x, innerHeight * cornerSign.y);
        m_VertPositions[3] = prevInnerPos;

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

        // The triangles prev outer, new inner, new outer and prev outer, prev inner, new inner
        // together cover the quad.
        vertexHelper.AddTriangle(index, index + 2, index + 1);
        vertexHelper.AddTriangle(index, index + 3, index + 2);

        // Handing the new corners back makes them the start of the next quad, so consecutive edges
        // share corners.
        prevOuterPos = m_VertPositions[1];
        prevInnerPos = m_VertPositions[2];
    }
}

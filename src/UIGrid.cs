/*
 * Draws a grid of rows by columns cells as one thick polyline inside the RectTransform.
 * OnPopulateMesh fills a reused buffer with normalized points that snake across each row and then
 * along each column, then scales them by the rect size around the pivot. Each consecutive pair of
 * points becomes a quad from CreateLineSegment, and CreateLineCap adds a square cap at both ends.
 * Neighbouring quads are then either mitered by moving their shared corners or bridged by an extra
 * quad. Start must fill the UV tables first, because every segment copies its UVs from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGrid : MaskableGraphic
{
    /// <summary>
    /// Zero is allowed: the row and column loops are then skipped and only the closing edge points
    /// are written.
    /// </summary>
    [Range(0, 100)]
    public int columns = 10;
    [Range(0, 100)]
    public int rows = 10;
    /// <summary>
    /// Full line width in the rect's units. Each segment extends thickness / 2 to either side of
    /// its centre line, and the caps extend the ends by the same amount.
    /// </summary>
    public float thickness = 2;

    /// <summary>
    /// Scratch arrays refilled before each AddUIVertexQuad call, one for segment quads and one for
    /// bridging quads.
    /// </summary>
    private UIVertex[] m_Segment_4UIVertices = new UIVertex[4];
    private UIVertex[] m_Joins_4UIVertices = new UIVertex[4];

    private Vector2 m_UV_Top_Left = Vector2.zero;
    private Vector2 m_UV_Bottom_Left = new Vector2(0, 1);
    private Vector2 m_UV_Top_Center_Left = new Vector2(0.5f, 0);
    private Vector2 m_UV_Top_Center_Right = new Vector2(0.5f, 0);
    private Vector2 m_UV_Bottom_Center_Left = new Vector2(0.5f, 1);
    private Vector2 m_UV_Bottom_Center_Right = new Vector2(0.5f, 1);
    private Vector2 m_UV_Top_Right = new Vector2(1, 0);
    private Vector2 m_UV_Bottom_Right = Vector2.one;

    /// <summary>
    /// Per-type UV sets in vertex order V0 to V3, filled in Start. Start caps span u from 0 to 0.5,
    /// middle segments stay on u = 0.5, and end caps span 0.5 to 1, so the texture's left and right
    /// halves shape the two ends of the line.
    /// </summary>
    private Vector2[] m_StartUVs = new Vector2[4];
    private Vector2[] m_MiddleUVs = new Vector2[4];
    private Vector2[] m_EndUVs = new Vector2[4];

    /// <summary>
    /// Normalized 0 to 1 points of the whole polyline; m_PointsToDraw_ArraySize_Previous holds the
    /// length it was allocated with.
    /// </summary>
    private Vector2[] m_PointsToDraw;
    private int m_PointsToDraw_ArraySize_Previous;
    /// <summary>
    /// Reused by CreateLineSegment; because it is a struct, each return hands back a separate copy.
    /// </summary>
    private Segment m_Segment;

    /// <summary>
    /// The order is start cap, one segment per point pair, then end cap. The join pass relies on
    /// neighbours in this list meeting end to start.
    /// </summary>
    private List<Segment> m_Segments = new List<Segment>();

    /// <summary>
    /// Joins where the angle between segment i reversed and segment i+1 is at most 15 degrees,
    /// which means near-hairpin turns, are bridged instead of mitered.
    /// </summary>
    private const float MIN_MITER_JOIN = 15 * Mathf.Deg2Rad;
    //good when miter limit threshold is undersized
    private const float MIN_BEVEL_NICE_JOIN = 30 * Mathf.Deg2Rad;


    /// <summary>
    /// Quad corners of one line piece: V0 and V1 lie on the start edge (start - normal, start +
    /// normal), and V2 and V3 lie on the end edge (end + normal, end - normal).
    /// </summary>
    public struct Segment
    {
        public UIVertex UIVertex0;
        public UIVertex UIVertex1;
        public UIVertex UIVertex2;
        public UIVertex UIVertex3;
    }
    private enum Line_SegmentType
    {
        Start,
        Middle,
        End,
    }
    private enum LineCap_SegmentType
    {
        Start,
        End
    }

    /// <summary>
    /// Fills the per-type UV tables that CreateLineSegment copies from.
    /// </summary>
    protected override void Start()
    {
        m_StartUVs[0] = m_UV_Top_Left;
        m_StartUVs[1] = m_UV_Bottom_Left;
        m_StartUVs[2] = m_UV_Bottom_Center_Left;
        m_StartUVs[3] = m_UV_Top_Center_Left;

        m_MiddleUVs[0] = m_UV_Top_Center_Left;
        m_MiddleUVs[1] = m_UV_Bottom_Center_Left;
        m_MiddleUVs[2] = m_UV_Bottom_Center_Right;
        m_MiddleUVs[3] = m_UV_Top_Center_Right;

        m_EndUVs[0] = m_UV_Top_Center_Right;
        m_EndUVs[1] = m_UV_Bottom_Center_Right;
        m_EndUVs[2] = m_UV_Bottom_Right;
        m_EndUVs[3] = m_UV_Top_Right;
    }

    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        //Calculate the total points array size
        {
            int totalPointCount = 0;
            //Count row points count
            {
                // Each row adds three points. The +1 is the closing (0,1) point, and an even row
                // count adds (1,1) before it. Example: rows = 2 and columns = 2 give 6 + 1 + 1 = 8
                // row points and 6 + 1 = 7 column points, 15 in all.
                totalPointCount += rows * 3 + 1;
                if (rows % 2 == 0)
                {
                    totalPointCount += 1;
                }
            }

            //Count total points count
            totalPointCount += columns * 3 + 1;

            // The buffer is reallocated only when the count changes. Every slot is overwritten
            // below, so no stale values remain.
            if (m_PointsToDraw == null)
            {
                //initialization
                m_PointsToDraw = new Vector2[totalPointCount];
                m_PointsToDraw_ArraySize_Previous = totalPointCount;
            }
            else if (totalPointCount != m_PointsToDraw_ArraySize_Previous)
            {
                m_PointsToDraw = new Vector2[totalPointCount];
                m_PointsToDraw_ArraySize_Previous = totalPointCount;
            }
        }

        int currentIndex = 0;

        //Generate the local coordinate points that need to be drawn for the row part
        {
            // Rows are walked as a snake: even rows run left to right and odd rows right to left,
            // each ending with a step up to the next row line. With rows = 2 the points are (0,0),
            // (1,0), (1,0.5), then (1,0.5), (0,0.5), (0,1).
            for (int row = 0; row < rows; row++)
            {
                float leftColumnX = 1;
                float rightColumnX = 0;
                if (row % 2 == 0)
                {
                    leftColumnX = 0;
                    rightColumnX = 1;
                }
                float rowY = (float)row / rows;

                m_PointsToDraw[currentIndex].x = leftColumnX;
                m_PointsToDraw[currentIndex].y = rowY;
                currentIndex++;
                m_PointsToDraw[currentIndex].x = rightColumnX;
                m_PointsToDraw[currentIndex].y = rowY;
                currentIndex++;
                m_PointsToDraw[currentIndex].x = rightColumnX;
                m_PointsToDraw[currentIndex].y = (float)(row + 1) / rows;
                currentIndex++;
            }
            // Both cases leave the row part at (0,1). An even count ends on the left at (0,1), so
            // (1,1) and back draws the top edge; an odd count ends at (1,1) and needs only the
            // next point.
            if (rows % 2 == 0)
            {
                m_PointsToDraw[currentIndex].x = 1;
                m_PointsToDraw[currentIndex].y = 1;
                currentIndex++;
            }
            m_PointsToDraw[currentIndex].x = 0;
            m_PointsToDraw[currentIndex].y = 1;
            currentIndex++;
        }

        //Generate the local coordinate points that need to be drawn for the column part
        {
            // Columns snake vertically: even columns run from y 0 to 1 and odd ones from 1 to 0,
            // each ending with a step right to the next column line.
            for (int column = 0; column < columns; column++)
            {
                float lowRowY = 1f;
                float upRowY = 0;
                if (column % 2 == 0)
                {
                    lowRowY = 0;
                    upRowY = 1;
                }
                float columnX = (float)column / columns;

                m_PointsToDraw[currentIndex].x = columnX;
                m_PointsToDraw[currentIndex].y = lowRowY;
                currentIndex++;
                m_PointsToDraw[currentIndex].x = columnX;
                m_PointsToDraw[currentIndex].y = upRowY;
                currentIndex++;
                m_PointsToDraw[currentIndex].x = (float)(column + 1) / columns;
                m_PointsToDraw[currentIndex].y = upRowY;
                currentIndex++;
            }
            // The last point closes the right edge. After an even count the path is at (1,0) and
            // goes up to (1,1); after an odd count it is at (1,1) and goes down to (1,0).
            if (columns % 2 == 0)
            {
                m_PointsToDraw[currentIndex].x = 1;
                m_PointsToDraw[currentIndex].y = 1;
            }
            else
            {
                m_PointsToDraw[currentIndex].x = 1;
                m_PointsToDraw[currentIndex].y = 0;
            }
        }

        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;
        // Points are scaled by the rect size and shifted so the pivot is the origin. With a 200 by
        // 100 rect and pivot (0.5, 0.5), the point (1, 0) becomes (100, -50).
        float offsetX = -rectTransform.pivot.x * width;
        float offsetY = -rectTransform.pivot.y * height;

        vertexHelper.Clear();
        m_Segments.Clear();

        //Convert local coordinates from points to be drawn to global coordinates
        for (int index = 1; index < m_PointsToDraw.Length; index++)
        {
            Vector2 localPoint_prev = m_PointsToDraw[index - 1];
            Vector2 localPoint = m_PointsToDraw[index];

            localPoint_prev = new Vector2(localPoint_prev.x * width + offsetX, localPoint_prev.y * height + offsetY);
            localPoint = new Vector2(localPoint.x * width + offsetX, localPoint.y * height + offsetY);
            
            Segment segment;
            // The first pair also gets a start cap before its segment, and the last pair an end
            // cap after it, so m_Segments holds point count + 1 entries.
            if (index == 1)
            {
                Segment lineCap_Segment = CreateLineCap(localPoint_prev, localPoint, LineCap_SegmentType.Start);
                m_Segments.Add(lineCap_Segment);
            }
            segment = CreateLineSegment(localPoint_prev, localPoint, Line_SegmentType.Middle);
            m_Segments.Add(segment);
            if (index == (m_PointsToDraw.Length - 1))
            {
                Segment lineCap_Segment = CreateLineCap(localPoint_prev, localPoint, LineCap_SegmentType.End);
                m_Segments.Add(lineCap_Segment);
            }
        }

        //Handling the parts that need to be connected
        for (int i = 0; i < m_Segments.Count; i++)
        {
            if (i < m_Segments.Count - 1)
            {
                // normal1 is segment i reversed (V1 - V2 = start - end) and normal2 is segment i+1
                // forward; their lengths are the segment lengths. A straight continuation gives
                // 180 degrees and a right-angle turn gives 90.
                Vector3 normal1 = m_Segments[i].UIVertex1.position - m_Segments[i].UIVertex2.position;
                Vector3 normal2 = m_Segments[i + 1].UIVertex2.position - m_Segments[i + 1].UIVertex1.position;
                float angle = Vector2.Angle(normal1, normal2) * Mathf.Deg2Rad;
                // The z sign of the cross product tells which way the path turns, and so which
                // edge of the quad is lengthened and which is shortened.
                float sign = Mathf.Sign(Vector3.Cross(normal1.normalized, normal2.normalized).z);
                // This is the distance the end corners move along segment i. With thickness 2 and
                // a 90-degree turn, tan 45° = 1 gives 1, which is half the thickness; as the angle
                // nears 180 it tends to 0.
                float miterOffset = thickness / (2 * Mathf.Tan(angle / 2));
                // A moves V2 and B moves V3 by miterOffset in opposite directions along the
                // segment, so one side of the quad grows and the other shrinks by the same amount.
                Vector3 miterPointA = m_Segments[i].UIVertex2.position - normal1.normalized * miterOffset * sign;
                Vector3 miterPointB = m_Segments[i].UIVertex3.position + normal1.normalized * miterOffset * sign;
                // A miter is used only when the moved corners stay within half of each segment's
                // length and the turn is not too sharp. For example, with thickness 2 and a right
                // angle, both segments must be longer than 2.
                if (miterOffset < normal1.magnitude / 2 && miterOffset < normal2.magnitude / 2 && angle > MIN_MITER_JOIN)
                {
                    // Segment is a struct, so each one is copied out of the list, changed and
                    // written back. The next segment's start corners take the same two points, so
                    // the quads meet without a gap.
                    Segment currentSegment = m_Segments[i];
                    currentSegment.UIVertex2.position = miterPointA;
                    currentSegment.UIVertex3.position = miterPointB;
                    m_Segments[i] = currentSegment;

                    Segment nextSegment = m_Segments[i + 1];
                    nextSegment.UIVertex0.position = miterPointB;
                    nextSegment.UIVertex1.position = miterPointA;
                    m_Segments[i + 1] = nextSegment;
                }
                else
                {
                    if (miterOffset < normal1.magnitude / 2 && miterOffset < normal2.magnitude / 2 && angle > MIN_BEVEL_NICE_JOIN)
                    {
                        if (sign < 0)
                        {
                            Segment currentSegment = m_Segments[i];
                            currentSegment.UIVertex2.position = miterPointA;
                            m_Segments[i] = currentSegment;

                            Segment nextSegment = m_Segments[i + 1];
                            nextSegment.UIVertex1.position = miterPointA;
                            m_Segments[i + 1] = nextSegment;
                        }
                        else
                        {
                            Segment currentSegment = m_Segments[i];
                            currentSegment.UIVertex3.position = miterPointB;
                            m_Segments[i] = currentSegment;

                            Segment nextSegment = m_Segments[i + 1];
                            nextSegment.UIVertex0.position = miterPointB;
                            m_Segments[i + 1] = nextSegment;
                        }
                    }
                    // Without a miter, an extra quad from segment i's end edge (V2, V3) to segment
                    // i+1's start edge (V0, V1) covers the corner.
                    m_Joins_4UIVertices[0] = m_Segments[i].UIVertex2;
                    m_Joins_4UIVertices[1] = m_Segments[i].UIVertex3;
                    m_Joins_4UIVertices[2] = m_Segments[i + 1].UIVertex0;
                    m_Joins_4UIVertices[3] = m_Segments[i + 1].UIVertex1;
                    vertexHelper.AddUIVertexQuad(m_Joins_4UIVertices);
                }
            }
            // Segment i is emitted only after its join with i+1 is handled, and its start corners
            // were already set by the join with i - 1, so each quad is drawn with its final
            // corners.
            m_Segment_4UIVertices[0] = m_Segments[i].UIVertex0;
            m_Segment_4UIVertices[1] = m_Segments[i].UIVertex1;
            m_Segment_4UIVertices[2] = m_Segments[i].UIVertex2;
            m_Segment_4UIVertices[3] = m_Segments[i].UIVertex3;
            vertexHelper.AddUIVertexQuad(m_Segment_4UIVertices);
        }

        // Each quad adds four vertices. With rows = columns = 100 there are 603 points and 604
        // segment quads, which is 2416 vertices plus four per bridging quad. Past 64000, nothing
        // is drawn.
        if (vertexHelper.currentVertCount > 64000)
        {
            // https://answers.unity.com/questions/1041000/assertion-failed-index-out-of-bounds.html
            Debug.LogError("Max Verticies size is 64000, current mesh vertcies count is [" + vertexHelper.currentVertCount + "] - Cannot Draw");
            vertexHelper.Clear();
            return;
        }
    }

    private Segment CreateLineSegment(Vector2 start, Vector2 end, Line_SegmentType line_SegmentType)
    {
        // The normal is the left-hand perpendicular of the direction, scaled to half the
        // thickness. From (0,0) to (10,0) with thickness 2 it is (0,1), giving corners (0,-1),
        // (0,1), (10,1) and (10,-1).
        Vector2 normal = new Vector2(start.y - end.y, end.x - start.x).normalized * thickness / 2f;

        m_Segment.UIVertex0.color = this.color;
        m_Segment.UIVertex1.color = this.color;
        m_Segment.UIVertex2.color = this.color;
        m_Segment.UIVertex3.color = this.color;

        m_Segment.UIVertex0.position = start - normal;
        m_Segment.UIVertex1.position = start + normal;
        m_Segment.UIVertex2.position = end + normal;
        m_Segment.UIVertex3.position = end - normal;

        // Only the caps request Start or End; OnPopulateMesh always requests Middle for
        // point-to-point segments.
        if (line_SegmentType == Line_SegmentType.Start)
        {
            m_Segment.UIVertex0.uv0 = m_StartUVs[0];
            m_Segment.UIVertex1.uv0 = m_StartUVs[1];
            m_Segment.UIVertex2.uv0 = m_StartUVs[2];
            m_Segment.UIVertex3.uv0 = m_StartUVs[3];
        }
        else if (line_SegmentType == Line_SegmentType.End)
        {
            m_Segment.UIVertex0.uv0 = m_EndUVs[0];
            m_Segment.UIVertex1.uv0 = m_EndUVs[1];
            m_Segment.UIVertex2.uv0 = m_EndUVs[2];
            m_Segment.UIVertex3.uv0 = m_EndUVs[3];
        }
        else
        {
            m_Segment.UIVertex0.uv0 = m_MiddleUVs[0];
            m_Segment.UIVertex1.uv0 = m_MiddleUVs[1];
            m_Segment.UIVertex2.uv0 = m_MiddleUVs[2];
            m_Segment.UIVertex3.uv0 = m_MiddleUVs[3];
        }

        return m_Segment;
    }

    private Segment CreateLineCap(Vector2 start, Vector2 end, LineCap_SegmentType lineCap_SegmentType)
    {
        if (lineCap_SegmentType == LineCap_SegmentType.Start)
        {
            // The start cap is a segment thickness / 2 long that ends at the line's first point
            // and runs in the line's direction. Example: start (0,0), end (10,0) and thickness 2
            // give a cap from (-1,0) to (0,0).
            Vector2 capStart = start - (end - start).normalized * thickness / 2f;
            return CreateLineSegment(capStart, start, Line_SegmentType.Start);
        }
        else
        {
            // The end cap mirrors this, running from the last point to thickness / 2 beyond it.
            Vector2 capEnd = end + (end - start).normalized * thickness / 2f;
            return CreateLineSegment(end, capEnd, Line_SegmentType.End);
        }
    }

}

/*
 * Each frame, casts a ray from the object's previous position to its current one against a layer
 * mask that leaves out the object's own layer. On a hit with a non-trigger collider, it moves the
 * object back to just short of the hit point, so a fast move within one frame cannot carry it
 * through a collider.
 */
using UnityEngine;

public class DontGoThroughThings : MonoBehaviour
{
    [System.Serializable]
    public class Bounds
    {
        public Vector3              center = Vector3.zero;
        public Vector3              size = Vector3.one;
    }
    public  LayerMask               DontGoThroughLayerMask = -1;                    //  碰撞检测图层
    public  Bounds                  bounds;

    private float                   m_BoundsMinSize;                                //  边界最小值
    private Vector3                 m_PreviousPosition;

    private void Awake()
    {
        m_BoundsMinSize = Mathf.Min(Mathf.Min(bounds.size.x, bounds.size.y), bounds.size.z);
        m_PreviousPosition = transform.position;
        // Clears this object's own layer bit from the mask so the ray never stops on the object
        // itself. For example, layer 8 clears bit 256.
        DontGoThroughLayerMask &= ~(1 << gameObject.layer);
    }
    private void Update()
    {
        //	Check for hit contact
        Vector3 direction = transform.position - m_PreviousPosition;
        float rayLength = direction.magnitude;
        RaycastHit hit;
        var detected = Physics.Raycast(m_PreviousPosition, direction, out hit, rayLength, DontGoThroughLayerMask.value, QueryTriggerInteraction.Ignore);
        if (detected == true && hit.collider.isTrigger == false)
        {
            // Backs off from the hit point along the unit travel direction by half the smallest
            // bounds extent. For example, moving along +x with a smallest size of 2 gives a
            // position 1 unit before the hit point.
            var newPosition = hit.point - ((direction / rayLength) * (m_BoundsMinSize / 2f));
            transform.position = newPosition;
        }
        // Recorded after any correction, so the next frame's ray starts from where the object
        // really ended up.
        m_PreviousPosition = transform.position;
    }
}

using UnityEngine;

/// <summary>
/// Sits on an AI fighter and keeps FollowTarget ahead of it on the route, for the patrol state to
/// steer at. SmoothAlongRoute keeps the target lookAheadDistance beyond the fighter's progress along
/// the route; PointToPoint holds it on the next waypoint until the fighter comes within
/// pointReachedDistance of it.
/// </summary>
public class RouteProgressTracker : MonoBehaviour
{
    public enum ProgressStyle
    {
        SmoothAlongRoute,
        PointToPoint
    }

    public Route route;
    public ProgressStyle progressStyle = ProgressStyle.SmoothAlongRoute;
    public float lookAheadDistance = 500f;
    public float pointReachedDistance = 300f;

    public bool IsActive { get; set; }

    /// <summary>
    /// Made in Awake and owned by this tracker.
    /// </summary>
    public GameObject FollowTarget { get; private set; }

    private float m_ProgressDistance;
    private int m_ProgressPointIndex;

    private void Awake()
    {
        FollowTarget = new GameObject(string.Format("{0} Follow Target", gameObject.name));
    }

    /// <summary>
    /// Back to the start of the route.
    /// </summary>
    public void ResetVariables()
    {
        m_ProgressDistance = 0f;
        m_ProgressPointIndex = 0;
        if (route != null)
        {
            UpdateFollowTarget();
        }
    }

    private void Update()
    {
        if (!IsActive || route == null)
        {
            return;
        }

        if (progressStyle == ProgressStyle.SmoothAlongRoute)
        {
            // Progress moves on once the fighter has passed the progress point along the route.
            Vector3 progressPoint = route.GetRoutePosition(m_ProgressDistance);
            Vector3 passed = transform.position - progressPoint;
            float alongRoute = Vector3.Dot(passed, route.GetRouteDirection(m_ProgressDistance));
            if (alongRoute > 0f)
            {
                m_ProgressDistance += alongRoute;
            }
        }
        else if (Vector3.Distance(transform.position, route.waypoints[m_ProgressPointIndex].position) < pointReachedDistance)
        {
            m_ProgressPointIndex = (m_ProgressPointIndex + 1) % route.waypoints.Length;
        }

        UpdateFollowTarget();
    }

    private void UpdateFollowTarget()
    {
        if (progressStyle == ProgressStyle.SmoothAlongRoute)
        {
            float targetDistance = m_ProgressDistance + lookAheadDistance;
            FollowTarget.transform.position = route.GetRoutePosition(targetDistance);
            FollowTarget.transform.rotation = Quaternion.LookRotation(route.GetRouteDirection(targetDistance));
        }
        else
        {
            Transform waypoint = route.waypoints[m_ProgressPointIndex];
            FollowTarget.transform.position = waypoint.position;
            FollowTarget.transform.rotation = waypoint.rotation;
        }
    }
}

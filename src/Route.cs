using UnityEngine;

/// <summary>
/// A closed path through the waypoints, in order and back to the first. Distances along it wrap
/// around, so any distance gives a point on the path.
/// </summary>
public class Route : MonoBehaviour
{
    public Transform[] waypoints;

    /// <summary>
    /// Length of the whole loop.
    /// </summary>
    public float Length
    {
        get
        {
            float length = 0f;
            for (int i = 0; i < waypoints.Length; i++)
            {
                length += Vector3.Distance(waypoints[i].position, waypoints[(i + 1) % waypoints.Length].position);
            }
            return length;
        }
    }

    public Vector3 GetRoutePosition(float distance)
    {
        int index;
        float along = FindSegment(distance, out index);
        Vector3 start = waypoints[index].position;
        Vector3 end = waypoints[(index + 1) % waypoints.Length].position;
        return Vector3.MoveTowards(start, end, along);
    }

    public Vector3 GetRouteDirection(float distance)
    {
        int index;
        FindSegment(distance, out index);
        return (waypoints[(index + 1) % waypoints.Length].position - waypoints[index].position).normalized;
    }

    /// <summary>
    /// Finds the segment that holds the distance, wrapped to the loop, and the distance into it.
    /// </summary>
    private float FindSegment(float distance, out int index)
    {
        float length = Length;
        distance = length > 0f ? distance % length : 0f;
        if (distance < 0f)
        {
            distance += length;
        }
        for (index = 0; index < waypoints.Length - 1; index++)
        {
            float segment = Vector3.Distance(waypoints[index].position, waypoints[index + 1].position);
            if (distance < segment)
            {
                break;
            }
            distance -= segment;
        }
        return distance;
    }
}

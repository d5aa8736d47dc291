/*
 * Holds a looping patrol route and hands out its points in order, wrapping back to the start.
 */
using UnityEngine;

public class PatrolPoints : MonoBehaviour
{
    Vector3[] _points;

    int currentIndex = 0;


    public Vector3[] patrolRoute
    {
        get
        {
            return _points;
        }
    }

    public bool hasPatrolRoute
    {
        get
        {
            return _points != null && _points.Length > 0;
        }
    }

    /// <summary>
    /// Resetting the index makes every new route start at its first point.
    /// </summary>
    public void SetPatrolRoute(Vector3[] points)
    {
        _points = points;
        currentIndex = 0;
    }

    public void ClearRoute()
    {
        _points = null;
    }

    /// <summary>
    /// Returns the current point, then advances. With three points, calls yield indices 0, 1, 2, 0.
    /// A non-empty route is required; see hasPatrolRoute.
    /// </summary>
    public Vector3 GetNextPoint()
    {
        Vector3 point = _points[currentIndex];
        currentIndex++;

        if (currentIndex >= _points.Length)
        {
            currentIndex = 0;
        }

        return point;
    }
}

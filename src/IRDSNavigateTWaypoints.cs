using System;
using System.Collections.Generic;
using UnityEngine;
using IRDS.AI;

/// <summary>
/// Follows its car along the track's waypoints (IRDSWPManager): the current waypoint, the lap
/// and the distance from the start line (waypoint 0), and whether the car drives the wrong way.
/// The car is tracked by its projection on the current segment, from waypoint currentWaypoint to
/// the next; only the segments around it are searched, so a car never jumps across the track.
/// </summary>
public class IRDSNavigateTWaypoints : MonoBehaviour
{
    public int currentWaypoint;
    /// <summary>
    /// The lap the car is on, 1 on the grid.
    /// </summary>
    public int Lap = 1;
    /// <summary>
    /// No pit lane is driven here, so this stays false.
    /// </summary>
    public bool onPits;
    /// <summary>
    /// A crossing of the start line counts only this close to waypoint 0.
    /// </summary>
    public float lapCounterWidth = 50f;

    public event Action OnLapCompleted;
    public event Action<int> OnLapCompletedValue;
    public event Action<bool> OnWrongWay;

    // Below this speed (m/s) the direction of travel is not judged.
    const float wrongWayMinSpeed = 2f;

    bool located;
    bool halfwayPassed;
    bool wrongWay;
    // The car's projection on the current segment, 0 at currentWaypoint, 1 at the next one.
    internal float segmentFraction;
    // Signed distance from the start line at the last step, negative behind it.
    float lastLineSide;
    Rigidbody body;

    /// <summary>
    /// The main track's waypoints, from the scene's IRDSWPManager.
    /// </summary>
    public List<Transform> waypoints
    {
        get
        {
            IRDSWPManager manager = IRDSWPManager.Instance;
            return manager != null ? manager.waypointsSerialized : IRDSWPManager.waypoints;
        }
    }

    internal bool Closed
    {
        get
        {
            IRDSWPManager manager = IRDSWPManager.Instance;
            return manager == null || manager.AutoClose;
        }
    }

    internal bool WrongWay { get { return wrongWay; } }

    /// <summary>
    /// Laps and distance from the start line, in metres: negative while the car is behind the
    /// line without having passed the halfway waypoint since its last count (on the grid).
    /// </summary>
    internal float Progress
    {
        get
        {
            List<Transform> wps = waypoints;
            if (wps == null || wps.Count < 2) return 0f;
            Locate();
            int n = wps.Count;
            bool closed = Closed;
            float trackLength = 0f, distance = 0f;
            int segments = closed ? n : n - 1;
            for (int i = 0; i < segments; i++)
            {
                float length = Vector3.Distance(wps[i].position, wps[(i + 1) % n].position);
                if (i < currentWaypoint) distance += length;
                else if (i == currentWaypoint) distance += segmentFraction * length;
                trackLength += length;
            }
            if (closed && !halfwayPassed && currentWaypoint >= n / 2)
            {
                distance -= trackLength;
            }
            return (Lap - 1) * trackLength + distance;
        }
    }

    void Start()
    {
        located = false;
        Locate();
    }

    void FixedUpdate()
    {
        Track();
    }

    /// <summary>
    /// Back to the grid state: lap 1, no halfway, no wrong way, nearest waypoint found again.
    /// </summary>
    internal void Restart()
    {
        bool wasWrongWay = wrongWay;
        Lap = 1;
        located = false;
        Locate();
        if (wasWrongWay && OnWrongWay != null) OnWrongWay(false);
    }

    /// <summary>
    /// The point of the track that lies the given distance ahead of the car's projection.
    /// </summary>
    internal Vector3 PointAhead(float metres)
    {
        List<Transform> wps = waypoints;
        Locate();
        int n = wps.Count;
        bool closed = Closed;
        int segment = currentWaypoint;
        Vector3 a = wps[segment].position;
        Vector3 b = wps[(segment + 1) % n].position;
        float length = Vector3.Distance(a, b);
        float left = metres + segmentFraction * length;
        for (int steps = 0; left > length && steps < n; steps++)
        {
            // On an open track the last segment is extended past its end.
            if (!closed && segment + 2 >= n) break;
            left -= length;
            segment = (segment + 1) % n;
            a = wps[segment].position;
            b = wps[(segment + 1) % n].position;
            length = Vector3.Distance(a, b);
        }
        return length > 0f ? a + (b - a) * (left / length) : a;
    }

    // Finds the segment nearest to the car, the first time the car is looked at.
    void Locate()
    {
        if (located) return;
        List<Transform> wps = waypoints;
        if (wps == null || wps.Count < 2) return;
        int segments = Closed ? wps.Count : wps.Count - 1;
        float bestDistance = float.MaxValue;
        for (int i = 0; i < segments; i++)
        {
            float distance;
            float t = Project(wps, i, transform.position, out distance);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                currentWaypoint = i;
                segmentFraction = t;
            }
        }
        halfwayPassed = false;
        wrongWay = false;
        lastLineSide = LineSide(wps);
        located = true;
    }

    void Track()
    {
        List<Transform> wps = waypoints;
        if (wps == null || wps.Count < 2) return;
        Locate();
        int n = wps.Count;
        bool closed = Closed;
        int segments = closed ? n : n - 1;
        if (currentWaypoint >= segments) currentWaypoint = segments - 1;
        Vector3 position = transform.position;

        // The nearest of the segments around the current one; the current one wins a tie.
        int old = currentWaypoint;
        int best = old;
        float bestDistance = float.MaxValue;
        int[] offsets = { 0, 1, -1, 2, -2 };
        foreach (int offset in offsets)
        {
            int segment = old + offset;
            if (closed) segment = (segment + n) % n;
            else if (segment < 0 || segment >= segments) continue;
            float distance;
            float t = Project(wps, segment, position, out distance);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = segment;
                segmentFraction = t;
            }
        }
        currentWaypoint = best;

        // Moving forwards onto or past the halfway waypoint.
        int step = closed ? (best - old + n) % n : best - old;
        if (step <= 2)
        {
            for (int i = 1; i <= step; i++)
            {
                if ((old + i) % n == n / 2) halfwayPassed = true;
            }
        }

        // The start line: waypoint 0 on a circuit, the last waypoint on an open track.
        float side = LineSide(wps);
        int lineWaypoint = closed ? 0 : n - 1;
        bool nearLine = closed ? (best == 0 || best == n - 1) : best == n - 2;
        Vector3 fromLine = position - wps[lineWaypoint].position;
        fromLine.y = 0f;
        if (lastLineSide < 0f && side >= 0f && halfwayPassed && nearLine && fromLine.magnitude <= lapCounterWidth)
        {
            halfwayPassed = false;
            Lap++;
            if (OnLapCompleted != null) OnLapCompleted();
            if (OnLapCompletedValue != null) OnLapCompletedValue(Lap);
        }
        lastLineSide = side;

        // Wrong way: moving against the current segment.
        if (body == null) body = GetComponent<Rigidbody>();
        if (body != null)
        {
            Vector3 velocity = body.velocity;
            velocity.y = 0f;
            if (velocity.magnitude > wrongWayMinSpeed)
            {
                Vector3 direction = wps[(best + 1) % n].position - wps[best].position;
                bool against = Vector3.Dot(velocity, direction) < 0f;
                if (against != wrongWay)
                {
                    wrongWay = against;
                    if (OnWrongWay != null) OnWrongWay(wrongWay);
                }
            }
        }
    }

    // Projection of a point on a segment: the fraction 0..1 along it and the squared distance.
    static float Project(List<Transform> wps, int segment, Vector3 point, out float distance)
    {
        Vector3 a = wps[segment].position;
        Vector3 ab = wps[(segment + 1) % wps.Count].position - a;
        float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
        distance = (a + ab * t - point).sqrMagnitude;
        return t;
    }

    // Signed distance of the car from the start line, along the track's direction there.
    float LineSide(List<Transform> wps)
    {
        int n = wps.Count;
        Vector3 direction;
        Vector3 line;
        if (Closed)
        {
            line = wps[0].position;
            direction = (wps[1].position - line).normalized + (line - wps[n - 1].position).normalized;
        }
        else
        {
            line = wps[n - 1].position;
            direction = line - wps[n - 2].position;
        }
        direction.y = 0f;
        return Vector3.Dot(transform.position - line, direction.normalized);
    }
}

/*
 * Moves visual effects along the Route on the same object. Start copies the marker positions and
 * builds cumulative segment lengths. Each frame, every Line advances by speed and places its
 * effect by Catmull-Rom interpolation within its current segment, and a Line is dropped once it
 * passes the total length. A new Line is created every 1/spawnRate seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RouteAnimator : MonoBehaviour
{
    private class Line
    {
        public RouteAnimator routeAnimator;
        public VisualEffect line;

        public float distanceDownLine;
        public int currentStartNode;

        public void Update()
        {
            // Neighbour indices are clamped at both ends, so the first and last segments reuse the
            // end markers as control points.
            int p0 = Math.Max(currentStartNode - 1, 0);
            int p1 = currentStartNode;
            int p2 = currentStartNode + 1;
            int p3 = Math.Min(currentStartNode + 2, routeAnimator.points.Length - 1);

            // Converts route distance to distance within the segment. With cumulative lengths [10,
            // 25], a line at 18 in segment 1 gets distance 8 out of a segment length of 15, about
            // 0.53 of the way.
            var distance = distanceDownLine;
            float dist = routeAnimator.totalDistances[currentStartNode];
            if (currentStartNode > 0)
            {
                distance -= routeAnimator.totalDistances[currentStartNode - 1];
                dist -= routeAnimator.totalDistances[currentStartNode - 1];
            }

            Vector3 position = Route.CatmullRom(routeAnimator.points[p0], routeAnimator.points[p1], routeAnimator.points[p2], routeAnimator.points[p3], distance, dist);
            // The effect starts on the first update that has a prefab; after that, updates only
            // move it.
            if (routeAnimator.prefab != null & this.line == null)
            {
                this.line = VisualEffect.Play(routeAnimator.prefab, position);
            }
            else if (this.line != null)
            {
                this.line.transform.position = position;
            }

            distanceDownLine += routeAnimator.speed * Time.deltaTime;
            // Moves to the next segment once the line passes the current segment's cumulative end,
            // advancing at most one segment per frame.
            if (distanceDownLine > routeAnimator.totalDistances[currentStartNode]) currentStartNode++;
        }

        void Reset()
        {
            if (line)
            {
                this.line.Stop(false, false);
                this.line = null;
            }
            distanceDownLine = 0;
            currentStartNode = 0;
        }

        /// <summary>
        /// Reset stops the effect and clears the line's progress before Update discards it.
        /// </summary>
        public bool AtEnd()
        {
            if (distanceDownLine > routeAnimator.TotalLinearDistance)
            {
                Reset();
                return true;
            }

            return false;
        }
    }

    public GameObject prefab;
    public float speed = 100f;
    public float spawnRate = 1f;

    private Route route;
    private List<Line> lines = new List<Line>();
    private Vector3[] points;
    private float[] totalDistances;
    private float totalLinearDistance;
    private float nextSpawn;

    public float TotalLinearDistance
    {
        get
        {
            return this.totalLinearDistance;
        }
    }

    private void Start()
    {
        this.route = GetComponent<Route>();
        if (route)
        {
            points = new Vector3[route.markers.Count];
            for (int i = 0; i < route.markers.Count; i++) points[i] = route.markers[i].position;
            // totalDistances[i] is the cumulative length up to marker i+1, so the last entry
            // equals TotalLinearDistance. For example, markers at 0, 10 and 25 along one axis give
            // [10, 25].
            totalDistances = new float[route.markers.Count - 1];
            for (int i = 0; i < route.markers.Count; i++)
            {
                if (i < route.markers.Count - 1)
                {
                    float dist = (points[i + 1] - points[i]).magnitude;
                    this.totalLinearDistance += dist;
                    totalDistances[i] = this.totalLinearDistance;
                }
            }
        }

        // Lines only move once a Route is found, because Update returns early without one.
        this.CreateNewLine();
    }

    private void CreateNewLine()
    {
        // With a spawnRate of 2, a new line starts every 0.5 seconds.
        nextSpawn = Time.time + (1f / spawnRate);

        var newLine = new Line();
        lines.Add(newLine);
        newLine.routeAnimator = this;
    }

    private void Update()
    {
        if (route == null)
        {
            return;
        }

        // Finished lines are collected and removed after the loop, because the list cannot change
        // while foreach enumerates it.
        var garbage = new List<Line>();
        foreach (Line line in lines)
        {
            line.Update();
            if (line.AtEnd())
            {
                garbage.Add(line);
            }
        }

        foreach (Line line in garbage)
        {
            this.lines.Remove(line);
        }

        if (Time.time >= this.nextSpawn)
        {
            this.CreateNewLine();
        }
    }
}

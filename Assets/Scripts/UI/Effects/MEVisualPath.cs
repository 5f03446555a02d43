/*
 * Draws a route of map points as a line. CreatePathLine picks orange, or green when force is set,
 * and builds the line from the library's path prefab through CreateLine. It then starts the
 * prefab's VisualPathAnimation, which fades the line out over one second. CreateLine smooths the
 * interior points, converts each point to world space at z -9 through the map, and applies colour
 * and width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MEVisualPath
{
    public static LineRenderer CreatePathLine(List<Vector2> path, bool force)
    {
        var colorStart = new Color(1, 0.4f, 0, 1);
        var colorEnd = new Color(1, 0.4f, 0, 0);
        if (force)
        {
            colorStart = new Color(0.3f, 1, 0.3f, 1);
            colorEnd = new Color(0.3f, 1, 0.3f, 0);
        }

        var lr = CreateLine(LevelEngine.instance.library.visualPathPrefab, path, colorStart, 0.3f);
        // The prefab must carry a VisualPathAnimation; otherwise anim is null and Run throws.
        var anim = lr.gameObject.GetComponent<VisualPathAnimation>();
        anim.Run(colorStart, colorEnd, 1f);

        return lr;
    }
    public static LineRenderer CreateLine(LineRenderer prefab, List<Vector2> path, Color color, float width)
    {
        var line = UnityEngine.Object.Instantiate(prefab) as LineRenderer;
        FillPoints(line, MakeSmoothPath(path), -9f);
        line.SetColors(color, color);
        line.SetWidth(width, width);
        line.gameObject.SetActive(true);

        return line;
    }

    // IMPLEMENTATION //
    private static void FillPoints(LineRenderer lr, List<Vector2> points, float z)
    {
        lr.SetVertexCount(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            var worldP = LevelEngine.instance.map.MapToReal(points[i], z);
            lr.SetPosition(i, worldP);
        }
    }
    private static List<Vector2> MakeSmoothPath(List<Vector2> path)
    {
        // The output has as many points as the input, and an empty path gives an empty line.
        var result = new List<Vector2>();
        for (int i = 0; i < path.Count; i++)
        {
            if (i == 0 || i == path.Count - 1) result.Add(path[i]);
            else
            {
                // Endpoints are kept. Each interior point is averaged with the midpoint of its
                // original neighbours; for example (0,0), (1,2), (2,0) turns the middle point into
                // (1,1).
                Vector2 way = (path[i-1] + path[i+1]) / 2f;
                result.Add((way + path[i]) / 2f);
            }
        }
        return result;
    }
}

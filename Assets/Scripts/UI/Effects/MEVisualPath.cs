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
        for (int z0 = 0; z0 < points.Count; z0++)
        {
            var worldP = LevelEngine.instance.map.MapToReal(points[z0], z);
            lr.SetPosition(z0, worldP);
        }
    }
    private static List<Vector2> MakeSmoothPath(List<Vector2> path)
    {
        var result = new List<Vector2>();
        for (int z = 0; z < path.Count; z++)
        {
            if (z == 0 || z == path.Count - 1) result.Add(path[z]);
            else
            {
                Vector2 way = (path[z-1] + path[z+1]) / 2f;
                result.Add((way + path[z]) / 2f);
            }
        }
        return result;
    }
}

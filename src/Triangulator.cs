using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a simple polygon, wound either way, with triangles by ear clipping. Triangulate gives the
/// indices into the points, three per triangle.
/// </summary>
public class Triangulator
{
    private List<Vector2> m_points;

    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        List<int> left = new List<int>();
        for (int i = 0; i < m_points.Count; i++)
        {
            left.Add(i);
        }
        // Ears are found on the counter-clockwise order.
        if (Area() < 0)
        {
            left.Reverse();
        }
        while (left.Count > 2)
        {
            int ear = 0;
            while (ear < left.Count && !IsEar(left, ear))
            {
                ear++;
            }
            // No ear left: the points do not make a simple polygon.
            if (ear == left.Count)
            {
                break;
            }
            indices.Add(left[(ear + left.Count - 1) % left.Count]);
            indices.Add(left[ear]);
            indices.Add(left[(ear + 1) % left.Count]);
            left.RemoveAt(ear);
        }
        return indices.ToArray();
    }

    /// <summary>
    /// Twice the signed area: positive when the points go counter-clockwise.
    /// </summary>
    private float Area()
    {
        float area = 0;
        for (int p = m_points.Count - 1, q = 0; q < m_points.Count; p = q++)
        {
            area += m_points[p].x * m_points[q].y - m_points[q].x * m_points[p].y;
        }
        return area;
    }

    /// <summary>
    /// A corner is an ear when it turns left and no other point left lies inside its triangle.
    /// </summary>
    private bool IsEar(List<int> left, int i)
    {
        Vector2 a = m_points[left[(i + left.Count - 1) % left.Count]];
        Vector2 b = m_points[left[i]];
        Vector2 c = m_points[left[(i + 1) % left.Count]];
        if (Cross(a, b, c) <= 0)
        {
            return false;
        }
        foreach (int j in left)
        {
            Vector2 p = m_points[j];
            if (p != a && p != b && p != c && Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
            {
                return false;
            }
        }
        return true;
    }

    private static float Cross(Vector2 o, Vector2 a, Vector2 b)
    {
        return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
    }
}

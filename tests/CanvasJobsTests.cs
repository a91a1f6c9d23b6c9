/*
 * Tests that drive canvas mesh components through the engine and check the meshes they hand to
 * CanvasRenderer. Each test builds fresh GameObjects and advances frames with Engine.Step. It then
 * compares vertex lists, or the area the triangles cover, against shapes whose areas are known.
 * Comparing covered area makes the checks independent of vertex order and winding. The
 * mask-animation test swaps in a comma-decimal culture and restores it in a finally block.
 */
using System;
using System.Globalization;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class CanvasJobsTests : SceneTest
{
    /// <summary>
    /// Signed triangle area from the cross product of (b−a) and (c−a), halved; it is positive for
    /// counter-clockwise order. For example, (0,0),(2,0),(0,1) gives (2·1 − 0·0)/2 = 1.
    /// </summary>
    static float Area(Vector3 a, Vector3 b, Vector3 c) => ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;

    /// <summary>The sum of the triangles' unsigned areas.</summary>
    static float Covered(Vector3[] points, int[] triangles) =>
        triangles.Chunk(3).Sum(t => Math.Abs(Area(points[t[0]], points[t[1]], points[t[2]])));

    /// <summary>
    /// An L-shaped hexagon: a 2×2 square with its top-right unit square cut away, so its area is 4
    /// − 1 = 3. The reflex corner at (1,1) makes the shape concave.
    /// </summary>
    static readonly Vector2[] L = { new(0, 0), new(2, 0), new(2, 1), new(1, 1), new(1, 2), new(0, 2) };

    [Fact]
    public void UIMeshRendererDrawsHidesAndShowsTheMask()
    {
        GameObject go = new GameObject("mask");
        CanvasRenderer canvas = go.AddComponent<CanvasRenderer>();
        UIMeshRenderer mask = go.AddComponent<UIMeshRenderer>();
        mask.Material = new Material();
        GameObject child = new GameObject("child");
        child.transform.SetParent(go.transform);
        // The child RawImage is what the mask affects; its layer is the visible sign of the mask
        // being on or off.
        child.AddComponent<RawImage>();
        // The L outline serves both as mesh positions and as UV coordinates.
        mask.vertices2D = L;
        mask.newUV = L;
        // Two frames pass before the first checks.
        Engine.Step();
        Engine.Step();

        Assert.Same(mask.Material, canvas.material);
        Assert.Equal(L.Select(v => (Vector3)v), canvas.mesh.vertices);
        // Twelve indices make four triangles, the n − 2 that a six-vertex simple polygon splits
        // into.
        Assert.Equal(12, canvas.mesh.triangles.Length);
        // Summed unsigned area equal to 3 matches a fill of the L with no overlap.
        Assert.Equal(3, Covered(canvas.mesh.vertices, canvas.mesh.triangles), 4);
        // While the mask is shown, the child is on layer 9.
        Assert.Equal(9, child.layer);

        mask.setVisiNow(false);
        Engine.Step();
        // Hiding keeps the index buffer but sets every index to 0, so each triangle collapses onto
        // one vertex and covers nothing. The child also drops back to layer 0.
        Assert.All(canvas.mesh.triangles, i => Assert.Equal(0, i));
        Assert.Equal(0, child.layer);

        mask.setVisiNow(true);
        Engine.Step();
        // Showing again rebuilds the six vertices and the full area of 3.
        Assert.Equal(6, canvas.mesh.vertices.Length);
        Assert.Equal(3, Covered(canvas.mesh.vertices, canvas.mesh.triangles), 4);
    }

    [Fact]
    public void TriangulatorFillsPolygonsOfEitherWinding()
    {
        Vector2[] square = { new(0, 0), new(3, 0), new(3, 3), new(0, 3) };
        // A concave arrow with its notch at (1,2). The shoelace sum is 0 + 16 − 4 + 0 = 12, so the
        // area is 6.
        Vector2[] arrow = { new(0, 0), new(4, 2), new(0, 4), new(1, 2) };
        // A comb: a 5×3 block with two 1×2 slots cut out, so 15 − 4 = 11.
        Vector2[] comb = { new(0, 0), new(5, 0), new(5, 3), new(4, 3), new(4, 1), new(3, 1), new(3, 3), new(2, 3), new(2, 1), new(1, 1), new(1, 3), new(0, 3) };
        foreach ((Vector2[] polygon, float area) in new[] { (square, 9f), (L, 3f), (arrow, 6f), (comb, 11f) })
        {
            // Each polygon is tried as given and reversed, so both clockwise and counter-clockwise
            // input must triangulate.
            foreach (Vector2[] points in new[] { polygon, polygon.Reverse().ToArray() })
            {
                int[] triangles = new Triangulator(points).Triangulate();

                // A simple n-gon needs exactly n − 2 triangles; the 12-point comb gives 30
                // indices.
                Assert.Equal(3 * (points.Length - 2), triangles.Length);
                Assert.Equal(area, Covered(points.Select(p => (Vector3)p).ToArray(), triangles), 4);
            }
        }
    }

    [Fact]
    public void UIPolygonJoinsEachPointToItsNeighbours()
    {
        Vector2[] points = { new(0, 0), new(4, 0), new(5, 3), new(2, 5), new(-1, 3) };
        UIPolygon polygon = new GameObject("polygon").AddComponent<UIPolygon>();
        polygon.color = new Color(1, 0, 0);
        polygon.lala = points;
        UIPolygon few = new GameObject("few").AddComponent<UIPolygon>();
        few.lala = points.Take(2).ToArray();

        Engine.Step();

        Mesh mesh = polygon.GetComponent<CanvasRenderer>().mesh;
        Assert.Equal(9, mesh.vertices.Length);
        Assert.All(mesh.colors32, c => Assert.Equal(new Color32(255, 0, 0, 255), c));
        for (int k = 0; k < 3; k++)
        {
            // Triangle k is made of points k, k+1 and k+2 in order, with no wrap-around. Triangle
            // 2 of the pentagon is (5,3),(2,5),(−1,3).
            Assert.Equal(points.Skip(k).Take(3).Select(p => (Vector3)p), mesh.triangles.Skip(3 * k).Take(3).Select(i => mesh.vertices[i]));
        }
        // With only two points, no triangle can be formed and the mesh stays empty.
        Assert.Empty(few.GetComponent<CanvasRenderer>().mesh.vertices);
    }

    [Fact]
    public void MaskControlFollowsTheSlider()
    {
        GameObject go = new GameObject("mask");
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
        UIMeshRenderer renderer = go.AddComponent<UIMeshRenderer>();
        maskControl control = go.AddComponent<maskControl>();
        // The global iSlider value is the time that maskControl reads.
        FsmFloat slider = FsmVariables.GlobalVariables.GetFsmFloat("iSlider");
        Vector2[] Drawn(float at)
        {
            slider.Value = at;
            Engine.Step();
            Engine.Step();
            return go.GetComponent<CanvasRenderer>().mesh.vertices.Select(v => new Vector2(v.x, v.y)).ToArray();
        }
        // Corners go top-left, top-right, bottom-right, bottom-left, centred on the origin of the
        // 100×100 rect.
        Vector2[] Square(float half) => new[] { new Vector2(-half, half), new(half, half), new(half, -half), new(-half, -half) };

        // A system culture whose decimal separator is a comma.
        CultureInfo before = CultureInfo.CurrentCulture, culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // A current culture with a comma decimal separator makes a culture-dependent parse of
        // "20.5" give a different number.
        culture.NumberFormat.NumberDecimalSeparator = ",";
        culture.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = culture;

        try
        {
            // Keys sit at t = 0, 10 and 20. The shape at t 0 spans 0..100, so half-size 50 after
            // centring. The start shape at t 10 spans 20.5..79.5, half-size 29.5. The end shape at
            // t 10 spans 40..60, half-size 10.
            control.readJs("{\"pt\":{\"k\":[{\"t\":0,\"s\":[{\"v\":[[0,0],[100,0],[100,100],[0,100]]}]},"
                + "{\"t\":10,\"s\":[{\"v\":[[20.5,20.5],[79.5,20.5],[79.5,79.5],[20.5,79.5]]}],\"e\":[{\"v\":[[40,40],[60,40],[60,60],[40,60]]}]},{\"t\":20}]}}");

            Assert.Equal(Square(50), Drawn(0));
            // Half-way between 50 and 29.5 gives (50 + 29.5) / 2 = 39.75.
            Assert.Equal(Square(39.75f), Drawn(5));
            Assert.Equal(Square(29.5f), Drawn(10));
            // At t 20 the shape reaches the t 10 key's end shape. Beyond that (t 25) it holds
            // there, and going back to 0 restores the first shape.
            Assert.Equal(Square(10), Drawn(20));
            Assert.Equal(Square(10), Drawn(25));
            Assert.Equal(Square(50), Drawn(0));
        }
        finally
        {
            // Restoring the culture keeps later tests on the culture they started with.
            CultureInfo.CurrentCulture = before;
        }
    }
}

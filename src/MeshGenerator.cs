/*
 * Accumulates vertices, normals, UVs and triangle indices for quads across calls and copies them
 * into a new Mesh on Generate. The lists are never cleared, so every Generate includes all quads
 * added so far.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects quads and builds them into one named mesh.
/// </summary>
public sealed class MeshGenerator
{
    private readonly string name;
    private readonly List<Vector3> vertices = new List<Vector3>();
    private readonly List<Vector3> normals = new List<Vector3>();
    private readonly List<Vector2> uvs = new List<Vector2>();
    private readonly List<int> triangles = new List<int>();

    public MeshGenerator(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// The corners go in order round the quad, which becomes the triangles 0-1-2 and 0-2-3.
    /// </summary>
    public void AddTexturedQuad(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
        Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4,
        Vector2 uv1, Vector2 uv2, Vector2 uv3, Vector2 uv4)
    {
        var first = vertices.Count;
        vertices.AddRange(new[] { p1, p2, p3, p4 });
        normals.AddRange(new[] { n1, n2, n3, n4 });
        uvs.AddRange(new[] { uv1, uv2, uv3, uv4 });
        // Indices are offset by the vertex count before this quad, so the second quad (first = 4)
        // adds 4, 5, 6 and 4, 6, 7.
        triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
    }

    public Mesh Generate(bool recalculateBounds, bool recalculateNormals)
    {
        // The initializer assigns in the order written, so the vertices exist before the triangles
        // that index them, which Mesh requires.
        var mesh = new Mesh
        {
            name = name,
            vertices = vertices.ToArray(),
            normals = normals.ToArray(),
            uv = uvs.ToArray(),
            triangles = triangles.ToArray()
        };

        if (recalculateBounds)
        {
            mesh.RecalculateBounds();
        }

        if (recalculateNormals)
        {
            // This replaces the normals passed to AddTexturedQuad with ones computed from the
            // triangles.
            mesh.RecalculateNormals();
        }

        return mesh;
    }
}

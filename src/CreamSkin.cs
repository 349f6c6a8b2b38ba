using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the tube mesh of one cream strand: a ring of vertices of the given radius around each
/// particle, consecutive rings joined by triangles. It is rebuilt every frame while enabled, so
/// disabling it freezes the mesh.
/// </summary>
public class CreamSkin : MonoBehaviour
{
    [Tooltip("The particle positions of the strand, set by CreamRenderer every frame.")]
    public List<Vector3> particles = new List<Vector3>();
    [Tooltip("Radius of the tube.")]
    public float radius;
    [Tooltip("Vertices in each ring.")]
    public int ringSegments = 8;

    void Update()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        if (particles.Count < 2)
            return;
        Vector3[] vertices = new Vector3[particles.Count * ringSegments];
        List<int> triangles = new List<int>();
        for (int i = 0; i < particles.Count; i++)
        {
            // The ring faces along the strand, from the previous particle to the next one.
            Vector3 along = (particles[Mathf.Min(i + 1, particles.Count - 1)] - particles[Mathf.Max(i - 1, 0)]).normalized;
            Vector3 side = Vector3.Cross(along, Vector3.up).normalized;
            if (side.magnitude < 0.5f)
                side = Vector3.right;
            Vector3 up = Vector3.Cross(side, along);
            for (int s = 0; s < ringSegments; s++)
            {
                float angle = s * 2 * Mathf.PI / ringSegments;
                vertices[i * ringSegments + s] = particles[i] - transform.position + (side * Mathf.Cos(angle) + up * Mathf.Sin(angle)) * radius;
                if (i == 0)
                    continue;
                int a = (i - 1) * ringSegments + s, b = (i - 1) * ringSegments + (s + 1) % ringSegments;
                triangles.AddRange(new[] { a, a + ringSegments, b, b, a + ringSegments, b + ringSegments });
            }
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles.ToArray();
    }
}

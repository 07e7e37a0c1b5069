/*
 * Builds a new mesh for this object at start from the vertex, UV and triangle arrays set on the
 * component.
 */
using UnityEngine;

public class CustomMesh : MonoBehaviour
{
	public Vector3[] newVertices;
    public Vector2[] newUV;
    public int[] newTriangles;
    public float scaleFactor;

    void Start()
    {
        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        for (int i = 0; i < newVertices.Length; i++)
        {
            // Scales the component's own vertex array in place, so it holds the scaled values
            // afterwards.
            newVertices[i] *= scaleFactor;
        }
        mesh.vertices = newVertices;
        mesh.uv = newUV;
        mesh.triangles = newTriangles;
    }

    void Update()
    {
    }
}

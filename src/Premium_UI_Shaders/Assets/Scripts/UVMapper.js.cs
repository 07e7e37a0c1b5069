/*
 * Replaces the UVs of this object's mesh and sets its material on start, in edit mode as well as
 * play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UVMapper : MonoBehaviour
{
    public Material material;
    public Vector2[] uvs;

    void Start()
    {
        SetMeshUVs();
    }

    void SetMeshUVs()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        // Reading mf.mesh gives this object its own mesh instance, leaving the shared mesh asset
        // unchanged.
        mf.mesh.uv = uvs;
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = material;
    }
}

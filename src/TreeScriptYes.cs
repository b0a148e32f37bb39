/*
 * Jitters a tree mesh each frame with random vertex offsets and UVs, after removing itself where
 * the base biome is weak or the mesh can't be read.
 */
using UnityEngine;

public class TreeScriptYes : MonoBehaviour
{
    private MeshFilter mf;
    private Vector3[] vertices;
    private bool loaded;
    void Start()
    {
        // Destroyed when there's no base point or its mix at this x, z is under 10.
        if (BiomePoint.basePoint == null || BiomePoint.basePoint.GetMix(new Vector2(transform.position.x, transform.position.z)) < 10)
        {
            Destroy(gameObject);
            return;
        }
        mf = GetComponent<MeshFilter>();
        if (!mf.mesh.isReadable)
        {
            Destroy(gameObject);
            return;
        }
        mf.mesh.UploadMeshData(false);
        vertices = mf.mesh.vertices;
        loaded= true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!loaded || !mf.mesh.isReadable)
        {
            return;
        }
        Vector2[] uvs = new Vector2[mf.mesh.vertices.Length];
        Vector3[] verts = new Vector3[vertices.Length];
        // Offsets start from the stored originals each frame, so vertices stay within 0.5 per axis
        // of them instead of drifting.
        for (int i = 0; i < vertices.Length; ++i)
        {
            uvs[i] = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
            verts[i] = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)) + vertices[i];
        }
        mf.mesh.uv = uvs;
        mf.mesh.vertices = verts;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the chunks within viewDistance of the player, and loads or unloads each by its distance.
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    public static List<BiomePoint> biomePoints;
    public static List<MeshCollider> colliders;
    public static Material baseMaterial;
    public static int chunkSize = 16;
    public static float gridDensity = 2;
    public static float seed;
    private static Dictionary<Vector2Int, Chunk> chunks;

    public Material material;
    public int viewDistance;

    void Awake()
    {
        // The statics are set anew each time the scene loads.
        biomePoints = new List<BiomePoint>(GetComponentsInChildren<BiomePoint>());
        colliders = new List<MeshCollider>();
        chunks = new Dictionary<Vector2Int, Chunk>();
        baseMaterial = material;
        seed = Random.Range(0f, 1000f);
    }

    void Update()
    {
        if (PlayerController.main == null) { return; }
        float width = chunkSize * gridDensity;
        Vector2Int centre = Vector2Int.FloorToInt(new Vector2(PlayerController.main.position.x, PlayerController.main.position.z) / width);
        for (int x = -viewDistance; x <= viewDistance; x++)
        {
            for (int z = -viewDistance; z <= viewDistance; z++)
            {
                Vector2Int pos = centre + new Vector2Int(x, z);
                if (chunks.ContainsKey(pos)) { continue; }
                GameObject chunkObject = new GameObject("Chunk " + pos);
                chunkObject.transform.parent = transform;
                chunkObject.transform.position = new Vector3(pos.x, 0, pos.y) * width;
                Chunk chunk = chunkObject.AddComponent<Chunk>();
                chunks.Add(pos, chunk);
                chunk.StartCoroutine(chunk.Generate(pos));
            }
        }
        foreach (KeyValuePair<Vector2Int, Chunk> pair in chunks)
        {
            Vector2Int offset = pair.Key - centre;
            pair.Value.Load(Mathf.Abs(offset.x) <= viewDistance && Mathf.Abs(offset.y) <= viewDistance);
        }
    }

    /// <summary>
    /// Returns the chunk that holds a nav cell, or null where none was made. With navDensity 8,
    /// cell (-1, 9) lies in chunk (-1, 1).
    /// </summary>
    public static Chunk getChunkFromPos(Vector2Int navPos)
    {
        chunks.TryGetValue(Vector2Int.FloorToInt(new Vector2(navPos.x, navPos.y) / PreloadSettings.navDensity), out Chunk chunk);
        return chunk;
    }
}

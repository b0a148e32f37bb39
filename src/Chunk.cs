/*
 * Builds one square terrain tile. Generate samples a height at each grid vertex by blending the
 * biome points' heights by their mixes, yielding to the physics step every 100 vertices, then
 * builds the triangles, mesh and collider. It then uses each biome's share at the chunk origin to
 * queue the chunk on one biome and to pick and blend its material. GenerateNavGrid samples a
 * coarser height square, and Load shows or hides the renderer, keeping only the flag until
 * Generate has made it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class Chunk : MonoBehaviour
{
    public Vector2Int pos;
    public List<GameObject> objects;
    public bool generated;
    public bool loaded;
    public bool navLoaded;
    /// <summary>
    /// World positions of the nav samples with their heights; navWeight has the same navDensity by
    /// navDensity shape.
    /// </summary>
    public Vector3[,] navGrid;
    public float[,] navWeight;
    MeshRenderer meshRenderer;
    float seed;

    public void GenerateNavGrid()
    {
        int navDensity = PreloadSettings.navDensity;
        int chunkSize = TerrainGenerator.chunkSize;
        float gridDensity = TerrainGenerator.gridDensity;
        navGrid = new Vector3[navDensity, navDensity];
        // Chunk origin in world units: pos (2, -1) with chunkSize 16 and gridDensity 2 gives (64,
        // 0, -32).
        Vector3 worldPos = new Vector3(pos.x, 0, pos.y) * chunkSize * gridDensity;
        navWeight = new float[navDensity, navDensity];
        for (int x = 0; x < navDensity; x++)
        {
            for (int z = 0; z < navDensity; z++)
            {
                navWeight[x,z] = 0;
            }
        }
        for (int x = 0; x < navDensity; x++)
        {
            for (int z = 0; z < navDensity; z++)
            {
                // Samples are gridDensity * chunkSize / navDensity apart; with 16, 2 and 8 that is
                // 4 units, so x runs 0 to 28 from the origin and stops one step short of the far
                // edge at 32.
                Vector3 navPos = new Vector3(x, 0, z) * gridDensity * chunkSize / navDensity + worldPos;
                navPos.y = GetPoint(navPos);
                navGrid[x,z] = navPos;
            }
        }
        navLoaded = true;
    }

    public IEnumerator Generate(Vector2Int pos)
    {
        this.pos = pos;
        meshRenderer = transform.AddComponent<MeshRenderer>();
        meshRenderer.material = TerrainGenerator.baseMaterial;
        // Follows loaded so a Load call made before generation takes effect once the renderer
        // exists.
        meshRenderer.enabled = loaded;
        // Yields one physics step per 100 vertices; chunkSize 16 gives 289 vertices and 2 yields,
        // and everything after the vertex loop runs without yielding.
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        int waitCount = 0;
        seed = TerrainGenerator.seed;
        int chunkSize = TerrainGenerator.chunkSize;
        float gridDensity = TerrainGenerator.gridDensity;


        Vector3 worldPos = new Vector3(pos.x, 0, pos.y) * chunkSize * gridDensity;
        objects = new List<GameObject>();
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[(chunkSize + 1) * (chunkSize + 1)];
        Vector2[] uvCoords = new Vector2[(chunkSize + 1) * (chunkSize + 1)];
        int[] triangles = new int[chunkSize * chunkSize * 6];
        List<BiomePoint> points = new List<BiomePoint>(); // Pool of biome points
        List<float> chanceList = new List<float>(); //Chance of that spot being that biome
        float total = 0;


        for (int z = 0; z <= chunkSize; z++)
        {
            for (int x = 0; x <= chunkSize; x++)
            {
                Vector2 loc = new Vector2(x, z) * gridDensity;
                // Vertex (x, z) sits at index x * (chunkSize + 1) + z; with chunkSize 4, (1, 2) is
                // index 7.
                vertices[x * (chunkSize + 1) + z] = new Vector3(loc.x, GetPoint(new Vector3(loc.x, 0, loc.y) + worldPos), loc.y);
                // UVs run from 0 to gridDensity across the chunk, not 0 to 1.
                uvCoords[x * (chunkSize + 1) + z] = new Vector2(x * gridDensity / chunkSize, z * gridDensity / chunkSize);
                if (++waitCount % 100 == 0)
                {
                    yield return wait;
                }
            }
        }
        int count = 0;
        for (int z = 0; z < chunkSize; z++)
        {
            for (int x = 0; x < chunkSize; x++)
            {
                // Each grid cell becomes two triangles of six indices; chunkSize 2 gives 4 cells
                // and 24 indices, matching the array size.
                triangles[count++] = x * (chunkSize + 1) + z;
                triangles[count++] = x * (chunkSize + 1) + z + 1;
                triangles[count++] = (x + 1) * (chunkSize + 1) + z;

                triangles[count++] = (x + 1) * (chunkSize + 1) + z;
                triangles[count++] = x * (chunkSize + 1) + z + 1;
                triangles[count++] = (x + 1) * (chunkSize + 1) + z + 1;

            }

        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvCoords;
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        mesh.RecalculateUVDistributionMetrics(1e-9f);
        transform.AddComponent<MeshFilter>().mesh = mesh;
        MeshCollider mc = transform.AddComponent<MeshCollider>();
        mc.sharedMesh = mesh;
        TerrainGenerator.colliders.Add(mc);
        foreach (BiomePoint point in TerrainGenerator.biomePoints)
        {
            // Biome shares are sampled once, at the chunk's origin corner, so the whole chunk gets
            // one biome choice.
            float mix = point.GetMix(new Vector2(worldPos.x, worldPos.z));
            points.Add(point);
            total += mix;
        }
        // A zero total becomes 1 so every chance comes out 0 instead of dividing by zero.
        total = total == 0 ? 1 : total;
        for (int i = 0; i < points.Count; ++i)
        {
            chanceList.Add(points[i].GetMix(new Vector2(worldPos.x, worldPos.z)) / total);
        }
        float rng = UnityEngine.Random.Range(0f, 1f);
        
        
        
        for (int i = 0; i < chanceList.Count; ++i)
        {
            // Each chance is compared to the roll on its own, not as a running sum: the chunk
            // joins the first queue whose share is at least the roll, or none.
            if (rng <= chanceList[i])
            {
                points[i].generationQue.Add(this);
                break;
            }
        }
        
        //Now finds the 2 most probable
        float max = 0;
        int maxIndex = 0;
        float second = 0;
        int secondIndex = 0;
        // When every chance is 0, maxIndex stays 0 and max stays 0, and the max check below skips
        // it.
        for (int i = 0; i < chanceList.Count; ++i)
        {
            if (chanceList[i] > max)
            {
                max = chanceList[i];
                maxIndex = i;
            }
        }
        // Strict > keeps the earliest index on ties and never picks maxIndex twice.
        for (int i = 0; i < chanceList.Count; ++i)
        {
            if (chanceList[i] > second && i != maxIndex)
            {
               second = chanceList[i];
               secondIndex = i;
            }
        }
        //Base texture
        if (max > 0)
        {
            // The top biome's material replaces the base material only when some share is above 0.
            meshRenderer.material = points[maxIndex].material;
        }
        if (second > 0)
        {
            // Blends toward the runner-up by its part of the top two; max 0.6 and second 0.2 give
            // 0.25.
            meshRenderer.material.Lerp(points[maxIndex].material, points[secondIndex].material, second / (max + second));
        }
    }

    public void Load(bool load)
    {
        //checks if there's something to do
        if (load == loaded)
        {
            return;
        }
        loaded = load;
        //Checks if it's been loaded yet
        if (meshRenderer == null)
        {
            return;
        }
        meshRenderer.enabled = load;
    }

    /// <summary>
    /// Weights each point's TerrainPoint by its mix over the total mix; mixes 3 and 1 with heights
    /// 10 and 2 give 7.5 + 0.5 = 8. Zero mixes are skipped, and an all-zero total gives 0.
    /// </summary>
    public static float GetPoint(List<BiomePoint> points, Vector2 pos)
    {
        float height = 0;
        float totalMix = 0;
        List<float> mixes = new List<float>();
        for (int i = 0; i < points.Count; ++i)
        {
            mixes.Insert(i, points[i].GetMix(pos));
            totalMix += mixes[i];
            
        }
        totalMix = totalMix == 0 ? 1 : totalMix;
        for (int i = 0; i < points.Count; ++i)
        {
            if (mixes[i] != 0)
            {
                height += points[i].TerrainPoint(pos) * (mixes[i] / totalMix);
            }
            
        }

        return height;
    }

    /// <summary>
    /// Same blend as the list overload, but over all of TerrainGenerator.biomePoints at worldPos's
    /// x and z, ignoring its y.
    /// </summary>
    public static float GetPoint(Vector3 worldPos)
    {
        float height = 0;
        float totalMix = 0;
        Vector2 pos = new Vector2(worldPos.x, worldPos.z);
        List<BiomePoint> points = new List<BiomePoint>();
        List<float> mixes = new List<float>();
        
        
        foreach (BiomePoint point in TerrainGenerator.biomePoints)
        {
            float mix = point.GetMix(pos);
            points.Add(point);
            totalMix += mix;
        }
        for (int i = 0; i < points.Count; ++i)
        {
            mixes.Add(points[i].GetMix(pos) / totalMix);
        }

        // The raw mixes go in front and are summed afresh, so the total counts each mix once.
        totalMix = 0;
        for (int i = 0; i < points.Count; ++i)
        {
            mixes.Insert(i, points[i].GetMix(pos));
            totalMix += mixes[i];
        }
        totalMix = totalMix == 0 ? 1 : totalMix;

        for (int i = 0; i < points.Count; ++i)
        {
            height += points[i].TerrainPoint(pos) * (mixes[i] / totalMix);
        }

        return height;
    }
}

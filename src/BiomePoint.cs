/*
 * Defines one biome: where it sits, how strongly it blends in at a position, what height it adds,
 * and which props it scatters into chunks. Start resolves the base point, groups prefabs, and
 * starts a coroutine that works through generationQue one chunk at a time using GenerateObjects.
 * GetMix gives the blending weight; for the base point it grows once every other biome point is
 * far away, and TerrainPoint turns that weight into a deep negative height. Placed props raise the
 * chunk's nav weights, which Enmity pathfinding reads as cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class BiomePoint : MonoBehaviour
{
    /// <summary>
    /// Set by whichever point has isBasePoint when its Start runs; with several such points, the
    /// last one to start wins.
    /// </summary>
    public static BiomePoint basePoint;
    public List<Chunk> generationQue;

    //Settings
    public Material material;
    public Vector3 widthMult;
    public Vector3 heightMult;

    //ENV Settings
    public Vector3 sunAngle;
    public Vector3 windAngle;

    //Terrain Settings
    public List<GameObject> prefabs;
    public List<Vector3Int> countRange;

    public float innerRange;
    public float falloff;
    public float flatness;
    public float exponent;
    public float fogDensity;
    public float sunPower;
    public float lightPower;
    public float lightRange;
    public float offset;
    public float mainWind;
    public float snowRate;
    public float acidRate;
    public float posOffset;
    public float enLighting;
    public float windPushForce;
    public float ambientTemp;

    public Color32 fogColor;
    public Color32 sunColor;
    public Color snowColor;

    public bool isBasePoint;

    /// <summary>
    /// Groups of prefabs built from prefabs and countRange in Start, then read by GenerateObjects.
    /// </summary>
    private List<ObjectCount> terrainPrefabs;

    void Start()
    {
        generationQue = new List<Chunk>();

        if (isBasePoint) { basePoint = this; }
        // Zero would make TerrainPoint divide positions by zero, so it falls back to no
        // stretching.
        if (flatness == 0) { flatness = 1; }
        // Shifts the point by up to posOffset/2 on x and z; y stays as placed.
        transform.position += new Vector3(UnityEngine.Random.Range(-posOffset/2f, posOffset/2f), 0, UnityEngine.Random.Range(-posOffset/2f, posOffset/2f));
        terrainPrefabs = new List<ObjectCount>();
        int iCount = 0;
        // Each countRange entry takes the next z prefabs in order and pairs them with its x and y.
        // For example, entries (1,3,2) and (0,1,1) take prefabs 0 and 1, then prefab 2. prefabs
        // must hold at least the sum of all z values.
        for (int i = 0; i < countRange.Count; i++)
        {
            List<GameObject> pref = new List<GameObject>();

            for (int j = 0; j < countRange[i].z; j++)
            {
                pref.Add(prefabs[iCount + j]);
            }
            terrainPrefabs.Add(new ObjectCount(new Vector2Int(countRange[i].x, countRange[i].y), pref));
            iCount += countRange[i].z;
        }


        StartCoroutine(GenerationQueFunction());
    }

    public float GetMix(Vector2 pos)
    {
        if (isBasePoint)
        {
            float minDist = float.MaxValue;

            foreach (BiomePoint point in TerrainGenerator.biomePoints)
            {
                if(point == this) { continue; }
                float dist = Vector2.Distance(pos, new Vector2(point.transform.position.x, point.transform.position.z));
                if (dist < minDist) { minDist = dist; }
            }
            // Distance to the nearest other point beyond 6000, capped at 100. A nearest point at
            // 6050 gives 50.001, anything within 6000 gives 0.001, and no other points gives
            // 100.001.
            float output = Mathf.Clamp(minDist - 6000, 0, 100) + 0.001f;
            if (float.IsNaN(output)) { Debug.LogWarning("NaN GetMix 1"); }
            return output;
        }
        float distanceToPoint = Vector2.Distance(pos, new Vector2(transform.position.x, transform.position.z));
        // Falls from 1 at innerRange to 0 at falloff, shaped by exponent, and is clamped only from
        // below. With exponent 1, innerRange 100 and falloff 500: distance 300 gives 0.5, 50 gives
        // 1.125, and 600 gives 0.
        float outerOutput = Mathf.Clamp(1f - (Mathf.Pow(distanceToPoint, exponent) - Mathf.Pow(innerRange, exponent)) / (Mathf.Pow(falloff, exponent) - Mathf.Pow(innerRange, exponent)), 0, float.MaxValue);
        if (float.IsNaN(outerOutput)) { Debug.LogWarning("NaN GetMix 2"); }
        return outerOutput;
    }

    public IEnumerator GenerationQueFunction()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            // Waits one physics step per pass, even when the queue is empty.
            yield return wait;
            if (generationQue.Count > 0)
            {
            // The chunk stays at the front until all its objects are placed, so chunks are filled
            // one at a time in queue order.
            yield return StartCoroutine(GenerateObjects(generationQue[0]));
                generationQue.RemoveAt(0);
            }
        }
    }
    
    public IEnumerator GenerateObjects(Chunk chunk)
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        Vector2Int pos = chunk.pos;
        int chunkSize = TerrainGenerator.chunkSize;
        float gridDensity = TerrainGenerator.gridDensity;
        int navDensity = PreloadSettings.navDensity;
        int j = 0;
        for (int i = 0; i < terrainPrefabs.Count; i++)
        {
            List<GameObject> prefabs = terrainPrefabs[i].GetPrefabs();
            foreach (GameObject pref in prefabs)
            {
                // Yields before every fifth instantiation, starting with the first, to spread the
                // work over physics steps.
                if (j % 5 == 0) { yield return wait; }
                GameObject objectPref = Instantiate(pref, chunk.transform);
                PlaceObject(objectPref.transform);
                j++;

                void PlaceObject(Transform t)
                {
                    // Picks a random spot inside the chunk's world square, which is chunkSize *
                    // gridDensity wide.
                    t.position = new Vector3(UnityEngine.Random.Range(pos.x * chunkSize * gridDensity, (pos.x + 1) * chunkSize * gridDensity), 0, UnityEngine.Random.Range(pos.y * chunkSize * gridDensity, (pos.y + 1) * chunkSize * gridDensity));
                    // Sinks the object 0.25 below the sampled ground height.
                    t.position = new Vector3(t.position.x, Chunk.GetPoint(t.position) - 0.25f, t.position.z);
                    t.rotation = Quaternion.Euler(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-10f, 10f));
                    
                    t.AddComponent<UnloadFarObject>();
                    // Converts the local position to nav cells. With a chunk width of 32 and
                    // navDensity 8, local x 20 lands in cell floor(8*20/32) = 5.
                    Vector2Int navPos = Vector2Int.FloorToInt(navDensity * (new Vector2(t.position.x, t.position.z) - pos * chunkSize * gridDensity) / (chunkSize * gridDensity));

                    if(!chunk.navLoaded)
                    {
                        // The nav grid is built on demand, before its weights are touched.
                        chunk.GenerateNavGrid();
                    }
                    // Adds cost to that cell, which steers Enmity paths around props.
                    chunk.navWeight[navPos.x, navPos.y] += 4;
                }
            }
        }
    }

    public float TerrainPoint(Vector2 pos)
    {
        if (isBasePoint)
        {
            // Squares the clamped mix into a depth. Mix 50.001 gives about -2500; mix 100.001 is
            // capped at 100 and gives -10000.
            float heightBasePoint = Mathf.Clamp(-Mathf.Pow(Mathf.Clamp(GetMix(pos), 0, 100), 2), -10000, float.MaxValue);
            
            // Int Random.Range excludes its upper bound, so this adds 0 to 4 to deep points.
            if (Mathf.Abs(heightBasePoint) > 1000) { heightBasePoint += UnityEngine.Random.Range(0,5); }
            return heightBasePoint;
        } else
        {
            float seed = TerrainGenerator.seed;
            // Larger flatness stretches the noise out horizontally.
            pos /= flatness;
            // Each of the three noise layers uses one widthMult component as its frequency and the
            // matching heightMult component as its amplitude. Subtracting half the amplitude
            // centres the layer on zero, and the seed shifts every sample.
            float out1 = Mathf.PerlinNoise(pos.x * widthMult.x + seed, pos.y * widthMult.x + seed) * heightMult.x - heightMult.x / 2;
            float out2 = Mathf.PerlinNoise(pos.x * widthMult.y + seed, pos.y * widthMult.y + seed) * heightMult.y - heightMult.y / 2;
            float out3 = Mathf.PerlinNoise(pos.x * widthMult.z + seed, pos.y * widthMult.z + seed) * heightMult.z - heightMult.z / 2;
            return out1 + out2 + out3 + offset;
        }
    }
}

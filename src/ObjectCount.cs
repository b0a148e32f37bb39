using System.Collections.Generic;
using UnityEngine;

public class ObjectCount
{
    // Tracks up to how many of a prefab you want and of what prefabs
    Vector2Int countRange;
    List<GameObject> prefabs;

    public ObjectCount(Vector2Int countRange, List<GameObject> prefabs)
    {
        this.countRange = countRange;
        this.prefabs = prefabs;
    }

    //Gives randomly selected prefabs from the pool
    public List<GameObject> GetPrefabs()
    {
        List<GameObject> output = new List<GameObject>();
        // The int overload of Random.Range excludes its max, so the +1 makes countRange.y
        // inclusive. For example, (2,4) yields 2 to 4 prefabs.
        int maxCount = Random.Range(countRange.x, countRange.y + 1);
        for (int i = 0; i < maxCount; i++)
        {
            // Picks with replacement, so duplicates are possible. prefabs must be non-empty
            // whenever the count is above 0.
            output.Add(prefabs[Random.Range(0, prefabs.Count)]);
        }
        return output;
    }
}

/*
 * Gives each instance a random uniform scale between 1.4 and 8 when it starts.
 */
using UnityEngine;

public class MushroomScale : MonoBehaviour
{
    void Start()
    {
        float scale = UnityEngine.Random.Range(1.4f, 8);
        transform.localScale = new Vector3(scale, scale, scale);
    }
}

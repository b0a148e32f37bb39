/*
 * Keeps a shared list of live orbs and turns each orb to face the main camera every frame.
 * RemoveOrb drops the orb from the list before destroying it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Orb : MonoBehaviour
{
    public static List<GameObject> orbList = new List<GameObject>();
    void Start()
    {
        orbList.Add(gameObject);
    }

    void Update()
    {
        transform.LookAt(Camera.main.transform.position);
    }

    public void RemoveOrb()
    {
        orbList.Remove(gameObject);
        Destroy(gameObject);
    }
}

using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// Hides renderers, or toggles enemy activity, depending on whether the player is within 200 units.
/// </summary>
public class UnloadFarObject : MonoBehaviour
{
    //Should be put on inactive chunk things
    Transform player;
    MeshRenderer[] renderers;
    Enmity enmity;
    float lastUpdate;
    public bool isEnemy;

    void Start()
    {
        player = PlayerController.main;
        renderers = GetComponentsInChildren<MeshRenderer>();
        enmity = GetComponent<Enmity>();
        lastUpdate = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing until a player transform exists.
        if (player == null)
        {
            player = PlayerController.main;
            return;
        }

        // Checks at most once per second. Time.time is scaled, so checks stop while timeScale is
        // 0.
        if (Time.time - lastUpdate < 1)
        {
            return;
        }
        lastUpdate = Time.time;

        if (isEnemy)
        {
            // For enemies, only activity changes; renderers are left as they are.
            enmity.isActive = Vector3.Distance(player.position, transform.position) <= 200;
            return;
        }

        foreach (MeshRenderer mr in renderers)
        {
            if (UnityObjectUtility.IsDestroyed(mr))
            {
                continue;
                //Skips renderers that have been destroyed
            }
            mr.enabled = (Vector3.Distance(player.position, transform.position) <= 200); // chunk unloading has to do stuff too
        }
    }
}

/*
 * Permanently changes the weather of a set of biomes when the player activates an ark. Activate
 * runs at most once per instance. It plays a named sound from the player's audio folder,
 * unregisters and destroys the child "Orb" object, then edits every BiomePoint in points according
 * to arkType. Update only spins the optional pad orb.
 */
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class Ark : MonoBehaviour
{
    public Transform padOrb;
    public string arkType;
    public string audioName;
    private bool activated;

    public void Activate()
    {
        // The flag turns later calls into no-ops, so the halving and adding below happen exactly
        // once.
        if (activated) { return; }
        activated = true;
        if(audioName != "None") { PlayerController.instance.audioFolder.Find(audioName).GetComponent<AudioSource>().Play(); }
        Debug.Log("Activated " + arkType + ".");
        // The orb leaves the shared Orb.orbList before it is destroyed, so the list keeps no
        // destroyed entries.
        Orb.orbList.Remove(transform.Find("Orb").gameObject);
        Destroy(transform.Find("Orb").gameObject);
        // An arkType that matches no case still uses up the orb but changes no biome. Relative
        // edits act on each point's current value: a fogDensity of 0.04 becomes 0.02.
        switch (arkType)
        {
            case "darkForest":
                foreach (BiomePoint point in points)
                {
                    point.fogDensity = point.fogDensity / 2;
                    point.sunPower = point.sunPower + .25f;
                    point.fogColor = new Color32(87, 108, 103, 1);
                }
                break;
            case "swamp":
                foreach (BiomePoint point in points)
                {
                    point.acidRate = 0;
                }
                break;
            case "fungalForest":
                foreach (BiomePoint point in points)
                {
                    point.snowRate = -100;
                    point.snowColor = Color.white;
                    point.fogColor = new Color32(87, 108, 103, 1);
                    point.fogDensity = point.fogDensity / 2;
                }
                break;
            case "desert":
                foreach (BiomePoint point in points)
                {
                    point.ambientTemp = 90;
                }
                break;
            case "tundra":
                foreach (BiomePoint point in points)
                {
                    point.snowRate = point.snowRate / 2;
                    point.windPushForce = point.windPushForce / 2;
                    point.mainWind = point.mainWind / 2;
                    point.fogDensity = point.fogDensity / 2;
                    point.ambientTemp = point.ambientTemp * 2;
                }
                break;
        }
    }

    void Update()
    {
        // Turns about the y axis at 0.1 degrees per second.
        if(padOrb != null) { padOrb.Rotate(0, Time.deltaTime * .1f, 0); }
    }
    public List<BiomePoint> points = new List<BiomePoint>();
}

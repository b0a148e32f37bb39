/*
 * Marks every listed upgrade true in the player's table, then destroys this object, so it works
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tools : MonoBehaviour
{
    public List<string> upgrades = new List<string>();

    public void use()
    {
        foreach (string upgrade in upgrades)
        {
            PlayerController.instance.upgrades[upgrade] = true;
        }
        Destroy(gameObject);
    }
}

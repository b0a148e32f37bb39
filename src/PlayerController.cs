using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: moves with W, A, S and D once released by the intro, takes damage and heals.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static Transform main;
    public static PlayerController instance;

    public Transform audioFolder;
    public Vector3 respawnPoint;
    public float moveSpeed;
    public int health;
    public bool active;
    // Every multiplier applies to each hit, so "block" at 0.5 halves the damage taken.
    public Dictionary<string, float> damageMult = new Dictionary<string, float>();
    public Dictionary<string, bool> upgrades = new Dictionary<string, bool>();

    private Rigidbody body;
    private int maxHealth;

    void Awake()
    {
        main = transform;
        instance = this;
        body = GetComponent<Rigidbody>();
        maxHealth = health;
    }

    void FixedUpdate()
    {
        if (!active) { return; }
        float x = (Input.GetKey(KeyCode.D) ? 1 : 0) - (Input.GetKey(KeyCode.A) ? 1 : 0);
        float z = (Input.GetKey(KeyCode.W) ? 1 : 0) - (Input.GetKey(KeyCode.S) ? 1 : 0);
        body.velocity = new Vector3(x * moveSpeed, body.velocity.y, z * moveSpeed);
    }

    /// <summary>
    /// At no health the player goes back to its respawn point with full health.
    /// </summary>
    public void Damage(int amount)
    {
        float total = amount;
        foreach (float mult in damageMult.Values)
        {
            total *= mult;
        }
        health -= Mathf.RoundToInt(total);
        if (health <= 0)
        {
            transform.position = respawnPoint;
            health = maxHealth;
        }
    }

    public void heal(int amount)
    {
        health = Mathf.Min(health + amount, maxHealth);
    }
}

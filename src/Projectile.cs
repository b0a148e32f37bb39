/*
 * Moves a projectile along its forward axis each physics step. It damages the first Enmity it
 * hits, and destroys itself on any hit or once its lifetime passes.
 */
using Unity.VisualScripting;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    #pragma warning disable 0169, 0649
    #region Variables
    public float speed;
    public int damage;
    /// <summary>
    /// Left at this default, the projectile never expires by time; Gun sets it.
    /// </summary>
    public float lifetime = float.MaxValue;
    private float startTime;
    #endregion

    void Start()
    {
        startTime = Time.time;
    }
    void FixedUpdate()
    {
        if (Time.time - startTime > lifetime)
        {
            Destroy(gameObject);
        }

        // Casts ahead by the distance this step will cover, so a hit is found before the
        // projectile moves past it.
        if (Physics.Raycast(transform.position, transform.forward * speed, out RaycastHit hit, Mathf.Abs(speed)))
        {
            Debug.Log("hit");
            if (hit.transform.GetComponent<Enmity>() != null)
            {
                hit.transform.GetComponent<Enmity>().Damage(damage);
            }
            Destroy(gameObject);
            return;
        }

        // speed is measured in units per physics step, not per second.
        transform.Translate(Vector3.forward * speed);
    }
}

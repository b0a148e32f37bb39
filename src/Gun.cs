/*
 * Fires projectiles while the left mouse button is held, one per cooldown, from a muzzle point
 * given in local space. Clicking on an empty magazine reloads it.
 */
using Unity.VisualScripting;
using UnityEngine;

public class Gun : MonoBehaviour
{
    public float projectileSpeed;
    public float cooldown;
    public float accuracy;
    public float lifetime;
    public float reloadTime;
    public int damage;
    public GameObject projectile;
    public Vector3 point;
    public int maxAmmo;
    private int ammo;

    private float lastFire;
    void Start()
    {
        ammo = maxAmmo;
    }

    void Update()
    {
        if(Input.GetMouseButton(0) && Time.time - lastFire > cooldown)
        {
            lastFire = Time.time;
            // A shot attempted while empty only refills the ammo; pushing lastFire ahead makes the
            // next shot wait reloadTime plus cooldown.
            if(ammo > 0)
            {
                ammo -= 1;
                GameObject obj = Instantiate(projectile, null);
                obj.transform.position = transform.TransformPoint(point);
                obj.transform.rotation = transform.rotation;
                // The projectile takes its speed, lifetime and damage from this gun.
                Projectile proj = obj.AddComponent<Projectile>();
                proj.speed = projectileSpeed;
                proj.lifetime = lifetime;
                proj.damage = damage;
            } else
            {
                ammo = maxAmmo;
                lastFire = Time.time + reloadTime;
            }
        }
    }
}

/*
 * Handles a stab on the left mouse button and a block while F is held; both start only from the
 * animator's Idle state. A stab sets m1, and FixedUpdate then sweeps a sphere along the path the
 * blade tip moved since the last physics step. Each Enmity is damaged once per stab, and the
 * player is healed by whatever Damage returns. Blocking registers a "block" damage multiplier on
 * the player until F is released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeleWeapon : MonoBehaviour
{
    public float m1Cooldown;
    public float m1HitboxSize;
    public float knockback;
    public float blockPercent;
    public int m1Damage;
    public Vector3 hitboxPoint;
    public Animator animator;
    private float lastM1;
    private Vector3 prevPoint;
    private bool m1;
    private bool blocking;
    private List<Enmity> m1Blacklist;
    void Start()
    {
        m1Blacklist = new List<Enmity>();
        lastM1 = Time.time;
        m1 = false;
    }

    void Update()
    {
        //Check input for m1
        //Reset last m1 time and set prevPoint to equal pos before moving
        if(Input.GetMouseButton(0) && Time.time - lastM1 > m1Cooldown && !m1 && !blocking)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                lastM1 = Time.time;
                prevPoint = transform.TransformPoint(hitboxPoint);

                m1Blacklist.Clear();
                animator.Play("Stab");
                animator.SetFloat("m1Speed", 1);
                // Scales playback so the stab clip lasts m1Cooldown seconds: a 0.5-second clip
                // with a 0.25 cooldown plays at speed 2.
                animator.SetFloat("m1Speed", animator.GetCurrentAnimatorClipInfo(0)[0].clip.length / m1Cooldown);
                m1 = true;
            }
        }

        if (!m1 && !blocking && Input.GetKey(KeyCode.F))
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                // The blocking flag gates this branch, so the "block" key is added once per hold
                // and removed on release.
                blocking = true;
                animator.SetBool("blocking", true);

                animator.Play("Block");
                PlayerController.instance.damageMult.Add("block", blockPercent);
            }
        }
        if(blocking && !Input.GetKey(KeyCode.F))
        {
            blocking = false;
            animator.SetBool("blocking", false);
            PlayerController.instance.damageMult.Remove("block");
        }
    }
    private void FixedUpdate()
    {
        if (m1)
        {
            // The stab ends when the animator leaves the Stab state.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Stab"))
            {
                m1 = false;
            }
        }

        if (m1)
        {
            Vector3 point = transform.TransformPoint(hitboxPoint);

            // Sweeping from the previous tip position catches enemies that a fast swing would
            // otherwise pass between steps.
            RaycastHit[] hits = Physics.SphereCastAll(prevPoint, m1HitboxSize, point - prevPoint, Vector3.Distance(prevPoint, point));
            if (hits.Length != 0)
            {
                foreach(RaycastHit hit in hits)
                {
                    Enmity enmity = hit.transform.GetComponent<Enmity>();
                    if (enmity == null) { continue; }
                    // The blacklist is cleared at each new stab, so one stab hits a given enemy
                    // only once.
                    if (!m1Blacklist.Contains(enmity))
                    {
                        m1Blacklist.Add(enmity);
                        PlayerController.instance.heal(enmity.Damage(m1Damage));
                        // Knocks the enemy away from a point one unit below the player.
                        enmity.GetComponent<Rigidbody>().AddForce((enmity.transform.position - (PlayerController.main.position + Vector3.down)).normalized * knockback, ForceMode.Impulse);
                    }
                    
                }
            }
            prevPoint = point;
        }
    }
}

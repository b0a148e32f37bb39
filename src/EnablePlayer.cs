/*
 * When the animator enters this state, control passes back to the player. The animation stops, the
 * player is unparented, its controller and physics resume, and its current position becomes the
 * respawn point.
 */
using UnityEngine;

public class EnablePlayer : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.enabled = false;
        Transform player = PlayerController.main;
        player.parent = null;
        player.GetComponent<PlayerController>().active = true;
        player.GetComponent<Rigidbody>().isKinematic = false;
        PlayerController.main.GetComponent<PlayerController>().respawnPoint = player.position;
    }
}

/*
 * Moves a thief toward the Player-tagged object every frame. Within 10 units it walks toward the
 * player, inside 1.8 units it swings, and further away it stands still, while always turning
 * smoothly to face the player. A swing plays ArmHit, and GivePlayerHit runs 0.2 seconds later to
 * raycast forward and call PlayerMovement.TakeHit. Enemy.TakeHit calls OnTookDamage and, on death,
 * Die, which knocks the body over, stops Update and counts a kill on Startup.
 */
using System;
using UnityEngine;

public class ThiefMovement : MonoBehaviour {
    private Animation animations;
    private AnimationState walkClip;
    private AnimationState hitClip;
    private AnimationState tookDamageClip;
    private CharacterController characterController;

    // Use this for initialization
    void Start () {
        animations = GetComponent<Animation>();
        walkClip = animations["Walk"];
        walkClip.wrapMode = WrapMode.Loop;
        walkClip.speed = 1;

        hitClip = animations["ArmHit"];
        hitClip.wrapMode = WrapMode.Once;
        hitClip.speed = 3;

        tookDamageClip = animations["TookDamage"];
        tookDamageClip.wrapMode = WrapMode.Once;
        tookDamageClip.speed = 3;

        characterController = GetComponent<CharacterController>();
    }

    private float lastArmHitTime = 0;

    /// <summary>
    /// Swings are limited to one per second, and damage is applied 0.2 seconds after the swing
    /// starts.
    /// </summary>
    void MakeArmHit()
    {
        if (Time.time - lastArmHitTime < 1) return;
        animations.Play("ArmHit");
        lastArmHitTime = Time.time;
        Invoke("GivePlayerHit", 0.2f);
    }


    public void OnTookDamage() {
        animations.Play("TookDamage");
    }

    void GivePlayerHit()
    {
        RaycastHit hit;
        // The ray starts 0.5 units above the thief's origin and hits the player only within 1.2
        // units and with an 80 percent chance.
        if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), transform.TransformDirection(Vector3.forward), out hit))
        {
            if (hit.distance < 1.2f && UnityEngine.Random.value < 0.8) {
                PlayerMovement p = hit.collider.gameObject.GetComponent<PlayerMovement>();
                if (p != null) p.TakeHit();
            }
        }
    }

    private bool dead = false;
    public void Die()
    {
        dead = true;
        // Tips the body 90 degrees backward about its local X axis and disables the
        // CharacterController, which also removes its collider.
        transform.Rotate(new Vector3(-90, 0, 0));
        characterController.enabled = false;
        Startup.Instance.Kills++;
        // Each kill asks Startup for up to four more thieves.
        Startup.Instance.SpawnThief();
    }

    // Update is called once per frame
    void Update () {
        if (dead) return;
        GameObject target = GameObject.FindGameObjectWithTag("Player");
        Vector3 delta = transform.position - target.transform.position;
        float dist = delta.magnitude;
        Vector3 move = new Vector3();
        // A distance of exactly 1.8 falls through to the stop branch.
        if (dist < 10 && dist > 1.8f) {
            animations.Play("Walk");
            move = (target.transform.position - transform.position).normalized;
            move.y = 0;
        } else if (dist < 1.8f)
        {
            MakeArmHit();
        } else
        {
            animations.Stop();
        }

        // Only the horizontal direction is used, so the thief turns about its vertical axis alone,
        // slerping about twice the frame time toward the player.
        var targetDir = target.transform.position - transform.position;
        targetDir.y = 0;
        Quaternion targetRotation = Quaternion.LookRotation(targetDir);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 2);
        // The move vector is unit length and horizontal, so the thief walks at 1.8 units per
        // second; Move applies no gravity.
        characterController.Move(move*Time.deltaTime*1.8f);
    }
}

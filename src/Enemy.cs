/*
 * Gives a hittable character 100 health; each TakeHit replays a child blood particle burst, tells
 * any ThiefMovement it took damage, and subtracts a random 20 to 79. Once health drops below zero
 * it plays the death sound and calls ThiefMovement.Die, otherwise the hit sound.
 */
using System;
using UnityEngine;

public class Enemy : MonoBehaviour {
    private ParticleSystem bloodEffect;
    public AudioSource HitAudioSource;
    public AudioSource DeadAudioSource;

    // Use this for initialization
    void Start () {
        bloodEffect = GetComponentInChildren<ParticleSystem>();
        bloodEffect.loop = false;
        Health = 100;
	}

    public int Health { get; set; }

    public void TakeHit()
    {
        // Stop and Clear before Play restart the burst from empty, so hits that come close
        // together each show a fresh spray.
        bloodEffect.Stop();
        bloodEffect.Clear();
        bloodEffect.Play();
        var t = GetComponent<ThiefMovement>();
        if (t != null) t.OnTookDamage();
        Health -= UnityEngine.Random.Range(20, 80);
        if (Health < 0) {
            DeadAudioSource.Play();
            GetComponent<ThiefMovement>().Die();
        } else
        {
            HitAudioSource.Play();
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}

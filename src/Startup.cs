/*
 * Starts a round and holds state shared across player deaths. On Start it registers itself as the
 * static Instance, locks and hides the cursor, marks the first spawn and calls Respawn. Respawn
 * creates a player and a motorcycle at their spawn points and then tries to add thieves.
 * PlayerMovement and ThiefMovement read and write FirstSpawn, JustDied and Kills here, and call
 * Respawn and SpawnThief.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class Startup : MonoBehaviour
{
    public static Startup Instance { get; private set; }

    public Transform PlayerSpawn;
    public Transform MotoSpawn;
    public Transform[] ThiefSpawns;
    public GameObject PlayerPrefab;
    public GameObject MotoPrefab;
    public GameObject ThiefPrefab;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        FirstSpawn = true;
        Respawn();
    }



    /// <summary>
    /// Returns the new player object so that the caller can act on it.
    /// </summary>
    public GameObject Respawn()
    {
        GameObject p = (GameObject)Instantiate(PlayerPrefab, PlayerSpawn.position, PlayerSpawn.rotation);

        Instantiate(MotoPrefab, MotoSpawn.position, MotoSpawn.rotation);
        SpawnThief();
        return p;
    }

    public bool FirstSpawn { get; set; }
    public bool JustDied { get; set; }
    public int Kills { get; set; }

    /// <summary>
    /// Makes four placement attempts, each of which may be skipped, so between zero and four
    /// thieves appear per call.
    /// </summary>
    public void SpawnThief()
    {
        DoSpawn(0);
        DoSpawn(0);
        DoSpawn(0);
        DoSpawn(0);
    }

    /// <summary>
    /// Picks a random spawn point and needs a Player-tagged object in the scene.
    /// </summary>
    public void DoSpawn(int index)
    {
        var i = UnityEngine.Random.Range(0, ThiefSpawns.Length);
        Transform t = ThiefSpawns[i];
        Vector3 playerPos = GameObject.FindGameObjectWithTag("Player").transform.position;
        Vector3 delta = t.position - playerPos;
        // A point within 10 units of the player or of any Enemy-tagged object is rejected and
        // nothing spawns.
        if (delta.magnitude < 10) return;
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (var e in enemies)
        {
            Vector3 enemyDelta = t.position - e.transform.position;
            if (enemyDelta.magnitude < 10) return;
        }

        Instantiate(ThiefPrefab, t.position, t.rotation);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

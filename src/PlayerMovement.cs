/*
 * Drives the first-person player. It sets up the arm animations, draws welcome, HUD or game-over
 * text from flags held on Startup.Instance, swings a knife on Fire1 and mounts or dismounts a
 * motorcycle on Fire2. A melee swing is MakeArmHit, which rate-limits and animates it, followed
 * 0.3 seconds later by GiveEnemyHit, which raycasts forward and calls Enemy.TakeHit. Riding
 * parents the player to the bike's seat and hands keyboard control to MotoMovement. When health
 * goes below zero, Die removes the player, the bike and the thieves and asks Startup to respawn
 * them.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class PlayerMovement : MonoBehaviour
{
    private Transform cameraNode;
    private Transform armsNode;
    private Animation armsAnimations;
    private AnimationState meleeIdleClip;
    private AnimationState meleeHitClip;
    private AnimationState bikeClip;

    private FirstPersonController fpsController;

    private GameObject arms;

    public Font GuiFont;
    public AudioSource HitAudioSource;
    public AudioSource DeadAudioSource;
    public AudioSource WelcomeAudioSource;


    // Use this for initialization
    void Start()
    {
        fpsController = GetComponent<FirstPersonController>();

        // Clips are looked up by name on the Animation component of the child carrying Arms, so
        // those three clip names must exist there.
        arms = GetComponentInChildren<Arms>().gameObject;
        armsAnimations = arms.GetComponent<Animation>();
        meleeIdleClip = armsAnimations["MeleeIdle"];
        meleeIdleClip.wrapMode = WrapMode.Loop;
        meleeIdleClip.speed = 0.5f;

        meleeHitClip = armsAnimations["MeleeHit"];
        meleeHitClip.wrapMode = WrapMode.Once;
        meleeHitClip.speed = 1;

        bikeClip = armsAnimations["Bike"];
        bikeClip.wrapMode = WrapMode.Loop;
        bikeClip.speed = 1;
        cameraNode = GetComponentInChildren<Camera>().gameObject.transform;
        armsNode = arms.transform;
        Health = 100;
        if (Startup.Instance.FirstSpawn) WelcomeAudioSource.Play();
    }

    /// <summary>
    /// Centres the label horizontally by measuring its width with a style that uses the same font
    /// and size as the skin label, so x = Screen.width / 2 - width / 2.
    /// </summary>
    void DrawHud()
    {
        int guiFontSize = 30;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        GUIStyle style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        string hudText = string.Format("HEALTH: {0}    KILLS: {1}", Health, Startup.Instance.Kills);
        Vector2 textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x/2, 0, textSize.x, textSize.y), hudText);
    }

    void DrawGameover()
    {
        int guiFontSize = 100;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        GUIStyle style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        string hudText = string.Format("YOU'RE DEAD!", Health, Startup.Instance.Kills);
        Vector2 textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x / 2, Screen.height / 3, textSize.x, textSize.y), hudText);
    }

    /// <summary>
    /// Draws four centred lines stacked down from one fifth of the screen height, each placed below
    /// the accumulated heights of the lines above it.
    /// </summary>
    void DrawWelcome() {
        int guiFontSize = 100;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        GUIStyle style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        string hudText = string.Format("THE ULTIMATE", Health, Startup.Instance.Kills);
        Vector2 textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x / 2, Screen.height / 5, textSize.x, textSize.y), hudText);

        guiFontSize = 80;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        hudText = string.Format("CORN PROTECTOR", Health, Startup.Instance.Kills);
        Vector2 oldTextSize = textSize;
        textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x / 2, Screen.height / 5 + oldTextSize.y * 1.1f, textSize.x, textSize.y), hudText);


        guiFontSize = 40;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        hudText = string.Format("E/ENTER TO USE MOTORCYCLE", Health, Startup.Instance.Kills);
        oldTextSize.y += textSize.y;
        textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x / 2, Screen.height / 5 + oldTextSize.y * 1.3f, textSize.x, textSize.y), hudText);


        guiFontSize = 30;
        GUI.skin.label.fontSize = guiFontSize;
        GUI.skin.label.font = GuiFont;
        GUI.contentColor = Color.red;

        style = new GUIStyle();
        style.font = this.GuiFont;
        style.fontSize = guiFontSize;
        hudText = string.Format("Made by @dorvolio for LD34 in 48h", Health, Startup.Instance.Kills);
        oldTextSize.y += textSize.y;
        textSize = style.CalcSize(new GUIContent(hudText));
        GUI.Label(new Rect(Screen.width / 2 - textSize.x / 2, Screen.height / 5 + oldTextSize.y * 1.6f, textSize.x, textSize.y), hudText);


    }


    /// <summary>
    /// JustDied takes priority, then the HUD once the first spawn is over; both flags are cleared
    /// by the first key press in Update.
    /// </summary>
    void OnGUI()
    {
        if (Startup.Instance.JustDied) DrawGameover();
        else if (!Startup.Instance.FirstSpawn) DrawHud();
        else DrawWelcome();
    }

    public int Health { get; set; }


    /// <summary>
    /// Damage is a random 20 to 49; from 100, hits of 40, 40 and 30 leave 60, then 20, then -10,
    /// which calls Die.
    /// </summary>
    public void TakeHit() {
        Health -= UnityEngine.Random.Range(20, 50);
        if (Health < 0) {
            Die();
        } else {

            HitAudioSource.Play();
            // The child particle effect is cloned at the same pose, parented to the player and the
            // original destroyed, so each hit plays from a new particle object.
            var effect = GetComponentInChildren<ParticleSystem>();
            var copy = (GameObject)Instantiate(effect.gameObject, effect.gameObject.transform.position, effect.gameObject.transform.rotation);
            copy.transform.parent = transform;
            Destroy(effect.gameObject);
            effect = copy.GetComponent<ParticleSystem>();
            effect.Play();
        }
    }
    public void PlayDeathSound()
    {
        DeadAudioSource.Play();
    }

    /// <summary>
    /// The dead flag stops Update from acting during the frames before destruction takes effect.
    /// </summary>
    void Die() {
        dead = true;
        Startup.Instance.JustDied = true;
        Destroy(gameObject);
        // Clears the bike and every Enemy-tagged object so that Respawn starts a full new round
        // with zero kills.
        Destroy(GameObject.FindGameObjectWithTag("Moto"));
        var thieves = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (var thief in thieves) {
            Destroy(thief);
        }
        Startup.Instance.Kills = 0;
        var p = Startup.Instance.Respawn();
        // The death sound plays on the new player returned by Respawn, since this object is being
        // destroyed.
        p.GetComponent<PlayerMovement>().PlayDeathSound();
    }

    private float lastArmHitTime = 0;

    /// <summary>
    /// Allows at most one swing per second, and returns whether a swing started so that damage is
    /// only scheduled for real swings.
    /// </summary>
    bool MakeArmHit() {
        if (Time.time - lastArmHitTime < 1) return false;
        armsAnimations.Play("MeleeHit");
        lastArmHitTime = Time.time;
        return true;
    }

    /// <summary>
    /// Casts from the player's origin along its forward axis; only the first collider hit counts,
    /// and only within 1.5 units and with an 80 percent chance.
    /// </summary>
    void GiveEnemyHit()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit))
        {
            if (hit.distance < 1.5 && UnityEngine.Random.value < 0.8)
            {
                Enemy e = hit.collider.gameObject.GetComponent<Enemy>();
                if (e != null) e.TakeHit();
            }
        }
    }

    private bool dead = false;
    private GameObject parentVehicleSeatObject = null;
    private MotoMovement moto;
    // Update is called once per frame
    void Update()
    {
        if (dead) return;
        // Any key press ends the welcome or game-over screen and switches OnGUI to the HUD.
        if (Input.anyKeyDown)
        {
            Startup.Instance.FirstSpawn = false;
            Startup.Instance.JustDied = false;
        }

        
        if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
        // The branches are exclusive and checked in order, so a frame that toggles the vehicle
        // never swings, and riding replaces the idle animation.
        if (Input.GetButtonDown("Fire2")) {
            TryEnterOrExitVehicle();
        } else if (Input.GetButton("Fire1")) {
            if (MakeArmHit()) Invoke("GiveEnemyHit", 0.3f);
        } else if (parentVehicleSeatObject != null) {
            armsAnimations.Play("Bike");
        } else if (Time.time - lastArmHitTime > 0.8f ) { 
            armsAnimations.Play("MeleeIdle");
        }
    }

    /// <summary>
    /// Toggles riding: when seated it dismounts, otherwise it looks for a VehicleSeat on whatever
    /// the forward ray hits within 2 units.
    /// </summary>
    private void TryEnterOrExitVehicle()
    {
        if (parentVehicleSeatObject != null)
        {
            transform.parent = null;
            // The player is placed 2 units along the seat's local right axis and turned to face
            // it; the mouse-look yaw is set to match the new facing.
            transform.position = parentVehicleSeatObject.transform.position + parentVehicleSeatObject.transform.TransformDirection(Vector3.right)*2;
            transform.LookAt(parentVehicleSeatObject.transform.position);
            fpsController.MouseLook.RotationY = transform.rotation.eulerAngles.y;
            parentVehicleSeatObject = null;
            moto.ControlEnabled = false;
            moto = null;
            // Restores keyboard walking and the arm and knife meshes that were hidden on mounting.
            fpsController.DisableKeyboard = false;
            armsNode.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
            armsNode.GetComponentInChildren<Knife>().gameObject.GetComponent<MeshRenderer>().enabled = true;


            return;
        }
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit))
        {
            if (hit.distance < 2)
            {
                var seat = hit.collider.gameObject.GetComponentInChildren<VehicleSeat>();
                if (seat != null)
                {
                    parentVehicleSeatObject = seat.gameObject;
                    // MotoMovement is expected on the seat's grandparent object.
                    moto = seat.gameObject.transform.parent.parent.gameObject.GetComponent<MotoMovement>();
                    moto.ControlEnabled = true;
                    transform.parent = parentVehicleSeatObject.transform;
                    transform.localPosition = new Vector3();
                    fpsController.DisableKeyboard = true;
                    // Faces along the bike's local negative Y axis, which MotoMovement moves the
                    // bike along.
                    transform.rotation = Quaternion.LookRotation(moto.transform.TransformDirection(new Vector3(0, -1, 0)));
                    fpsController.MouseLook.RotationY = transform.rotation.eulerAngles.y;
                    armsNode.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                    armsNode.GetComponentInChildren<Knife>().gameObject.GetComponent<MeshRenderer>().enabled = false;

                }
            }
        }



    }
}

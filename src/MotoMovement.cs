/*
 * Drives a motorcycle from the Horizontal and Vertical axes while ControlEnabled is set, using a
 * single inertia value as speed. Inertia sets how fast the engine sound repeats and how sharply
 * the bike turns, and it decays every frame. PlayerMovement switches control on and off when the
 * player mounts or dismounts.
 */
using UnityEngine;

public class MotoMovement : MonoBehaviour {
    private bool controlEnabled;
    private Transform childMesh;
    private AudioSource audioSource;
    private float lastTimePlayedSound;

    private CharacterController characterController;

    public bool ControlEnabled {
        get { return controlEnabled; }
        // Changing the value resets inertia, so the bike starts from rest when mounted and stops
        // dead when left.
        set { if (controlEnabled != value) inertia = 0;
            controlEnabled = value;
            GetComponentInChildren<Arms>().gameObject.GetComponent<SkinnedMeshRenderer>().enabled = controlEnabled;
        }
    }

    // Use this for initialization
    void Start () {
        characterController = GetComponent<CharacterController>();
        childMesh = GetComponentInChildren<MeshRenderer>().gameObject.transform;
        audioSource = (GetComponentInChildren<MotoSound>() != null) ?  GetComponentInChildren<MotoSound>().gameObject.GetComponent<AudioSource>() : null;
    }

    private float inertia = 0;

    // Update is called once per frame
    void Update () {
        if (!ControlEnabled) return;


        // The engine sound is retriggered at a speed-dependent interval, for example inertia 8
        // gives 0.8 / 8 = 0.1 seconds between plays.
        float soundTreshold;
        if (inertia == 0) soundTreshold = 0.2f;
        else if (inertia < 5) soundTreshold = 0.1f;
        else if (inertia < 10) soundTreshold = 0.8f/inertia;
        else if (inertia < 15) soundTreshold = 0.9f / inertia;
        else soundTreshold = 1.1f / inertia;
        if (Time.time - lastTimePlayedSound > soundTreshold) {
            if (audioSource != null) audioSource.Play();
            lastTimePlayedSound = Time.time;
        }

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        // Turn rate is 20 / inertia, capped at 2 and zero when stationary; inertia 5 gives 4,
        // capped to 2, and inertia 20 gives 1.
        float turnMult = 1 / ((inertia != 0) ? inertia / 20 : 1);
        if (turnMult > 2) turnMult = 2;
        if (inertia == 0) turnMult = 0;

        transform.Rotate(0, 0, h * 50 * turnMult * Time.deltaTime);
        float baseRotY = childMesh.localRotation.eulerAngles.y;

        if (turnMult != 0) {
            if (Mathf.Abs(h) > 0.2) {
                if (baseRotY < 45 || baseRotY > 315)
                { 
                    childMesh.Rotate(0, h * 50 * v * Time.deltaTime, 0, Space.Self);
       
                }
            } else
            {
                if (Mathf.Abs(0 - baseRotY) > 2) childMesh.Rotate(0, ((baseRotY < 270) ? -1 : 1)*50*Time.deltaTime, 0, Space.Self);
            }

        }

        // Reverse input while stationary is ignored, so the bike never moves backward.
        if (inertia == 0 && v < 0)  {

        } else  {
            inertia += v * 20 * Time.deltaTime;
            float maxInertia = 20;
            if (inertia > maxInertia) inertia = maxInertia;
            // The bike's local negative Y axis is its forward direction.
            characterController.SimpleMove(transform.TransformDirection(new Vector3(0, -1, 0))*inertia);
        }
        // Drag of 10 per second, so holding full forward nets +10 per second, up to the cap of 20.
        inertia -= 10*Time.deltaTime;
        if (inertia < 0) inertia = 0;


       
    }
}

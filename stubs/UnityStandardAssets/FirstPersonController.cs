// Stand-in for the standard first-person controller: turns the player with the mouse and walks it with the keys.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson;

public class MouseLook {
    // The player's yaw, in degrees.
    public float RotationY;
}

public class FirstPersonController : MonoBehaviour {
    public MouseLook MouseLook;
    public bool DisableKeyboard;
    private const float walkSpeed = 5;
    private CharacterController characterController;

    void Start() {
        characterController = GetComponent<CharacterController>();
        MouseLook = new MouseLook { RotationY = transform.rotation.eulerAngles.y };
    }

    void Update() {
        MouseLook.RotationY += Input.GetAxis("Mouse X");
        transform.rotation = Quaternion.Euler(0, MouseLook.RotationY, 0);
        if (DisableKeyboard) return;
        var move = transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")));
        characterController.SimpleMove(move * walkSpeed);
    }
}

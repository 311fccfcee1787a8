/*
 * Moves a CharacterController from keyboard input, with sprinting, jumping and gravity, and turns
 * the body by mouse X and the camera by mouse Y. Start finds or creates the ground-check point and
 * the camera, picks the audio sources by component order, and locks the cursor. Each Update first
 * tests grounding with a sphere at groundCheck; that result gates the sprint speed, the jump, the
 * footstep audio and the reset of the fall speed.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{
    public Transform groundCheck;
    public LayerMask groundMask;
    public Transform cameraTransform;
    public ParticleSystem muzzleFlash;
    public GameObject impactEffectPrefab;

    [Header("Movement")]
    public float walkSpeed = 6f;
    public float sprintSpeed = 10f;
    public float gravity = -19.62f;
    public float jumpHeight = 1.5f;
    public float groundDistance = 0.4f;
    public float mouseSensitivity = 100f;

    public AudioClip shootSoundClip;
    private AudioSource shootingAudioSource;
    public AudioSource stepsAudioSource;

    private CharacterController controller;
    private Vector3 velocity;
    private bool isGrounded;
    private float xRotation = 0f;

    private float nextTimeToFire = 0f;
    public float shootRange = 100f;
    public float shootDamage = 10f;
    public float fireRate = 0.25f;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        if (groundCheck == null)
        {
            Transform existingCheck = transform.Find("GroundCheck");
            if (existingCheck != null)
            {
                groundCheck = existingCheck;
                Debug.Log("GroundCheck nalezen jako existující podřízený objekt.");
            }
            else
            {
                GameObject checkObj = new GameObject("GroundCheck");
                checkObj.transform.SetParent(transform);
                // The offset is relative to the transform and ignores controller.center. Example:
                // with height 2 and radius 0.5 it is -1 + 0.5 - 0.1 = -0.6, which is 0.4 above the
                // capsule's base, so a groundDistance of 0.4 just reaches the base.
                float yOffset = -controller.height / 2f + controller.radius - 0.1f;
                checkObj.transform.localPosition = new Vector3(0, yOffset, 0);
                groundCheck = checkObj.transform;
                Debug.LogWarning($"GroundCheck nebyl nastaven v Inspector, byl vytvořen automaticky na pozici Y={yOffset}. Nezapomeňte nastavit groundMask!");
            }
        }
        if (cameraTransform == null)
        {
            Camera childCamera = GetComponentInChildren<Camera>();
            if (childCamera != null)
            {
                cameraTransform = childCamera.transform;
                Debug.Log("Camera Transform nalezen automaticky.");
            }
            else
            {
                Debug.LogError("Kamera nebyla nalezena jako podřízený objekt Player a není přiřazena v Inspector!");
            }
        }
        // The first AudioSource on the object is taken for shooting; the second is used for steps
        // only when none was assigned in the Inspector.
        AudioSource[] audioSources = GetComponents<AudioSource>();
        if (audioSources.Length >= 1)
        {
            shootingAudioSource = audioSources[0];
            Debug.Log("Shooting Audio Source přiřazena (první nalezená).");
        }
        else
        {
            Debug.LogError("Na hráči chybí alespoň jedna komponenta AudioSource pro střelbu!");
        }
        if (stepsAudioSource == null)
        {
            if (audioSources.Length >= 2)
            {
                stepsAudioSource = audioSources[1];
                Debug.Log("Steps Audio Source přiřazena automaticky (druhá nalezená).");
            }
            else
            {
                Debug.LogWarning("Steps Audio Source nebyla přiřazena v Inspector a nebyla nalezena druhá AudioSource.");
            }
        }
        else
        {
            Debug.Log("Steps Audio Source byla přiřazena v Inspector.");
        }
        if (stepsAudioSource != null && stepsAudioSource.clip == null)
        {
            Debug.LogWarning("Steps Audio Source nemá přiřazený AudioClip!");
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);
        if (isGrounded && velocity.y < 0)
        {
            // A small negative value instead of zero keeps pressing the controller onto the
            // ground, and it stops the fall speed from growing while the player stands.
            velocity.y = -2f;
        }
        float horizontalInput = Input.GetAxis("Horizontal");
        float verticalInput = Input.GetAxis("Vertical");
        Vector3 move = transform.right * horizontalInput + transform.forward * verticalInput;
        // Full diagonal input gives a magnitude of about 1.41, so normalising keeps diagonal
        // movement from being faster; smaller analog values are left as they are.
        if (move.magnitude > 1f)
        {
            move.Normalize();
        }
        // Sprint applies only on the ground, so holding Shift in the air keeps walkSpeed.
        float currentSpeed = Input.GetKey(KeyCode.LeftShift) && isGrounded ? sprintSpeed : walkSpeed;

        if (stepsAudioSource != null)
        {
            // The 0.1 threshold ignores the small leftover axis values that GetAxis smoothing
            // produces after a key is released.
            bool shouldPlaySteps = isGrounded && move.magnitude > 0.1f;
            if (shouldPlaySteps && !stepsAudioSource.isPlaying)
            {
                stepsAudioSource.Play();
            }
            else if (!shouldPlaySteps && stepsAudioSource.isPlaying)
            {
                stepsAudioSource.Stop();
            }
        }

        controller.Move(move * currentSpeed * Time.deltaTime);
        if (Input.GetButtonDown("Jump") && isGrounded)
        {
            // Uses v = sqrt(2gh): with jumpHeight 1.5 and gravity -19.62 this is sqrt(58.86),
            // about 7.67 upward, which gravity cancels at a height of 1.5.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }

        if (cameraTransform != null)
        {
            float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

            // Yaw turns the whole body, so the movement axes follow it; pitch turns only the
            // camera and is clamped to ±90 degrees so the view cannot flip over.
            transform.Rotate(Vector3.up * mouseX);

            xRotation -= mouseY;
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);

            cameraTransform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        }
        // Gravity accumulates into velocity.y each frame and is applied in a second Move, separate
        // from the horizontal one.
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
    }

    void OnDrawGizmosSelected()
    {
        if (groundCheck != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
        }
    }
}

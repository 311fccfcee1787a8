using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FighterJetController : MonoBehaviour
{
    [Header("Flight Parameters")]
    public float engineForce = 50f;
    public float liftForceMultiplier = 0.1f;
    public float pitchTorque = 40f;
    public float yawTorque = 30f;
    public float rollTorque = 60f;
    public float maxSpeed = 150f;
    public float maxLiftVelocity = 100f;

    [Header("Control & State")]
    public bool isPlayerInside = false;
    public KeyCode interactKey = KeyCode.E;
    public Transform thirdPersonCamTarget;
    public Transform exitPoint;

    [Header("Audio")]
    public AudioClip engineSound;
    public float minEnginePitch = 0.5f;
    public float maxEnginePitch = 1.5f;
    public float pitchChangeSpeed = 0.5f;

    private Rigidbody rb;
    private AudioSource engineAudioSource;
    private GameObject playerObject;
    private Camera mainCamera;
    private Transform cameraHolder;

    // Vstupy
    private float throttleInput;
    private float pitchInput;
    private float yawInput;
    private float rollInput;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        engineAudioSource = GetComponent<AudioSource>();
        mainCamera = Camera.main;

        // Inicializace Audio Source pro motor
        if (engineAudioSource != null && engineSound != null)
        {
            engineAudioSource.clip = engineSound;
            engineAudioSource.loop = true;
            engineAudioSource.pitch = minEnginePitch;
            // engineAudioSource se přehrává jen při plynu
        }
    }

    void Update()
    {
        if (!isPlayerInside)
        {
            // Zastaví zvuk, pokud je jet opuštěn
            if (engineAudioSource != null && engineAudioSource.isPlaying)
            {
                engineAudioSource.Stop();
            }
            return;
        }

        // RŮZNÉ OVLÁDÁNÍ (WSAD)
        throttleInput = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.LeftShift) ? 1f :
                       Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.LeftControl) ? -0.2f : 0f;

        pitchInput = Input.GetAxis("Vertical");
        yawInput = Input.GetAxis("Horizontal");
        // Needs a "Roll" axis defined in the Input Manager, otherwise GetAxis throws.
        rollInput = Input.GetAxis("Roll");

        // Pressing the interact key only leaves the jet here; entering goes through
        // PlayerInteraction.
        if (Input.GetKeyDown(interactKey))
        {
            ExitJet();
        }

        // Logika motorového zvuku
        UpdateEngineSound();
    }

    void FixedUpdate()
    {
        if (!isPlayerInside || rb == null) return;

        // 1. Aerodynamické síly (Trust, Lift)
        rb.AddRelativeForce(Vector3.forward * throttleInput * engineForce, ForceMode.Force);

        // Lift grows with forward speed only and is capped at maxLiftVelocity; at 50 m/s with the
        // default 100 the factor is 0.5, and flying backward gives zero.
        float speedFactor = Mathf.Clamp01(Vector3.Dot(rb.linearVelocity, transform.forward) / maxLiftVelocity);
        // At full speed, lift equals liftForceMultiplier times the weight; the default 0.1 offsets
        // a tenth of gravity.
        float lift = liftForceMultiplier * speedFactor * rb.mass * -Physics.gravity.y;
        rb.AddRelativeForce(Vector3.up * lift, ForceMode.Force);

        // 2. Rotační síly (Pitch, Yaw, Roll)
        rb.AddRelativeTorque(Vector3.right * pitchInput * pitchTorque, ForceMode.Force);
        rb.AddRelativeTorque(Vector3.up * yawInput * yawTorque, ForceMode.Force);
        // Roll input is negated so that a positive axis value rolls to the right around the
        // forward axis.
        rb.AddRelativeTorque(Vector3.forward * -rollInput * rollTorque, ForceMode.Force);
    }

    // Metoda pro přehrávání motorového zvuku
    void UpdateEngineSound()
    {
        // The sound starts only on positive throttle; once it is playing, it is not stopped when
        // the throttle is released, only on exit.
        if (engineAudioSource == null || !engineAudioSource.clip) return;

        // Spustí zvuk při plynu
        if (throttleInput > 0 && !engineAudioSource.isPlaying && isPlayerInside)
        {
            engineAudioSource.Play();
        }

        if (engineAudioSource.isPlaying)
        {
            // Změna pitchu na základě rychlosti (v_m/s / maxLiftVelocity)
            float targetPitch = minEnginePitch + (maxEnginePitch - minEnginePitch) * Mathf.Clamp01(rb.linearVelocity.magnitude / maxLiftVelocity);
            // Smooths the pitch toward its target; with pitchChangeSpeed 0.5 it closes about half
            // of the gap per second at most.
            engineAudioSource.pitch = Mathf.Lerp(engineAudioSource.pitch, targetPitch, Time.deltaTime * pitchChangeSpeed);
        }
    }

    public void EnterJet(GameObject player)
    {
        if (isPlayerInside) return;

        Debug.Log("Hráč nasedá do stíhačky.");
        isPlayerInside = true;
        playerObject = player;

        // The player object is hidden rather than moved, and it is reactivated and placed again in
        // ExitJet.
        playerObject.SetActive(false);
        rb.isKinematic = false;

        if (mainCamera != null && thirdPersonCamTarget != null)
        {
            cameraHolder = mainCamera.transform.parent;
            mainCamera.transform.SetParent(thirdPersonCamTarget);
            mainCamera.transform.localPosition = Vector3.zero;
            mainCamera.transform.localRotation = Quaternion.identity;
        }
    }

    void ExitJet()
    {
        // Exit is silently refused without an exitPoint, which leaves the player inside the jet.
        if (!isPlayerInside || playerObject == null || exitPoint == null) return;

        Debug.Log("Hráč vysedá ze stíhačky.");

        // 1. Určení výstupní pozice na zemi
        Vector3 exitPosition = exitPoint.position;

        // Raycast k zajištění, že hráč je na zemi, nikoliv pod ní.
        RaycastHit hit;
        // Raycast se spouští od výstupního bodu směrem dolů, s mírnou rezervou.
        if (Physics.Raycast(exitPosition, Vector3.down, out hit, 5f))
        {
            // Umístění o 10 cm nad bod nárazu, což zaručí, že pata hráče bude na zemi (za předpokladu, že pivot je u paty).
            exitPosition = hit.point + Vector3.up * 0.1f;
        }
        else
        {
            // Pokud nezasáhne zem, umístíme hráče 2 m vpravo od stíhačky.
            Debug.LogWarning("Není zem pod výstupním bodem!");
            exitPosition = transform.position + transform.right * 2f;
        }

        // 2. Nastavení pozice hráče
        playerObject.transform.position = exitPosition;

        // Koriguje rotaci hráče tak, aby byl zarovnán s trupem stíhačky, jen ve vodorovné rovině
        Vector3 exitForward = transform.forward;
        exitForward.y = 0;
        playerObject.transform.rotation = Quaternion.LookRotation(exitForward, Vector3.up);

        // 3. Aktivace hráče
        playerObject.SetActive(true);

        // 4. Opětovné namíření kamery na hráče
        if (mainCamera != null)
        {
            // Držák kamery je rodič kamery na hráči, zapamatovaný při nástupu
            if (cameraHolder != null)
            {
                mainCamera.transform.SetParent(cameraHolder);
                mainCamera.transform.localPosition = new Vector3(0, 0.6f, 0); // standardní výška kamery
                mainCamera.transform.localRotation = Quaternion.identity;
            }
             else
            {
                mainCamera.transform.SetParent(null); // Bez držáku se kamera odpojí
                Debug.LogWarning("Nenalezen dráček kamery na hráči, kamera byla odpojena.");
            }
        }

        // 5. Vypnutí stíhačky (reset stavu)
        isPlayerInside = false;
        playerObject = null; // Odstraníme referenci na hráče
        // Zeroing the velocity stops the abandoned jet from drifting; FixedUpdate applies no more
        // forces once isPlayerInside is false.
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        // Zastaví zvuk motoru po výstupu hráče
        if (engineAudioSource != null)
        {
            engineAudioSource.Stop();
        }
    }

    // POUŽITÍ MECHANISMU INTERAKCE HRÁČE:
    void OnTriggerEnter(Collider other)
    {
        // Range changes are ignored while the jet is occupied, because the player object is then
        // inactive.
        if (!isPlayerInside && other.CompareTag("Player"))
        {
            PlayerInteraction playerInteraction = other.GetComponent<PlayerInteraction>();
            if (playerInteraction != null)
            {
                playerInteraction.SetJetInRange(this);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!isPlayerInside && other.CompareTag("Player"))
        {
            PlayerInteraction playerInteraction = other.GetComponent<PlayerInteraction>();
            if (playerInteraction != null)
            {
                playerInteraction.ClearJetInRange(this);
            }
        }
    }
}

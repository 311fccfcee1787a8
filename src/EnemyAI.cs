/*
 * Drives an enemy on the NavMesh through three behaviours, chosen anew each frame in Update:
 * patrolling a looped waypoint list, chasing the player, and standing still to shoot once the
 * player is visible within attackRadius. Visibility is a distance check plus an obstacleLayer
 * raycast from shootOrigin. ReactToHit retargets the attacker and starts an alert timer, during
 * which distance is ignored. The attack cooldown, waypoint wait and alert timers all count down in
 * Update, and the helpers share the agent's isStopped flag and speed. TriggerDeath sets isDead and
 * disables the agent, the collider and this script, which ends all of it.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Target))]
public class EnemyAI : MonoBehaviour
{
    [Header("Detection & Attack")]
    public float lookRadius = 15f;
    /// <summary>
    /// A visible player within this distance is shot at rather than chased, and the shot itself
    /// reaches 1.1 times this far.
    /// </summary>
    public float attackRadius = 8f;
    public LayerMask playerLayer;
    /// <summary>
    /// Layers that block line of sight in CheckPlayerVisibility and can absorb a shot in
    /// PerformAttack.
    /// </summary>
    public LayerMask obstacleLayer;
    public Transform shootOrigin;
    public float rotationSpeed = 5f;
    public float timeBetweenAttacks = 1.5f;
    public int attackDamage = 5;

    [Header("Movement & Patrolling")]
    public Transform[] waypoints;
    public float patrolSpeed = 2f;
    public float chaseSpeed = 4f;
    public float waypointWaitTime = 2f;

    [Header("Alert State")]
    public float alertDuration = 5f;

    [Header("Audio & Effects")]
    public AudioClip enemyShootSound;
    private AudioSource audioSource;

    private Transform player;
    private NavMeshAgent agent;
    private Animator animator;
    private Target targetHealth;
    /// <summary>
    /// A value of -1 means no waypoint has been chosen yet, so the first GoToNextWaypoint computes
    /// (-1 + 1) % length and selects index 0.
    /// </summary>
    private int currentWaypointIndex = -1;
    /// <summary>
    /// Decreases every frame in any state and may go negative; because it starts at 0, the first
    /// attack fires immediately.
    /// </summary>
    private float attackCooldown;
    private bool isDead = false;
    private float waitTimer;
    private bool waitingAtWaypoint = false;
    private bool isAlertedByHit = false;
    private float alertTimer;

    void Start()
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            player = playerObj.transform;
        }
        else
        {
            Debug.LogError("Hráč s tagem 'Player' nebyl nalezen! AI se vypíná.");
            // The method returns before agent and the other components are fetched, and Update
            // does not run while the script is disabled.
            this.enabled = false;
            return;
        }

        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        targetHealth = GetComponent<Target>();

        if (agent == null) { Debug.LogError("NavMeshAgent chybí na " + gameObject.name); }
        if (animator == null) { Debug.LogError("Animator chybí na " + gameObject.name); }
        if (targetHealth == null) { Debug.LogError("Target skript chybí na " + gameObject.name); }
        if (shootOrigin == null)
        {
            Transform shootPointChild = transform.Find("ShootPoint");
            if (shootPointChild != null)
            {
                shootOrigin = shootPointChild;
            }
            else
            {
                shootOrigin = transform;
                Debug.LogWarning("ShootOrigin není nastaven pro " + gameObject.name + " a ShootPoint nebyl nalezen. Použije se transform.position.");
            }
        }

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) { Debug.LogWarning("Na nepříteli " + gameObject.name + " chybí komponenta AudioSource pro přehrávání zvuků."); }

        agent.speed = patrolSpeed;
        currentWaypointIndex = -1;
        GoToNextWaypoint();
    }

    void Update()
    {
        // A destroyed Transform compares equal to null in Unity, so losing the target halts all
        // behaviour here.
        if (isDead || player == null) return;

        if (isAlertedByHit)
        {
            alertTimer -= Time.deltaTime;
            if (alertTimer <= 0f) { isAlertedByHit = false; }
        }

        attackCooldown -= Time.deltaTime;
        if (waitingAtWaypoint) { waitTimer -= Time.deltaTime; }

        // Measured from the enemy's root, while the line-of-sight ray in CheckPlayerVisibility
        // starts at shootOrigin.
        float distanceToPlayer = Vector3.Distance(player.position, transform.position);
        bool canSeePlayer = CheckPlayerVisibility(distanceToPlayer);
        bool isAttackingNow = false;

        // Útočí, pokud vidí hráče v útočném dosahu, i po zásahu; zdálky ho po zásahu pronásleduje
        if (canSeePlayer && distanceToPlayer <= attackRadius)
        {
             agent.speed = chaseSpeed;
             // AttackPlayer leaves the agent stopped; only the chase or patrol branches clear
             // isStopped again.
             AttackPlayer();
             waitingAtWaypoint = false;
             isAttackingNow = true;
        }
        // Chytá-li hráče v dosahu pohledu, nebo je-li upozorněn
        else if (canSeePlayer || isAlertedByHit)
        {
            agent.speed = chaseSpeed;
            ChasePlayer();
            waitingAtWaypoint = false;
            isAttackingNow = false;
        }
        else
        {
            agent.speed = patrolSpeed;
            Patrol();
            isAttackingNow = false;
        }

        UpdateAnimator(isAttackingNow);
    }

    private bool CheckPlayerVisibility(float distance)
    {
         // While alerted, the lookRadius test is skipped, so a hit enemy sees the player at any
         // distance unless an obstacle blocks the ray.
         if (!isAlertedByHit && distance > lookRadius) return false;
         Vector3 directionToPlayer = (player.position - shootOrigin.position).normalized;
         float distanceToCheck = Vector3.Distance(player.position, shootOrigin.position);
         RaycastHit hit;
         // The ray ends exactly at the player and tests only obstacleLayer, so the player's own
         // collider never counts as a blocker; a clear ray means visible.
         if (Physics.Raycast(shootOrigin.position, directionToPlayer, out hit, distanceToCheck, obstacleLayer))
         {
             return false;
         }
         else
         {
             return true;
         }
     }

    void AttackPlayer()
    {
        waitingAtWaypoint = false;
        agent.isStopped = true;
        FaceTarget(player.position);

        // Example: with timeBetweenAttacks 1.5, a shot fires, the cooldown becomes 1.5 and Update
        // subtracts deltaTime from it, so the next shot comes at least 1.5 s later.
        if (attackCooldown <= 0f)
        {
            PerformAttack();
            attackCooldown = timeBetweenAttacks;
        }
    }

    void ChasePlayer()
    {
        waitingAtWaypoint = false;
        agent.isStopped = false;
        // The destination is refreshed to the player's current position on every frame this branch
        // runs.
        agent.SetDestination(player.position);
        FaceTarget(player.position);
    }

    void Patrol()
    {
        if (!waitingAtWaypoint)
        {
            // remainingDistance is only read once no path is pending, and an invalid path also
            // counts as arrival so an unreachable target does not stall patrol. After a chase the
            // destination is still the player's last position, so reaching it also starts a wait
            // before the next waypoint.
            agent.isStopped = false;
            // Agent dorazil
             if (!agent.pathPending && (agent.remainingDistance <= agent.stoppingDistance + 0.1f || agent.pathStatus == NavMeshPathStatus.PathInvalid))
             {
                 // Ujistíme se, že waypoints jsou platné
                 if (currentWaypointIndex != -1 && waypoints.Length > 0 && waypoints[currentWaypointIndex] != null)
                 {
                    // A valid current waypoint starts a wait of waypointWaitTime; Update decreases
                    // waitTimer only while waitingAtWaypoint is set.
                    waitingAtWaypoint = true;
                    waitTimer = waypointWaitTime;
                    agent.isStopped = true;
                 }
                 else
                 {
                    // Situace, kdy waypointIndex je -1 nebo null waypoint
                    GoToNextWaypoint();
                 }
             }
        }
        else
        {
            agent.isStopped = true;
            if (waitTimer <= 0f)
            {
                 waitingAtWaypoint = false;
                 GoToNextWaypoint();
            }
        }
    }

    void GoToNextWaypoint()
    {
        // waypoints must not be null here, since only an empty array is handled; with no waypoints,
        // or only unassigned ones, the enemy just stands still.
        if (waypoints.Length == 0 || System.Array.TrueForAll(waypoints, waypoint => waypoint == null))
        {
            agent.isStopped = true;
            return;
        }
        agent.isStopped = false;
        // The modulo wraps the loop: with three waypoints the index runs 0, 1, 2, 0.
        currentWaypointIndex = (currentWaypointIndex + 1) % waypoints.Length;
        if (waypoints[currentWaypointIndex] != null)
        {
            agent.SetDestination(waypoints[currentWaypointIndex].position);
        }
        else
        {
            Debug.LogError("Waypoint s indexem " + currentWaypointIndex + " je null!");
            // Skips a null entry by recursing to the next index; at least one entry is assigned, so
            // the recursion ends.
            GoToNextWaypoint();
        }
    }

    void PerformAttack()
    {
        Debug.Log(gameObject.name + " útočí!");
        FaceTarget(player.position);

        RaycastHit hit;
        // Aims half a unit above the player's pivot rather than at it.
        Vector3 aimPoint = player.position + Vector3.up * 0.5f;
        Vector3 directionToPlayer = (aimPoint - shootOrigin.position).normalized;

        if (audioSource != null && enemyShootSound != null)
        {
            audioSource.PlayOneShot(enemyShootSound);
        }
        else if (audioSource != null && enemyShootSound == null)
        {
            Debug.LogWarning("EnemyShootSound není přiřazen v EnemyAI Inspector pro " + gameObject.name);
        }

        float sphereCastRadius = 0.2f;
        // A sphere of radius 0.2 is swept up to attackRadius * 1.1 (8.8 with the default 8) and
        // stops at the first collider on either mask, so an obstacle in front absorbs the shot.
        if (Physics.SphereCast(shootOrigin.position, sphereCastRadius, directionToPlayer, out hit, attackRadius * 1.1f, playerLayer | obstacleLayer))
        {
            // Turns the hit's layer index into a bit and tests it against the mask; for example,
            // layer 3 gives 1 << 3 = 8.
            if (((1 << hit.collider.gameObject.layer) & playerLayer) != 0)
            {
                Debug.Log(gameObject.name + " zasáhl hráče: " + hit.transform.name);
                PlayerHealth playerHealth = hit.transform.GetComponent<PlayerHealth>();
                if (playerHealth != null)
                {
                    playerHealth.TakeDamage(attackDamage);
                }
                else
                {
                     Debug.LogError("Nepřítel zasáhl objekt na vrstvě hráče, ale ten nemá PlayerHealth skript!");
                }
            }
        }
    }

    void FaceTarget(Vector3 targetPosition)
    {
         Vector3 lookDirection = (targetPosition - transform.position).normalized;
         // Zeroing y keeps the turn to the horizontal plane. The zero check skips LookRotation
         // when the target is straight above, straight below or at the same point.
         lookDirection.y = 0;
         if (lookDirection != Vector3.zero)
         {
             // The Slerp factor is deltaTime * rotationSpeed; at 60 fps and speed 5 it is about
             // 0.083, closing roughly 8% of the remaining angle per frame, so the turn eases out.
             Quaternion lookRotation = Quaternion.LookRotation(lookDirection);
             // Použit Slerp pro plynulé otáčení
             transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
         }
     }

    void UpdateAnimator(bool isAttacking)
    {
         if (animator == null) return;
         // Normalizovaná hodnota rychlosti pro animátor (0 až 1)
         float speed = agent.velocity.magnitude / chaseSpeed;
         // Example: moving at patrolSpeed 2 with chaseSpeed 4 gives 0.5, and full chase speed
         // gives 1.
         speed = Mathf.Clamp01(speed);
         animator.SetFloat("Speed", speed);
         animator.SetBool("IsShooting", isAttacking);
     }

    public void ReactToHit(Transform attacker)
    {
         if (isDead) return;
         player = attacker; // Nastaví, kdo ho zasáhl
         // Makes Update chase for alertDuration seconds even without sight, and makes
         // CheckPlayerVisibility ignore lookRadius for that time.
         isAlertedByHit = true;
         alertTimer = alertDuration;
         waitingAtWaypoint = false; // Přeruší čekání na waypointu
         agent.speed = chaseSpeed; // Nastaví rychlost pro pronásledování
         FaceTarget(player.position); // Otáči se k útočníkovi
     }

    public void TriggerDeath()
    {
        if (isDead) return; // Zabrání vícenásobnému spuštění smrti

        isDead = true;
        Debug.Log(gameObject.name + " AI: Spouštím smrt.");

        animator.SetTrigger("Die"); // Spustí animaci smrti

        // Vypne NavMeshAgent a Collider, aby AI netvořilo další logiku
        agent.enabled = false;
        GetComponent<Collider>().enabled = false;

        // Vypne tento skript EnemyAI, protože AI logika je u konce
        this.enabled = false;
    }

    void OnDrawGizmosSelected()
    {
        if (agent != null && agent.hasPath && !isDead) // Kresli jen cestu, pokud není mrtvý
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position, agent.destination);
        }
        if (waypoints != null && waypoints.Length > 0)
        {
            Gizmos.color = Color.blue;
            foreach(Transform wp in waypoints)
            {
                if (wp != null) Gizmos.DrawWireSphere(wp.position, 0.3f);
            }
        }
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, lookRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRadius);

        if (player != null && shootOrigin != null && !isDead)
        {
            Vector3 origin = shootOrigin.position;
            Vector3 target = player.position;
            Vector3 direction = (target - origin).normalized;
            float distToPlayer = Vector3.Distance(target, origin);

            RaycastHit hit;
            // Mirrors the line-of-sight test in the editor: a magenta line up to the blocking
            // point, a green line when the ray is clear and the player is within lookRadius of
            // shootOrigin or an alert is running, and no line otherwise.
            if (Physics.Raycast(origin, direction, out hit, distToPlayer, obstacleLayer))
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(origin, hit.point);
            }
            else if (distToPlayer <= lookRadius || isAlertedByHit)
            {
                 Gizmos.color = Color.green;
                 Gizmos.DrawLine(origin, target);
            }
        }
    }
}

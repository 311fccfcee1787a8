/*
 * Gives an object health that starts at maxHealth. TakeDamage subtracts the amount and, if an
 * EnemyAI sits on the same object, makes it react toward the object tagged Player. When health
 * drops to zero or below, Die runs the enemy's death routine and destroys the object five seconds
 * later. If there is no EnemyAI, the object is destroyed at once. When the object is selected in
 * the editor, a gizmo draws its health bar.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public float maxHealth = 50f;
    private float currentHealth;
    private EnemyAI enemyAI;

    void Start()
    {
        currentHealth = maxHealth;
        enemyAI = GetComponent<EnemyAI>();

        if (enemyAI == null)
        {
            Debug.LogWarning("Target skript nenalezl EnemyAI komponentu na " + gameObject.name);
        }
    }

    public void TakeDamage(float amount)
    {
        // Health isn't clamped and may go negative, so this guard stops repeat deaths. Damage that
        // arrives before Start has set health is also ignored.
        if (currentHealth <= 0) return;

        currentHealth -= amount;
        Debug.Log(transform.name + " dostal zásah! Zbývá zdraví: " + currentHealth);

        if (enemyAI != null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                enemyAI.ReactToHit(player.transform);
            }
        }

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    void Die()
    {
        Debug.Log(transform.name + " byl zničen!");

        EnemyAI enemyScript = GetComponent<EnemyAI>();
        if (enemyScript != null)
        {
            enemyScript.TriggerDeath();
        }
        else
        {
            Debug.LogWarning("EnemyAI skript nenalezen na " + gameObject.name + ". Objekt bude zničen okamžitě.");
            Destroy(gameObject);
            return;
        }

        // After TriggerDeath, the object stays in the scene for 5 seconds before it is destroyed.
        Destroy(gameObject, 5f);
    }

    void OnDrawGizmosSelected()
    {
        if (currentHealth > 0 && currentHealth <= maxHealth)
        {
            float healthRatio = currentHealth / maxHealth;
            // The bar sits 0.2 above the collider's full height, or 1.2 above the pivot when the
            // object has no collider.
            Vector3 pos = transform.position + Vector3.up * (GetComponent<Collider>() != null ? GetComponent<Collider>().bounds.extents.y * 2f + 0.2f : 1.2f);
            float barLength = 1.0f;

            Gizmos.color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
            Gizmos.DrawCube(pos, new Vector3(barLength, 0.1f, 0.01f));

            Gizmos.color = Color.green;
            float currentHealthLength = barLength * healthRatio;
            // Shifting left by half the missing length keeps the green bar's left edge on the grey
            // bar's edge. At a ratio of 0.6, the green bar is 0.6 long and is moved 0.2 to the
            // left.
            Gizmos.DrawCube(pos - Vector3.right * (barLength - currentHealthLength) / 2f, new Vector3(currentHealthLength, 0.1f, 0.01f));
        }
    }
}

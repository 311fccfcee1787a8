/*
 * Tracks the player's health, shows it on a slider as a fraction of maxHealth and flashes a damage
 * overlay that fades out each frame. TakeDamage and Heal both clamp health to the range 0 to
 * maxHealth and refresh the slider. Reaching zero calls Die once, guarded by isDead. Die hands off
 * to the UIManager's game-over screen when one is assigned. Otherwise it disables the player's
 * movement, weapon and character controller and frees the cursor itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerHealth : MonoBehaviour
{
    public float maxHealth = 100f;
    private float currentHealth;
    public Slider healthSlider;
    public Image damageOverlay;
    public float overlayFadeSpeed = 2f;
    private bool isDead = false;
    private PlayerMovement playerMovement;
    public UIManager uiManager;

    void Start()
    {
        currentHealth = maxHealth;
        playerMovement = GetComponent<PlayerMovement>();
        UpdateHealthUI();
        if (damageOverlay != null)
        {
            // Only the alpha is zeroed and the overlay's tint is kept, so it stays invisible until
            // the first hit.
            damageOverlay.color = new Color(damageOverlay.color.r, damageOverlay.color.g, damageOverlay.color.b, 0);
        }
        else
        {
            Debug.LogWarning("Damage Overlay není přiřazen v PlayerHealth.");
        }
    }

    void Update()
    {
        if (damageOverlay != null && damageOverlay.color.a > 0)
        {
            float newAlpha = damageOverlay.color.a;
            // The fade is scaled by frame time: with overlayFadeSpeed 2, an alpha of 0.5 reaches
            // zero in about 0.25 s. The last step may leave alpha slightly below zero, which ends
            // the fade because the check needs a > 0.
            newAlpha -= overlayFadeSpeed * Time.deltaTime;
            damageOverlay.color = new Color(damageOverlay.color.r, damageOverlay.color.g, damageOverlay.color.b, newAlpha);
        }
    }

    public void TakeDamage(float amount)
    {
        // Hits after death are ignored, so neither the overlay flash nor Die repeats.
        if (isDead) return;

        currentHealth -= amount;
        // The clamp keeps health between 0 and maxHealth, so a negative amount heals but never
        // goes past the maximum.
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
        Debug.Log("Hráč zasažen! Zbývá zdraví: " + currentHealth);
        UpdateHealthUI();

        if (damageOverlay != null)
        {
            // Each hit sets the overlay's alpha to 0.5, and Update then fades it back down.
            damageOverlay.color = new Color(damageOverlay.color.r, damageOverlay.color.g, damageOverlay.color.b, 0.5f);
        }

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    private void UpdateHealthUI()
    {
        if (healthSlider != null)
        {
            // This writes the fraction of maxHealth, so 75 of 100 gives 0.75. A full bar at full
            // health therefore needs the slider's range to be 0 to 1.
            healthSlider.value = currentHealth / maxHealth;
        }
        else
        {
            Debug.LogWarning("Health Slider není přiřazen v PlayerHealth.");
        }
    }

    public bool Heal(float amount)
    {
        // Nothing changes when the player is dead or already at full health, and false tells the
        // caller the heal was not used.
        if (isDead || currentHealth >= maxHealth) return false;

        currentHealth += amount;
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
        Debug.Log("Hráč vyléčen. Aktuální zdraví: " + currentHealth);
        UpdateHealthUI();
        return true;
    }

    private void Die()
    {
        if (isDead) return;
        isDead = true;
        Debug.LogError("HRÁČ ZEMŘEL!");

        if (uiManager != null)
        {
            uiManager.ShowGameOverScreen();
        }
        else
        {
            Debug.LogError("UIManager není přiřazen v PlayerHealth! Nelze zobrazit Game Over screen.");
            // With no UIManager assigned, the player is stopped here directly, because no
            // game-over flow will do it.
            if (playerMovement != null) playerMovement.enabled = false;
            var weaponController = GetComponent<WeaponController>();
            if (weaponController != null) weaponController.enabled = false;
            var characterController = GetComponent<CharacterController>();
            if (characterController != null) characterController.enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}

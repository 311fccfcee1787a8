/*
 * Heals a Player-tagged collider that enters this trigger by healthAmount through its
 * PlayerHealth, plays the pickup sound and destroys the kit. This happens only when Heal reports
 * success; otherwise the kit stays for a later visit.
 */
using UnityEngine;

public class Medkit : MonoBehaviour
{
    public float healthAmount = 20f;
    public AudioClip pickupSound;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Debug.Log("Hráč vstoupil do triggeru lékárničky.");
            PlayerHealth playerHealth = other.GetComponent<PlayerHealth>();

             if (playerHealth != null)
             {
                 if (playerHealth.Heal(healthAmount))
                 {
                     Debug.Log("Hráč se vyléčil o " + healthAmount);
                     if (pickupSound != null)
                     {
                         // PlayClipAtPoint plays from a temporary source at this point, so the
                         // sound survives the Destroy on the next line.
                         AudioSource.PlayClipAtPoint(pickupSound, transform.position);
                     }
                     Destroy(gameObject);
                 }
                 else
                 {
                     Debug.Log("Hráč má plné zdraví, lékárničku nelze sebrat.");
                 }
             }
             else
             {
                 Debug.LogError("Objekt s tagem 'Player' nemá komponentu PlayerHealth!");
             }
        }
    }
}

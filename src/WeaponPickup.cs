using UnityEngine;

[RequireComponent(typeof(Collider))] // Zajistí, že u pickupu bude collider pro detekci triggeru
public class WeaponPickup : MonoBehaviour
{
    public WeaponData weaponData;

    private Collider pickupCollider;

    void Start()
    {
        pickupCollider = GetComponent<Collider>();
        // Zajišťujeme, že collider je správně nastaven jako trigger
         if(!pickupCollider.isTrigger) {
            Debug.LogWarning("Collider na WeaponPickup '" + (weaponData != null ? weaponData.name : gameObject.name) + "' není nastaven jako Trigger! Nastavuji automaticky.");
            pickupCollider.isTrigger = true;
         }

        if (weaponData == null)
        {
             Debug.LogError("WeaponData není přiřazeno k pickupu: " + gameObject.name);
             // A deactivated pickup receives no trigger events, so it cannot be collected.
             gameObject.SetActive(false); // Vypni pickup, pokud chybí data
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (weaponData == null) return; // Pokud není zbraň nastavena, nic neděláme

        if (other.CompareTag("Player")) // DŮLEŽITÉ: Ujisti se, že tvůj Player objekt má tag "Player"!
        {
            Debug.Log($"Player vstoupil do triggeru pickupu: {weaponData.name}");
            // The controller is looked up on the object owning the entering collider, so it must
            // sit on the same object as the tagged collider.
            WeaponController weaponController = other.GetComponent<WeaponController>();
            // autoEquip switches to the new weapon at once if it is in weaponSwitchOrder. A false
            // result leaves this pickup in place.
            if (weaponController != null)
            {
                 // Zkus sebrat zbraň. AcquireWeapon vrací true, pokud uspěje a false, pokud hráč už zbraň má.
                 if (weaponController.AcquireWeapon(weaponData, true))
                 {
                    // Zbraň byla úspěšně sebrána -> zničíme pickup objekt
                    Destroy(gameObject);
                 } else {
                      // Hráč už zbraň má, nebo sebrání selhalo z jiného důvodu
                      Debug.Log($"Pickup {weaponData.name} nebyl sebrán (hráč už má).");
                 }
            }
        }
    }
}

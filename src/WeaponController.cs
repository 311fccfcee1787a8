using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds owned weapons keyed by WeaponData.name plus the equipped one. weaponSwitchOrder maps names
/// to number keys 1 to 4 and to scroll order.
/// </summary>
public class WeaponController : MonoBehaviour
{
    [Header("Weapon Setup")]
    public List<WeaponData> startingWeapons;      // Zbraně, se kterými hráč začíná
    public Transform weaponViewModelHolder;       // Místo, kde se instancují ViewModely zbraní
    public Transform cameraTransform;             // Reference na kameru hráče
    public AudioSource shootingAudioSource;       // Audio source pro zvuky střelby a sbírání
    public List<string> weaponSwitchOrder = new List<string> { "Pistol", "Shotgun", "Rifle", "PulseGun" };

    private Dictionary<string, WeaponData> availableWeapons = new Dictionary<string, WeaponData>(); // Dostupné zbraně

    private WeaponData currentWeaponData;         // Data aktuálně vybavené zbraně
    private GameObject currentWeaponViewModel;    // Instance viewModelu aktuální zbraně
    private ParticleSystem currentMuzzleFlash;     // Reference na muzzle flash aktuální zbraně
    private int currentWeaponIndex = -1;          // Index aktuální zbraně ve 'weaponSwitchOrder'
    private float nextTimeToFire = 0f;            // Time.time, kdy bude možné střílet znovu

    void Start()
    {
        // Zkus najít kameru automaticky, pokud není přiřazena
        if (cameraTransform == null)
        {
            Camera camInChildren = GetComponentInChildren<Camera>();
            if (camInChildren != null) {
                cameraTransform = camInChildren.transform;
                Debug.Log("WeaponController: Camera Transform nalezen automaticky.");
            } else {
                 Debug.LogError("WeaponController: Camera Transform nebyl nalezen ani přiřazen!");
            }
        }
        // Zkus najít AudioSource automaticky, pokud není přiřazen
         if (shootingAudioSource == null)
         {
             shootingAudioSource = GetComponent<AudioSource>();
             if (shootingAudioSource != null) {
                 Debug.Log("WeaponController: Shooting Audio Source nalezena automaticky (první komponenta).");
             } else {
                 Debug.LogError("WeaponController: Shooting Audio Source nebyla nalezena ani přiřazena!");
             }
         }


        // Začni se startovními zbraněmi
        availableWeapons.Clear();
        // Null entries are skipped, and a repeated name is rejected by AcquireWeapon, so
        // duplicates register only once.
        foreach (WeaponData data in startingWeapons)
        {
             if(data != null)
             {
                 // Získá zbraň, ale nevybavuje ji hned, aby se mohlo stanovit pořadí
                 AcquireWeapon(data, false);
             }
        }

        // Najdi první zbraň podle pořadí, kterou hráč vlastní, a vyber ji
        currentWeaponIndex = -1; // Reset indexu
        for(int i = 0; i < weaponSwitchOrder.Count; i++)
        {
             if (availableWeapons.ContainsKey(weaponSwitchOrder[i]))
             {
                 EquipWeapon(i); // Vybavení podle indexu v pořadí
                 break; // Našli jsme první dostupnou, stačí
             }
        }
        // Pokud nemá hráč žádnou ze zbraní v pořadí, zkus vybavit první najdenou prostě tak
        if(currentWeaponIndex == -1 && availableWeapons.Count > 0)
        {
            var firstWeaponData = availableWeapons.Values.First(); // Vezme první v tom pořadí, jak jsou ve slovníku
             int firstWeaponOrderIndex = weaponSwitchOrder.IndexOf(firstWeaponData.name);
             // Pokud je zbraň v našem pořadí, vybavíme na jejím indexu, jinak 0
             EquipWeapon(firstWeaponOrderIndex != -1 ? firstWeaponOrderIndex : 0, firstWeaponData);
             Debug.LogWarning("Nebylo možné vybavit startovní zbraň podle pořadí. Vybavena první dostupná: " + firstWeaponData.name);

        }
        else if (currentWeaponIndex == -1 && availableWeapons.Count == 0)
        {
             Debug.LogError("Hráč nemá žádnou platnou startovní zbraň k vybavení!");
        }
    }

    void Update()
    {
        // Switching runs before shooting, so a shot in the same frame uses the newly equipped
        // weapon, whose cooldown has just been cleared.
        HandleWeaponSwitchingInput();
        HandleShootingInput();
    }

    void HandleWeaponSwitchingInput()
    {
        // --- Scroll Wheel ---
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // A single owned weapon cannot be scrolled. SwitchWeaponScroll recounts and counts only
        // weapons in the order.
        if (scroll != 0f && availableWeapons.Count > 1)
        {
            SwitchWeaponScroll(scroll > 0f);
        }

        // --- Number Keys ---
        // Klávesa 1 -> Index 0 v weaponSwitchOrder
        if (Input.GetKeyDown(KeyCode.Alpha1) && weaponSwitchOrder.Count > 0)
        {
            // Number keys address positions in weaponSwitchOrder, not owned slots. A key does
            // nothing if the weapon at that position is not owned.
            EquipWeaponByIndexIfOwned(0);
        }
        // Klávesa 2 -> Index 1 v weaponSwitchOrder
        if (Input.GetKeyDown(KeyCode.Alpha2) && weaponSwitchOrder.Count > 1)
        {
            EquipWeaponByIndexIfOwned(1);
        }
        // Klávesa 3 -> Index 2 v weaponSwitchOrder
        if (Input.GetKeyDown(KeyCode.Alpha3) && weaponSwitchOrder.Count > 2)
        {
            EquipWeaponByIndexIfOwned(2);
        }
         // Klávesa 4 -> Index 3 v weaponSwitchOrder
        if (Input.GetKeyDown(KeyCode.Alpha4) && weaponSwitchOrder.Count > 3)
        {
            EquipWeaponByIndexIfOwned(3);
        }
        // Přepínání cykluje podle 'weaponSwitchOrder' a bere jen zbraně, které hráč vlastní.
    }

    void HandleShootingInput()
    {
        if (currentWeaponData == null) return; // Nemáme co střílet

        // Střílet povoleno? (Podle fireRate a aktuálního času)
        if (Input.GetButton("Fire1") && Time.time >= nextTimeToFire)
        {
            // Vypočítej kdy bude možné střílet znovu
             float delayBetweenShots = currentWeaponData.fireRate > 0 ? 1f / currentWeaponData.fireRate : float.MaxValue;
             // The delay is 1/fireRate seconds, so 0.25 gives 4 s and 10 gives 0.1 s. A rate of
             // zero or less puts the next shot at float.MaxValue, so no further shot fires until
             // another weapon is equipped.
             nextTimeToFire = Time.time + delayBetweenShots;

            Shoot();
        }
    }

    void SwitchWeaponScroll(bool scrollUp)
    {
        // Vytvoří seznam indexů pouze těch zbraní, které hráč vlastní a které jsou v našem pořadí
        List<int> ownedWeaponIndices = new List<int>();
        for(int i=0; i < weaponSwitchOrder.Count; i++)
        {
             if(availableWeapons.ContainsKey(weaponSwitchOrder[i]))
             {
                 ownedWeaponIndices.Add(i);
             }
        }

        // Only weapons listed in weaponSwitchOrder take part. A weapon owned outside that list is
        // never reached by scrolling.
        if (ownedWeaponIndices.Count <= 1) return; // Stačí jedna nebo žádná zbraň v našem pořadí

        // Najdi pozici AKTUÁLNÍ zbraně v seznamu VLASTNĚNÝCH zbraní v našem pořadí
        int currentIndexInOwned = ownedWeaponIndices.IndexOf(currentWeaponIndex);

         // Pokud aktuální zbraň nějak není v našem pořadí,
        // začni od první vlastněné v pořadí.
        if (currentIndexInOwned == -1) currentIndexInOwned = 0;

        int nextIndexInOwned;
        if (scrollUp)
        {
            // Scrolling up steps backwards through the order and wraps around. With owned indices
            // [0, 2, 3] and the current one at 0, up picks position 2 (index 3) and down picks
            // position 1 (index 2).
            nextIndexInOwned = (currentIndexInOwned - 1 + ownedWeaponIndices.Count) % ownedWeaponIndices.Count;
        }
        else
        {
            nextIndexInOwned = (currentIndexInOwned + 1) % ownedWeaponIndices.Count;
        }

        // Vezmi index zbraně v našem pořadí pro další zbraň v cyklu
        int nextWeaponOrderIndex = ownedWeaponIndices[nextIndexInOwned];

         // Vybav ji
         EquipWeapon(nextWeaponOrderIndex);
    }


     // Pomocná funkce pro vybavení zbraně podle indexu v našem pořadí, pokud ji hráč vlastní
     void EquipWeaponByIndexIfOwned(int index)
     {
        if (index < 0 || index >= weaponSwitchOrder.Count) return; // Neplatný index v našem pořadí

        string requiredName = weaponSwitchOrder[index];
        if (availableWeapons.ContainsKey(requiredName))
        {
            EquipWeapon(index);
        }
     }


     // Funkce pro vybavení zbraně. Lze volat podle indexu v našem pořadí nebo s konkrétními daty.
     void EquipWeapon(int index, WeaponData specificData = null)
     {
        WeaponData dataToEquip = specificData;
        if(dataToEquip == null) // Pokud nejsou dána specifická data, najdi podle indexu v pořadí
        {
            if (index < 0 || index >= weaponSwitchOrder.Count) return; // Neplatný index v našem pořadí
            string requiredName = weaponSwitchOrder[index];
            if (!availableWeapons.TryGetValue(requiredName, out dataToEquip))
            {
                 Debug.LogError($"Pokus o vybavení zbraně '{requiredName}' (index {index}), kterou hráč nevlastní nebo pro ni neexistují data!");
                 return; // Hráč tuto zbraň nevlastní
            }
        }


        // Equipping the weapon already held returns here. The view model and the cooldown stay
        // untouched.
        if (currentWeaponData == dataToEquip) return; // Zbraň je již vybavena

        Debug.Log($"Vybavuji zbraň: {dataToEquip.name} (Index: {index})");

        currentWeaponIndex = index; // Ulož si index ZBRAŇ V TOMTO CYKLU (z pořadí)
        currentWeaponData = dataToEquip; // Máme data, ale ještě ne instanci viewModelu

        // --- View Model ---
        if (currentWeaponViewModel != null)
        {
            // Destroy takes effect at the end of the frame, so the old model briefly coexists with
            // the new one.
            Destroy(currentWeaponViewModel);
        }
        // Cleared up front so a prefab without a ParticleSystem does not keep flashing the
        // previous weapon's effect.
        currentMuzzleFlash = null; // Resetuj referenci na muzzle flash

        if (currentWeaponData.weaponViewModelPrefab != null && weaponViewModelHolder != null)
        {
            currentWeaponViewModel = Instantiate(currentWeaponData.weaponViewModelPrefab, weaponViewModelHolder);
            // The local transform is reset so the model sits exactly on the holder, whatever
            // offset the prefab root has.
            currentWeaponViewModel.transform.localPosition = Vector3.zero;
            currentWeaponViewModel.transform.localRotation = Quaternion.identity;
            currentWeaponViewModel.transform.localScale = Vector3.one;

             // Najdi muzzle flash v instancovaném viewmodelu (může být v dětských objektech)
            currentMuzzleFlash = currentWeaponViewModel.GetComponentInChildren<ParticleSystem>(true); // Include inactive children
            if(currentMuzzleFlash != null && currentMuzzleFlash.main.playOnAwake) // Pokud má playOnAwake, vypneme to, abychom ji spouštěli přes Play
            {
                ParticleSystem.MainModule mainModule = currentMuzzleFlash.main;
                 mainModule.playOnAwake = false;
            }

        } else {
             if(currentWeaponData.weaponViewModelPrefab == null) Debug.LogError($"ViewModel prefab chybí v datech pro {currentWeaponData.name}!");
             if(weaponViewModelHolder == null) Debug.LogError("WeaponViewModelHolder není přiřazen v Inspector!");
        }

         // Switching clears the cooldown, so the new weapon can fire at once even if the previous
         // one was still waiting.
         nextTimeToFire = Time.time; // Reset firera pro okamžité střílení nové zbraně
     }


    void Shoot()
    {
         if (currentWeaponData == null) {
             Debug.LogError("Shoot voláno bez currentWeaponData!");
             return;
         }
         if (cameraTransform == null) {
            Debug.LogError("Shoot voláno bez cameraTransform!");
            return;
         }

        // --- Audio ---
        if (shootingAudioSource != null && currentWeaponData.shootSound != null)
        {
            shootingAudioSource.PlayOneShot(currentWeaponData.shootSound);
        }

        // --- Muzzle Flash ---
        if (currentMuzzleFlash != null)
        {
             currentMuzzleFlash.Play(); // Spustí všechny emittery partiklů na ParticleSystem objektu i jeho dětech
        }

        // --- Raycast ---
        RaycastHit hit;
        // Provedeme raycast ze středu obrazovky
        if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, currentWeaponData.range))
        {
            // --- Dealing Damage ---
            Target target = hit.transform.GetComponent<Target>();
            if (target != null)
            {
                target.TakeDamage(currentWeaponData.damage);
            }


            // --- Instantiate Impact Effect ---
             if(currentWeaponData.impactEffectPrefab != null)
             {
                 // Vypočítej rotaci efektu, aby byl natočen ve směru normály povrchu
                 Instantiate(currentWeaponData.impactEffectPrefab, hit.point, Quaternion.LookRotation(hit.normal));
             }
        }
    }

    // --- Veřejná funkce pro získání zbraně ---
     // Zavolá se z WeaponPickup skriptu
    public bool AcquireWeapon(WeaponData weaponData, bool autoEquip = true)
    {
        if (weaponData == null) {
            Debug.LogError("Pokus o přidání null WeaponData!");
            return false;
        }

        // Zkontroluj, jestli zbraň už nemá
        if (availableWeapons.ContainsKey(weaponData.name))
        {
            Debug.Log($"Hráč už vlastní zbraň {weaponData.name}.");
            return false; // Zbraň nebyla sebrána
        }

        // Přidej zbraň do dostupných
        availableWeapons.Add(weaponData.name, weaponData);
        Debug.Log("Hráč sebral zbraň: " + weaponData.name);

        // Zvuk sebrání
        if (weaponData.pickupSound != null && shootingAudioSource != null)
        {
            // Použijeme shootingAudioSource, abychom to slyšeli, pokud ho máme přiřazen
            shootingAudioSource.PlayOneShot(weaponData.pickupSound);
        }

        // Pokud je autoEquip true, rovnou ji vybav podle pořadí cyklování
        if (autoEquip)
        {
            // Najdi index v pořadí pro sebranou zbraň a vybav ji
            int pickupOrderIndex = weaponSwitchOrder.IndexOf(weaponData.name);
            // A weapon missing from weaponSwitchOrder is owned but not equipped here.
            if (pickupOrderIndex != -1)
            {
                 EquipWeapon(pickupOrderIndex);
            } else {
                 // Zbraň není v našem definovaném cyklu, ale není to problém pro sebrání,
                 // jen s ní nepůjde cyklovat.
                 Debug.LogWarning($"Sebraná zbraň {weaponData.name} není v seznamu weaponSwitchOrder! Nebude přepnuta automaticky, ale hráč ji vlastní.");
             }
        }

        return true; // Zbraň úspěšně sebrána a zaregistrována
    }
}

using UnityEngine;

[CreateAssetMenu(fileName = "NewWeaponData", menuName = "FPS/Weapon Data")]
public class WeaponData : ScriptableObject
{
    [Header("Info")]
    public string name = "New Weapon"; // Unique name for referencing

    [Header("Shooting")]
    public float damage = 10f;
    public float range = 100f;
    /// <summary>
    /// Shots per second. The delay between shots is 1/fireRate, and zero or less allows only one
    /// shot per equip.
    /// </summary>
    public float fireRate = 0.25f; // Střely za sekundu (default: 1 střela za 4 s)

    [Header("Audio")]
    public AudioClip shootSound;
    public AudioClip pickupSound;


    [Header("Visuals & Effects")]
    public GameObject weaponViewModelPrefab; // Prefab pro model zbraně v ruce
    public GameObject weaponPickupPrefab;    // Prefab pro model zbraně na zemi (pro spawnování pickupu)
    public ParticleSystem muzzleFlashPrefab; // Prefab pro záblesk z hlavně (může být součástí weaponViewModelPrefab, pak toto nech prázdné)
    public GameObject impactEffectPrefab;    // Prefab pro efekt nárazu (prach, jiskry, bullethole)
}

// The game's level, built in code from the scripts in src/ and wired as the editor would wire it.
// Art and sound are blank placeholders: named clips, and empty objects as models.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds every object of the level in code and keeps the ones that later code reads in static
/// fields. Build assigns each of these fields afresh, so they always point at the objects of the
/// latest build.
/// </summary>
public static class Level
{
    public const string SceneName = "Level";
    /// <summary>
    /// Masks are made from these numbers as 1 &lt;&lt; layer. For example, GroundLayer 8 gives the
    /// mask 256, and PlayerLayer 9 gives 512.
    /// </summary>
    public const int GroundLayer = 8, PlayerLayer = 9, EnemyLayer = 10, ObstacleLayer = 11;

    public static UIManager ui;
    public static GameObject player, jet, weaponHolder;
    public static GameObject[] panels, enemies;
    public static Slider healthSlider;
    public static Image damageOverlay;
    public static TextMeshProUGUI enemyCounter, dropdownText;
    public static DropdownSample dropdownSample;

    public static void Build()
    {
        GameObject canvas = new GameObject("Canvas");
        ui = canvas.AddComponent<UIManager>();
        GameObject gameplay = Child(canvas, "GameplayUI", Vector3.zero);
        // The order of this array matters: the indices 0 to 4 are handed to the UI manager below,
        // and the status line lists the names of the active ones in this order. Only the pause
        // menu is switched off here; the others stay active until other code changes them.
        panels = new[] { Child(canvas, "StartScreen", Vector3.zero), gameplay, Child(canvas, "PauseMenu", Vector3.zero), Child(canvas, "GameOverScreen", Vector3.zero), Child(canvas, "WinScreen", Vector3.zero) };
        panels[2].SetActive(false);
        healthSlider = Child(gameplay, "HealthSlider", Vector3.zero).AddComponent<Slider>();
        damageOverlay = Child(gameplay, "DamageOverlay", Vector3.zero).AddComponent<Image>();
        // Red with alpha 0, so the overlay starts fully transparent. The status line prints this
        // alpha.
        damageOverlay.color = new Color(1f, 0f, 0f, 0f);
        enemyCounter = Child(gameplay, "EnemyCounter", Vector3.zero).AddComponent<TextMeshProUGUI>();
        ui.startScreenPanel = panels[0];
        ui.gameplayUIPanel = gameplay;
        ui.pauseMenuPanel = panels[2];
        ui.gameOverScreenPanel = panels[3];
        ui.winScreenPanel = panels[4];
        ui.enemyCounterText = enemyCounter;
        ui.backgroundMusicSource = canvas.AddComponent<AudioSource>();
        ui.backgroundMusicSource.clip = new AudioClip("Music");
        ui.backgroundMusicSource.loop = true;

        GameObject sample = Child(canvas, "DropdownSample", Vector3.zero);
        dropdownSample = sample.AddComponent<DropdownSample>();
        dropdownText = Child(sample, "Text", Vector3.zero).AddComponent<TextMeshProUGUI>();
        // These fields are private, so they are set by reflection. The string must match the
        // field's name exactly: if GetField finds nothing, the SetValue call in Serialize fails.
        Serialize(dropdownSample, "text", dropdownText);
        Serialize(dropdownSample, "dropdownWithoutPlaceholder", Child(sample, "DropdownWithoutPlaceholder", Vector3.zero).AddComponent<TMP_Dropdown>());
        TMP_Dropdown withPlaceholder = Child(sample, "DropdownWithPlaceholder", Vector3.zero).AddComponent<TMP_Dropdown>();
        // This dropdown starts at -1, which is no option's index. The dropdown without a
        // placeholder keeps its default value.
        withPlaceholder.value = -1;
        Serialize(dropdownSample, "dropdownWithPlaceholder", withPlaceholder);

        // The ground is a 200 × 1 × 200 box centred at y -0.5, so its top face lies at y 0, where
        // the other objects stand.
        Box(Place(new GameObject("Ground") { layer = GroundLayer }, new Vector3(0f, -0.5f, 0f)), new Vector3(200f, 1f, 200f), false);

        jet = Place(new GameObject("FighterJet"), new Vector3(-15f, 1f, 0f));
        jet.AddComponent<Rigidbody>().isKinematic = true;
        // The solid 4 × 2 × 8 body comes first. The second box is a trigger that reaches 3 units
        // past the body on x and z, and 1 unit on y.
        Box(jet, new Vector3(4f, 2f, 8f), false);
        Box(jet, new Vector3(10f, 4f, 14f), true);
        jet.AddComponent<AudioSource>();
        FighterJetController jetController = jet.AddComponent<FighterJetController>();
        jetController.engineSound = new AudioClip("Jet engine");
        // 3 units above the jet and 10 behind it along its local -z.
        jetController.thirdPersonCamTarget = Child(jet, "ThirdPersonCamTarget", new Vector3(0f, 3f, -10f)).transform;
        jetController.exitPoint = Child(jet, "ExitPoint", new Vector3(3f, 0f, 0f)).transform;

        GameObject impact = new GameObject("Impact");
        impact.AddComponent<ParticleSystem>();
        // Taken out of the scene so that the impact object serves only as a template. The three
        // weapons all share this one object.
        Engine.Prefab(impact);
        WeaponData pistol = Weapon("Pistol", 25f, 100f, 2f, impact);

        player = Place(new GameObject("Player") { tag = "Player", layer = PlayerLayer }, new Vector3(0f, 1f, 0f));
        player.AddComponent<CharacterController>();
        // 1 << 8 = 256, so only the ground layer is in this mask.
        player.AddComponent<PlayerMovement>().groundMask = 1 << GroundLayer;
        PlayerHealth health = player.AddComponent<PlayerHealth>();
        health.healthSlider = healthSlider;
        health.damageOverlay = damageOverlay;
        health.uiManager = ui;
        WeaponController weapons = player.AddComponent<WeaponController>();
        player.AddComponent<PlayerInteraction>();
        player.AddComponent<AudioSource>();
        // The player gets two AudioSources: the first has no clip, and the second carries the step
        // clip.
        player.AddComponent<AudioSource>().clip = new AudioClip("Steps");
        // Child offsets add up through the hierarchy. With the player at (0, 1, 0) and
        // CameraHolder at its origin, the camera ends up at world (0, 1.6, 0). Its MainCamera tag
        // is what lets Camera.main find it for the status line.
        GameObject mainCamera = Child(Child(player, "CameraHolder", Vector3.zero), "Main Camera", new Vector3(0f, 0.6f, 0f));
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        // The status line names the children of this holder as the current weapon.
        weaponHolder = Child(mainCamera, "WeaponHolder", new Vector3(0.3f, -0.3f, 0.5f));
        weapons.startingWeapons = new List<WeaponData> { pistol };
        weapons.weaponViewModelHolder = weaponHolder.transform;

        // Each pickup stands on a 1 × 2 × 1 trigger box made by Pickup.
        Pickup("ShotgunPickup", new Vector3(4f, 1f, 0f)).AddComponent<WeaponPickup>().weaponData = Weapon("Shotgun", 50f, 20f, 1f, impact);
        Pickup("RiflePickup", new Vector3(-4f, 1f, 0f)).AddComponent<WeaponPickup>().weaponData = Weapon("Rifle", 10f, 150f, 10f, impact);
        Pickup("Medkit", new Vector3(0f, 1f, -4f)).AddComponent<Medkit>().pickupSound = new AudioClip("Medkit");

        GameObject enemyParent = new GameObject("Enemies");
        // The patroller starts at z 30, halfway between waypoint A at z 25 and waypoint B at z 35.
        Transform[] waypoints = { Place(new GameObject("WaypointA"), new Vector3(0f, 1f, 25f)).transform, Place(new GameObject("WaypointB"), new Vector3(0f, 1f, 35f)).transform };
        // The guard gets an empty array rather than null.
        enemies = new[] { Enemy(enemyParent, "Patroller", new Vector3(0f, 1f, 30f), waypoints), Enemy(enemyParent, "Guard", new Vector3(12f, 1f, 8f), new Transform[0]) };
        Box(Place(new GameObject("Wall") { layer = ObstacleLayer }, new Vector3(6f, 1.5f, 4f)), new Vector3(1f, 3f, 6f), false);
        ui.playerObject = player;
        ui.enemyParentObject = enemyParent;
    }

    /// <summary>
    /// Each call makes its own view model and named clips. Only the impact template is shared
    /// between weapons.
    /// </summary>
    static WeaponData Weapon(string name, float damage, float range, float fireRate, GameObject impact)
    {
        WeaponData data = ScriptableObject.CreateInstance<WeaponData>();
        data.name = name;
        data.damage = damage;
        data.range = range;
        data.fireRate = fireRate;
        data.shootSound = new AudioClip(name + " shot");
        data.pickupSound = new AudioClip(name + " pickup");
        data.impactEffectPrefab = impact;
        data.weaponViewModelPrefab = new GameObject(name);
        // playOnAwake is off, so Engine.Awake does not start the muzzle flash when the view model
        // is copied.
        ParticleSystem.MainModule flash = Child(data.weaponViewModelPrefab, "MuzzleFlash", new Vector3(0f, 0f, 0.5f)).AddComponent<ParticleSystem>().main;
        flash.playOnAwake = false;
        // Prefab removes the view model and, recursively, its MuzzleFlash child from the scene.
        Engine.Prefab(data.weaponViewModelPrefab);
        return data;
    }

    static GameObject Pickup(string name, Vector3 position)
    {
        GameObject pickup = Place(new GameObject(name), position);
        Box(pickup, new Vector3(1f, 2f, 1f), true);
        return pickup;
    }

    static GameObject Enemy(GameObject parent, string name, Vector3 position, Transform[] waypoints)
    {
        GameObject enemy = Place(new GameObject(name) { layer = EnemyLayer }, position);
        // Parenting every enemy under Enemies gives the UI manager a single object through which
        // it can reach them all.
        enemy.transform.SetParent(parent.transform);
        Box(enemy, new Vector3(1f, 2f, 1f), false);
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Animator>();
        enemy.AddComponent<Target>();
        EnemyAI ai = enemy.AddComponent<EnemyAI>();
        ai.playerLayer = 1 << PlayerLayer;
        ai.obstacleLayer = 1 << ObstacleLayer;
        ai.waypoints = waypoints;
        ai.enemyShootSound = new AudioClip("Enemy shot");
        enemy.AddComponent<AudioSource>();
        // The shoot point sits 0.5 above the enemy's centre and 0.5 in front of it.
        Child(enemy, "ShootPoint", new Vector3(0f, 0.5f, 0.5f));
        return enemy;
    }

    /// <summary>
    /// Sets the world position and returns the same object, so creation, placement and further
    /// calls can be chained.
    /// </summary>
    static GameObject Place(GameObject gameObject, Vector3 position)
    {
        gameObject.transform.position = position;
        return gameObject;
    }

    /// <summary>
    /// The parent is set before the position, so localPosition is measured from the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    static void Box(GameObject gameObject, Vector3 size, bool isTrigger)
    {
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.size = size;
        // The size is the full edge lengths; the box stays centred on the object's origin.
        box.isTrigger = isTrigger;
    }

    /// <summary>Sets a private [SerializeField] field, as the editor's serializer does.</summary>
    static void Serialize(object script, string field, object value)
    {
        // GetField returns null when no private instance field has this name, and the SetValue
        // call then throws.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }
}

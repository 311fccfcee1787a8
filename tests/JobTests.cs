using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>One test for each job of the game, played through the example's scene and commands.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void GameOpensOnTheStartScreenWithGameplayOff()
    {
        // Input on the start screen must change nothing: the player stays at its spawn (0, 1, 0)
        // and the patroller at (0, 1, 30), because movement, weapon and enemy scripts stay
        // disabled until StartGame.
        Run("hold W Mouse0 20");

        Assert.Equal(UIManager.GameState.StartScreen, UIManager.currentState);
        Assert.Equal("StartScreen", Panels);
        Assert.Equal(new Vector3(0f, 1f, 0f), PlayerPosition);
        Assert.False(Level.player.GetComponent<PlayerMovement>().enabled);
        Assert.False(Level.player.GetComponent<WeaponController>().enabled);
        Assert.All(Level.enemies, e => Assert.False(e.GetComponent<EnemyAI>().enabled || e.GetComponent<NavMeshAgent>().enabled));
        Assert.Equal(new Vector3(0f, 1f, 30f), Patroller.transform.position);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void StartGameRunsPlayerAndEnemiesAndCountsThem()
    {
        string output = Run("click StartGame");

        Assert.Equal(UIManager.GameState.Playing, UIManager.currentState);
        Assert.Equal("GameplayUI", Panels);
        Assert.True(Level.player.GetComponent<PlayerMovement>().enabled);
        Assert.All(Level.enemies, e => Assert.True(e.GetComponent<EnemyAI>().enabled && e.GetComponent<NavMeshAgent>().enabled));
        // The counter reads remaining over total: 2 / 2 at start, 1 / 2 after one kill at 744, and
        // 0 / 2 with the win at 748.
        Assert.Equal("Nepřátelé: 2 / 2", Level.enemyCounter.text);
        // This is the line AudioSource.Play prints, so starting the game plays the music clip from
        // a source on the Canvas object.
        Assert.Contains("Sound: Music (Canvas)", output);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void EscapePausesEverythingAndResumes()
    {
        Run("click StartGame", "press Escape");
        // Positions are taken after pausing, so the 20 frames of W that follow can be shown to
        // move neither the player nor the patroller while timeScale is 0.
        Vector3 player = PlayerPosition, patroller = Patroller.transform.position;
        Run("hold W 20");

        Assert.Equal(UIManager.GameState.Paused, UIManager.currentState);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("PauseMenu", Panels);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(player, PlayerPosition);
        Assert.Equal(patroller, Patroller.transform.position);

        Run("press Escape", "hold W 20");

        Assert.Equal(UIManager.GameState.Playing, UIManager.currentState);
        Assert.Equal("GameplayUI", Panels);
        // After resuming, the same 20 frames of W must carry the player more than 2 units forward.
        Assert.True(PlayerPosition.z > player.z + 2f);
    }

    [Fact]
    public void KillingBothEnemiesWins()
    {
        // The patroller stands straight ahead of the spawn (the shot at 898 hits it), so 30 frames
        // of fire kill it without aiming.
        Run("click StartGame", "hold Mouse0 30");
        Assert.Equal("Nepřátelé: 1 / 2", Level.enemyCounter.text);

        // At 6 units per 50 frames, 67 frames of W bring the player to about z = 8, level with the
        // guard at (12, 1, 8); the 90-degree turn seen at 814 then points the gun at it.
        Run("hold W 67", "mouse 45 0 1", "hold Mouse0 30");

        Assert.Equal("Nepřátelé: 0 / 2", Level.enemyCounter.text);
        Assert.Equal(UIManager.GameState.Win, UIManager.currentState);
        Assert.Equal("WinScreen", Panels);
        Assert.False(Level.player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void DyingShowsGameOver()
    {
        // Walking 100 frames toward the patroller and then waiting 1000 frames lets the enemy wear
        // health down to 0; the death message is expected with an "Error:" prefix.
        string output = Run("click StartGame", "hold W 100", "wait 1000");

        Assert.Contains("Error: HRÁČ ZEMŘEL!", output);
        Assert.Equal(0f, Level.healthSlider.value);
        Assert.Equal(UIManager.GameState.GameOver, UIManager.currentState);
        Assert.Equal("GameOverScreen", Panels);
        Assert.False(Level.player.GetComponent<PlayerMovement>().enabled);
        Assert.False(Level.player.GetComponent<WeaponController>().enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void RestartMenuAndQuit()
    {
        Run("click StartGame", "hold W 100", "wait 100");
        Assert.True(Level.healthSlider.value < 1f);

        // Restarting rebuilds the level: health returns to a full bar, and the player, patroller
        // and guard are back at their spawn points.
        Run("click RestartLevel");

        Assert.Equal(UIManager.GameState.StartScreen, UIManager.currentState);
        Assert.Equal("StartScreen", Panels);
        Assert.Equal(1f, Level.healthSlider.value);
        Assert.Equal(new Vector3(0f, 1f, 0f), PlayerPosition);
        Assert.Equal(new Vector3(0f, 1f, 30f), Patroller.transform.position);
        Assert.Equal(new Vector3(12f, 1f, 8f), Guard.transform.position);

        // Going from play back to the start screen must disable player movement again.
        Run("click StartGame", "click ShowStartScreen");
        Assert.Equal("StartScreen", Panels);
        Assert.False(Level.player.GetComponent<PlayerMovement>().enabled);

        Run("click QuitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PlayerWalksSprintsJumpsAndLooks()
    {
        string output = Run("click StartGame", "hold W 50");
        // 50 frames of W move the player 6 units, the walking pace that other tests use to size
        // their holds.
        Assert.Equal(6f, PlayerPosition.z, 2);
        Assert.Contains("Sound: Steps (Player)", output);

        Run("hold W D 50");
        // W with D also covers 6 units in 50 frames, with the x gain equal to the z gain, so
        // diagonal input moves at 45 degrees and no faster than straight walking.
        Assert.Equal(6f, Vector3.Distance(PlayerPosition, new Vector3(0f, 1f, 6f)), 2);
        Assert.Equal(PlayerPosition.x, PlayerPosition.z - 6f, 2);

        float z = PlayerPosition.z;
        Run("hold W LeftShift 50");
        // Sprinting covers 10 units in the same 50 frames, 10 / 6 of the walking pace.
        Assert.Equal(10f, PlayerPosition.z - z, 2);

        AudioSource steps = Level.player.GetComponent<PlayerMovement>().stepsAudioSource;
        // One frame of Space and 17 more frames of W put the player at y 2.4 to 2.5, about 1.4
        // units above standing height; the step sound must stop while in the air, and 30 frames
        // later the player stands at y 1 again.
        Run("hold W Space 1", "hold W 17");
        Assert.InRange(PlayerPosition.y, 2.4f, 2.5f);
        Assert.False(steps.isPlaying);
        Run("wait 30");
        Assert.Equal(1f, PlayerPosition.y, 2);

        Run("mouse 45 0 1");
        // A 45-unit horizontal mouse move turns the body 90 degrees.
        Assert.Equal(90f, Game.Heading(Level.player.transform), 1);
        Run("mouse 0 -100 1");
        // A large downward move leaves the camera looking straight down (forward.y = -1), so the
        // pitch stops there rather than going past it.
        Assert.Equal(-1f, Camera.main.transform.forward.y, 3);
    }

    [Fact]
    public void DamageAndHealingMoveTheSliderAndOverlay()
    {
        Run("click StartGame");

        Health.TakeDamage(30f);
        // 30 damage on a full bar leaves 0.7, so the bar spans 100 points; the red overlay jumps
        // to alpha 0.5 and fades to 0.1 within 10 frames.
        Assert.Equal(0.7f, Level.healthSlider.value, 3);
        Assert.Equal(0.5f, Level.damageOverlay.color.a);
        Run("wait 10");
        Assert.Equal(0.1f, Level.damageOverlay.color.a, 3);

        // Healing 50 from 70 stops at the full bar and reports true; healing at full health, or
        // after lethal damage, reports false and changes nothing.
        Assert.True(Health.Heal(50f));
        Assert.Equal(1f, Level.healthSlider.value);
        Assert.False(Health.Heal(10f));

        Health.TakeDamage(200f);
        Assert.False(Health.Heal(10f));
        Assert.Equal(0f, Level.healthSlider.value);
    }

    [Fact]
    public void MedkitHealsAHurtPlayerOnly()
    {
        // 30 frames of S reach the medkit at (0, 1, -4) while health is full, so it is refused and
        // stays in the scene.
        string output = Run("click StartGame", "hold S 30");
        Assert.Contains("Hráč má plné zdraví, lékárničku nelze sebrat.", output);
        Assert.NotNull(GameObject.Find("Medkit"));

        Health.TakeDamage(30f);
        output = Run("hold W 30", "hold S 30");

        // After 30 damage, stepping off and back onto the medkit raises the bar from 0.7 to 0.9,
        // so a medkit heals 20 points; it plays its clip at its own position and is removed.
        Assert.Equal(0.9f, Level.healthSlider.value, 3);
        Assert.Contains("Sound: Medkit at (0.00, 1.00, -4.00)", output);
        Assert.Null(GameObject.Find("Medkit"));
    }

    [Fact]
    public void WalkingIntoAPickupTakesAndEquipsItsWeapon()
    {
        string output = Run("click StartGame", "hold D 30");

        Assert.Contains("Sound: Shotgun pickup (Player)", output);
        // The weapon holder's children name the held weapon, so a single Shotgun(Clone) child
        // means the pickup replaced the pistol in hand.
        Assert.Equal("Shotgun(Clone)", Weapon);
        Assert.Null(GameObject.Find("ShotgunPickup"));

        WeaponData rifle = GameObject.Find("RiflePickup").GetComponent<WeaponPickup>().weaponData;
        // The rifle is handed over directly so that the 60 frames of A onto its pickup find it
        // already owned: the pickup stays and the shotgun is still held.
        Level.player.GetComponent<WeaponController>().AcquireWeapon(rifle, false);
        output = Run("hold A 60");

        Assert.Contains("Pickup Rifle nebyl sebrán (hráč už má).", output);
        Assert.NotNull(GameObject.Find("RiflePickup"));
        Assert.Equal("Shotgun(Clone)", Weapon);
    }

    [Fact]
    public void NumberKeysAndWheelSwitchOwnedWeapons()
    {
        Run("click StartGame");
        Assert.Equal("Pistol(Clone)", Weapon);

        // The rifle pickup lies 30 frames to the left, and Alpha2 selects it; with two weapons
        // owned, each scroll of -1 switches to the other one.
        Run("hold A 30", "press Alpha2");
        Assert.Equal("Rifle(Clone)", Weapon);
        Run("scroll -1");
        Assert.Equal("Pistol(Clone)", Weapon);
        Run("scroll -1");
        Assert.Equal("Rifle(Clone)", Weapon);

        // 60 frames of D pass the spawn to the shotgun on the right; scrolling +1 from the pistol
        // then steps through rifle to shotgun, the same order as keys 1 to 3.
        Run("hold D 60", "press Alpha1");
        Assert.Equal("Pistol(Clone)", Weapon);
        Run("scroll 1");
        Assert.Equal("Rifle(Clone)", Weapon);
        Run("scroll 1");
        Assert.Equal("Shotgun(Clone)", Weapon);
    }

    [Fact]
    public void ShotHitsTheEnemyInFront()
    {
        Run("click StartGame");
        // A ray has no radius, so the hit point lies on the patroller box's near face, half a unit
        // before its centre; the impact copy is placed there at the shot height 1.6.
        float front = Patroller.transform.position.z - 0.5f;
        string output = Run("press Mouse0");

        Assert.Contains("Sound: Pistol shot (Player)", output);
        Assert.Contains("Effect: MuzzleFlash at", output);
        Assert.Contains("Patroller dostal zásah! Zbývá zdraví: 25", output);
        Assert.Equal(new Vector3(0f, 1.6f, front), GameObject.Find("Impact(Clone)").transform.position);
    }

    [Fact]
    public void EnemyDiesAfterItsHealthIsGone()
    {
        Run("click StartGame", "press Mouse0");
        Animator animator = Patroller.GetComponent<Animator>();
        // One hit is enough to raise the patroller's agent speed to 4.
        Assert.Equal(4f, Patroller.GetComponent<NavMeshAgent>().speed);

        Run("hold Mouse0 30");

        // Death sets the Die trigger and disables the agent, collider and AI at once.
        Assert.Equal(true, animator.parameters["Die"]);
        Assert.False(Patroller.GetComponent<NavMeshAgent>().enabled);
        Assert.False(Patroller.GetComponent<Collider>().enabled);
        Assert.False(Patroller.GetComponent<EnemyAI>().enabled);
        Run("wait 200");
        // The body still exists 200 frames later and is gone by 260, so the delayed Destroy falls
        // between them; the implicit bool turns false once it is destroyed.
        Assert.True(Patroller);
        Run("wait 60");
        Assert.False(Patroller);
    }

    [Fact]
    public void EnemyPatrolsThenChasesAndShootsThePlayer()
    {
        // The guard gets a two-slot waypoint array with no points set, and the test expects it to
        // stay at its spawn.
        Guard.GetComponent<EnemyAI>().waypoints = new Transform[2];
        Run("click StartGame", "wait 150");
        // The patroller reaches z 25 within 150 frames, holds there for at least 70 more, and has
        // left by 60 after that.
        Assert.Equal(25f, Patroller.transform.position.z, 0);
        Assert.Equal(new Vector3(12f, 1f, 8f), Guard.transform.position);
        Run("wait 70");
        Assert.Equal(25f, Patroller.transform.position.z, 0);
        Run("wait 60");
        Assert.True(Patroller.transform.position.z > 25.5f);

        Run("hold W 200", "wait 100");

        Assert.Equal(4f, Patroller.GetComponent<NavMeshAgent>().speed);
        // After the player walks up, the patroller is within 8 units (the red gizmo radius at
        // 1023), runs at speed 4, shoots, and the player's health has dropped.
        Assert.True(Vector3.Distance(Patroller.transform.position, PlayerPosition) <= 8f);
        Assert.Equal(true, Patroller.GetComponent<Animator>().parameters["IsShooting"]);
        Assert.True(Level.healthSlider.value < 1f);
    }

    [Fact]
    public void EPressInTheJetsRangeBoardsIt()
    {
        // E far from the jet does nothing; after 80 frames of A the player is in range, and
        // boarding deactivates the player and moves the camera under the jet's third-person
        // target.
        Run("click StartGame", "press E");
        Assert.True(Level.player.activeInHierarchy);

        string output = Run("hold A 80", "press E");

        Assert.Contains("Hráč nasedá do stíhačky.", output);
        Assert.False(Level.player.activeInHierarchy);
        Assert.Equal("ThirdPersonCamTarget", Camera.main.transform.parent.name);
    }

    [Fact]
    public void JetFliesOnThrottleAndTurnsOnItsAxes()
    {
        Run("click StartGame", "hold A 80", "press E");
        Rigidbody jet = Level.jet.GetComponent<Rigidbody>();
        AudioSource engine = Level.jet.GetComponent<AudioSource>();

        // 50 frames of LeftShift throttle must push the jet above 40 units per second forward,
        // start its engine sound, and raise the engine pitch past 0.55.
        string output = Run("hold LeftShift 50");

        Assert.Contains("Sound: Jet engine (FighterJet)", output);
        Assert.True(jet.linearVelocity.z > 40f);
        Assert.True(Level.jet.transform.position.z > 20f);
        Assert.True(engine.pitch > 0.55f);

        float speed = jet.linearVelocity.magnitude;
        Run("hold LeftControl 25");
        Assert.True(jet.linearVelocity.magnitude < speed - 3f);

        // Five frames of R roll the jet so that its right axis dips below -0.1, and five of D turn
        // its heading past 1 degree.
        Run("hold R 5");
        Assert.True(Level.jet.transform.right.y < -0.1f);
        Run("hold D 5");
        Assert.True(Game.Heading(Level.jet.transform) > 1f);
    }

    [Fact]
    public void LeavingTheJetPutsPlayerAndCameraBack()
    {
        Run("click StartGame", "hold A 80", "press E");
        string output = Run("press E");

        Assert.Contains("Hráč vysedá ze stíhačky.", output);
        // The player boarded at about x = -9.6 (80 frames at 6 units per 50), so the exit spot
        // (-12, 1, 0) with heading 0 is set by leaving, not restored from boarding.
        Assert.Equal(new Vector3(-12f, 1f, 0f), PlayerPosition);
        Assert.Equal(0f, Game.Heading(Level.player.transform), 1);
        Transform camera = Camera.main.transform;
        Assert.Equal("CameraHolder", camera.parent.name);
        Assert.Equal(Level.player.transform, camera.parent.parent);
        Assert.Equal(new Vector3(0f, 0.6f, 0f), camera.localPosition);
        Assert.False(Level.jet.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0f, Level.jet.GetComponent<Rigidbody>().linearVelocity.magnitude);

        // 100 frames of D bring the player back near x = 0 facing the patroller, so a hit there
        // shows walking and shooting work again after the jet.
        output = Run("hold D 100", "press Mouse0");
        Assert.Contains("Patroller dostal zásah!", output);
    }

    [Fact]
    public void DropdownSampleShowsTheValuesOrAnError()
    {
        // With nothing selected the button writes the error text; once both dropdowns are picked,
        // the text lists one value from each.
        Run("click OnButtonClick");
        Assert.Equal("Error: Please make a selection", Level.dropdownText.text);

        Run("pick DropdownWithPlaceholder 2", "pick DropdownWithoutPlaceholder 1", "click OnButtonClick");
        Assert.Equal("Selected values:\n1 - 2", Level.dropdownText.text);
    }

    [Fact]
    public void SelectedObjectsDrawTheirGizmos()
    {
        Run("click StartGame", "press Mouse0");
        Vector3 enemy = Patroller.transform.position;

        string output = Run("select Patroller");

        // After one hit the health bar's green fill is 0.5 wide and its centre is shifted by -(1 -
        // 0.5) / 2 = -0.25, so the fill stays left-aligned at half health over the 1-wide
        // background.
        Assert.Contains($"Gizmo: cube at {enemy + new Vector3(0f, 2.2f, 0f)} size (1.00, 0.10, 0.01) RGBA(0.300", output);
        Assert.Contains($"Gizmo: cube at {enemy + new Vector3(-0.25f, 2.2f, 0f)} size (0.50, 0.10, 0.01) {Color.green}", output);
        // The yellow sphere (radius 15) and red sphere (radius 8) surround the enemy, the blue
        // sphere marks the point (0, 1, 35), and the green line runs from ShootPoint to the player
        // at (0, 1, 0).
        Assert.Contains($"Gizmo: wire sphere at {enemy} radius 15.00 {Color.yellow}", output);
        Assert.Contains($"Gizmo: wire sphere at {enemy} radius 8.00 {Color.red}", output);
        Assert.Contains($"Gizmo: wire sphere at (0.00, 1.00, 35.00) radius 0.30 {Color.blue}", output);
        Assert.Contains($"Gizmo: line from {Patroller.transform.Find("ShootPoint").position} to (0.00, 1.00, 0.00) {Color.green}", output);

        output = Run("select Player");
        // The selected player draws a yellow sphere of radius 0.4 at y 0.4, below its centre at y
        // 1.
        Assert.Contains($"Gizmo: wire sphere at (0.00, 0.40, 0.00) radius 0.40 {Color.yellow}", output);
    }
}

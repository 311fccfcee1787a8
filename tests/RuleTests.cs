/*
 * Drives the game with scripted input through Run, whose returned text holds the logged messages,
 * then checks the resulting state through the inherited accessors; every test begins with "click
 * StartGame".
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void NextShotWaitsOneOverFireRate()
    {
        string output = Run("click StartGame", "hold Mouse0 20");
        // Dropping the first piece of the split leaves one entry per shot, so holding fire for
        // twenty steps must give exactly one pistol shot.
        Assert.Single(output.Split("Sound: Pistol shot")[1..]);

        output = Run("hold Mouse0 10");
        // Ten further held steps must again give exactly one shot.
        Assert.Single(output.Split("Sound: Pistol shot")[1..]);
    }

    [Fact]
    public void WallHidesThePlayerFromTheGuard()
    {
        Run("click StartGame", "wait 100");
        Assert.Equal(new Vector3(12f, 1f, 8f), Guard.transform.position);
        Assert.Equal(1f, Level.healthSlider.value);

        Run("hold W 67", "wait 5");
        Assert.True(Guard.transform.position.x < 11f);
        Assert.Equal(4f, Guard.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void HitFromAfarChasesForAlertDurationThenPatrolResumes()
    {
        Run("click StartGame", "press Mouse0", "hold S LeftShift 100");
        Assert.True(Patroller.transform.position.z < 23f);
        Assert.Equal(4f, Patroller.GetComponent<NavMeshAgent>().speed);

        Run("wait 200");
        Assert.Equal(2f, Patroller.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(false, Patroller.GetComponent<Animator>().parameters["IsShooting"]);
    }

    [Fact]
    public void WithoutUIManagerDeathTurnsControlOffItself()
    {
        Run("click StartGame");
        // Clearing the reference sends TakeDamage down the branch where Health itself disables
        // movement, weapon and controller and frees the cursor, while the game state stays
        // Playing.
        Health.uiManager = null;

        Health.TakeDamage(100f);

        Assert.Equal(UIManager.GameState.Playing, UIManager.currentState);
        Assert.False(Level.player.GetComponent<PlayerMovement>().enabled);
        Assert.False(Level.player.GetComponent<WeaponController>().enabled);
        Assert.False(Level.player.GetComponent<CharacterController>().enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void LeavingTheJetWithNoGroundBelowPutsThePlayerBesideIt()
    {
        Run("click StartGame", "hold A 80", "press E", "hold LeftShift 150");

        string output = Run("press E");
        Vector3 jet = Level.jet.transform.position;

        Assert.Contains("Warning: Není zem pod výstupním bodem!", output);
        // The third argument compares to one decimal place, so the player must land two units
        // along x from the jet, level with it on z.
        Assert.Equal(jet.x + 2f, PlayerPosition.x, 1);
        Assert.Equal(jet.z, PlayerPosition.z, 1);
        Assert.True(jet.z > 110f);
    }
}

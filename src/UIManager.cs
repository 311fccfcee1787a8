/*
 * Runs a game state machine (start screen, playing, paused, game over, win) and switches UI
 * panels, cursor lock and time scale on each change. StartGame turns on player and enemy
 * components, records the enabled enemies and starts the music. While Playing, Update drops
 * enemies that are destroyed or disabled and shows the win screen once none remain. Escape toggles
 * pause. Game over and win can only be left by reloading the scene with RestartLevel, and Start
 * opens the start screen so gameplay begins disabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;
using System.Collections.Generic;
using TMPro;

public class UIManager : MonoBehaviour
{
    public enum GameState { StartScreen, Playing, Paused, GameOver, Win }
    /// <summary>
    /// The state is static, so every instance shares it, and Start resets it each time the scene
    /// loads.
    /// </summary>
    public static GameState currentState;

    [Header("UI Panels")]
    public GameObject startScreenPanel;
    public GameObject gameplayUIPanel;
    public GameObject gameOverScreenPanel;
    public GameObject winScreenPanel;

    [Header("Gameplay Objects References")]
    public GameObject playerObject;
    public GameObject enemyParentObject;
    private List<EnemyAI> activeEnemies = new List<EnemyAI>();
    private bool enemiesInitialized = false;

    private int totalEnemiesAtStart = 0;
    private int currentEnemyCount = 0;
    public TextMeshProUGUI enemyCounterText;

    public GameObject pauseMenuPanel;

    [Header("Audio")]
    public AudioSource backgroundMusicSource;

    void Start()
    {
        currentState = GameState.StartScreen;
        ShowStartScreen();
    }

    void Update()
    {
        // The win check runs only after enemy tracking has been set up, and it stops once the win
        // has cleared the flag.
        if (currentState == GameState.Playing && enemiesInitialized)
        {
             CheckWinCondition();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
             if (currentState == GameState.Playing)
             {
                PauseGame();
             }
             else if (currentState == GameState.Paused)
             {
                ResumeGame();
             }
        }
    }

    public void StartGame()
    {
        Debug.Log("Spouštím hru...");
        currentState = GameState.Playing;

        if (startScreenPanel != null) startScreenPanel.SetActive(false);
        if (gameOverScreenPanel != null) gameOverScreenPanel.SetActive(false);
        if (winScreenPanel != null) winScreenPanel.SetActive(false);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(true);

        // Activation must come before tracking, because tracking counts only enemies that are
        // active in the hierarchy and enabled.
        ActivateGameplay();
        InitializeEnemyTracking();

        if (backgroundMusicSource != null && !backgroundMusicSource.isPlaying)
        {
            backgroundMusicSource.Play();
            Debug.Log("Spouštím hudbu na pozadí.");
        }
        else if (backgroundMusicSource == null)
        {
            Debug.LogWarning("BackgroundMusicSource není přiřazena v UIManager.");
        }

        // Gameplay locks and hides the cursor, and every screen that is not gameplay unlocks it
        // again.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void ShowGameOverScreen()
    {
        // This guard makes game over and win one-shot and exclusive of each other, whichever is
        // reached first.
        if (currentState == GameState.GameOver || currentState == GameState.Win) return;

        Debug.Log("Zobrazuji Game Over Screen");
        currentState = GameState.GameOver;
        // Time scale is reset so the screen is never left frozen at a time scale of 0.
        Time.timeScale = 1f;

        if (startScreenPanel != null) startScreenPanel.SetActive(false);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(false);
        if (winScreenPanel != null) winScreenPanel.SetActive(false);
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        if (gameOverScreenPanel != null) gameOverScreenPanel.SetActive(true);

        DisableGameplay();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

     public void ShowWinScreen()
    {
        if (currentState == GameState.GameOver || currentState == GameState.Win) return;

        Debug.Log("Zobrazuji Win Screen");
        currentState = GameState.Win;
        Time.timeScale = 1f;

        if (startScreenPanel != null) startScreenPanel.SetActive(false);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(false);
        if (gameOverScreenPanel != null) gameOverScreenPanel.SetActive(false);
        if (winScreenPanel != null) winScreenPanel.SetActive(true);

        DisableGameplay();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ShowStartScreen()
    {
        currentState = GameState.StartScreen;
        Time.timeScale = 1f;

        if (startScreenPanel != null) startScreenPanel.SetActive(true);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(false);
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        if (gameOverScreenPanel != null) gameOverScreenPanel.SetActive(false);
        if (winScreenPanel != null) winScreenPanel.SetActive(false);

        DisableGameplay();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void RestartLevel()
    {
         Debug.Log("Restartuji level: " + SceneManager.GetActiveScene().name);
         Time.timeScale = 1f;
         // Reloading the active scene by name rebuilds its objects. Time scale is global, which is
         // why it is reset before the reload.
         SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitGame()
    {
         Debug.Log("Ukončuji aplikaci...");
         Application.Quit();
    }

    private void ActivateGameplay()
    {
        if (playerObject != null)
        {
            playerObject.SetActive(true);
            PlayerMovement playerMove = playerObject.GetComponent<PlayerMovement>();
            if(playerMove != null) playerMove.enabled = true;
            WeaponController weapon = playerObject.GetComponent<WeaponController>();
            if(weapon != null) weapon.enabled = true;
            PlayerHealth health = playerObject.GetComponent<PlayerHealth>();
            if(health != null) health.enabled = true;
        }

        if (enemyParentObject != null)
        {
            enemyParentObject.SetActive(true);
            // Passing true includes inactive children, so enemies under inactive sub-objects get
            // enabled too. DisableGameplay omits it and reaches only active ones.
            EnemyAI[] enemiesAI = enemyParentObject.GetComponentsInChildren<EnemyAI>(true);
            foreach (EnemyAI ai in enemiesAI)
            {
                if (ai != null) ai.enabled = true;
            }
             NavMeshAgent[] agents = enemyParentObject.GetComponentsInChildren<NavMeshAgent>(true);
             foreach (NavMeshAgent agent in agents)
             {
                 if (agent != null) agent.enabled = true;
             }
        }
    }

     /// <summary>
     /// Only player scripts, enemy scripts and agents are turned off here. The player object,
     /// PlayerHealth and the enemy parent stay active.
     /// </summary>
     private void DisableGameplay()
    {
        if (playerObject != null)
        {
             PlayerMovement playerMove = playerObject.GetComponent<PlayerMovement>();
             if(playerMove != null) playerMove.enabled = false;
             WeaponController weapon = playerObject.GetComponent<WeaponController>();
             if(weapon != null) weapon.enabled = false;
        }

        if (enemyParentObject != null)
        {
            EnemyAI[] enemiesAI = enemyParentObject.GetComponentsInChildren<EnemyAI>();
             foreach (EnemyAI ai in enemiesAI)
            {
                 if (ai != null) ai.enabled = false;
             }
             NavMeshAgent[] agents = enemyParentObject.GetComponentsInChildren<NavMeshAgent>();
             foreach (NavMeshAgent agent in agents)
             {
                 if (agent != null) agent.enabled = false;
             }
        }
    }

    private void InitializeEnemyTracking()
    {
        activeEnemies.Clear();
        enemiesInitialized = false;

        if (enemyParentObject != null)
        {
            // The number of enemies found here becomes the fixed total shown in the counter.
            foreach (EnemyAI enemy in enemyParentObject.GetComponentsInChildren<EnemyAI>(true))
            {
                if (enemy != null && enemy.gameObject.activeInHierarchy && enemy.enabled)
                {
                    activeEnemies.Add(enemy);
                }
            }
            enemiesInitialized = true;
            Debug.Log($"Nalezeno aktivních nepřátel pod rodičem: {activeEnemies.Count}");
        }
        else
        {
            // Without a parent object, the whole scene is searched. FindObjectsOfType returns only
            // active objects.
            foreach (EnemyAI enemy in FindObjectsOfType<EnemyAI>())
            {
                if (enemy != null && enemy.gameObject.activeInHierarchy && enemy.enabled)
                {
                     activeEnemies.Add(enemy);
                }
            }
            enemiesInitialized = true;
            Debug.LogWarning("Enemy Parent Object není nastaven. Hledám všechny aktivní EnemyAI ve scéně: " + activeEnemies.Count);
        }

        if (activeEnemies.Count == 0 && enemiesInitialized)
        {
            Debug.LogWarning("Nenalezeni žádní aktivní nepřátelé pro sledování výhry!");
        }

        totalEnemiesAtStart = activeEnemies.Count;
        currentEnemyCount = activeEnemies.Count;
        enemiesInitialized = true;
        Debug.Log($"Nalezeno aktivních nepřátel: {currentEnemyCount} / {totalEnemiesAtStart}");
        UpdateEnemyCounterUI();

        if (activeEnemies.Count == 0 && enemiesInitialized)
        {
            Debug.LogWarning("Nenalezeni žádní aktivní nepřátelé pro sledování výhry!");
        }
    }

    private void CheckWinCondition()
    {
        bool deathsOccurred = false;
        // The loop runs backwards so that RemoveAt doesn't shift entries not yet visited. An enemy
        // counts as gone once it is destroyed, which compares equal to null in Unity, or once its
        // EnemyAI is disabled.
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i] == null || !activeEnemies[i].enabled)
            {
                activeEnemies.RemoveAt(i);
                deathsOccurred = true;
            }
        }

        if (deathsOccurred)
        {
            currentEnemyCount = activeEnemies.Count;
            UpdateEnemyCounterUI();
        }

        // If no enemies were tracked at the start, the win fires on the first frame of play.
        if (activeEnemies.Count == 0)
        {
            Debug.Log("Podmínka výhry splněna - všichni nepřátelé poraženi!");
            ShowWinScreen();
             // Clearing the flag stops further win checks after the win screen is shown.
             enemiesInitialized = false;
        }
    }

    private void UpdateEnemyCounterUI()
    {
        if (enemyCounterText != null)
        {
            // This shows the remaining and starting counts, so with 5 enemies and 3 removed it
            // reads 2 / 5.
            enemyCounterText.text = $"Nepřátelé: {currentEnemyCount} / {totalEnemiesAtStart}";
        }
    }

    public void PauseGame()
    {
        if (currentState != GameState.Playing) return;

        currentState = GameState.Paused;
        // A time scale of 0 makes Time.deltaTime zero, while Update still runs, so Escape can
        // still resume the game.
        Time.timeScale = 0f;

        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(true);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(false);

        // A paused game unlocks the cursor so the pause menu can be used.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ResumeGame()
    {
        if (currentState != GameState.Paused) return;

        currentState = GameState.Playing;
        Time.timeScale = 1f;

        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        if (gameplayUIPanel != null) gameplayUIPanel.SetActive(true);

        // Resuming restores the locked, hidden cursor that StartGame set.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
}

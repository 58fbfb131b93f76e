/*
 * Keeps one game-wide object alive across scene loads and sets up shared services before other
 * scripts run. Start clears and reloads CMS, initializes SaveManager, creates a fresh GameState
 * and passes the tutorial flag to the GameManager. After that, each scene load re-runs
 * GameManager.Init on the new scene's manager. The tutorial flag depends only on whether a
 * PlayerPrefs key exists, and CompleteTutorial writes that key.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using CMS;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Physics = UnityEngine.Physics;

/// <summary>
/// A very low order makes Awake run before scripts at the default order, so Instance is set before
/// they read it.
/// </summary>
[DefaultExecutionOrder(-10000)]
public class Bootstrap : MonoBehaviour
{
    public static Bootstrap Instance { get; private set; }

    /// <summary>
    /// Set at the end of Start. It blocks a repeat Start and gates the sceneLoaded handler.
    /// </summary>
    private bool _initialized;
    private static bool _isGameStarted;
    /// <summary>
    /// Static, so it survives scene loads. Start replaces it only on the first initialization.
    /// </summary>
    public static GameState State { get; private set; }
    [SerializeField] private GameManager gameManager;
    private const string FirstRunKey = "has_completed_tutorial";

    /// <summary>
    /// Only the key's presence matters; the stored value is never read.
    /// </summary>
    public static bool IsTutorialRun => !PlayerPrefs.HasKey(FirstRunKey);

    public static void StartGame()
    {
        _isGameStarted = true;
        Debug.Log("[Bootstrap] 🎮 Игра запущена");
    }

    public static void ReturnToMainMenu()
    {
        _isGameStarted = false;
        Debug.Log("[Bootstrap] 🏠 Возврат в главное меню");
    }

    private void Awake()
    {
        // A second Bootstrap that arrives with a reloaded scene destroys itself before
        // subscribing, so only the first instance handles sceneLoaded.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Every scene load after the first (Start has run) starts the new scene's GameManager.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (_initialized) ReinitAfterSceneReload(); };
        
    }

    public async void Start()
    {
        // Защита от повторной инициализации
        if (_initialized)
            return;

        CMS.CMS.Unload();
        CMS.CMS.Init();

        SaveManager.Initialize();

        State = new GameState();

        var isTutorial = IsTutorialRun;
        
        gameManager.Init(isTutorial);

        _initialized = true;
        
    }
    
    /// <summary>
    /// Unlike Start, this does not reset CMS, SaveManager or State; it only rebinds and
    /// re-initializes GameManager.
    /// </summary>
    public void ReinitAfterSceneReload()
    {
        // Находим новый GameManager на сцене
        gameManager = Object.FindObjectOfType<GameManager>();
        
        if (gameManager == null)
        {
            Debug.LogError("[Bootstrap] GameManager не найден на сцене!");
            return;
        }

        var isTutorial = IsTutorialRun;
        gameManager.Init(isTutorial);
        
    }
    
    /// <summary>
    /// Saved at once so the flag persists even if the app does not shut down normally.
    /// </summary>
    public static void CompleteTutorial()
    {
        PlayerPrefs.SetInt(FirstRunKey, 1);
        PlayerPrefs.Save();
    }
}

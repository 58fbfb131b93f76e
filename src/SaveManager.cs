/*
 * Keeps one GameData in memory and stores it as JSON, one file per numbered slot, in a Saves
 * folder under Application.persistentDataPath. Load reads a slot file, remembers that slot and
 * publishes the data through OnGameLoaded. Save writes the in-memory data back to the remembered
 * slot and publishes through OnGameSaved. GetCurrentData loads lazily. Every path that builds a
 * file path first runs Initialize, because GetSaveFilePath depends on savePath.
 */
using System;
using System.IO;
using UnityEngine;
using UniRx;

/// <summary>
/// Менеджер сохранений игры
/// 
/// АРХИТЕКТУРА:
/// ✅ Реактивные события OnGameLoaded / OnGameSaved
/// ✅ Простой API: Load(), Save(), GetCurrentData()
/// </summary>
public static class SaveManager
{
    #region Fields

    /// <summary>
    /// Subscribers receive the same object that currentData holds, so anything they change on it is
    /// written by the next Save.
    /// </summary>
    private static readonly Subject<GameData> onGameSaved = new();
    private static readonly Subject<GameData> onGameLoaded = new();

    /// <summary>
    /// This stays null until Load or Save runs. currentSlot starts at 1, so a Save before any Load
    /// writes save_1.json.
    /// </summary>
    private static GameData currentData;
    private static string savePath;
    private static int currentSlot = 1;

    #endregion

    #region Properties

    /// <summary>
    /// Событие: Игровые данные сохранены
    /// </summary>
    public static IObservable<GameData> OnGameSaved => onGameSaved;

    /// <summary>
    /// Событие: Игровые данные загружены
    /// </summary>
    public static IObservable<GameData> OnGameLoaded => onGameLoaded;

    #endregion

    #region Initialization

    public static void Initialize()
    {
        // The savePath check means only the first call builds the path and creates the folder;
        // later calls return at once.
        if (string.IsNullOrEmpty(savePath))
        {
            savePath = Path.Combine(Application.persistentDataPath, "Saves");
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// ✅ API: Загрузить игровые данные
    /// </summary>
    /// <param name="slot">Слот сохранения</param>
    /// <returns>Данные из сохранения</returns>
    public static GameData Load(int slot = 1)
    {
        Initialize();
        // The slot is stored before the file check, so a missing or broken file still makes later
        // Saves target this slot.
        currentSlot = slot;

        string filePath = GetSaveFilePath(slot);
        if (File.Exists(filePath))
        {
            try
            {
                string json = File.ReadAllText(filePath);
                // If reading or parsing throws, the error is logged and control falls through to
                // the fresh GameData below.
                currentData = JsonUtility.FromJson<GameData>(json);
                Debug.Log($"[SaveManager] Loaded slot {slot}");
                
                // ✅ Реактивное событие
                onGameLoaded.OnNext(currentData);
                
                return currentData;
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveManager] Failed to load: {e.Message}");
            }
        }

        // A missing or unreadable file gives default data and does not fire OnGameLoaded. Example:
        // Load(3) with no save_3.json leaves currentSlot at 3 with a new GameData.
        currentData = new GameData();
        return currentData;
    }

    /// <summary>
    /// ✅ API: Сохранить игровые данные
    /// </summary>
    public static void Save()
    {
        Initialize();

        // Saving before anything is loaded writes a default GameData instead of failing.
        if (currentData == null)
        {
            currentData = new GameData();
        }

        string filePath = GetSaveFilePath(currentSlot);
        try
        {
            string json = JsonUtility.ToJson(currentData, true);
            File.WriteAllText(filePath, json);
            Debug.Log($"[SaveManager] Saved to slot {currentSlot}");
            
            // ✅ Реактивное событие
            onGameSaved.OnNext(currentData);
        }
        catch (Exception e)
        {
            // On failure the error is only logged and OnGameSaved is not raised.
            Debug.LogError($"[SaveManager] Failed to save: {e.Message}");
        }
    }

    /// <summary>
    /// ✅ API: Удалить сохранение
    /// </summary>
    public static void DeleteSave(int slot)
    {
        Initialize();

        string filePath = GetSaveFilePath(slot);
        if (File.Exists(filePath))
        {
            // Deletion leaves currentData and currentSlot untouched, so a later Save to the same
            // slot recreates the file.
            File.Delete(filePath);
            Debug.Log($"[SaveManager] Deleted slot {slot}");
        }
    }

    /// <summary>
    /// ✅ API: Проверить существование сохранения
    /// </summary>
    public static bool SaveExists(int slot)
    {
        Initialize();
        return File.Exists(GetSaveFilePath(slot));
    }

    /// <summary>
    /// ✅ API: Получить текущие данные
    /// </summary>
    public static GameData GetCurrentData()
    {
        if (currentData == null)
        {
            // Load always sets currentData, to file contents or a new GameData, so this never
            // returns null.
            Load(currentSlot);
        }
        return currentData;
    }

    #endregion

    #region Private Methods

    private static string GetSaveFilePath(int slot)
    {
        // For slot 2 this gives save_2.json inside the Saves folder.
        return Path.Combine(savePath, $"save_{slot}.json");
    }

    #endregion
}

/*
 * Loads and unloads the additive Menu, Game and Options scenes and runs callbacks once the set
 * reaches the wanted state. LoadMainMenu starts a load for each of the three that is absent, then
 * waits on sceneLoaded until all three report isLoaded. ReloadMainMenu unloads Game and Options
 * and waits on sceneUnloaded. It then fires its first callback and passes its second to
 * LoadMainMenu. Pending callbacks live in fields, so a second request made before the first
 * finishes replaces the stored callback.
 */
using System;
using UnityEngine.SceneManagement;
using GALRANIA.UI;
using UnityEngine;

public class SceneLoader
{
    public const string GAME_SCENE = "Game";
    public const string MENU_SCENE = "Menu";
    public const string OPTIONS_SCENE = "Options";
    public const string PLAYGROUND_SCENE = "ThePlayground";

    private bool _loading = false;

    public bool loading => _loading;

    private bool menuScenesLoaded = false;

    private Action onLoad;
    private Action onUnloadAllOldScenes;
    private Action onReload;

    /// <summary>
    /// CheckScenesLoaded counts scenes listed by name even while they are still loading, and the
    /// callback runs at once when all three are listed. With only Menu present, Game and Options
    /// start loading and the callback waits for both.
    /// </summary>
    public void LoadMainMenu(Action OnMenuLoaded)
    {
        if (!CheckScenesLoaded())
        {
            onLoad = OnMenuLoaded;

            // The handler is subscribed before any load starts, so no load can finish unobserved.
            SceneManager.sceneLoaded += OnSceneLoaded;

            if (!CheckSceneLoaded(MENU_SCENE))
            {
                Debug.LogWarning("Loading menu scene");
                SceneManager.LoadSceneAsync(MENU_SCENE, LoadSceneMode.Additive);
            }

            if (!CheckSceneLoaded(GAME_SCENE))
            {
                Debug.LogWarning("Loading game scene");
                SceneManager.LoadSceneAsync(GAME_SCENE, LoadSceneMode.Additive);
            }

            if (!CheckSceneLoaded(OPTIONS_SCENE))
            {
                Debug.LogWarning("Loading options scene");
                SceneManager.LoadSceneAsync(OPTIONS_SCENE, LoadSceneMode.Additive);
            }
        }
        else OnMenuLoaded.Invoke();
    }

    /// <summary>
    /// The menu scene stays loaded; only Game and Options are unloaded when present.
    /// </summary>
    public void ReloadMainMenu(Action OnOldScenesUnloaded, Action OnMenuReloaded)
    {
        onReload = OnMenuReloaded;
        onUnloadAllOldScenes = OnOldScenesUnloaded;
        SceneManager.sceneUnloaded += OnOldSceneUnloaded;

        if (CheckSceneLoaded(GAME_SCENE)) SceneManager.UnloadSceneAsync(GAME_SCENE);
        if (CheckSceneLoaded(OPTIONS_SCENE)) SceneManager.UnloadSceneAsync(OPTIONS_SCENE);
    }

    /// <summary>
    /// Unloads all three scenes without checking whether they are loaded. The callback waits only
    /// for MapViewer to load, not for the unloads.
    /// </summary>
    public void LoadMapViewer(Action onComplete)
    {
        SceneManager.UnloadSceneAsync(GAME_SCENE);
        SceneManager.UnloadSceneAsync(MENU_SCENE);
        SceneManager.UnloadSceneAsync(OPTIONS_SCENE);
        var mapViewerLoad = SceneManager.LoadSceneAsync("MapViewer", LoadSceneMode.Additive);
        mapViewerLoad.completed += _ => onComplete?.Invoke();
    }

    /// <summary>
    /// With fullyLoaded false, a playground scene that is still loading counts as present, so a
    /// second load is not started.
    /// </summary>
    public void LoadPlayground()
    {
        if (!CheckSceneLoaded(PLAYGROUND_SCENE, false))
        {
            SceneManager.LoadSceneAsync(PLAYGROUND_SCENE, LoadSceneMode.Additive);
        }
        
        if (!CheckSceneLoaded(GAME_SCENE))
        {
            SceneManager.LoadSceneAsync(GAME_SCENE, LoadSceneMode.Additive);
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Counts only scenes that have finished loading, not ones that are merely listed by name.
        if (CheckSceneLoaded(MENU_SCENE) && CheckSceneLoaded(GAME_SCENE) && CheckSceneLoaded(OPTIONS_SCENE))
        {
            Debug.LogWarning("All scenes loaded");
            SceneManager.sceneLoaded -= OnSceneLoaded;
            onLoad.Invoke();
        }
    }

    /// <summary>
    /// Scans every scene in the manager by name; with fullyLoaded false, any listed scene counts,
    /// whether or not it has finished loading.
    /// </summary>
    private bool CheckSceneLoaded(string sceneName, bool fullyLoaded = true)
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.name.Equals(sceneName))
            {
                if (!fullyLoaded || scene.isLoaded)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks names only; isLoaded is not consulted here.
    /// </summary>
    private bool CheckScenesLoaded()
    {
        bool gameSceneLoaded = false;
        bool optionsSceneLoaded = false;
        bool menuSceneLoaded = false;


        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.name.Equals(GAME_SCENE))
            {
                gameSceneLoaded = true;
            }
            else if (scene.name.Equals(OPTIONS_SCENE))
            {
                optionsSceneLoaded = true;
            }
            else if (scene.name.Equals(MENU_SCENE))
            {
                menuSceneLoaded = true;
            }
        }

        return gameSceneLoaded && optionsSceneLoaded && menuSceneLoaded;
    }

    /// <summary>
    /// The scene named justUnloaded is ignored, so it counts as gone even if it still appears in
    /// the scene list.
    /// </summary>
    private bool CheckScenesUnloaded(string justUnloaded)
    {
        var gameSceneLoaded = false;
        var optionsSceneLoaded = false;
        var menuSceneLoaded = false;


        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.name.Equals(GAME_SCENE) && !justUnloaded.Equals(GAME_SCENE))
            {
                gameSceneLoaded = true;
            }
            else if (scene.name.Equals(OPTIONS_SCENE) && !justUnloaded.Equals(OPTIONS_SCENE))
            {
                optionsSceneLoaded = true;
            }
            else if (scene.name.Equals(MENU_SCENE) && !justUnloaded.Equals(MENU_SCENE))
            {
                menuSceneLoaded = true;
            }
        }

        Debug.Log("Game scene loaded? " + gameSceneLoaded);
        Debug.Log("Options scene loaded? " + optionsSceneLoaded);
        Debug.Log("Menu scene loaded? " + menuSceneLoaded);

        // True only when neither the game nor the options scene remains loaded; the menu stays.
        return !(gameSceneLoaded || optionsSceneLoaded);
    }

    /// <summary>
    /// The order matters: the unload callback fires, LoadMainMenu finds Menu present and reloads
    /// Game and Options, and only then is this handler unsubscribed.
    /// </summary>
    private void OnOldSceneUnloaded(Scene scene)
    {
        Debug.Log(scene.name + " unloaded");

        if (CheckScenesUnloaded(scene.name))
        {
            Debug.LogWarning("All scenes unloaded");
            onUnloadAllOldScenes.Invoke();
            LoadMainMenu(onReload);
            SceneManager.sceneUnloaded -= OnOldSceneUnloaded;
        }
    }

    public bool IsSceneLoaded(string sceneName, bool fullyLoaded = true)
    {
        return CheckSceneLoaded(sceneName, fullyLoaded);
    }
}

/*
 * Saves the running game to a .sav file under the persistent data folder. It refuses while a
 * cutscene, event sequence or chase runs, while the current map disallows saving, or while any
 * blocking event is listed. Message listeners keep those flags current, and GameLoadBegin builds
 * cachedFile, which must exist before a save starts. SaveGame checks the gates and starts
 * _SaveAsync, which fills cachedFile from registered objects, syncs it to disk, then writes game
 * params, player, world and state store data frame by frame, with isSaving held true throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GALRANIA.GameData;
using GALRANIA.Messages;
using MEC;
using UnityEngine;

public class GameSaver : MonoBehaviour
{
    public static string QUICKSAVE_FILENAME = "qs";

    public static string SAVE_FOLDER => Application.persistentDataPath + "/Saves/";

    public static string FULL_QUICKSAVE_FILENAME => SAVE_FOLDER + QUICKSAVE_FILENAME + ".sav";

    public bool isSaving { get; private set; }

    private bool cutsceneInProgress;
    private bool eventSequenceInProgress;
    private bool chaseInProgress;
    /// <summary>
    /// May hold the same string more than once; each entry must be removed separately before saving
    /// is allowed again.
    /// </summary>
    private List<string> saveBlockingEvents;
    private List<ISerializeOnGameSave> objectsToSerialize;

    private bool canSave => !cutsceneInProgress && !eventSequenceInProgress && !chaseInProgress &&
                            Engine.world.currentMap.mapData.allowSaving && saveBlockingEvents.Count == 0;
                            
    /// <summary>
    /// Null until GameLoadBegin is received; registered objects write into it during a save, and
    /// Sync writes it to the save file.
    /// </summary>
    public ES3File cachedFile { get; private set; }

    private void Awake()
    {
        CleanupAndReset();
    }

    /// <summary>
    /// Runs on Awake and again on service reset, so listeners are re-added each call.
    /// </summary>
    public void CleanupAndReset()
    {
        Messenger.AddListener(GameEvents.OnCutsceneBegin, OnCutsceneBegin);
        Messenger.AddListener(GameEvents.OnCutsceneEnd, OnCutsceneEnd);
        Messenger.AddListener(GameEvents.EventSequenceBegin, OnEventSequenceBegin);
        Messenger.AddListener(GameEvents.EventSequenceEnd, OnEventSequenceEnd);
        Messenger.AddListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
        Messenger.AddListener(GameEvents.ChaseSequenceBegin, OnChaseSequenceBegin);
        Messenger.AddListener(GameEvents.ChaseSequenceEnd, OnChaseSequenceEnd);
        cutsceneInProgress = false;
        eventSequenceInProgress = false;
        chaseInProgress = false;
        isSaving = false;
        objectsToSerialize = new List<ISerializeOnGameSave>();
        saveBlockingEvents = new List<string>();
    }

    private void OnGameLoadBegin()
    {
        if (!string.IsNullOrEmpty(GameServices.gameLoader.currentSaveFile))
        {
            Debug.Log("Loading cached file from disk");
            cachedFile = new ES3File(GameServices.gameLoader.currentSaveFile);
        }
        else
        {
            Debug.Log("Creating new cached file");
            cachedFile = new ES3File();
        }
    }

    private void OnCutsceneBegin()
    {
        cutsceneInProgress = true;
    }

    private void OnCutsceneEnd()
    {
        cutsceneInProgress = false;
    }

    private void OnEventSequenceBegin()
    {
        eventSequenceInProgress = true;
    }

    private void OnEventSequenceEnd()
    {
        eventSequenceInProgress = false;
    }

    private void OnChaseSequenceBegin()
    {
        chaseInProgress = true;
    }

    private void OnChaseSequenceEnd()
    {
        chaseInProgress = false;
    }

    public void AddSaveBlockingEventToList(string eventString)
    {
        // A duplicate only triggers a warning and is still added, so it takes two matching
        // removals to unblock saving.
        if (saveBlockingEvents.Contains(eventString))
        {
            Debug.LogWarning("Save Blocking Event already exists!");
        }
        saveBlockingEvents.Add(eventString);
    }

    public void RemoveSaveBlockingEventFromList(string eventString)
    {
        // Removes only the first match, leaving any duplicate entries in place.
        for (int i = 0; i < saveBlockingEvents.Count; i++)
        {
            if (saveBlockingEvents[i] == eventString)
            {
                saveBlockingEvents.RemoveAt(i);
                break;
            }
        }
    }

    public void SaveGame(string gameName)
    {
        // The gate is checked before the isSaving guard, and a refusal broadcasts
        // QuicksaveFailedEvent whatever gameName was passed.
        if (!canSave)
        {
            Messenger.Broadcast(SaveEvents.QuicksaveFailedEvent);
            Debug.LogWarning("Cannot currently save");
            return;
        }

        if (isSaving)
        {
            Debug.LogWarning("Cannot save while saving!");
            return;
        }
        Debug.Log("Saving game");
        
        isSaving = true;

        if (!Directory.Exists(SAVE_FOLDER))
        {
            Directory.CreateDirectory(SAVE_FOLDER);
        }

        // For example, CreateQuicksave passes "qs", giving SAVE_FOLDER + "qs.sav".
        string fileName = SAVE_FOLDER + gameName + ".sav";

        Timing.RunCoroutine(_SaveAsync(fileName));
    }
    
    private IEnumerator<float> _SaveAsync(string filePath)
    {
        Messenger.Broadcast(SaveEvents.GameSaveBegin);
        yield return Timing.WaitForOneFrame;
        
        //Serialize objects that are meant to be
        GameParams gameParams = GameServices.gameLoader.GameParams;
        // Game params are updated first, then every registered object writes into cachedFile in
        // registration order; nothing here touches the disk yet.
        gameParams.OnSave();
        for (int i = 0; i < objectsToSerialize.Count; i++)
        {
            objectsToSerialize[i].Save(cachedFile);
        }

        // A file left by a game with a different gameId is deleted before the sync, so this game's
        // data is not written alongside the other game's.
        if (ES3.FileExists(filePath))
        {
            GameParams oldGameParams = ES3.Load<GameParams>("gameParams", filePath);
            if (oldGameParams != null)
            {
                if (!oldGameParams.gameId.Equals(gameParams.gameId))
                {
                    ES3.DeleteFile(filePath);
                }
            }
        }
        
        //cache file so don't have to keep reading save file
        try
        {
            // On failure the file is deleted and the sync is retried once.
            cachedFile.Sync(filePath);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Trying to delete old save file to resolve issues with saving");
            ES3.DeleteFile(filePath);
            try
            {
                cachedFile.Sync(filePath);
            }
            catch (Exception retryException)
            {
                // A second failure gives up this save, so later saves are not refused.
                Debug.LogException(retryException);
                isSaving = false;
                Messenger.Broadcast(SaveEvents.GameSaveEnd);
                yield break;
            }
        }

        yield return Timing.WaitForOneFrame;

        // These keys go straight to the file after the sync; the date uses day/month/year and a
        // 12-hour clock with an AM/PM marker.
        ES3.Save("gameParams", gameParams, filePath);
        ES3.Save("gameVersion", Application.version, filePath);
        ES3.Save("gameSaveDate", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"), filePath);
        
        yield return Timing.WaitForOneFrame;
        Engine.player.Save(filePath);
        yield return Timing.WaitForOneFrame;
        // Waits until the world's own save coroutine finishes before the state store writes.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(Engine.world._SaveAsync(filePath)));
        Debug.Log($"Saved game at: {filePath}");
        yield return Timing.WaitForOneFrame;
        GameServices.stateStore.Save(filePath);
        // isSaving stays true for this extra second, so a SaveGame call during it is refused.
        yield return Timing.WaitForSeconds(1f);
        Messenger.Broadcast(SaveEvents.GameSaveEnd);
        
        isSaving = false;
    }

    public void CreateQuicksave()
    {
        SaveGame(QUICKSAVE_FILENAME);
    }
    
    public void AddObjectToSerialize(ISerializeOnGameSave entity)
    {
        // Entries are never removed here, and each one is written on every later save until
        // CleanupAndReset replaces the list.
        objectsToSerialize.Add(entity);
    }
}

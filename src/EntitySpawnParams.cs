/*
 * Serializable, inspector-edited settings for where an entity spawns and whether a music cue plays
 * with it. Read-only properties expose the values, so callers cannot reassign the fields.
 */
using GALRANIA.Audio;
using UnityEngine;

[System.Serializable]
public class EntitySpawnParams
{
    [SerializeField] Transform _spawnLocation;
    [SerializeField] bool _playMusic;
    [SerializeField] MusicCueData _musicClip;


    public Transform spawnLocation
    {
        get
        {
            return _spawnLocation;
        }
    }
    public bool playMusic
    {
        get
        {
            return _playMusic;
        }
    }
    public MusicCueData musicClip
    {
        get
        {
            return _musicClip;
        }
    }
}

/*
 * Holds the settings for one game: player name, seed, intro and lore-friendly options, a saved
 * flag and a unique id, all read-only after construction.
 */
using GALRANIA.Utils;
using UnityEngine;

[System.Serializable]
public class GameParams
{
    [SerializeField] private string _playerName;
    [SerializeField] private string _gameSeed;
    [SerializeField] private bool _introEnabled;
    [SerializeField] private bool _loreFriendly;
    [SerializeField] private bool _hasBeenSaved;
    [SerializeField] private string _gameId;

    public string playerName
    {
        get { return _playerName; }
    }

    public string gameSeed
    {
        get { return _gameSeed; }
    }

    public bool introEnabled
    {
        get { return _introEnabled; }
    }

    public bool loreFriendly
    {
        get { return _loreFriendly; }
    }

    public bool hasBeenSaved
    {
        get { return _hasBeenSaved; }
    }

    /// <summary>
    /// Hashes the seed string; a null seed, possible through the second constructor, throws here.
    /// </summary>
    public int gameSeedHash
    {
        get { return gameSeed.GetHashCode(); }
    }

    public string gameId
    {
        get { return _gameId; }
    }


    /// <summary>
    /// Defaults are a fixed name, a random seed and a fresh GUID string as the id.
    /// </summary>
    public GameParams()
    {
        _playerName = "D-9341";
        _gameSeed = Utilities.GetRandomSeed();
        _introEnabled = false;
        _loreFriendly = true;
        _hasBeenSaved = false;
        _gameId = System.Guid.NewGuid().ToString();
    }
    /// <summary>
    /// Leaves introEnabled at its default of false; each instance still gets a new id.
    /// </summary>
    public GameParams(string playerName, string gameSeed, bool loreFriendly=true)
    {
        _playerName = playerName;
        _gameSeed = gameSeed;
        _loreFriendly = loreFriendly;
        _hasBeenSaved = false;
        _gameId = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Once set, nothing here clears it.
    /// </summary>
    public void OnSave()
    {
        _hasBeenSaved = true;
    }
}

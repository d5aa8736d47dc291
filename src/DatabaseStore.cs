/*
 * Groups the game's databases (items, maps, SCP914, game state variables, keys and hint messages)
 * in one asset whose fields are assigned in the inspector and exposed only through read-only
 * properties.
 */
using GALRANIA.Items;
using GALRANIA.GameData;
using UnityEngine;

[CreateAssetMenu(menuName="CB/Databases/DatabaseStore")]
public class DatabaseStore : ScriptableObject
{
    /// <summary>
    /// Static, so callers can read the path without any instance of the store being loaded first.
    /// </summary>
    public static string loadPath = "Databases/Main Database Store";
    
    [SerializeField] private ItemDatabase _itemDatabase;
    public ItemDatabase itemDatabase => _itemDatabase;
    
    [SerializeField] private MapDatabase _dimensionDatabase;
    /// <summary>
    /// The mapDatabase property returns the field serialized as _dimensionDatabase, so renaming
    /// that field would drop the inspector assignment.
    /// </summary>
    public MapDatabase mapDatabase => _dimensionDatabase;
    
    [SerializeField] private SCP914Database _scp914Database;
    public SCP914Database scp914Database => _scp914Database;
    
    [SerializeField] private GameStateVariableDatabase _gameStateDatabase;
    public GameStateVariableDatabase gameStateDatabase => _gameStateDatabase;
    
    [SerializeField] private KeyDatabase _keyDatabase;
    public KeyDatabase keyDatabase => _keyDatabase;
    
    [SerializeField] private HintMessageDatabase _hintMessageDatabase;
    public HintMessageDatabase hintMessageDatabase => _hintMessageDatabase;
}

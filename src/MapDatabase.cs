/*
 * Asset, creatable from Unity's Assets menu, that lists the maps and names the starting map. Both
 * are set in the inspector and read through getter-only properties.
 */
using GALRANIA.World;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class MapDatabase : SerializedScriptableObject
{
    [SerializeField]
    private List<MapData> _maps;
    [SerializeField]
    private MapData _startingMap;

    public List<MapData> maps
    {
        get
        {
            return _maps;
        }
    }

    public MapData startingMap
    {
        get
        {
            return _startingMap;
        }
    }
}

/*
 * Serializable pairing of one room id with its office ids. The list passed to the constructor is
 * stored and returned as the same instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoadedOfficesMap {

    [SerializeField]
    private string _roomId;
    [SerializeField]
    private List<string> _officeIds;

    public string roomId { get { return _roomId; } }
    public List<string> officeIds { get { return _officeIds; } }

    public LoadedOfficesMap(string roomId, List<string> officeIds)
    {
        _roomId = roomId;
        _officeIds = officeIds;
    }
}

/*
 * Serializable key entry whose id defaults to a new GUID per instance, with a name set through
 * serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class KeyData {
    [SerializeField]
    private string _id = Guid.NewGuid().ToString();
    [SerializeField]
    private string _name;

    public string id {
        get { return _id; }
    }

    public string name {
        get { return _name; }
    }
}

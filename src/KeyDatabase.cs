/*
 * Asset holding a serialized list of KeyData entries, with no lookup methods of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "CB/Databases/KeyDatabase")]
public class KeyDatabase : ScriptableObject
{
    [SerializeField]
    private List<KeyData> _keys;
}

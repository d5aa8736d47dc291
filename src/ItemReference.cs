/*
 * Serializable database reference to an item, adding nothing beyond ID and name.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemReference : DatabaseReference
{

    public ItemReference(string ID, string name) : base(ID, name) { }
}

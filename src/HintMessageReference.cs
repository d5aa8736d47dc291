/*
 * Serializable reference to a hint message, resolved by HintMessageDatabase.GetMessage through its
 * ID.
 */
using System;
using UnityEngine;

[Serializable]
public class HintMessageReference : DatabaseReference
{
    public HintMessageReference(string ID, string name) : base(ID, name) { }
}

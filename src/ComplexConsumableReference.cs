/*
 * Declares two serializable DatabaseReference subtypes that only forward the ID and name, giving
 * consumable and equippable references distinct types.
 */
using System;
using UnityEngine;

[Serializable]
public class ComplexConsumableReference : DatabaseReference
{
    public ComplexConsumableReference(string ID, string name) : base(ID, name) { }
}

[Serializable]
public class ComplexEquippableReference : DatabaseReference
{
    public ComplexEquippableReference(string ID, string name) : base(ID, name) {}
}

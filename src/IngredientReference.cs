/*
 * Serializable reference to an ingredient; SCP914 recipes compare these only by ID.
 */
using System;

[Serializable]
public class IngredientReference : DatabaseReference
{
    public IngredientReference(string ID, string name) : base(ID, name) { }
}

/*
 * Serializable database reference to a resource type, carrying only the base ID and name.
 */
using System;

[Serializable]
public class ResourceTypeReference : DatabaseReference
{
    public ResourceTypeReference(string ID, string name) : base(ID, name) { }
}

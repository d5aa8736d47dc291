/*
 * Abstract asset type whose subclasses react to being added and removed.
 */
using UnityEngine;

public abstract class AddItemEffect : ScriptableObject
{
    public abstract void OnAdd();

    public abstract void OnRemove();

}

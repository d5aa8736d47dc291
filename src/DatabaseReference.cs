/*
 * Serializable base that pairs an ID with a display name; ToString returns the name.
 */
using System;

[Serializable]
public abstract class DatabaseReference 
{
    public string ID;
    public string name;

    public DatabaseReference(string ID, string name)
    {
        this.ID = ID;
        this.name = name;
    }

    public override string ToString()
    {
        return name;
    }

}

/*
 * Serializable database reference for hallway rooms, built from an ID and a name.
 */
using System;

[Serializable]
public class HallwayRoomReference : DatabaseReference
{
    public HallwayRoomReference(string ID, string name) : base(ID, name) { }
}
